/*
 * Declares a token-keyed LDAP connection store: creating a connection with an expiration returns a
 * token, later used to obtain, release or remove that connection.
 */
using Novell.Directory.Ldap;
using System;

namespace Ldap;

public interface ILdapLimitedTimeConnectionStore
{
    LdapError CreateConnectionToServer(string userName, string password, DateTimeOffset expiration, out string ldapToken);

    LdapError ReleaseConnection(string ldapToken);

    LdapError RemoveConnection(string ldapToken);

    LdapError ObtainConnection(string ldapToken, out LdapConnection ldapConnection);
}
