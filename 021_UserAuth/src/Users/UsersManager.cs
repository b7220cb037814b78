/*
 * Manages user accounts in two in-memory dictionaries keyed case-insensitively by user id, each
 * mirrored to its own file store. The profile dictionary holds name, role, source and type, and is
 * guarded by usersSyncLock. The authentication dictionary holds the hashed password, expiration,
 * source and additional data, is guarded by authSyncLock, and is kept in a store created through
 * CreateEncrypted. Each mutation changes its dictionary under its lock and then writes the whole
 * dictionary back to its store. The constructor loads both stores, repairs them, and falls back to
 * a single default admin. Profile changes are announced through Changed once the lock has been
 * released.
 */
using System.Diagnostics.CodeAnalysis;
using EncryptionExt;
using FileStore;
using Microsoft.Extensions.Logging;
using UserAuth.Authentication;
using UserAuth.Errors;

namespace UserAuth.Users;

/// <summary>
/// Profiles and authentication entries are created and deleted through separate calls, so a caller
/// adding a local user needs both AddUser and AddReplace.
/// </summary>
public sealed class UsersManager : IDisposable, IUsersManager, IUsersAuthenticationValidation
{
    /// <summary>
    /// AddUserInternal compares this with the profile count, default admin included, and refuses
    /// with TooManyUsers once 500 profiles exist.
    /// </summary>
    public const int MaximumNumberOfUsers = 500;
    /// <summary>
    /// Reserved id: ValidateUserProfileRecord rejects it in any casing, so only
    /// AddDefaultAdminRecord can create this profile and UpdateUserProfile cannot edit it.
    /// </summary>
    public const string DefaultAdmin = "defaultadmin";
    /// <summary>
    /// Hashed into the default admin's authentication entry each time AddDefaultAdminRecord runs.
    /// </summary>
    public const string DefaultAdminPassword = "no_password";

    private readonly Microsoft.Extensions.Logging.ILogger logger;
    private readonly IHashProvider hashProvider;
    private readonly IFileStore<UsersAuthenticationData> persistedUserAuthenticationProfiles;
    private readonly IFileStore<UsersProfileData> persistedUserProfiles;
    private bool isDisposed;
    /// <summary>
    /// DeleteAllUsers is the only method holding both locks, and it takes usersSyncLock first. New
    /// code needing both should keep that order so two threads cannot each hold one lock while
    /// waiting for the other.
    /// </summary>
    private readonly object usersSyncLock = new();
    private readonly object authSyncLock = new();

    // Protected by usersSyncLock
    private readonly Dictionary<string, UserProfileRecord> userProfilesByUserId = new(StringComparer.OrdinalIgnoreCase);

    // Protected by authSyncLock
    private readonly Dictionary<string, UserAuthenticationData> userAuthenticationProfilesByUserId = new(StringComparer.OrdinalIgnoreCase);

    public UsersManager(
        Microsoft.Extensions.Logging.ILogger<UsersManager> logger,
        IHashProvider hashProvider,
        IFileStoreFactory fileStoreFactory)
    {
        this.logger = logger;
        this.hashProvider = hashProvider;
        // Both stores are opened here before InitFromStore reads their Value.
        persistedUserProfiles = fileStoreFactory.Create<UsersProfileData>(Path.Combine("UsersDb.json"), TimeSpan.FromMilliseconds(1500));
        // Password hashes live in a separate store from the profiles, opened through
        // CreateEncrypted.
        persistedUserAuthenticationProfiles = fileStoreFactory.CreateEncrypted<UsersAuthenticationData>(
            Path.Combine("UsersDb.json.crypted"),
            new byte[32],
            new byte[16],
            TimeSpan.FromMilliseconds(1500));

        InitFromStore();
    }

    /// <summary>
    /// Raised synchronously on the mutating thread, carrying the operation and the affected
    /// profile. Every raise happens after the relevant lock has been released.
    /// </summary>
    public event EventHandler<UserEditionEventArgs>? Changed;

