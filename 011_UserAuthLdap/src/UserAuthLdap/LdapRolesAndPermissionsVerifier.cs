/*
 * Answers role lookups and an admin check for LDAP logins by consulting the user manager. A role
 * lookup yields at most one role. Lookup exceptions are logged and swallowed, so failures show up
 * as an empty set. The admin check is skipped when only the default admin exists.
 */
using Microsoft.Extensions.Logging;

using Ldap;
using UserAuth.Users;

namespace UserAuthLdap;

/// <summary>
/// Implements the <see cref="IRolesAndPermissionsVerifier"/> interface for the LDAP service.
/// </summary>
public class LdapRolesAndPermissionsVerifier : IRolesAndPermissionsVerifier
{
    private readonly ILogger logger;
    private readonly IUsersManager users;

    public LdapRolesAndPermissionsVerifier(ILogger<LdapRolesAndPermissionsVerifier> logger, IUsersManager users)
    {
        this.logger = logger;
        this.users = users;
    }

    public (IEnumerable<string>, IEnumerable<string>) GetUserRepoADRolesAndPermission(string username)
    {
        HashSet<string> roles = new();
        HashSet<string> permissions = new();

        if (!string.IsNullOrWhiteSpace(username))
        {
            try
            {
                var userProfile = this.users.GetUserProfile(username);
                if (userProfile != null)
                {
                    roles.Add(userProfile.Role.ToString());
                }
            }
            catch (Exception e)
            {
                this.logger.LogWarning(e, "Exception occurred while getting roles.");
            }
        }

        return (roles, permissions);
    }

    public bool IsVerificationStillNeeded(IEnumerable<string> rolesFound)
    {
        if (this.users.IsDefaultAdminOnly())
        {
            //default admin does not need further checks
            return false;
        }

        // A null rolesFound makes the ?. chain null, and ?? turns that into true. Otherwise the
        // result is true unless an entry equals "admin" exactly, since this comparison is
        // case-sensitive.
        return !rolesFound?.Any(i => i == UserRole.admin.ToString()) ?? true;
    }
}
