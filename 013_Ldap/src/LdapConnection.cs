using System;

namespace Ldap;

/// <summary>
/// Wraps a Novell connection bound to one complete username and owns it: disposing this object
/// disposes the wrapped connection.
/// </summary>
public class LdapConnection : IDisposable
{
    private readonly string completeUsername;
    private readonly Novell.Directory.Ldap.LdapConnection? novellLdapConnection;

    private bool isDisposed;

    internal LdapConnection(string completeUsername, Novell.Directory.Ldap.LdapConnection? novellLdapConnection)
    {
        this.completeUsername = completeUsername;
        this.novellLdapConnection = novellLdapConnection;
    }

    /// <summary>
    /// Based on the complete username or security name, provides a LdapProfile
    /// </summary>
    /// <param name="verifier">Verifier providing the roles and permissions of users and groups</param>
    /// <returns>Ldap profile</returns>
    public LdapRoleVerifiedUserProfile ApplyRoleValidation(IRolesAndPermissionsVerifier? verifier) => LdapConnectionHelper.GetUserRoleWithoutNestedGroups(novellLdapConnection, completeUsername, verifier);

    /// <summary>
    /// The names come back empty when the name cannot be split, and may be set while the result is
    /// still Failure when no entry was found.
    /// </summary>
    public LdapError GetUserProfileInformation(string completeUsername, out string firstName, out string lastName)
    {
        string userName = LdapUtils.UserNameFragment(completeUsername);
        string domainName = LdapUtils.DomainNameFragment(completeUsername);

        // Both fragments must be present, so a name without its domain part is rejected before any
        // directory query.
        if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(domainName))
        {
            firstName = string.Empty;
            lastName = string.Empty;
            return LdapError.AccountNameNotExpectedFormat;
        }
        else
        {
            var (DistinguishedName, givenName, surname, groups) =
                LdapConnectionHelper.GetUserNamesAndGroups(novellLdapConnection, domainName, userName);

            firstName = givenName;
            lastName = surname;

            // An empty DN means no entry matched in either the plain search or the
            // referral-following retry.
            if (string.IsNullOrWhiteSpace(DistinguishedName))
            {
                return LdapError.Failure;
            }
        }

        return LdapError.None;
    }

    /// <summary>
    /// The current instance connection is used to search the group name in the LDAP directory. The technical user need to have enough privilege to query the LDAP directory for the specified information
    /// </summary>
    /// <param name="completeGroupName">The complete group name with the format GroupName@DomainName</param>
    /// <returns>The cause of the failure if the group does not exist/returns false if it exists in the LDAP repository.</returns>
    public LdapError ValidateGroupName(string completeGroupName)
    {
        string groupName = LdapUtils.UserNameFragment(completeGroupName);
        string domainName = LdapUtils.DomainNameFragment(completeGroupName);

        if (string.IsNullOrEmpty(groupName) || string.IsNullOrEmpty(domainName))
        {
            return LdapError.AccountNameNotExpectedFormat;
        }

        // Only existence is checked: any entry of object class group with that sAMAccountName
        // counts, and the first match is enough.
        if (string.IsNullOrWhiteSpace(LdapConnectionHelper.GetGroupDn(novellLdapConnection, domainName, groupName)))
        {
            return LdapError.Failure;
        }

        return LdapError.None;
    }

    /// <summary>
    /// Standard dispose pattern; no finalizer is declared, so the SuppressFinalize call only keeps
    /// the usual shape.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // Guards against a second Dispose call disposing the wrapped connection twice.
        if (!isDisposed)
        {
            if (disposing)
            {
                // The null-forgiving operator assumes a connection was supplied; a null connection
                // makes Dispose throw.
                this.novellLdapConnection!.Dispose();
            }

            isDisposed = true;
        }
    }
}
