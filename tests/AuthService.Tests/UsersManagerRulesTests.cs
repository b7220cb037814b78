/*
 * Builds a UsersManager directly on a file store, replaces the default admin with ann, and checks
 * the store's own refusals while ann is the only admin.
 */
using EncryptionExt;
using FileStore;
using Microsoft.Extensions.Logging.Abstractions;
using UserAuth.Errors;
using UserAuth.Users;
using Xunit;

namespace AuthService.Tests;

/// <summary>
/// Rules of the user store that the REST jobs cannot reach past the controller's own checks.
/// </summary>
public class UsersManagerRulesTests
{
    [Fact]
    public void TheLastAdminCanBeNeitherDeletedNorDemoted()
    {
        // A new temporary directory each run, so no users from earlier runs are loaded.
        var persisters = new StorePersisterFactory(NullLoggerFactory.Instance, Directory.CreateTempSubdirectory().FullName);
        using var users = new UsersManager(NullLogger<UsersManager>.Instance, new HashProviderPbkfdf2(),
            new FileStoreFactory(persisters, new StoreTimerFactory(), NullLoggerFactory.Instance));
        var admin = users.ReplaceDefaultAdmin(new UserProfileRecord("ann", UserRole.Admin, AccountSource.Local, AccountType.User)).UserProfile;

        Assert.Equal(UserAuthError.OneAdminRequired, users.DeleteUser("ann"));
        Assert.Equal(UserAuthError.OneAdminRequired, users.UpdateUserProfile(admin with { Role = UserRole.User }));
        // A different user id, so the refusal comes from the default admin already being gone and
        // not from a duplicate.
        Assert.Equal(UserAuthError.DefaultAdminAlreadyRemoved, users.ReplaceDefaultAdmin(admin with { UserId = "other" }).Error);
    }
}
