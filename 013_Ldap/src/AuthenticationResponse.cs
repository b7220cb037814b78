/*
 * Holds an authentication outcome and its role-verified user profile, both set once in the
 * constructor and read-only afterwards.
 */
namespace Ldap
{
    public class AuthenticationResponse
    {
        public AuthenticationResponse(bool isAuthentified, LdapRoleVerifiedUserProfile profile)
        {
            IsAuthenticated = isAuthentified;
            Profile = profile;
        }

        public bool IsAuthenticated { get; }

        public LdapRoleVerifiedUserProfile Profile { get; }
    }
}
