using UserAuth.Users;

namespace UserAuth.Authentication;

/// <summary>
/// Hashed password of one account, kept in the encrypted store.
/// </summary>
public record UserAuthenticationData
{
    public string HashedPassword { get; init; } = string.Empty;

    public DateTimeOffset Expiration { get; init; }

    public string AdditionalData { get; init; } = string.Empty;

    public AccountSource Source { get; init; }
}
