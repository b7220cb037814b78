/*
 * Authenticates requests whose Authorization header uses the ldap scheme and carries base64
 * user:password credentials. It tries the LDAP server through ldapHelper first, and falls back to
 * a local credential cache when the server reports a failed bind or is down. A successful LDAP
 * login refreshes that cache with the password and a JSON-serialized
 * LdapCachedAuthenticationPrivateData record, which the fallback path later deserializes to
 * rebuild the same profile fields. Both paths reduce the user's roles to one UI role and then
 * share a single claims-building step that produces the ticket. Requests for another scheme get
 * NoResult so other handlers can still run.
 */
using UserAuth.Authentication;

using System.Net.Http.Headers;
using System.Collections.Concurrent;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Security.Claims;
using System.Text.Json.Serialization;

using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using Ldap;
using UserAuth.Users;

namespace UserAuthLdap;

public class LdapAuthenticationHandler : AuthenticationHandlerBase
{
    /// <summary>
    /// Compared case-insensitively with the header scheme, so "LDAP" or "Ldap" also match, and
    /// written into the authenticationmethod claim.
    /// </summary>
    public const string SchemeName = "ldap";

    private readonly ILdapHelper ldapHelper;
    /// <summary>
    /// Passed to ldapHelper.Authenticate on the live path, and used on the fallback path to
    /// re-derive roles from the cached match criteria.
    /// </summary>
    private readonly IRolesAndPermissionsVerifier ldapVerifier;
    /// <summary>
    /// Written only after a successful LDAP login and read only when the server reports
    /// AuthenticationFailed or ServerDown.
    /// </summary>
    private readonly IUsersAuthenticationValidation cachedUsersValidator;

    public LdapAuthenticationHandler(IOptionsMonitor<AuthenticationSchemeOptions> options,
        ILoggerFactory logger, UrlEncoder encoder, ISystemClock clock,
        IUsersAuthenticationValidation cachedUsersValidator, ILdapHelper ldapHelper,
        IRolesAndPermissionsVerifier verifier) : base(options, logger, encoder, clock)
    {
        this.cachedUsersValidator = cachedUsersValidator;
        this.ldapHelper = ldapHelper;
        ldapVerifier = verifier;
    }

    protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        // Completes at once, so everything below, including the LDAP call, runs synchronously on
        // the calling thread.
        await Task.CompletedTask.ConfigureAwait(false);

        if (!Request.Headers.TryGetValue("Authorization", out var authorizationHeader))
        {
            return CreateFailure($"{FailureReason.MissingAuthHeaderFailure}: Missing Authorization Header", authFailure: FailureReason.MissingAuthHeaderFailure);
        }

        var authHeaderValue = AuthenticationHeaderValue.Parse(authorizationHeader!);
        if (!authHeaderValue.Scheme.Equals(SchemeName, StringComparison.OrdinalIgnoreCase))
        {
            //NOT using CreateError(string, bool) because we may NOT be the only authentication handler being executed
            return AuthenticateResult.NoResult();
        }

        // A header that names the scheme but has nothing after it, such as "ldap", leaves
        // Parameter null.
        if (authHeaderValue.Parameter == null)
        {
            return CreateFailure($"{FailureReason.InvalidHeaderFailure}: Invalid Authorization Header (parameter)", authFailure: FailureReason.InvalidHeaderFailure);
        }

        // If the decoded credentials exceed 512 bytes they do not fit, TryFromBase64String returns
        // false, and the request gets the not-base64 failure. bytesParsed holds the real length
        // that is decoded below.
        byte[] credentialBytes = new byte[512];
        if (!Convert.TryFromBase64String(authHeaderValue.Parameter, credentialBytes, out int bytesParsed))
        {
            return CreateFailure($"{FailureReason.InvalidCredentialsFailure}: Invalid credentials (not base64 encoded)", authFailure: FailureReason.InvalidCredentialsFailure);
        }