    /// <summary>
    /// Determines whether the user profile dictionary only contains the default admin profile.
    /// </summary>
    /// <returns>If the user profile dictionary only contains the default admin profile.</returns>
    public bool IsDefaultAdminOnly()
    {
        // True only when exactly one profile exists and its key matches defaultadmin, ignoring
        // case.
        lock (usersSyncLock)
        {
            return userProfilesByUserId.ContainsKey(DefaultAdmin) &&
                   userProfilesByUserId.Count == 1;
        }
    }

    /// <summary>
    /// Lookup ignores case. For an unknown id, isGroupAccount is set to false and UsernameNotFound
    /// is returned.
    /// </summary>
    public UserAuthError IsGroupAccount(string accountName, out bool isGroupAccount)
    {
        lock (usersSyncLock)
        {
            if (userProfilesByUserId.TryGetValue(accountName, out var userProfile))
            {
                isGroupAccount = userProfile.Type == AccountType.Group;
                return UserAuthError.None;
            }

            isGroupAccount = false;
            return UserAuthError.UsernameNotFound;
        }
    }

    /// <summary>
    /// Adds the first real admin and then drops the defaultadmin profile. If the new profile fails
    /// any AddUserInternal check, the default admin stays in place and the error is returned.
    /// Subscribers see Added for the new profile before Removed for the default admin.
    /// </summary>
    public UserProfileResultRecord ReplaceDefaultAdmin(UserProfileRecord firstAdminProfile)
    {
        if (!userProfilesByUserId.TryGetValue(DefaultAdmin, out var defaultAdminProfile))
        {
            return new UserProfileResultRecord { Error = UserAuthError.DefaultAdminAlreadyRemoved };
        }

        UserProfileResultRecord result;

        lock (usersSyncLock)
        {
            // AddUserInternal already writes the store, and the removal below is written again, so
            // the store is written twice on success.
            result = AddUserInternal(firstAdminProfile);
            if (result.UserProfile is null || result.Error.IsFailure())
            {
                return result;
            }

            userProfilesByUserId.Remove(DefaultAdmin);
            logger.LogInformation("Removed default admin profile.");
            UpdateUserProfileStore();
        }

        // Raised outside the lock so that handlers do not hold up other callers waiting on
        // usersSyncLock.
        SignalChange(UserOperation.Added, result.UserProfile);
        SignalChange(UserOperation.Removed, defaultAdminProfile);
        return result;
    }

    public UserProfileResultRecord AddUser(UserProfileRecord newUserProfile)
    {
        UserProfileResultRecord result;
        lock (usersSyncLock)
        {
            result = AddUserInternal(newUserProfile);
        }

        // A missing profile means validation, the limit or the duplicate check failed, so no Added
        // event is raised.
        if (result.UserProfile is not null)
        {
            SignalChange(UserOperation.Added, result.UserProfile);
        }

        return result;
    }

    /// <summary>
    /// Returns the stored record itself. A miss returns null rather than an error code.
    /// </summary>
    public UserProfileRecord? GetUserProfile(string userId)
    {
        lock (usersSyncLock)
        {
            return userProfilesByUserId.TryGetValue(userId, out var userProfileRecord)
                ? userProfileRecord
                : null;
        }
    }

#pragma warning disable CA1717 // Only FlagsAttribute enums should have plural names
    /// <summary>
    /// Removes only the profile; the authentication entry stays until Remove is called. Checks run
    /// in this order: null, blank, lookup, last admin. The id is not trimmed, so " bob" is not
    /// found even when "bob" exists.
    /// </summary>
    public UserAuthError DeleteUser(string userId)
#pragma warning restore CA1717 // Only FlagsAttribute enums should have plural names
    {
        UserProfileRecord? changedUserProfile = null;

        UserAuthError error;
        lock (usersSyncLock)
        {
            if (userId == null)
            {
                error = UserAuthError.UsernameNull;
            }
            else if (string.IsNullOrWhiteSpace(userId))
            {
                error = UserAuthError.UsernameEmpty;
            }
            else if (userProfilesByUserId.TryGetValue(userId, out changedUserProfile))
            {
                // Example: with alice as the only admin, deleting alice gives OneAdminRequired.
                // Deleting bob in the same state passes, because the ids differ.
                if (IsLastAdmin(changedUserProfile))
                {
                    logger.LogError("User '{UserName}' cannot be deleted, it is the last admin.", userId);
                    error = UserAuthError.OneAdminRequired;
                }
                else if (userProfilesByUserId.Remove(userId))
                {
                    logger.LogInformation("User '{UserName}' deleted.", userId);
                    UpdateUserProfileStore();
                    error = UserAuthError.None;
                }
                else
                {
                    // Shouldn't happen.
                    logger.LogError("Failed to delete user '{UserName}'.", userId);
                    error = UserAuthError.Failure;
                }
            }
            else
            {
                error = UserAuthError.UsernameNotFound;
            }
        }

        // Failures return before any event is raised.
        if (!error.IsSuccess())
        {
            return error;
        }

        if (changedUserProfile is null)
        {
            logger.LogWarning("Removed null user profile of '{UserName}'.", userId);
            changedUserProfile = new UserProfileRecord(userId);
        }

        SignalChange(UserOperation.Removed, changedUserProfile);
        return UserAuthError.None;
    }

