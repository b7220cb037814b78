/*
 * Authenticates ASP.NET Core requests by delegating to the auth service: the handler copies a
 * query-string token into the Authorization header, asks the requests provider for the caller's
 * profile, and turns that profile into a claims principal for the Bearer scheme. A missing profile
 * or an HTTP failure gives a failed result rather than an exception.
 */
using System;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Text.Encodings.Web;
using Microsoft.Extensions.Primitives;
using AuthClient;

namespace AuthService.Client;

public class ExternalAuthenticationHandler : AuthenticationHandler<AuthenticationSchemeOptions>
{
    public const string SchemeName = "Bearer";
    public const string AccessToken = "access_token";

    private readonly IAuthRequestsProvider requestsProvider;

    public ExternalAuthenticationHandler(
        IOptionsMonitor<AuthenticationSchemeOptions> options,
        ILoggerFactory logger,
        UrlEncoder encoder,
        ISystemClock clock,
        IAuthRequestsProvider authRequestProvider)
        : base(options, logger, encoder, clock)
    {
        requestsProvider = authRequestProvider;
    }

    protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        // A query of ?access_token=abc becomes the header "Bearer abc"; this has to run before the
        // profile lookup, which is handed the whole request.
        if (Request.Query.TryGetValue(AccessToken, out StringValues token))
        {
            Request.Headers.Add("Authorization", $"Bearer {token}");
        }

        GenericUserProfile profile;
        try
        {
            profile = await requestsProvider.GetSelfUserProfileAsync(Request);
            if (profile == null)
            {
                return AuthenticateResult.Fail("No user logged-in.");
            }
        }
        catch (HttpRequestException exception)
        {
            // Only HttpRequestException is caught here; other exceptions from the lookup propagate
            // to the caller.
            string errorMessage = $"Failed with status: {exception.StatusCode}: {exception.Message}.";
            Logger.LogError("{Header} {Message}.", "[AUTHENTICATION]", errorMessage);
            return AuthenticateResult.Fail(errorMessage);
        }

        // UserId fills both the identifier and name claims, and the authentication-method claim
        // holds the profile type in lower case.
        ClaimsIdentity identity = new(
            claims:
            new Claim[]
            {
                new Claim(ClaimTypes.NameIdentifier, profile.UserId),
                new Claim(ClaimTypes.Name, profile.UserId),
                new Claim(ClaimTypes.Role, profile.Role.ToString()),
                new Claim(ClaimTypes.AuthenticationMethod, profile.Type.ToString().ToLower()),
            },
            authenticationType: Scheme.Name);
        AuthenticationTicket ticket = new(new ClaimsPrincipal(identity), Scheme.Name);
        return AuthenticateResult.Success(ticket);
    }
}
