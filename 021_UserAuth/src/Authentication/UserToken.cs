namespace UserAuth.Authentication;

/// <summary>
/// Access token handed out at login.
/// </summary>
public record UserToken(string AccessToken, DateTimeOffset ExpirationTime)
{
    public int ExpiresInSeconds() =>
        Math.Max(0, (int)(ExpirationTime - DateTimeOffset.UtcNow).TotalSeconds);
}

/// <summary>
/// Why an access token stopped being valid. Mapped by number to the public AccessTokenRevocation.
/// </summary>
public enum TokenRevocation
{
    Logout = 0,
    AccountRemoved = 1,
    Expired = 2,
}

public class UserTokenRevocationEventArgs : EventArgs
{
    public UserTokenRevocationEventArgs(string accessToken, TokenRevocation revocation)
    {
        AccessToken = accessToken;
        Revocation = revocation;
    }

    public string AccessToken { get; }

    public TokenRevocation Revocation { get; }
}