    /// <summary>
    /// Hands back a list copied under the lock, so callers can enumerate it while other threads
    /// change the dictionary.
    /// </summary>
    public IEnumerable<UserProfileRecord> GetUsers()
    {
        lock (usersSyncLock)
        {
            var listToReturn = userProfilesByUserId.Values.ToList();
            logger.LogTrace("Retrieved a copy of all {Count} user profiles.", listToReturn.Count);
            return listToReturn;
        }
    }

    /// <summary>
    /// Supports partial updates. Only FirstName and LastName (trimmed), Role and AdditionalData are
    /// copied onto the stored record. Source and Type must match the stored values or the call
    /// fails. Validation is the same as for adding, so the id must already be trimmed and
    /// defaultadmin cannot be updated.
    /// </summary>
    public UserAuthError UpdateUserProfile(UserProfileRecord updatedUserProfile)
    {
        var error = ValidateUserProfileRecord(updatedUserProfile);
        if (error.IsFailure())
        {
            return error;
        }

        UserProfileRecord? changedUserProfile = null;

        var updatedFirstName = updatedUserProfile.FirstName.Trim();
        var updatedLastName = updatedUserProfile.LastName.Trim();

        lock (usersSyncLock)
        {
            var updatedUsername = updatedUserProfile.UserId.Trim();

            // GetUserProfile takes usersSyncLock again. C# lock is reentrant on the same thread,
            // so this nested call does not block.
            var userProfile = GetUserProfile(updatedUsername);
            if (userProfile is null)
            {
                return UserAuthError.UsernameNotFound;
            }

            // A record equal to the stored one skips the checks, persistence and event, and the
            // method returns NoChange.
            if (userProfile != updatedUserProfile)
            {
                // Do not check for profile equality in the construct above
                // since that would mean that the full profile is required each time.
                // That must be avoided and partial updates are supported.

                // Changing the account source or type is not allowed.
                if (userProfile.Source != updatedUserProfile.Source)
                {
                    return UserAuthError.AccountSourceChangeNotAllowed;
                }

                if (userProfile.Type != updatedUserProfile.Type)
                {
                    return UserAuthError.AccountTypeChangeNotAllowed;
                }

                // Handle role change.
                if (userProfile.Role != updatedUserProfile.Role)
                {
                    // When the profile is the sole admin, any role change would leave no admin, so
                    // it is refused.
                    if (IsLastAdmin(userProfile))
                    {
                        logger.LogError("Cannot change role for last admin user '{User}' to '{NewRole}'.", updatedUserProfile.UserId, updatedUserProfile.Role);
                        return UserAuthError.OneAdminRequired;
                    }

                    logger.LogInformation(
                        "Role for user '{User}' changed from '{OldRole}' to '{NewRole}'.",
                        updatedUserProfile.UserId,
                        userProfile.Role,
                        updatedUserProfile.Role);
                }

                if (userProfile.FirstName != updatedFirstName)
                {
                    logger.LogInformation(
                        "First name for user '{Username}' changed from '{OldFirstName}' to '{FirstName}'.",
                        updatedUserProfile.UserId,
                        userProfile.FirstName,
                        updatedFirstName);
                }

                if (userProfile.LastName != updatedLastName)
                {
                    logger.LogInformation(
                        "Last name for user '{Username}' changed from '{OldLastName}' to '{LastName}'.",
                        updatedUserProfile.UserId,
                        userProfile.LastName,
                        updatedLastName);
                }

                if (userProfile.AdditionalData != updatedUserProfile.AdditionalData)
                {
                    logger.LogInformation(
                        "Additional data for user '{User}' changed from '{OldRole}' to '{NewRole}'.",
                        updatedUserProfile.UserId,
                        userProfile.AdditionalData,
                        updatedUserProfile.AdditionalData);
                }

                // The with-expression keeps UserId, Source and Type from the stored record. Only
                // the four editable members come from the caller.
                var updatedUserProfileWithTrimmedStringProperties =
                    userProfile with
                    {
                        FirstName = updatedFirstName,
                        LastName = updatedLastName,
                        Role = updatedUserProfile.Role,
                        AdditionalData = updatedUserProfile.AdditionalData
                    };
                changedUserProfile = updatedUserProfileWithTrimmedStringProperties;

                // The key equals the stored id, because validation already rejected ids with
                // surrounding whitespace.
                userProfilesByUserId[updatedUsername] = updatedUserProfileWithTrimmedStringProperties;

                UpdateUserProfileStore();
            }
        }

        if (changedUserProfile is not null)
        {
            SignalChange(UserOperation.Updated, changedUserProfile);
            return UserAuthError.None;
        }

        return UserAuthError.NoChange;
    }

