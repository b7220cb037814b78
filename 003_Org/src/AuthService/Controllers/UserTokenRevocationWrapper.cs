/*
 * Immutable record carrying a revoked access token and its revocation cause, published under a
 * fixed public name.
 */
using SignalR.Attributes;
using UserAuth.Authentication;

namespace AuthService.Controllers;

[SignalRPublicName( "internal.auth.token.revoked" )]
public record UserTokenRevocationWrapper
{
    public required string AccessToken { get; init; }
    public required TokenRevocation RevocationCause { get; init; }
}
