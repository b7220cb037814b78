/*
 * Authenticates requests that carry an HTTP Basic Authorization header. The header's base64
 * parameter is decoded as UTF-8 "user:password", the pair is checked by the validator, and the
 * user's profile is fetched from the users manager. Each failed step returns through CreateFailure
 * with its AuthenticationValidation number, both as the message prefix and as the internal code
 * header. On success the profile becomes a claims principal under this scheme's name. A header for
 * another scheme yields NoResult, so another handler can try it.
 */
using System;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Text.Encodings.Web;
using UserAuth.Users;

namespace UserAuth.Authentication;

public class BasicAuthenticationHandler : AuthenticationHandlerBase
{
    public const string SchemeName = "Basic";
    private readonly IUsersManager users;
    private readonly IUsersAuthenticationValidation usersValidator;

    public BasicAuthenticationHandler(
        IOptionsMonitor<AuthenticationSchemeOptions> options,
        ILoggerFactory logger,
        UrlEncoder encoder,
        ISystemClock clock, 
        IUsersManager users,
        IUsersAuthenticationValidation usersValidator)
        : base(options, logger, encoder, clock)
    {
        this.users = users;
        this.usersValidator = usersValidator;

    }

    protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        await Task.CompletedTask.ConfigureAwait(false); // Get rid of not used warning

        // A missing header is a failure rather than NoResult, so a request with no credentials
        // gets the 401 with this code.
        if (!Request.Headers.TryGetValue("Authorization", out var authorizationValues))
        {
            return CreateFailure($"{(int)AuthenticationValidation.MISSING_AUTHORIZATION_HEADER}: Missing Authorization Header", false, (int)AuthenticationValidation.MISSING_AUTHORIZATION_HEADER);
        }

        // Parse throws FormatException on a malformed header value instead of returning a failure
        // result.
        var authorization = AuthenticationHeaderValue.Parse(authorizationValues);

        if (!authorization.Scheme.Equals(SchemeName, StringComparison.OrdinalIgnoreCase))
        {
            // The authentication header is not meant for basic, exit with no result
            return AuthenticateResult.NoResult();
        }

        // Parameter is null when the header holds only the scheme word, e.g. "Basic".
        if (authorization.Parameter == null)
        {
            return CreateFailure($"{(int)AuthenticationValidation.INVALID_AUTHORIZATION_HEADER_BASIC}: Invalid Authorization Header (parameter)", false, (int)AuthenticationValidation.INVALID_AUTHORIZATION_HEADER_BASIC);
        }

        // Decoded credentials must fit in 256 bytes; TryFromBase64String returns false when they
        // don't, so overlong credentials get the same not-base64 failure as invalid input.
        Span<byte> buffer = new byte[256];

        if (!Convert.TryFromBase64String(authorization.Parameter, buffer, out var bytesRead))
        {
            return CreateFailure($"{(int)AuthenticationValidation.INVALID_USERPASS_CREDENTIALS}: Invalid credentials (not base64 encoded)", false, (int)AuthenticationValidation.INVALID_USERPASS_CREDENTIALS);
        }

        var credentials = Encoding.UTF8.GetString(buffer[..bytesRead]);
        // Splitting at the first colon only lets the password contain colons: "alice:pa:ss" gives
        // user "alice" and password "pa:ss", while input with no colon gives one part and fails
        // below.
        var splitCredentials = credentials.Split(':', 2);

        if (splitCredentials.Length != 2)
        {
            return CreateFailure($"{(int)AuthenticationValidation.INVALID_RFC_CREDENTIALS}: Invalid credentials (not following RFC 2617 section 2, user-pass)", false, (int)AuthenticationValidation.INVALID_RFC_CREDENTIALS);
        }

        var username = splitCredentials[0];
        var password = splitCredentials[1];

        if (!usersValidator.IsValidUser(username, password))
        {
            return CreateFailure($"{(int)AuthenticationValidation.INVALID_LOGIN}: Invalid user or password", false, (int)AuthenticationValidation.INVALID_LOGIN);
        }

        // The profile is looked up only after the password check, so a valid login with no stored
        // profile fails as USER_NOT_FOUND.
        var profile = this.users.GetUserProfile(username);

        if (profile == null)
        {
            return CreateFailure($"{(int)AuthenticationValidation.USER_NOT_FOUND}: Invalid user", false, (int)AuthenticationValidation.USER_NOT_FOUND);
        }

        // The claim types are the standard ClaimTypes URIs for name identifier, name, given name,
        // surname, role and authentication method; the username fills both identifier and name,
        // the role is turned into its string form, and the method is fixed to "local".
        var claims = new[] 
        {
            new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", username),
            new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", username),
            new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/givenname", profile.FirstName),
            new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/surname", profile.LastName),
            new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", $"{profile.Role}"),    
            new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationmethod", "local") 
        };
       
        var identity = new ClaimsIdentity(claims, Scheme.Name);
        var principal = new ClaimsPrincipal(identity);
        var ticket = new AuthenticationTicket(principal, Scheme.Name);

        return AuthenticateResult.Success(ticket);
    }
}