        var decodedCredentials = Encoding.UTF8.GetString(credentialBytes, 0, bytesParsed);
        const char usernamePasswordSeparator = ':';
        // The limit of 2 splits only at the first colon, so "alice:pa:ss" gives user "alice" and
        // password "pa:ss". Text without a colon yields one part and fails the check below.
        var decodedCredentialsParts = decodedCredentials.Split(usernamePasswordSeparator, 2);

        if (decodedCredentialsParts.Length != 2)
        {
            return CreateFailure($"{FailureReason.InvalidArgumentsFailure}: Invalid credentials (not following RFC 2617 section 2, user-pass)", authFailure: FailureReason.InvalidArgumentsFailure);
        }

        var username = decodedCredentialsParts[0];
        var password = decodedCredentialsParts[1];
        LdapCachedAuthenticationPrivateData privateData;
        string exactUsername;
        string firstName;
        string lastName;
        string userRole;
        string matchCriteria;
        Dictionary<string, string> userGroups;

        // The returned code picks the branch: NoError uses the live profile and AccessDenied fails
        // outright. AuthenticationFailed and ServerDown try the cache, while certificate errors
        // and every other code fail.
        var error = this.ldapHelper.Authenticate(username, password, ldapVerifier, out var profile);
        if (error == LdapError.NoError)
        {
            if (profile == null)
            {
                //don't update the cache
                return CreateFailure($"{FailureReason.NoUserProfileFailure}: Failed to retrieve user profile from LDAP server.", authFailure: FailureReason.NoUserProfileFailure);
            }

            if (!profile.IsAuthenticated)
            {
                //don't update the cache
                return CreateFailure($"{FailureReason.AccessDeniedFailure}: Invalid user or password", authFailure: FailureReason.AccessDeniedFailure);
            }

            //user has been successfully authenticated by LDAP server, update the cache
            if (profile.Profile == null)
            {
                return CreateFailure($"{FailureReason.InvalidLogonFailure}: Failed to retrieve user profile.", authFailure: FailureReason.InvalidLogonFailure);
            }

            // A user the server accepts but who holds no role is refused before the cache is
            // touched.
            if (!profile.Profile.Roles.Any())
            {
                return CreateFailure($"{FailureReason.InvalidLogonFailure}: User has no role.", authFailure: FailureReason.InvalidLogonFailure);
            }

            exactUsername = profile.Profile.ExactUserName;
            firstName = profile.Profile.GivenName;
            lastName = profile.Profile.Surname;
            matchCriteria = profile.Profile.Criteria;
            userGroups = profile.Profile.UserGroups;

            // NOTE: this is UI-specific!
            if (profile.Profile.Roles.Contains(UserRole.admin.ToString(), StringComparer.OrdinalIgnoreCase))
            {
                userRole = UserRole.admin.ToString();
            }
            else if (profile.Profile.Roles.Contains(UserRole.@operator.ToString(), StringComparer.OrdinalIgnoreCase))
            {
                userRole = UserRole.@operator.ToString();
            }
            else
            {
                userRole = string.Empty;
            }

            // Only these profile fields go into the cache, not the role; the fallback path
            // recomputes the role from MatchCriteria.
            privateData = new LdapCachedAuthenticationPrivateData
            {
                ExactUsername = profile.Profile.ExactUserName,
                FirstName = profile.Profile.GivenName,
                LastName = profile.Profile.Surname,
                MatchCriteria = profile.Profile.Criteria,
                UserGroups = profile.Profile.UserGroups
            };
            // Stores the entry under the exact LDAP user name, with the password as typed, source
            // Ldap and an expiry time seven days from now.
            this.cachedUsersValidator.AddReplace(profile.Profile.ExactUserName, password, AccountSource.Ldap, DateTimeOffset.UtcNow.AddDays(7), JsonSerializer.Serialize(privateData));
        }
        else if (error == LdapError.AccessDenied)
        {
            return CreateFailure($"{FailureReason.AccessDeniedFailure}: Invalid user or password", authFailure: FailureReason.AccessDeniedFailure);
        }
        else if (error == LdapError.AuthenticationFailed || error == LdapError.ServerDown)
        {
            //try to use the cache
            if (!cachedUsersValidator.IsValidUser(username, password, out var customSecurityAttributePrivateData))
            {
                return CreateFailure($"{FailureReason.InvalidUserOrPasswordFailure}: Invalid user or password", authFailure: FailureReason.InvalidUserOrPasswordFailure);
            }

            var data = JsonSerializer.Deserialize<LdapCachedAuthenticationPrivateData>(customSecurityAttributePrivateData!);
            // JSON text "null" deserializes to null, which is rejected here rather than
            // dereferenced below.
            if (data == default)
            {
                return CreateFailure($"{FailureReason.NoUserProfileFailedDeserializeFailure}: Invalid user or password", authFailure: FailureReason.NoUserProfileFailedDeserializeFailure);
            }

            // Roles come from the verifier, not the cache, so a cached login succeeds only while
            // the verifier still finds a role for these criteria.
            var (rolesFound, userPermissions) = this.ldapVerifier.GetUserRepoADRolesAndPermission(data.MatchCriteria!);
            if (!rolesFound.Any())
            {
                return CreateFailure($"{FailureReason.UserNotAllowedFailure}: User is not allowed.", authFailure: FailureReason.UserNotAllowedFailure);
            }

            exactUsername = data.ExactUsername;
            firstName = data.FirstName;
            lastName = data.LastName;
            matchCriteria = data.MatchCriteria;
            userGroups = data.UserGroups;
            //NOTE: it doesn't seem that userPermissions are used at all

            // NOTE: this is UI-specific!
            if (rolesFound!.Contains(UserRole.admin.ToString(), StringComparer.OrdinalIgnoreCase))
            {
                userRole = UserRole.admin.ToString();
            }
            else if (rolesFound!.Contains(UserRole.@operator.ToString(), StringComparer.OrdinalIgnoreCase))
            {
                userRole = UserRole.@operator.ToString();
            }
            else
            {
                userRole = string.Empty;
            }
        }
        else if (error == LdapError.ServerCertificateValidationFailed)
        {
            return CreateFailure($"{FailureReason.ServerCertificateValidationFailure}: Failed to validate the server certificate.", authFailure: FailureReason.ServerCertificateValidationFailure);
        }
        else
        {
            return CreateFailure($"{FailureReason.FailedReachServer}: Failed to contact LDAP server.", authFailure: FailureReason.FailedReachServer);
        }


