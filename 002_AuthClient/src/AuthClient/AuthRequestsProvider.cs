/*
 * Forwards auth queries to a service reachable over a Unix domain socket, copying the incoming
 * request's headers onto each call. Both methods share one socket request provider built in the
 * constructor.
 */
namespace AuthClient
{
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using LinuxExt.Providers;
    using Microsoft.AspNetCore.Http;
    using Microsoft.Extensions.Logging;
    using System.Linq;

    /// <summary>
    /// This class implements functionality for take over requests responsible for operations
    /// related to client.
    /// </summary>
    public class AuthRequestsProvider : IAuthRequestsProvider
    {
        private readonly UnixDomainSocketRequestProvider domainSocketProvider;

        /// <summary>
        /// Fixed socket location; every request from this class goes through it.
        /// </summary>
        private const string SocketPath = "/var/lib/SolvitraAuth/REST.sock";

        public AuthRequestsProvider(ILoggerFactory loggerFactory)
        {
            this.domainSocketProvider = new UnixDomainSocketRequestProvider(loggerFactory.CreateLogger<UnixDomainSocketRequestProvider>(), AuthRequestsProvider.SocketPath);
        }

        public async Task<string> GetAuthServiceVersion(HttpRequest request, CancellationToken token = default)
        {
            // Reads the service's version list and returns the text of its last entry; an empty
            // list makes Last throw InvalidOperationException.
            return ( await this.domainSocketProvider.SendAsync<IList<AuthApiVersion>>(HttpMethod.Get, "auth", "", request.Headers, null, token)).Last().ToString();
        }

        public Task<GenericUserProfile?> GetSelfUserProfileAsync(HttpRequest request, CancellationToken token = default)
        {
            // The empty string and null arguments mirror the version call; the nullable profile
            // type is passed through unchanged.
            return this.domainSocketProvider.SendAsync<GenericUserProfile>(HttpMethod.Get, "auth/v1/users/self", "", request.Headers, null, token);
        }
    }
}
