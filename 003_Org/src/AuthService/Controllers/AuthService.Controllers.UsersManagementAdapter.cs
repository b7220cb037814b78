using System.Collections.Generic;

using UserAuth.Authentication;

using SignalR.Events;

namespace AuthService.Controllers
{
    /// <summary>
    /// Defines an abstraction on top of User Management...
    /// </summary>
    public interface IUsersManagementAdapter : IPublicDataEventSource, IInternalDataEventSource
    {
        #region Manage Users

        //
        // .................oOo.................
        //
        // Initial State
        //

        /// <summary>
        /// Determines if the Authentication service is running with the initial
        /// state (bootstrap), i.e., only with the default administrator. In this
        /// case no other user was created, and only the apiKey from this default
        /// administrator can be used to create the initial set of administrators.
        /// </summary>
        /// <returns></returns>
        bool IsDefaultAdminOnly();


        /// <summary>
        /// Creates the first administrator... Since no administrator exists yet
        /// and no authentication can be made, this method also authenticates
        /// the user and generates a valid access token that can be used to
        /// authenticate further requests (mostly to create subsequent users)
        /// </summary>
        /// <param name="firstAdminProfile"></param>
        /// <param name="userProfile"></param>
        /// <returns></returns>
        UsersManagementError CreateFirstAdmin(NewUser firstAdminProfile, out UserProfile userProfile);


        /// <summary>
        /// Authenticates the user against the data source by adding a login record
        /// and returning a new access token... Note that this method is not
        /// validating any user/password credentials, which must have been done
        /// previously by any of the supported external authentication methods,
        /// including Basic, X509, API Key, and LDAP.
        /// </summary>
        /// <param name="authenticatedUserProfile"></param>
        /// <returns></returns>
        LoginResponse Login(LoggedInUserProfile authenticatedUserProfile);


        /// <summary>
        /// Logs out a user by revoking the corresponding access tokens and 
        /// adding a logout record...
        /// </summary>
        /// <param name="userId"></param>
        void Logout(string userId);

        //
        // .................oOo.................
        // CRUD OF LOCAL USERS
        //

        /// <summary>
        /// Creates a local user based on the specify profile ...
        /// </summary>
        /// <param name="body"></param>
        /// <param name="localUserProfile"></param>
        /// <returns></returns>
        UsersManagementError CreateLocalUser(NewUser body, out UserProfile localUserProfile);


        /// <summary>
        /// Gets all the local users registered in the user data store...
        /// </summary>
        /// <returns></returns>
        IList<UserProfile> GetLocalUserList();


        /// <summary>
        /// Sets the role of a local user with a particular username...
        /// </summary>
        /// <param name="body"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        UsersManagementError ModifyLocalUserRole(UserRoleEdition body, string username);


        /// <summary>
        /// Updates the names for a local user with name provided in the username parameter...
        /// </summary>
        /// <param name="body"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        UsersManagementError ModifyLocalUserProfileName(UserProfileName body, string username);


        /// <summary>
        /// Updates the name and role for a local user with a match username...
        /// </summary>
        /// <param name="body"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        UsersManagementError ModifyLocalUserProfile(UserProfileEdition body, string username);


        /// <summary>
        /// Gets the users profile for a local user
        /// </summary>
        /// <param name="username"></param>
        /// <param name="userProfile"></param>
        /// <returns></returns>
        UsersManagementError GetLocalUserProfile(string username, out UserProfile userProfile);


        /// <summary>
        /// Deletes the users profile for a local user
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        UsersManagementError DeleteLocalUserProfile(string username);


        /// <summary>
        /// Changes the local user account password...
        /// </summary>
        /// <param name="body"></param>
        /// <param name="username"></param>
        /// <param name="useOldPassword"></param>
        /// <returns></returns>
        UsersManagementError ChangeLocalUserPassword(PasswordChange body, string username, bool useOldPassword);


        //
        // .................oOo.................
        // CRUD OF LDAP USERS
        //

        /// <summary>
        /// Adds a LDAP server account profile...
        /// </summary>
        /// <param name="newAccount"></param>
        /// <param name="ldapUserProfile"></param>
        /// <returns></returns>
        UsersManagementError AddLdapAccount(NewLdapAccountProfile newAccount, out LdapAccountProfile ldapUserProfile);


        /// <summary>
        /// Gets all the LDAP account profiles registered in the user data store...
        /// </summary>
        /// <returns></returns>
        IList<LdapAccountProfile> GetLdapAccountList();


