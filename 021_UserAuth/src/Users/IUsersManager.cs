/*
 * Declares the user profile store: adding, reading, updating and deleting profiles, replacing the
 * default admin, telling group accounts apart, and the Changed event that reports these edits.
 */
using UserAuth.Errors;

namespace UserAuth.Users;

/// <summary>
/// Store of the user profiles (local and LDAP accounts).
/// </summary>
public interface IUsersManager
{
    event EventHandler<UserEditionEventArgs>? Changed;

    bool IsDefaultAdminOnly();

    UserAuthError IsGroupAccount(string accountName, out bool isGroupAccount);

    UserProfileResultRecord ReplaceDefaultAdmin(UserProfileRecord firstAdminProfile);

    UserProfileResultRecord AddUser(UserProfileRecord newUserProfile);

    UserProfileRecord? GetUserProfile(string userId);

    UserAuthError DeleteUser(string userId);

    IEnumerable<UserProfileRecord> GetUsers();

    UserAuthError UpdateUserProfile(UserProfileRecord updatedUserProfile);
}
