/*
 * Holds the name string for the LDAP authentication scheme.
 */
namespace UserAuthLdap;

public class AuthenticationScheme
{
    public const string LdapScheme = "ldap";
}