        /// <summary>
        /// Gets the account name associated with a LDAP user profile
        /// </summary>
        /// <param name="accountName"></param>
        /// <param name="accountProfile"></param>
        /// <returns></returns>
        UsersManagementError GetLdapAccountProfile(string accountName, out LdapAccountProfile  accountProfile);


        /// <summary>
        /// Removes the account name and corresponding LDAP user profile
        /// </summary>
        /// <param name="accountName"></param>
        /// <returns></returns>
        UsersManagementError RemoveLdapAccount(string accountName);


        /// <summary>
        /// Sets the role of an LDAP user identified by the corresponding account...
        /// </summary>
        /// <param name="body"></param>
        /// <param name="accountName"></param>
        /// <returns></returns>
        UsersManagementError ModifyLdapAccountRole(UserRoleEdition body, string accountName);


        //
        // .................oOo.................
        // LDAP RESOURCES
        //

        UsersManagementError BeginLdapServerConnection
            (OpenLdapServerConnection body, out LdapServerConnectionResponse ldapServerResponse);

        /// <summary>
        /// Closes the connection opened by BeginLdapServerConnection, using the token that method
        /// returned.
        /// </summary>
        UsersManagementError EndLdapServerConnection(string ldapConnectionToken);


        #endregion

        bool AnyOsdUserConnected();


    }


    /// <summary>
    /// Result codes returned by the user management operations. None is zero and NoChange is minus
    /// one, so callers should compare by name and not treat any nonzero value as failure.
    /// </summary>
    public enum UsersManagementError
    {
        /// <summary>
        /// Returned when a request is valid but leaves the stored data unchanged, which is set
        /// apart from success by its own value.
        /// </summary>
        NoChange = -1,
        None = 0,
        /// <summary>
        /// Every member after None takes the next number in declaration order, so inserting or
        /// reordering entries shifts the numbers of all entries after it. Add new codes at the end
        /// to keep any stored or transmitted numeric values stable.
        /// </summary>
        UsernameNull,
        UsernameEmpty,
        UsernameNotFound,
        /// <summary>
        /// Username checks are split into separate codes for null, empty, whitespace, length and
        /// reserved names so a caller can report the exact rule that failed.
        /// </summary>
        UsernameIsReserved,
        UsernameDuplicate,
        UsernameHasWhiteSpace,
        UsernameTooShort,
        UsernameTooLong,
        /// <summary>
        /// First name and last name follow the same pattern of null, whitespace, too short and too
        /// long.
        /// </summary>
        FirstNameNull,
        FirstNameWhiteSpace,
        FirstNameTooShort,
        FirstNameTooLong,
        LastNameNull,
        LastNameWhiteSpace,
        LastNameTooShort,
        LastNameTooLong,
        RoleNotDefined,
        /// <summary>
        /// Kept apart from RoleNotDefined: the role exists but the operation accepts only an
        /// administrator, as with the first administrator created during setup.
        /// </summary>
        RoleMustBeAdmin,
        TooManyUsers,
        PasswordNull,
        PasswordNotConform,
        PasswordValidation,
        PasswordChangedNotAllowed,
        /// <summary>
        /// Tied to the initial setup state, in which only the default administrator exists.
        /// </summary>
        DefaultAdminAlreadyRemoved,
        Failure,
        AccountSourceNotDefined,
        AccountTypeNotDefined,
        /// <summary>
        /// Account source and type may be given when an account is created but may not be changed
        /// afterwards.
        /// </summary>
        AccountSourceChangedNotAllowed,
        AccountTypeChangedNotAllowed,
        /// <summary>
        /// Server codes separate a host that cannot be found, a failed connection and a failed
        /// bind, which each need a different response from the caller.
        /// </summary>
        ServerNotFound,
        ServerConnectionError,
        ServerBindingError,
        AccountNameNotExpectedFormat,
        InvalidDomainName,
        NullConnection,
        /// <summary>
        /// Codes for the token returned by BeginLdapServerConnection and passed back to
        /// EndLdapServerConnection, which may be unknown or may have expired.
        /// </summary>
        ConnectionTokenNotFound,
        ExpiredConnection,
        LdapUserIsNullOrEmpty,
        LdapPasswordIsNullOrEmpty,
        LdapAccountNotFound,
        CertificateValidationFailed,
        /// <summary>
        /// Returned when a change would leave no administrator at all.
        /// </summary>
        OneAdminRequired
    }
}
