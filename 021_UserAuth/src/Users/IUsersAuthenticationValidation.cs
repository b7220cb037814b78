using System.Diagnostics.CodeAnalysis;
using UserAuth.Errors;

namespace UserAuth.Users;

/// <summary>
/// Store of the hashed passwords: local passwords and the cached ones of LDAP accounts.
/// </summary>
public interface IUsersAuthenticationValidation
{
    bool DoesPasswordConformToLocalRules([NotNullWhen(true)] string? password);

    bool IsValidUser(string userId, string password);

    bool IsValidUser(string userId, string password, out string additionalData);

    UserAuthError Remove(string userId);

    UserAuthError AddReplace(string userId, string password, AccountSource source, DateTimeOffset expiration, string additionalData = "");

    UserAuthError UpdatePassword(string userId, string password);
}
