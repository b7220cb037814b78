/*
 * Issues access tokens and keeps each one with the profile it was issued for in a single
 * dictionary guarded by one lock. Every read first drops expired tokens, so an expired token is
 * never resolved and its expiry is reported at the next read. Logout and expiry both go through
 * Revoke, which removes the matches under the lock and raises UserTokenRevoked only after
 * releasing it, so event handlers run without holding the lock.
 */
using System.Security.Cryptography;
using Microsoft.Extensions.Logging;

namespace UserAuth.Authentication;

/// <summary>
/// Keeps the access tokens in memory: random 32-byte tokens valid for one hour, revoked on logout,
/// on account removal and when found expired.
/// </summary>
public sealed class UserTokenManager : IUserTokenManager
{
    public static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);

    private readonly ILogger logger;
    private readonly object syncLock = new();
    /// <summary>
    /// Tokens are matched ordinally, so a token that differs only in letter case from a stored one
    /// is not found.
    /// </summary>
    private readonly Dictionary<string, (UserToken Token, LoggedInUserProfile Profile)> tokens = new(StringComparer.Ordinal);

    public UserTokenManager(ILogger<UserTokenManager> logger)
    {
        this.logger = logger;
    }

    public event EventHandler<UserTokenRevocationEventArgs>? UserTokenRevoked;

    public UserToken Login(LoggedInUserProfile profile)
    {
        // 32 random bytes give a 64-character lower-case hex token; the expiry is one hour after
        // login.
        var token = new UserToken(Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant(),
            DateTimeOffset.UtcNow.Add(TokenLifetime));
        lock (syncLock)
        {
            tokens[token.AccessToken] = (token, profile);
        }

        logger.LogInformation("User '{UserId}' logged in ({LoginType}, {LoginOrigin}).", profile.UserId, profile.LoginType, profile.LoginOrigin);
        return token;
    }

    /// <summary>
    /// User ids match case-insensitively, so logging out "Admin" also revokes tokens held as
    /// "admin"; every token of that user goes, not only the caller's.
    /// </summary>
    public void Logout(string userId, bool userLogout) =>
        Revoke(entry => string.Equals(entry.Profile.UserId, userId, StringComparison.OrdinalIgnoreCase),
            userLogout ? TokenRevocation.Logout : TokenRevocation.AccountRemoved);

    public LoggedInUserProfile? GetUserProfileFromToken(string accessToken)
    {
        RevokeExpired();
        lock (syncLock)
        {
            return tokens.TryGetValue(accessToken, out var entry) ? entry.Profile : null;
        }
    }

    public bool AnyOsdUserConnected()
    {
        RevokeExpired();
        lock (syncLock)
        {
            return tokens.Values.Any(entry => entry.Profile.LoginOrigin == LoginOrigin.LOCAL);
        }
    }

    public List<LoggedInUserProfile> FindUsersProfilesConnectedThroughGroupAccount(string groupAccountName, Enum role)
    {
        RevokeExpired();
        lock (syncLock)
        {
            // Group names match case-insensitively, but the role must equal the stored string
            // exactly as its ToString gives it.
            return tokens.Values
                .Select(entry => entry.Profile)
                .Where(profile => profile.UserGroups.Any(group =>
                    string.Equals(group.Key, groupAccountName, StringComparison.OrdinalIgnoreCase) && group.Value == role.ToString()))
                .ToList();
        }
    }

    private void RevokeExpired()
    {
        var now = DateTimeOffset.UtcNow;
        // A token whose expiry equals the current instant already counts as expired.
        Revoke(entry => entry.Token.ExpirationTime <= now, TokenRevocation.Expired);
    }

    private void Revoke(Func<(UserToken Token, LoggedInUserProfile Profile), bool> match, TokenRevocation revocation)
    {
        List<(UserToken Token, LoggedInUserProfile Profile)> revoked;
        lock (syncLock)
        {
            // The matches are copied to a list first, because removing keys while enumerating
            // Values would throw.
            revoked = tokens.Values.Where(match).ToList();
            foreach (var entry in revoked)
            {
                tokens.Remove(entry.Token.AccessToken);
            }
        }

        // The token leaves the dictionary before its event is raised, so a handler that looks it
        // up gets null.
        foreach (var entry in revoked)
        {
            logger.LogInformation("Access token of user '{UserId}' revoked ({Revocation}).", entry.Profile.UserId, revocation);
            UserTokenRevoked?.Invoke(this, new UserTokenRevocationEventArgs(entry.Token.AccessToken, revocation));
        }
    }
}
