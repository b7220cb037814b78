using UserAuth.Users;

namespace UserAuth.Authentication;

/// <summary>
/// Where a login comes from: LOCAL for the device's own screen (loopback), REMOTE otherwise.
/// </summary>
public enum LoginOrigin
{
    LOCAL,
    REMOTE,
}

/// <summary>
/// Profile of an authenticated user, kept with each access token.
/// </summary>
public record LoggedInUserProfile
{
    public string UserId { get; init; } = string.Empty;

    public string FirstName { get; init; } = string.Empty;

    public string LastName { get; init; } = string.Empty;

    public UserRole Role { get; init; }

    /// <summary>
    /// Scheme that authenticated the user: "local" or "ldap".
    /// </summary>
    public string LoginType { get; init; } = string.Empty;

    public LoginOrigin LoginOrigin { get; init; }

    /// <summary>
    /// LDAP account (user or group) through which the user was matched.
    /// </summary>
    public string MatchCriteria { get; init; } = string.Empty;

    /// <summary>
    /// LDAP group accounts of the user with the role each gives.
    /// </summary>
    public Dictionary<string, string> UserGroups { get; init; } = new();
}