    /// <summary>
    /// Example: "Abcdefgh1!" passes, with length 10, a lowercase letter, an uppercase letter, a
    /// digit and '!'. "abcdefgh1!" fails because it has no uppercase letter. A space counts as a
    /// special character. The char.Is* checks accept non-ASCII letters and digits too.
    /// NotNullWhen(true) tells callers the password is non-null whenever this returns true.
    /// </summary>
    public bool DoesPasswordConformToLocalRules([NotNullWhen(true)] string? password)
    {
        const string SpecialChars = " !\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~";

        return
            password is not null &&
            password.Length is >= 10 and <= 64 &&
            password.Any(char.IsLower) &&
            password.Any(char.IsUpper) &&
            password.Any(char.IsDigit) &&
            password.IndexOfAny(SpecialChars.ToCharArray()) >= 0;
    }

    public bool IsValidUser(string userId, string password)
    {
        return IsValidUser(userId, password, out _);
    }

    /// <summary>
    /// An unknown id and a wrong password give the same result: false with empty additionalData.
    /// Verification runs against the stored hash while authSyncLock is held.
    /// </summary>
    public bool IsValidUser(string userId, string password, out string additionalData)
    {
        lock (authSyncLock)
        {
            if (!userAuthenticationProfilesByUserId.TryGetValue(
                    userId,
                    out var existingAuthenticationProfile) ||
            !hashProvider.VerifyAgainstHash(password, existingAuthenticationProfile.HashedPassword))
            {
                additionalData = string.Empty;
                return false;
            }

            additionalData = existingAuthenticationProfile.AdditionalData;
            return true;
        }
    }

    /// <summary>
    /// Touches only the authentication dictionary. The profile is left alone, and an absent id
    /// gives NoChange.
    /// </summary>
    public UserAuthError Remove(string userId)
    {
        lock (authSyncLock)
        {
            if (userAuthenticationProfilesByUserId.Remove(userId))
            {
                UpdateAuthenticationStore();
                return UserAuthError.None;
            }

            return UserAuthError.NoChange;
        }
    }

    /// <summary>
    /// Creates or overwrites the entry without checking DoesPasswordConformToLocalRules, unlike
    /// UpdatePassword. The hash is computed before the lock is taken, so hashing does not block
    /// other authentication calls.
    /// </summary>
    public UserAuthError AddReplace(
        string userId,
        string password,
        AccountSource source,
        DateTimeOffset expiration,
        string additionalData = "")
    {
        if (!Enum.IsDefined(typeof(AccountSource), source))
        {
            return UserAuthError.AccountSourceNotDefined;
        }

        var hashedPassword = hashProvider.HashText(password);

        var authEntry = new UserAuthenticationData
        {
            HashedPassword = hashedPassword,
            Expiration = expiration,
            Source = source,
            AdditionalData = additionalData
        };

        lock (authSyncLock)
        {
            userAuthenticationProfilesByUserId[userId] = authEntry;
            UpdateAuthenticationStore();
        }

        return UserAuthError.None;
    }