        // Both paths reach this point with every variable assigned. The role claim may be an empty
        // string, and UserGroups is carried as a JSON object string.
        var claims = new[] {
                    new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", exactUsername),
                    new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", exactUsername),
                    new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/givenname", firstName),
                    new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/surname", lastName),
                    new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", userRole),
                    new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/authenticationmethod", SchemeName),
                    new Claim("MatchCriteria", matchCriteria!),
                    new Claim("UserGroups", JsonSerializer.Serialize(userGroups)),
                };
        // Identity and ticket use the configured scheme name, which may differ from the SchemeName
        // constant put in the authenticationmethod claim.
        var identity = new ClaimsIdentity(claims, Scheme.Name);
        var principal = new ClaimsPrincipal(identity);
        var ticket = new AuthenticationTicket(principal, Scheme.Name);

        return AuthenticateResult.Success(ticket);
    }
}

/// <summary>
/// Shape of the JSON stored with each cached credential and read back on the fallback path. The
/// constructor defaults the strings to empty, and UserGroups is required, so every object
/// initializer must set it.
/// </summary>
public record LdapCachedAuthenticationPrivateData
{
    public string ExactUsername { get; init; }
    public string FirstName { get; init; }
    public string LastName { get; init; }
    public string MatchCriteria { get; init; }
    public required Dictionary<string, string> UserGroups { get; init; }

    public LdapCachedAuthenticationPrivateData()
    {
        ExactUsername = string.Empty;
        FirstName = string.Empty;
        LastName = string.Empty;
        MatchCriteria = string.Empty;
    }
}
