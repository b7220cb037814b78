namespace UserAuth.Authentication;

/// <summary>
/// Hands out access tokens to authenticated users and resolves them back to their profile.
/// </summary>
public interface IUserTokenManager
{
    event EventHandler<UserTokenRevocationEventArgs>? UserTokenRevoked;

    UserToken Login(LoggedInUserProfile profile);

    /// <summary>
    /// Revokes every token of the user: on the user's own logout (true) or because the account
    /// was removed (false).
    /// </summary>
    void Logout(string userId, bool userLogout);

    LoggedInUserProfile? GetUserProfileFromToken(string accessToken);

    bool AnyOsdUserConnected();

    /// <summary>
    /// Profiles logged in through the given LDAP group account with the given role.
    /// </summary>
    List<LoggedInUserProfile> FindUsersProfilesConnectedThroughGroupAccount(string groupAccountName, Enum role);
}
