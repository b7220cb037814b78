/*
 * Registers two-way AutoMapper maps for three type pairs: user roles, account types and token
 * revocations. It also traces how long the constructor takes. For each pair, the value returned by
 * LogCreateMap is passed to LogReverseMap.
 */
using System.Diagnostics;

using AutoMapper;

using AuthService.Controllers;

using UserAuth.Users;
using UserAuth.Authentication;

namespace AuthService.AutoMapperProfile
{
    public class PublicMappingProfile : Profile
    {
        public PublicMappingProfile()
        {
            var stopwatch = Stopwatch.StartNew();
            // The null-conditional call skips tracing when no Logger is set, and mapping still
            // proceeds.
            InitProfilingExtensions.Logger?.Trace("[INIT] Initializing {ProfilerName}...", nameof(PublicMappingProfile));

            // Both imported namespaces contain a UserRole type, so the names are fully qualified
            // here.
            InitProfilingExtensions.LogReverseMap<UserAuth.Users.UserRole, Controllers.UserRole>(
                InitProfilingExtensions.LogCreateMap<UserAuth.Users.UserRole, Controllers.UserRole>(this));

            InitProfilingExtensions.LogReverseMap<AccountType, LdapAccountType>(
                InitProfilingExtensions.LogCreateMap<AccountType, LdapAccountType>(this));

            InitProfilingExtensions.LogReverseMap<TokenRevocation, AccessTokenRevocation>(
                InitProfilingExtensions.LogCreateMap<TokenRevocation, AccessTokenRevocation>(this));

            InitProfilingExtensions.Logger?.Trace("[INIT] Initializing {ProfilerName} took {Time:N3}ms.",
                nameof(PublicMappingProfile), stopwatch.Elapsed.TotalMilliseconds);
            stopwatch.Stop();
        }
    }
}
