/*
 * Declares the LDAP contracts: a helper that authenticates a user or opens a connection, returning
 * an LdapError code with the result in an out value, and a verifier that Authenticate takes for
 * role and permission lookups.
 */
using Novell.Directory.Ldap;
using System.Collections.Generic;

namespace Ldap;

public interface IRolesAndPermissionsVerifier
{
    bool IsVerificationStillNeeded(IEnumerable<string> rolesFound);
    (IEnumerable<string> rolesFound, IEnumerable<string> permissionsFound) GetUserRepoADRolesAndPermission(string username);
}


public interface ILdapHelper
{
    LdapError Authenticate(string userName, string password, IRolesAndPermissionsVerifier verifier, out AuthenticationResponse authenticationResponse);

    LdapError ConnectToServer(string userName, string password, out LdapConnection ldapConnection);
}
