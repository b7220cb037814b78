/*
 * Adapts API-level user requests to an injected users manager, a password validation store, a
 * token manager and a time-limited LDAP connection store, translating their error codes into
 * UsersManagementError values. Local accounts are validated here (name lengths, whitespace,
 * password rules, role) before a profile record is added and its password registered. LDAP
 * accounts are first checked against the directory through a connection obtained by token. Profile
 * changes reported by the users manager, and token revocations reported by the token manager, are
 * re-raised as two events: an internal one carrying the full record and a public one carrying an
 * API-shaped profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using FrameworkExt;
using Ldap;
using Microsoft.Extensions.Logging;
using SignalR.Events;
using UserAuth.Authentication;
using UserAuth.Errors;
using UserAuth.Users;
using AccountSource = UserAuth.Users.AccountSource;
using ILdapLimitedTimeConnectionStore = Ldap.ILdapLimitedTimeConnectionStore;
using LdapAccountType = AuthService.Controllers.LdapAccountType;
using LdapError = Ldap.LdapError;
using Linq = System.Linq.Enumerable;
using LoginResponse = AuthService.Controllers.LoginResponse;
using UsersManagementError = AuthService.Controllers.UsersManagementError;
using UserRole = AuthService.Controllers.UserRole;
using UserToken = UserAuth.Authentication.UserToken;

namespace AuthService.Controllers
{
    /// <summary>
    /// This wrapper simplifies information exchanges with injected users manager.
    /// Report simple events when data change, according to requested operation.
    /// </summary>
    public class UsersManagementAdapter : IUsersManagementAdapter, IPublicDataEventSource, IInternalDataEventSource
    {
        /// <summary>
        /// Bounds, inclusive, applied to local usernames and to first and last names: lengths 2
        /// through 50 pass, 1 or 51 fail.
        /// </summary>
        public const int MaximumNameLength = 50;
        public const int MinimalNameLength = 2;
        /// <summary>
        /// Tag stored in each record's AdditionalData; the list methods filter on this tag, not on
        /// the account source, to separate local from LDAP accounts.
        /// </summary>
        private const string LocalAdditionalData = "local";
        private const string LdapAdditionalData = "ldap";
        /// <summary>
        /// Converts between the API enums and the UserAuth.Users enums (role, account type,
        /// revocation cause) in both directions.
        /// </summary>
        private readonly IMapper mapper;
        private readonly IUsersManager users;
        private readonly IUsersAuthenticationValidation usersValidation;
        private readonly IUserTokenManager userAuthentication;
        private readonly ILogger logger;
        private readonly ILdapLimitedTimeConnectionStore ldapConnectionStore;

        public UsersManagementAdapter(IMapper mapper, IUsersManager users, IUsersAuthenticationValidation usersValidation,
            IUserTokenManager userTokenAuthentication, ILoggerFactory logger, ILdapLimitedTimeConnectionStore ldapConnectionStore)
        {
            this.mapper = mapper;
            this.users = users;
            this.usersValidation = usersValidation;
            userAuthentication = userTokenAuthentication;
            this.logger = logger.CreateLogger(GetType());
            this.ldapConnectionStore = ldapConnectionStore;

            // Both subscriptions are made here, so events from the users manager and the token
            // manager reach subscribers of this adapter from construction onward.
            this.users.Changed += UsersChangedHandler;
            userAuthentication.UserTokenRevoked += UserTokenRevokedHandler;
        }

        /// <summary>
        /// Carries API-shaped objects (UserProfile, LdapAccountProfile, RevokedAccessToken) paired
        /// with the kind of change.
        /// </summary>
        public event EventHandler<EventArgs<(DataOperation, object)>> PublicDataChanged;
        /// <summary>
        /// Carries the wrapped underlying records (UserProfileWrapper, UserTokenRevocationWrapper),
        /// which keep fields the public payloads omit.
        /// </summary>
        public event EventHandler<EventArgs<(DataOperation, object)>> InternalDataChanged;

        /// <summary>
        /// Prefix passed as the first structured argument of every log message written by this
        /// adapter.
        /// </summary>
        private static string AdapterTag => "[Adapter/Users]";

        public bool IsDefaultAdminOnly()
        {
            return users.IsDefaultAdminOnly();
        }

        /// <summary>
        /// Replaces the default admin with a real local admin; on success the default admin's
        /// credentials are dropped and the new password takes their place.
        /// </summary>
        public UsersManagementError CreateFirstAdmin(NewUser firstAdminProfile, out UserProfile addedUserProfile)
        {
            addedUserProfile = null;
            string accountSource = LocalAdditionalData;

            // Role is forced to Admin whatever the request says, and a missing first or last name
            // becomes "---", which is three characters with no outer whitespace and so passes the
            // name validation below.
            var newLocalUserProfile = new NewUser
            {
                Username = firstAdminProfile.Username,
                Password = firstAdminProfile.Password,
                Role = UserRole.Admin,
                FirstName = firstAdminProfile.FirstName ?? "---",
                LastName = firstAdminProfile.LastName ?? "---",
            };
            UsersManagementError validationError = ValidateLocalUser(newLocalUserProfile);
            if (validationError != UsersManagementError.None)
            {
                return validationError;
            }

            var userRecord = new UserProfileRecord(newLocalUserProfile.Username, mapper.Map<UserAuth.Users.UserRole>(newLocalUserProfile.Role), UserAuth.Users.AccountSource.Local, UserAuth.Users.AccountType.User)
            {
                FirstName = newLocalUserProfile.FirstName,
                LastName = newLocalUserProfile.LastName,
                AdditionalData = accountSource,
            };
            // Uses ReplaceDefaultAdmin rather than AddUser, so the new record takes the default
            // admin's place instead of being added beside it.
            UserProfileResultRecord result = users.ReplaceDefaultAdmin(userRecord);
            if (result.Error.IsSuccess())
            {
                if (result.UserProfile != null)
                {
                    // The default admin's credential entry is removed before the new one is
                    // stored, so the default login stops working once the replacement succeeds.
                    usersValidation.Remove("defaultadmin");
                    // DateTimeOffset.MaxValue sets an expiry that is never reached.
                    // ValidateLocalUser has already rejected a null or blank password, so the
                    // empty-string fallback is not reached after a successful validation.
                    usersValidation.AddReplace(result.UserProfile.UserId, newLocalUserProfile.Password ?? string.Empty,
                        UserAuth.Users.AccountSource.Local, DateTimeOffset.MaxValue, "");

                    addedUserProfile = new UserProfile
                    {
                        Username = result.UserProfile.UserId,
                        FirstName = result.UserProfile.FirstName,
                        LastName = result.UserProfile.LastName,
                        Role = mapper.Map<UserRole>(result.UserProfile.Role),
                    };
                    return UsersManagementError.None;
                }

                // A success code with a null profile is treated as a failure and logged, because
                // no user id is available to register the password against.
                logger.LogError("{AdapterTag} Failed to add the first admin profile {Username}, " +
                                "user profile is null.", AdapterTag, newLocalUserProfile.Username);
                return UsersManagementError.Failure;
            }
            else
            {
                return ConvertError(result.Error);
            }
        }

        /// <summary>
        /// Issues a token for an already authenticated profile and packs it with the user's names
        /// and mapped role.
        /// </summary>
        public LoginResponse Login(LoggedInUserProfile authenticatedUserProfile)
        {
            UserToken generatedToken = userAuthentication.Login(authenticatedUserProfile);
            // LoginType is parsed case-insensitively; when it names no AuthenticationMode member,
            // TryParse fails and mode keeps its default value rather than throwing.
            System.Enum.TryParse<AuthenticationMode>(authenticatedUserProfile.LoginType, true, out AuthenticationMode mode);
            var ret = new LoginResponse(generatedToken.AccessToken, mode, generatedToken.ExpirationTime, generatedToken.ExpiresInSeconds(),
                authenticatedUserProfile.FirstName, authenticatedUserProfile.LastName, mapper.Map<UserRole>(authenticatedUserProfile.Role));
            return ret;
        }

        /// <summary>
        /// The true argument differs from the false passed in RemoveAccount and RemoveLdapAccount,
        /// where the logout follows an account deletion.
        /// </summary>
        public void Logout(string userId) =>
            userAuthentication.Logout(userId, true);

        /// <summary>
        /// Validates the request, adds the record tagged "local", then stores the password; the
        /// password is stored only after the users manager accepts the profile, so a rejected
        /// profile leaves no orphan credential.
        /// </summary>
        public UsersManagementError CreateLocalUser(NewUser newUser, out UserProfile localUserProfile)
        {
            localUserProfile = null;

            UsersManagementError validationError = ValidateLocalUser(newUser);
            if (validationError != UsersManagementError.None)
            {
                return validationError;
            }

            var userRecord = new UserProfileRecord(newUser.Username, mapper.Map<UserAuth.Users.UserRole>(newUser.Role), UserAuth.Users.AccountSource.Local, UserAuth.Users.AccountType.User)
            {
                FirstName = newUser.FirstName,
                LastName = newUser.LastName,
                AdditionalData = LocalAdditionalData,
            };
            UserProfileResultRecord result = users.AddUser(userRecord);
            if (result.Error.IsSuccess())
            {
                if (result.UserProfile != null)
                {
                    // The account source comes from the stored record, not from the request, and
                    // the credential has no expiry (MaxValue).
                    usersValidation.AddReplace(result.UserProfile.UserId, newUser.Password, result.UserProfile.Source, DateTimeOffset.MaxValue, "");
                    localUserProfile = new UserProfile
                    {
                        FirstName = result.UserProfile.FirstName,
                        LastName = result.UserProfile.LastName,
                        Role = mapper.Map<UserRole>(result.UserProfile.Role),
                        Username = result.UserProfile.UserId,
                    };
                    return UsersManagementError.None;
                }

                logger.LogError("{AdapterTag} Failed to add the user {Username}, " +
                                "user profile is null.", AdapterTag, newUser.Username);
                return UsersManagementError.Failure;
            }
            else
            {
                return ConvertError(result.Error);
            }
        }

        /// <summary>
        /// Returns only records whose AdditionalData equals the "local" tag, mapped to UserProfile;
        /// an empty store yields an empty list.
        /// </summary>
        public IList<UserProfile> GetLocalUserList()
        {
            IList<UserProfile> receivedUsersList = users.GetUsers()
                .Where(u => u.AdditionalData == LocalAdditionalData)
                .Select(x => new UserProfile(x.FirstName, x.LastName, mapper.Map<UserRole>(x.Role), x.UserId)).ToList();
            return receivedUsersList;
        }

        /// <summary>
        /// Delegates to ModifyRole, which does not check the account source, so the role of an LDAP
        /// account given here is changed as well.
        /// </summary>
        public UsersManagementError ModifyLocalUserRole(UserRoleEdition body, string username)
        {
            return ModifyRole(body.Role, username);
        }

        /// <summary>
        /// Changes only first and last name. Checks run in order: account exists, account source is
        /// Local, names are valid; the first check that fails decides the error.
        /// </summary>
        public UsersManagementError ModifyLocalUserProfileName(UserProfileName userProfileName, string username)
        {
            UserProfileRecord currentProfile = users.GetUserProfile(username);
            if (currentProfile == null)
            {
                return UsersManagementError.UsernameNotFound;
            }

            if (currentProfile.Source != AccountSource.Local)
            {
                return UsersManagementError.Failure;
            }

            UsersManagementError validationError =
                ValidateLocalUserFirstAndLastNames(userProfileName.FirstName, userProfileName.LastName);
            if (validationError != UsersManagementError.None)
            {
                return validationError;
            }

            // The with expression copies the record and replaces only the names, so role, source,
            // type and tag are kept unchanged.
            var modifiedProfileRecord = currentProfile with
            {
                FirstName = userProfileName.FirstName, LastName = userProfileName.LastName,
            };
            // A result of NoChange passes through ConvertError as UsersManagementError.NoChange
            // rather than None.
            UserAuthError error = users.UpdateUserProfile(modifiedProfileRecord);

            return ConvertError(error);
        }

        /// <summary>
        /// Same checks as ModifyLocalUserProfileName, but the role from the body is also applied in
        /// the same update.
        /// </summary>
        public UsersManagementError ModifyLocalUserProfile(UserProfileEdition body, string username)
        {
            UserProfileRecord currentProfile = users.GetUserProfile(username);
            if (currentProfile == null)
            {
                return UsersManagementError.UsernameNotFound;
            }

            if (currentProfile.Source != AccountSource.Local)
            {
                return UsersManagementError.Failure;
            }

            UsersManagementError validationError = ValidateLocalUserFirstAndLastNames(body.FirstName, body.LastName);
            if (validationError != UsersManagementError.None)
            {
                return validationError;
            }

            var modifiedProfileRecord = currentProfile with
            {
                FirstName = body.FirstName, LastName = body.LastName, Role = mapper.Map<UserAuth.Users.UserRole>(body.Role),
            };
            UserAuthError error = users.UpdateUserProfile(modifiedProfileRecord);

            return ConvertError(error);
        }

        /// <summary>
        /// Looks up any stored record by name; the source and the local tag are not checked here,
        /// so an LDAP account name also returns a profile.
        /// </summary>
        public UsersManagementError GetLocalUserProfile(string username, out UserProfile userProfile)
        {
            userProfile = null;

            UserProfileRecord userRecord = users.GetUserProfile(username);
            if (userRecord == null)
            {
                logger.LogWarning("{AdapterTag} User '{Username}' not found.", AdapterTag, username);
                return UsersManagementError.UsernameNotFound;
            }

            userProfile = new UserProfile(userRecord.FirstName, userRecord.LastName, mapper.Map<UserRole>(userRecord.Role), userRecord.UserId);
            return UsersManagementError.None;
        }

        /// <summary>
        /// Deletes the account, drops its stored credential and logs it out, all through
        /// RemoveAccount.
        /// </summary>
        public UsersManagementError DeleteLocalUserProfile(string username)
        {
            return RemoveAccount(username);
        }

        /// <summary>
        /// Checks run in this order: new password conforms to local rules, account exists, account
        /// is Local, then, only when useOldPassword is set, the old password is present and valid.
        /// When useOldPassword is false, the new password is set without proving the old one.
        /// </summary>
        public UsersManagementError ChangeLocalUserPassword(PasswordChange body, string username, bool useOldPassword)
        {
            if (!usersValidation.DoesPasswordConformToLocalRules(body.NewPassword))
            {
                return UsersManagementError.PasswordNotConform;
            }

            UserProfileRecord profile = users.GetUserProfile(username);
            if (profile == null)
            {
                return UsersManagementError.UsernameNotFound;
            }

            if (profile.Source != AccountSource.Local)
            {
                return UsersManagementError.Failure;
            }

            if (useOldPassword)
            {
                // A null, empty or whitespace-only old password is reported as PasswordNull before
                // any validation call is made.
                if (string.IsNullOrWhiteSpace(body.OldPassword))
                {
                    return UsersManagementError.PasswordNull;
                }

                if (!usersValidation.IsValidUser(profile.UserId, body.OldPassword))
                {
                    return UsersManagementError.PasswordValidation;
                }
            }

            UserAuthError error = usersValidation.UpdatePassword(profile.UserId, body.NewPassword);
            return ConvertError(error);
        }

        /// <summary>
        /// Registers an LDAP user or group after confirming it exists in the directory. The
        /// connection is fetched by the token from BeginLdapServerConnection and released after the
        /// lookup, so one token serves a single add.
        /// </summary>
        public UsersManagementError AddLdapAccount(NewLdapAccountProfile newAccount, out LdapAccountProfile ldapUserProfile)
        {
            ldapUserProfile = null;
            LdapError ldapError = ldapConnectionStore.ObtainConnection(newAccount.LdapToken, out LdapConnection domainCtrl);
            if (ldapError != LdapError.None)
            {
                logger.LogWarning("{AdapterTag} Failed to obtain the LDAP server connection; error: {LdapError}.", AdapterTag, ldapError);
                return ConvertError(ldapError);
            }

            if (domainCtrl == null)
            {
                logger.LogWarning("{AdapterTag} LDAP server connection is null.", AdapterTag);
                return UsersManagementError.NullConnection;
            }

            // Starting from Failure means an account type that is neither User nor Group skips
            // both lookups and ends as LdapAccountNotFound below.
            ldapError = LdapError.Failure; // generic error on default
            string firstName = string.Empty, lastName = string.Empty;
            if (newAccount.AccountType == LdapAccountType.User)
            {
                // For users, the directory also supplies the first and last names stored in the
                // record; groups keep empty names.
                ldapError = domainCtrl.GetUserProfileInformation(newAccount.AccountId, out firstName, out lastName);
            }
            else if (newAccount.AccountType == LdapAccountType.Group)
            {
                ldapError = domainCtrl.ValidateGroupName(newAccount.AccountId);
            }

            // The release happens before the lookup result is checked, so the connection is
            // returned whether the lookup succeeded or failed.
            ldapConnectionStore.ReleaseConnection(newAccount.LdapToken);

            if (ldapError != LdapError.None)
            {
                logger.LogWarning("{AdapterTag} Failed to validate added account {AccountId}; error: {LdapError}.",
                    AdapterTag, newAccount.AccountId, ldapError);
                // The generic Failure from a lookup is reported as LdapAccountNotFound; more
                // specific LDAP errors (expired connection, binding error and so on) are converted
                // one to one.
                return ldapError == LdapError.Failure
                    ? UsersManagementError.LdapAccountNotFound
                    : ConvertError(ldapError);
            }

            // The record's account type comes from the request, and AdditionalData is "ldap" so
            // GetLdapAccountList can find it.
            var userRecord = new UserProfileRecord(newAccount.AccountId, mapper.Map<UserAuth.Users.UserRole>(newAccount.Role), UserAuth.Users.AccountSource.Ldap,
                mapper.Map<UserAuth.Users.AccountType>(newAccount.AccountType))
            {
                FirstName = firstName,
                LastName = lastName,
                AdditionalData = LdapAdditionalData,
            };
            UserProfileResultRecord result = users.AddUser(userRecord);
            if (result.Error.IsSuccess())
            {
                if (result.UserProfile != null)
                {
                    ldapUserProfile = new LdapAccountProfile
                    {
                        FirstName = result.UserProfile.FirstName,
                        LastName = result.UserProfile.LastName,
                        Role = mapper.Map<UserRole>(result.UserProfile.Role),
                        AccountId = result.UserProfile.UserId,
                        AccountType = mapper.Map<LdapAccountType>(newAccount.AccountType),
                    };
                    return UsersManagementError.None;
                }

                logger.LogError("{AdapterTag} Failed to add the user {Username}, " +
                                "user profile is null.", AdapterTag, newAccount.AccountId);
                return UsersManagementError.Failure;
            }
            else
            {
                return ConvertError(result.Error);
            }
        }

        /// <summary>
        /// Returns only records tagged "ldap", with account type and role mapped back to the API
        /// enums.
        /// </summary>
        public IList<LdapAccountProfile> GetLdapAccountList()
        {
            IList<LdapAccountProfile> receivedAccountsList = users.GetUsers()
                .Where(u => u.AdditionalData == LdapAdditionalData)
                .Select(x => new LdapAccountProfile(x.UserId, mapper.Map<LdapAccountType>(x.Type), x.FirstName, x.LastName, mapper.Map<UserRole>(x.Role))).ToList();
            return receivedAccountsList;
        }

        /// <summary>
        /// Like GetLocalUserProfile, this returns whatever record matches the name, without
        /// checking the "ldap" tag.
        /// </summary>
        public UsersManagementError GetLdapAccountProfile(string accountName, out LdapAccountProfile accountProfile)
        {
            accountProfile = null;

            UserProfileRecord userRecord = users.GetUserProfile(accountName);
            if (userRecord == null)
            {
                logger.LogWarning("{AdapterTag} User '{Username}' not found.", AdapterTag, accountName);
                return UsersManagementError.UsernameNotFound;
            }

            accountProfile = new LdapAccountProfile(userRecord.UserId, mapper.Map<LdapAccountType>(userRecord.Type), userRecord.FirstName, userRecord.LastName,
                mapper.Map<UserRole>(userRecord.Role));
            return UsersManagementError.None;
        }

        /// <summary>
        /// Deletes an LDAP user or group and ends the sessions that depended on it. For a user
        /// account only that user is logged out; for a group, only users whose access came through
        /// that group alone are logged out.
        /// </summary>
        public UsersManagementError RemoveLdapAccount(string accountName)
        {
            if (string.IsNullOrWhiteSpace(accountName))
            {
                return UsersManagementError.UsernameEmpty;
            }

            // Queried before DeleteUser, while the account is still stored, since the group flag
            // decides who is logged out afterwards.
            UserAuthError error = users.IsGroupAccount(accountName, out bool isUserGroup);
            if (error.IsFailure())
            {
                return ConvertError(error);
            }

            error = users.DeleteUser(accountName);
            if (error.IsFailure())
            {
                return ConvertError(error);
            }

            var logoutUsers = new List<string>();
            if (!isUserGroup)
            {
                logoutUsers.Add(accountName);
            }
            else
            {
                // Admin and User roles are searched separately because a group grants one role; a
                // null result from the helper is replaced by an empty sequence.
                logoutUsers.AddRange(FindUsersConnectedThroughGroupAccount(accountName, UserRole.Admin) ?? Enumerable.Empty<string>());
                logoutUsers.AddRange(FindUsersConnectedThroughGroupAccount(accountName, UserRole.User) ?? Enumerable.Empty<string>());
            }

            // Each affected user loses their stored credential and is logged out with false, the
            // same flag used by RemoveAccount after a deletion.
            foreach (string username in logoutUsers)
            {
                usersValidation.Remove(username);
                userAuthentication.Logout(username, false);
            }

            // error holds the DeleteUser result at this point, which passed the IsFailure check
            // above.
            return ConvertError(error);
        }

        public UsersManagementError ModifyLdapAccountRole(UserRoleEdition body, string accountName)
        {
            return ModifyRole(body.Role, accountName);
        }

        /// <summary>
        /// Validates the service credentials, then opens a directory connection that expires after
        /// 15 minutes and returns a token for it. For example, a call at 10:00 UTC returns
        /// ExpirationAt 10:15 UTC, and AddLdapAccount must use the token before then.
        /// </summary>
        public UsersManagementError BeginLdapServerConnection(OpenLdapServerConnection body, out LdapServerConnectionResponse ldapServerResponse)
        {
            ldapServerResponse = null;

            if (string.IsNullOrWhiteSpace(body.Username))
            {
                return UsersManagementError.LdapUserIsNullOrEmpty;
            }

            if (string.IsNullOrWhiteSpace(body.Password))
            {
                return UsersManagementError.LdapPasswordIsNullOrEmpty;
            }

            var expirationTime = DateTimeOffset.UtcNow.AddMinutes(15);
            LdapError error = ldapConnectionStore.CreateConnectionToServer(body.Username, body.Password, expirationTime, out string ldapConnectionToken);
            if (error == LdapError.None)
            {
                // The response is built only when the store reports None; on any error
                // ldapServerResponse stays null and the converted error is returned.
                ldapServerResponse = new LdapServerConnectionResponse { LdapConnectionToken = ldapConnectionToken ?? string.Empty, ExpirationAt = expirationTime };
            }

            return ConvertError(error);
        }

        /// <summary>
        /// Ends the connection tied to the token; the store's result, such as an unknown token, is
        /// converted and returned.
        /// </summary>
        public UsersManagementError EndLdapServerConnection(string ldapConnectionToken)
        {
            return ConvertError(ldapConnectionStore.RemoveConnection(ldapConnectionToken));
        }

        public bool AnyOsdUserConnected()
        {
            return userAuthentication.AnyOsdUserConnected();
        }

        /// <summary>
        /// Maps users-manager errors one to one by name; Success becomes None, and any value not
        /// listed falls back to Failure.
        /// </summary>
        private static UsersManagementError ConvertError(UserAuthError userAuthError)
        {
            UsersManagementError usersManagementError = userAuthError switch
            {
                UserAuthError.NoChange => UsersManagementError.NoChange,
                UserAuthError.Success => UsersManagementError.None,
                UserAuthError.UsernameNull => UsersManagementError.UsernameNull,
                UserAuthError.UsernameEmpty => UsersManagementError.UsernameEmpty,
                UserAuthError.UsernameNotFound => UsersManagementError.UsernameNotFound,
                UserAuthError.UsernameIsReserved => UsersManagementError.UsernameIsReserved,
                UserAuthError.UsernameDuplicate => UsersManagementError.UsernameDuplicate,
                UserAuthError.UsernameHasWhiteSpace => UsersManagementError.UsernameHasWhiteSpace,
                UserAuthError.FirstNameNull => UsersManagementError.FirstNameNull,
                UserAuthError.LastNameNull => UsersManagementError.LastNameNull,
                UserAuthError.RoleNotDefined => UsersManagementError.RoleNotDefined,
                UserAuthError.RoleMustBeAdmin => UsersManagementError.RoleMustBeAdmin,
                UserAuthError.TooManyUsers => UsersManagementError.TooManyUsers,
                UserAuthError.PasswordNull => UsersManagementError.PasswordNull,
                UserAuthError.PasswordNotConform => UsersManagementError.PasswordNotConform,
                UserAuthError.PasswordValidation => UsersManagementError.PasswordValidation,
                UserAuthError.PasswordChangedNotAllowed => UsersManagementError.PasswordChangedNotAllowed,
                UserAuthError.DefaultAdminAlreadyRemoved => UsersManagementError.DefaultAdminAlreadyRemoved,
                UserAuthError.Failure => UsersManagementError.Failure,
                UserAuthError.AccountSourceNotDefined => UsersManagementError.AccountSourceNotDefined,
                UserAuthError.AccountTypeNotDefined => UsersManagementError.AccountTypeNotDefined,
                UserAuthError.AccountSourceChangedNotAllowed => UsersManagementError.AccountSourceChangedNotAllowed,
                UserAuthError.AccountTypeChangedNotAllowed => UsersManagementError.AccountTypeChangedNotAllowed,
                UserAuthError.OneAdminRequired => UsersManagementError.OneAdminRequired,
                _ => UsersManagementError.Failure,
            };
            return usersManagementError;
        }
        /// <summary>
        /// Maps LDAP store errors one to one by name; any value not listed falls back to Failure.
        /// </summary>
        private static UsersManagementError ConvertError(LdapError ldapError)
        {
            UsersManagementError usersManagementError = ldapError switch
            {
                LdapError.None => UsersManagementError.None,
                LdapError.Failure => UsersManagementError.Failure,
                LdapError.ServerNotFound => UsersManagementError.ServerNotFound,
                LdapError.ServerConnectionError => UsersManagementError.ServerConnectionError,
                LdapError.ServerBindingError => UsersManagementError.ServerBindingError,
                LdapError.AccountNameNotExpectedFormat => UsersManagementError.AccountNameNotExpectedFormat,
                LdapError.InvalidDomainName => UsersManagementError.InvalidDomainName,
                LdapError.NullConnection => UsersManagementError.NullConnection,
                LdapError.ConnectionTokenNotFound => UsersManagementError.ConnectionTokenNotFound,
                LdapError.ExpiredConnection => UsersManagementError.ExpiredConnection,
                LdapError.CertificateValidationFailed => UsersManagementError.CertificateValidationFailed,
                _ => UsersManagementError.Failure,
            };
            return usersManagementError;
        }

        /// <summary>
        /// Checks run in a fixed order and return the first failure: null first name, null last
        /// name, outer whitespace on either, then length. For example, " Ann" gives
        /// FirstNameWhiteSpace, "A" gives FirstNameTooShort, and a 51-character first name gives
        /// FirstNameTooLong.
        /// </summary>
        private static UsersManagementError ValidateLocalUserFirstAndLastNames(string firstName, string lastName)
        {
            if (firstName is null)
            {
                return UsersManagementError.FirstNameNull;
            }

            if (lastName is null)
            {
                return UsersManagementError.LastNameNull;
            }

            string fistNameTrimSpace = firstName.Trim();
            string lastNameTrimSpace = lastName.Trim();
            // Comparing with the trimmed copy detects leading or trailing whitespace without
            // changing the value; inner spaces, as in "Mary Ann", are accepted.
            if (fistNameTrimSpace != firstName)
            {
                return UsersManagementError.FirstNameWhiteSpace;
            }

            if (lastNameTrimSpace != lastName)
            {
                return UsersManagementError.LastNameWhiteSpace;
            }

            if (fistNameTrimSpace.Length < MinimalNameLength)
            {
                return UsersManagementError.FirstNameTooShort;
            }

            if (fistNameTrimSpace.Length > MaximumNameLength)
            {
                return UsersManagementError.FirstNameTooLong;
            }

            if (lastNameTrimSpace.Length < MinimalNameLength)
            {
                return UsersManagementError.LastNameTooShort;
            }

            if (lastNameTrimSpace.Length > MaximumNameLength)
            {
                return UsersManagementError.LastNameTooLong;
            }

            return UsersManagementError.None;
        }

        /// <summary>
        /// The credential is removed and the user logged out only after DeleteUser does not report
        /// a failure, so a failed delete leaves the login working.
        /// </summary>
        private UsersManagementError RemoveAccount(string accountId)
        {
            if (string.IsNullOrWhiteSpace(accountId))
            {
                return UsersManagementError.UsernameEmpty;
            }

            UserAuthError error = users.DeleteUser(accountId);
            if (error.IsFailure())
            {
                return ConvertError(error);
            }

            usersValidation.Remove(accountId);
            userAuthentication.Logout(accountId, false);

            return ConvertError(error);
        }

        /// <summary>
        /// Replaces only the role on a copy of the stored record; errors from the update, such as
        /// OneAdminRequired, are converted and returned.
        /// </summary>
        private UsersManagementError ModifyRole(UserRole newRole, string accountId)
        {
            UserProfileRecord currentProfile = users.GetUserProfile(accountId);
            if (currentProfile == null)
            {
                return UsersManagementError.UsernameNotFound;
            }

            var modifiedProfileRecord = currentProfile with
            {
                Role = mapper.Map< UserAuth.Users.UserRole>(newRole),
            };
            UserAuthError error = users.UpdateUserProfile(modifiedProfileRecord);

            return ConvertError(error);
        }

        /// <summary>
        /// Re-raises users-manager changes. Local records become UserProfile; every other source
        /// becomes LdapAccountProfile.
        /// </summary>
        private void UsersChangedHandler(object sender, UserEditionEventArgs args)
        {
            object profile;
            if (args.UserProfile.Source == AccountSource.Local)
            {
                profile = new UserProfile(args.UserProfile.FirstName, args.UserProfile.LastName, mapper.Map<UserRole>(args.UserProfile.Role), args.UserProfile.UserId);
            }
            else
            {
                profile = new LdapAccountProfile(args.UserProfile.UserId, mapper.Map<LdapAccountType>(args.UserProfile.Type),
                    args.UserProfile.FirstName, args.UserProfile.LastName, mapper.Map<UserRole>(args.UserProfile.Role));
            }

            var wrappedProfile = new UserProfileWrapper
            {
                UserProfileRecord = args.UserProfile,
            };

            // Add and Replace both appear to subscribers as Create, Update stays Update, and any
            // other operation raises no event. The internal event is always raised before the
            // public one.
            switch (args.Operation)
            {
                case UserOperation.Add:
                case UserOperation.Replace:
                    InternalDataChanged?.Invoke(this, new EventArgs<(DataOperation, object)>((DataOperation.Create, wrappedProfile)));
                    PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation, object)>((DataOperation.Create, profile)));
                    break;
                case UserOperation.Update:
                    InternalDataChanged?.Invoke(this, new EventArgs<(DataOperation, object)>((DataOperation.Update, wrappedProfile)));
                    PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation, object)>((DataOperation.Update, profile)));
                    break;
            }
        }

        /// <summary>
        /// Validates a new local user in the order username length, password, role, then names. A
        /// null or empty username skips the length checks here.
        /// </summary>
        private UsersManagementError ValidateLocalUser(NewUser newLocalUserProfile)
        {
            if (!string.IsNullOrEmpty(newLocalUserProfile.Username))
            {
                if (newLocalUserProfile.Username.Length < MinimalNameLength)
                {
                    return UsersManagementError.UsernameTooShort;
                }

                if (newLocalUserProfile.Username.Length > MaximumNameLength)
                {
                    return UsersManagementError.UsernameTooLong;
                }
            }

            // A blank password is rejected before the conformance call, and both cases report
            // PasswordNotConform.
            if (string.IsNullOrWhiteSpace(newLocalUserProfile.Password)
                || !usersValidation.DoesPasswordConformToLocalRules(newLocalUserProfile.Password))
            {
                return UsersManagementError.PasswordNotConform;
            }

            // Rejects role values cast from numbers outside the UserRole members.
            if (!Enum.IsDefined(newLocalUserProfile.Role))
            {
                return UsersManagementError.RoleNotDefined;
            }

            return ValidateLocalUserFirstAndLastNames(newLocalUserProfile.FirstName, newLocalUserProfile.LastName);
        }

        /// <summary>
        /// Forwards a token revocation: internal subscribers get the revocation value as raised,
        /// public subscribers get it mapped to AccessTokenRevocation. Both are raised as Update,
        /// internal first.
        /// </summary>
        private void UserTokenRevokedHandler(object sender, UserTokenRevocationEventArgs args)
        {
            var data = new RevokedAccessToken
            {
                AccessToken = args.AccessToken,
                RevocationCause = mapper.Map<AccessTokenRevocation>(args.Revocation),
            };

            var wrappedData = new UserTokenRevocationWrapper
            {
                AccessToken = args.AccessToken,
                RevocationCause = args.Revocation,
            };

            InternalDataChanged?.Invoke(this, new EventArgs<(DataOperation, object)>((DataOperation.Update, wrappedData)));
            PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation, object)>((DataOperation.Update, data)));
        }

        /// <summary>
        /// Returns logged-in users connected through the group with the given role who have no
        /// other registered LDAP account with that role among their groups. Because it runs after
        /// DeleteUser, the removed group is no longer in the account list. For example, a user in
        /// admin groups A and B keeps the session when A is removed (count 1), while a user in A
        /// only is returned (count 0).
        /// </summary>
        private List<string> FindUsersConnectedThroughGroupAccount(string groupAccountName, UserRole role)
        {
            List<LoggedInUserProfile> userProfiles = userAuthentication.FindUsersProfilesConnectedThroughGroupAccount(groupAccountName, role);

            var ldapAccoutIds = GetLdapAccountList()?.Where(x => x.Role.Equals(role)).Select(x => x.AccountId).ToList();
            // A profile with null UserGroups counts as 0 and is returned; if the token manager
            // returns null, the method returns null, which the caller replaces with an empty
            // sequence.
            List<string> groupCandidatesToRemove = userProfiles?.Select(profile =>
                    new { profile.UserId, Count = profile.UserGroups?.Count(kvp => ldapAccoutIds?.Contains(kvp.Key) ?? false) ?? 0 })
                .Where(profileCount => profileCount.Count < 1).Select(profileCount => profileCount.UserId).ToList();

            return groupCandidatesToRemove;
        }
    }
}
