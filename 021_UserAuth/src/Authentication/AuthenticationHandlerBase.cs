/*
 * Turns authentication failures into HTTP responses for the derived scheme handlers. A derived
 * handler reports a failure through CreateFailure, which logs the message and stores the reason,
 * the redirect flag and a numeric code on the instance. When the challenge later runs on that same
 * instance, HandleChallengeAsync reads those fields. It then sends either a 401 with the reason
 * phrase and an optional code header, or a 302 to the login path.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Net;
using System.Text.Encodings.Web;
using System.Threading.Tasks;

namespace UserAuth.Authentication;

public abstract class AuthenticationHandlerBase : AuthenticationHandler<AuthenticationSchemeOptions>
{
    public const string InternalErrorCode = "Internal-Error-Code";
    protected const string AuthenticationTag = "[AUTHENTICATION]";
    /// <summary>
    /// These defaults mean no failure was recorded: a challenge after NoResult sends a plain 401
    /// with an empty reason phrase and no code header.
    /// </summary>
    private string failureReason = string.Empty;
    private int internalErrorCode = 0;
    private bool redirectToLogin = false;

    protected AuthenticationHandlerBase(IOptionsMonitor<AuthenticationSchemeOptions> options, 
        ILoggerFactory logger, UrlEncoder encoder, ISystemClock clock)
        : base(options, logger, encoder, clock)
        {
            
        }

   protected override Task HandleChallengeAsync(AuthenticationProperties properties)
    {
        if (!this.redirectToLogin)
        {
            Response.StatusCode = (int)HttpStatusCode.Unauthorized;

            var feature = Response.HttpContext.Features.Get<Microsoft.AspNetCore.Http.Features.IHttpResponseFeature>();
            if (feature != null)
            {
                feature.StatusCode = (int)HttpStatusCode.Unauthorized;
                feature.ReasonPhrase = this.failureReason;
            }

            // A code of 0 means none, so no header is written; an existing header is left alone,
            // because Add throws on a repeated key.
            if (this.internalErrorCode != 0 && !Response.Headers.ContainsKey(AuthenticationHandlerBase.InternalErrorCode))
            {
                Response.Headers.Add(AuthenticationHandlerBase.InternalErrorCode, this.internalErrorCode.ToString());
            }
        }
        else
        {
            Response.StatusCode = (int)HttpStatusCode.Found;
            Response.Redirect("/auth/v1/users/login");
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Must run before the challenge for its values to take effect; each call overwrites the
    /// previous one, so only the last failure on this instance shapes the response.
    /// </summary>
    protected AuthenticateResult CreateFailure(string message, bool redirectToLogin, int internalErrorCode = 0)
    {
        this.failureReason = message;
        this.redirectToLogin = redirectToLogin;
        this.internalErrorCode = internalErrorCode;
        Logger.LogError("{AuthenticationTag} {Message}", AuthenticationTag, message);
        return AuthenticateResult.Fail(message);
    }

    /// <summary>
    /// Failure without redirect whose reason number becomes the Internal-Error-Code header.
    /// </summary>
    protected AuthenticateResult CreateFailure(string message, FailureReason authFailure) =>
        CreateFailure(message, false, (int)authFailure);
}