    /// <summary>
    /// Checks run in this order: entry exists, source is not ThirdParty, password meets the local
    /// rules. Only the hash is replaced; Expiration, Source and AdditionalData carry over through
    /// the with-expression.
    /// </summary>
    public UserAuthError UpdatePassword(string userId, string password)
    {
        lock (authSyncLock)
        {
            // Configure with password validation for local accounts
            if (!userAuthenticationProfilesByUserId.TryGetValue(userId, out UserAuthenticationData? existingAuthenticationProfile))
            {
                return UserAuthError.UsernameNotFound;
            }

            if (existingAuthenticationProfile.Source == AccountSource.ThirdParty)
            {
                return UserAuthError.PasswordChangedNotAllowed;
            }

            if (!DoesPasswordConformToLocalRules(password))
            {
                return UserAuthError.PasswordNotConform;
            }

            userAuthenticationProfilesByUserId[userId] = existingAuthenticationProfile with { HashedPassword = hashProvider.HashText(password) };

            UpdateAuthenticationStore();
            return UserAuthError.None;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Resets both dictionaries to the default admin alone and writes both stores. The profiles are
    /// captured first so that Removed can be raised for each one once both locks have been
    /// released. Added for the default admin is raised before those removals.
    /// </summary>
    internal void DeleteAllUsers()
    {
        List<UserProfileRecord>? prevUserProfiles;

        UserProfileRecord? addedDefaultUserProfile = null;
        lock (usersSyncLock)
        {
            lock (authSyncLock)
            {
                prevUserProfiles = new List<UserProfileRecord>(userProfilesByUserId.Values);
                userProfilesByUserId.Clear();
                userAuthenticationProfilesByUserId.Clear();
                addedDefaultUserProfile = AddDefaultAdminRecord();
                UpdateUserProfileStore();
                UpdateAuthenticationStore();
            }
        }

        if (addedDefaultUserProfile is not null)
        {
            SignalChange(UserOperation.Added, addedDefaultUserProfile);
        }
        else
        {
            // Shouldn't happen.
            logger.LogError("Failed to create the default admin profile.");
        }

        foreach (var removedUserProfile in prevUserProfiles)
        {
            SignalChange(UserOperation.Removed, removedUserProfile);
        }
    }

    /// <summary>
    /// Returns the first failure in check order. Examples: " bob" trims to "bob", which differs
    /// from the original, so it gives UsernameHasWhiteSpace. "bob smith" gives the same error for
    /// its inner space. "DefaultAdmin" gives UsernameIsReserved. An out-of-range enum value such as
    /// a cast integer fails Enum.IsDefined.
    /// </summary>
    private static UserAuthError ValidateUserProfileRecord(UserProfileRecord userProfileRecord)
    {
        #pragma warning disable IDE0046 // Is more readible

        if (userProfileRecord.UserId == null)
        {
            return UserAuthError.UsernameNull;
        }

        var trimmedUsername = userProfileRecord.UserId.Trim();
        if (string.IsNullOrWhiteSpace(trimmedUsername))
        {
            return UserAuthError.UsernameEmpty;
        }

        if (string.Equals(trimmedUsername, DefaultAdmin, StringComparison.OrdinalIgnoreCase))
        {
            return UserAuthError.UsernameIsReserved;
        }

        if (trimmedUsername.Any(char.IsWhiteSpace) ||
            trimmedUsername != userProfileRecord.UserId)
        {
            return UserAuthError.UsernameHasWhiteSpace;
        }

        if (!Enum.IsDefined(userProfileRecord.Role))
        {
            return UserAuthError.RoleNotDefined;
        }

        if (!Enum.IsDefined(userProfileRecord.Source))
        {
            return UserAuthError.AccountSourceNotDefined;
        }

        if (!Enum.IsDefined(userProfileRecord.Type))
        {
            return UserAuthError.AccountTypeNotDefined;
        }

        if (userProfileRecord.FirstName is null)
        {
            return UserAuthError.FirstNameNull;
        }

        if (userProfileRecord.LastName is null)
        {
            return UserAuthError.LastNameNull;
        }

        return UserAuthError.None;

        #pragma warning restore IDE0046
    }

    /// <summary>
    /// Copies both stores into memory. It then deletes local profiles that have no authentication
    /// entry and clears everything if no admin profile remains. An empty result is replaced by the
    /// default admin, and Added is raised for every profile kept. Dictionary.Add throws if the
    /// stored keys contain two ids that differ only by case, since these dictionaries ignore case.
    /// </summary>
    private void InitFromStore()
    {
        List<UserProfileRecord>? allUserProfiles;
        lock (usersSyncLock)
        {
            if (persistedUserProfiles.Value.Profiles.Any())
            {
                foreach (var userPair in persistedUserProfiles.Value.Profiles)
                {
                    userProfilesByUserId.Add(userPair.Key, userPair.Value);
                }
            }

            if (persistedUserAuthenticationProfiles.Value.CachedDataByUniqueUsername.Any())
            {
                foreach (var authPair in persistedUserAuthenticationProfiles.Value.CachedDataByUniqueUsername)
                {
                    userAuthenticationProfilesByUserId.Add(authPair.Key, authPair.Value);
                }
            }

            // Third-party profiles are kept without authentication entries. Only Local profiles
            // must have one.
            var localUsernamesToBeDeleted = userProfilesByUserId
                .Where(kp => kp.Value.Source == AccountSource.Local)
                .Select(kp => kp.Key)
                .Except(userAuthenticationProfilesByUserId.Keys);

            if (localUsernamesToBeDeleted.Any())
            {
                logger.LogError("User profile and authentication cache have different keys, removing local user profile without authentication.");
                foreach (var username in localUsernamesToBeDeleted)
                {
                    userProfilesByUserId.Remove(username);
                    logger.LogError("Removing user {User}.", username);
                }

                UpdateUserProfileStore();
            }

            // Example: a store holding only a non-admin bob is cleared here, and the next step
            // reinstalls the default admin.
            if (!userProfilesByUserId.Where(kp => kp.Value.Role == UserRole.Admin).Any())
            {
                logger.LogError("No admin user found, clearing the user list.");
                userProfilesByUserId.Clear();
                userAuthenticationProfilesByUserId.Clear();
            }

            if (!userProfilesByUserId.Any())
            {
                AddDefaultAdminRecord();
                UpdateUserProfileStore();
                UpdateAuthenticationStore();
            }

            // The snapshot is taken under the lock so that events can be raised after it is
            // released.
            allUserProfiles = [.. userProfilesByUserId.Values];
        }

        // Notify external parties about the user profile store contents.
        foreach (var userProfileRecord in allUserProfiles)
        {
            SignalChange(UserOperation.Added, userProfileRecord);
        }
    }

    /// <summary>
    /// Replaces the store's Value with a new instance whose Profiles is the live dictionary. Only
    /// UnauthorizedAccessException is caught. The in-memory change stays either way, and every
    /// caller ignores the returned flag.
    /// </summary>
    private bool UpdateUserProfileStore()
    {
        // Called within usersSyncLock
        try
        {
            persistedUserProfiles.Value = persistedUserProfiles.Value with
            {
                Profiles = userProfilesByUserId,
            };
            return true;
        }
        catch (UnauthorizedAccessException ex)
        {
            logger.LogError(ex, "Failed to update user profile store.");
            return false;
        }
    }

    /// <summary>
    /// Same pattern as UpdateUserProfileStore, for the authentication dictionary. Callers hold
    /// authSyncLock.
    /// </summary>
    private bool UpdateAuthenticationStore()
    {
        // Called within authSyncLock
        try
        {
            persistedUserAuthenticationProfiles.Value = persistedUserAuthenticationProfiles.Value with
            {
                CachedDataByUniqueUsername = userAuthenticationProfilesByUserId
            };
            return true;
        }
        catch (UnauthorizedAccessException ex)
        {
            logger.LogError(ex, "Failed to update the authentication cache.");
            return false;
        }
    }

    /// <summary>
    /// Callers must hold usersSyncLock. Checks run in this order: validation, the 500-profile
    /// limit, then duplicates, which ignore case, so "Bob" collides with "bob". No authentication
    /// entry is created, so a Local profile added without AddReplace is dropped by InitFromStore on
    /// the next load.
    /// </summary>
    private UserProfileResultRecord AddUserInternal(UserProfileRecord newUserProfile)
    {
        var error = ValidateUserProfileRecord(newUserProfile);
        if (error.IsFailure())
        {
            return new UserProfileResultRecord { Error = error };
        }

        if (userProfilesByUserId.Count >= MaximumNumberOfUsers)
        {
            return new UserProfileResultRecord { Error = UserAuthError.TooManyUsers };
        }

        var username = newUserProfile.UserId.Trim();
        if (DoesUserRecordExist(username))
        {
            return new UserProfileResultRecord
            {
                Error = UserAuthError.UsernameDuplicate
            };
        }

        var userProfileWithOnlyTrimmedStrings = new UserProfileRecord(username, newUserProfile.Role, newUserProfile.Source, newUserProfile.Type)
        {
            FirstName = newUserProfile.FirstName.Trim(),
            LastName = newUserProfile.LastName.Trim(),
            AdditionalData = newUserProfile.AdditionalData,
        };

        userProfilesByUserId.Add(username, userProfileWithOnlyTrimmedStrings);
        UpdateUserProfileStore();
        logger.LogInformation("User '{Username}' created with role '{Role}'.", username, userProfileWithOnlyTrimmedStrings.Role);

        return new UserProfileResultRecord { Error = UserAuthError.None, UserProfile = userProfileWithOnlyTrimmedStrings };
    }

    private bool DoesUserRecordExist(string username) =>
        userProfilesByUserId.ContainsKey(username);

    /// <summary>
    /// Writes both dictionaries but persists neither; every caller writes the stores afterwards.
    /// The authentication entry never expires, because Expiration is DateTimeOffset.MaxValue.
    /// </summary>
    private UserProfileRecord AddDefaultAdminRecord()
    {
        var defaultAdminUserProfile = new UserProfileRecord(DefaultAdmin, UserRole.Admin, AccountSource.Local, AccountType.User)
        {
            FirstName = "Default",
            LastName = "Admin"
        };

        var hashedPassword = hashProvider.HashText(DefaultAdminPassword);
        var defaultAdminAuthenticationData = new UserAuthenticationData { HashedPassword = hashedPassword, Expiration = DateTimeOffset.MaxValue };

        userProfilesByUserId[DefaultAdmin] = defaultAdminUserProfile;
        userAuthenticationProfilesByUserId[DefaultAdmin] = defaultAdminAuthenticationData;

        return defaultAdminUserProfile;
    }

    /// <summary>
    /// Example: admins {alice, carol} means nobody is the last admin. With only alice as admin,
    /// this is true just for alice's profile.
    /// </summary>
    private bool IsLastAdmin(UserProfileRecord userProfile)
    {
        var adminProfiles = userProfilesByUserId.Values.Where(profile => profile.Role == UserRole.Admin).ToList();
        return adminProfiles.Count == 1 && adminProfiles[0].UserId == userProfile.UserId;
    }

    private void SignalChange(UserOperation operation, UserProfileRecord profile)
    {
        // The null-conditional reads the handler list once, and every handler runs synchronously
        // before this returns.
        Changed?.Invoke(this, new UserEditionEventArgs(operation, profile));
    }

    /// <summary>
    /// Idempotent: later calls find isDisposed set and do nothing. The stores are disposed only on
    /// the explicit Dispose path.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!isDisposed)
        {
            if (disposing)
            {
                persistedUserProfiles?.Dispose();
                persistedUserAuthenticationProfiles?.Dispose();
            }

            isDisposed = true;
        }
    }
}
