/*
 * Authenticates requests with a bearer token taken from the access_token query parameter or else
 * from the Authorization header. The token goes to the token manager, which returns a user profile
 * or null. A profile is mapped to claims that add match criteria and the user groups serialized as
 * JSON. Failures go through CreateFailure with the AuthenticationValidation number only in the
 * message text. The internal code passed is 0, so the challenge adds no code header.
 */
using System;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UserAuth.Authentication;

public class BearerAuthenticationHandler : AuthenticationHandlerBase
{
    public const string SchemeName = "Bearer";
    public const string AccessToken = "access_token";

    private readonly IUserTokenManager userAuthentication;

    public BearerAuthenticationHandler(
        IOptionsMonitor<AuthenticationSchemeOptions> options,
        ILoggerFactory logger,
        UrlEncoder encoder,
        ISystemClock clock,
        IUserTokenManager userAuthentication)
        : base(options, logger, encoder, clock)
    {
        this.userAuthentication = userAuthentication;
    }

    protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        await Task.CompletedTask.ConfigureAwait(false); // Get rid of not used warning

        AuthenticationHeaderValue authorization;

        // The query parameter takes precedence over any Authorization header and is rebuilt into a
        // Bearer value, so this path needs no scheme check.
        if (Request.Query.ContainsKey(AccessToken))
        {
            var accessToken = Request.Query[AccessToken];

            // With repeated access_token values, StringValues.ToString joins them with commas into
            // a single parameter.
            authorization = AuthenticationHeaderValue.Parse($"Bearer {accessToken}");
        }
        else
        {
            if (!Request.Headers.TryGetValue("Authorization", out var authorizationValues))
            {
                return CreateFailure($"{(int)AuthenticationValidation.MISSING_AUTHORIZATION_HEADER}: Missing Authorization Header", false, 0);
            }

            authorization = AuthenticationHeaderValue.Parse(authorizationValues);

            // Only a header naming another scheme yields NoResult; a missing header above is a
            // failure.
            if (!authorization.Scheme.Equals(SchemeName, StringComparison.OrdinalIgnoreCase))
            {
                // The authentication header is not meant for Bearer, exit with no result
                return AuthenticateResult.NoResult();
            }
        }
        
        if (authorization.Parameter == null)
        {
            return CreateFailure($"{(int)AuthenticationValidation.INVALID_AUTHORIZATION_HEADER_BEARER}: Invalid Authorization Header (parameter)", false, 0);
        }

        // A null profile from the token manager is the only way a token is rejected here, reported
        // as an invalid token.
        var profile = userAuthentication.GetUserProfileFromToken(authorization.Parameter);

        if (profile == null)
        {
            return CreateFailure($"{(int)AuthenticationValidation.INVALID_JWT_TOKEN_RECEIVED}: Invalid token", false, 0);
        }

        var claims = new[] 
        {
            new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", profile.UserId),
            new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", profile.UserId),
            new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/givenname", profile.FirstName),
            new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/surname", profile.LastName),
            new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", $"{profile.Role}"),    
            new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationmethod", profile.LoginType),
            new Claim("MatchCriteria", profile.MatchCriteria),
            new Claim("UserGroups", JsonSerializer.Serialize(profile.UserGroups))
        };
        
        var identity = new ClaimsIdentity(claims, Scheme.Name);
        var principal = new ClaimsPrincipal(identity);
        var ticket = new AuthenticationTicket(principal, Scheme.Name);

        return AuthenticateResult.Success(ticket);
    }
}
