/*
 * Exposes R5 diagnostics over HTTP by handing each request to the injected diagnostics adapter.
 * Reads return either property values from the adapter's getter interface or results of its async
 * calls; when an async read yields null, the response is 500. Writes need an authenticated JWT
 * user in the admin role and reject a null body with 400. Each write path logs an audit entry for
 * denial, failure or success, and a write answers 204 only when the adapter reports Success.
 */
using AppService.DeviceData;

using InternalTypes.Device;

using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using ServiceCommon.Extensions;
using ServiceCommon.Extensions.AuditLogging;


namespace AppService.Controllers;

/// <summary>
/// Allows for monitoring and configuration of R5 diagnostics.
/// </summary>
[Consumes("application/json")]
[Produces("application/json")]
public class AppDiagnosticsController : DiagnosticsControllerBase
{
    private readonly ILogger logger;
    /// <summary>
    /// The same instance also serves as IDiagnosticR5Getters through casts in the read handlers. If
    /// the registered implementation lacks that interface, the cast throws InvalidCastException.
    /// </summary>
    private readonly IDiagnosticsR5Adapter diagnosticsR5Adapter;

    public AppDiagnosticsController(ILogger<AppDiagnosticsController> logger, IDiagnosticsR5Adapter diagnosticsR5Adapter)
    {
        this.logger = logger;
        this.diagnosticsR5Adapter = diagnosticsR5Adapter;
    }

    /// <summary>
    /// Retrieves the diagnostic settings.
    /// </summary>
    [Authorize(AuthenticationSchemes = JwtBearerDefaults.AuthenticationScheme)]
    public override Task<ActionResult<R5DiagnosticControlSettings>> GetR5DiagnosticControl(CancellationToken cancellationToken = default)
    {
        // This is a synchronous property read with nothing awaited, so the value is wrapped in a
        // completed task.
        var r5DiagnosticControlSettings = ((IDiagnosticR5Getters)diagnosticsR5Adapter).R5DiagnosticControlSettings;
        return Task.FromResult<ActionResult<R5DiagnosticControlSettings>>(Ok(r5DiagnosticControlSettings));
    }

    /// <summary>
    /// Retrieves the diagnostic streaming data.
    /// </summary>
    [Authorize(AuthenticationSchemes = JwtBearerDefaults.AuthenticationScheme)]
    public override async Task<ActionResult<R5DiagnosticStreamingData>> GetR5DiagnosticStreamingData(CancellationToken cancellationToken = default)
    {
        var diagnosticStreamingData = await diagnosticsR5Adapter.GetR5DiagnosticStreamingDataAsync();
        // A null result is the only failure signal checked here. It becomes a 500 carrying a plain
        // message string, not the structured error body used for bad requests.
        if (diagnosticStreamingData is not null)
        {
            return Ok(diagnosticStreamingData);
        }

        string errorMessage = "Unable to get the Streaming Data.";
        return StatusCode(StatusCodes.Status500InternalServerError, errorMessage);
    }

    /// <summary>
    /// Retrieves the diagnostic status.
    /// </summary>
    [Authorize(AuthenticationSchemes = JwtBearerDefaults.AuthenticationScheme)]
    public override async Task<ActionResult<R5Status>> GetR5Status(CancellationToken cancellationToken = default)
    {
        var diagnosticStatus = await diagnosticsR5Adapter.GetDiagnosticR5StatusAsync();

        if (diagnosticStatus is not null)
        {
            return Ok(diagnosticStatus);
        }

        string errorMessage = "Unable to get the Diagnostic Status.";
        return StatusCode(StatusCodes.Status500InternalServerError, errorMessage);
    }

    /// <summary>
    /// Retrieves the diagnostic other settings.
    /// </summary>
    [Authorize(AuthenticationSchemes = JwtBearerDefaults.AuthenticationScheme)]
    public override Task<ActionResult<R5OtherSettings>> GetR5OtherSettings(CancellationToken cancellationToken = default)
    {
        var r5OtherSettings = ((IDiagnosticR5Getters)diagnosticsR5Adapter).R5OtherSettings;
        return Task.FromResult<ActionResult<R5OtherSettings>>(Ok(r5OtherSettings));
    }

    /// <summary>
    /// Sets the diagnostics settings.
    /// </summary>
    [Authorize(AuthenticationSchemes = JwtBearerDefaults.AuthenticationScheme, Roles = UserRoles.Admin)]
    public override async Task<IActionResult> SetR5DiagnosticControl([FromBody] R5DiagnosticControlSettings body, CancellationToken cancellationToken = default)
    {
        // Username and host are captured before validation, so that a rejected request can still
        // be audited with who sent it and from where.
        string username = this.GetAuthenticatedUsername();
        string host = this.GetHostName();

        // A null body is audited as a denial and answered with 400 and a MalformedBody cause, so
        // the adapter never receives null.
        if (body is null)
        {
            logger.LogDenialAuditMessageForInvalidRequest("Diagnostic Control Settings", username, host);
            return BadRequest(new LocalErrorResponseStatus { ErrorCause = ErrorCause.MalformedBody, Message = "The body is undefined or incorrectly formatted." });
        }

        var outcome = await diagnosticsR5Adapter.SetR5DiagnosticControlSettingsAsync(body);

        // Any outcome other than Success is treated as a server error. The attempted settings
        // reach the failure audit through body.ToString().
        if (outcome != OperationOutcome.Success)
        {
            // This should never happen, internal error, log it so we can make sure our code is OK.
            logger.LogFailureAuditMessage("Diagnostic Control Settings", username, host, body.ToString());
            string errorMessage = "Unable to set the Diagnostic Control Settings.";
            return StatusCode(StatusCodes.Status500InternalServerError, errorMessage);
        }

        // The success audit records the applied settings text. The response is 204 with no body.
        logger.LogSuccessAuditMessage("Diagnostic Control Settings", username, host, body.ToString());
        return NoContent();
    }

    /// <summary>
    /// Sets the diagnostic other settings.
    /// </summary>
    [Authorize(AuthenticationSchemes = JwtBearerDefaults.AuthenticationScheme, Roles = UserRoles.Admin)]
    public override async Task<IActionResult> SetR5OtherSettings([FromBody] R5OtherSettings body, CancellationToken cancellationToken = default)
    {
        // Follows the same flow as SetR5DiagnosticControl: capture identity, reject a null body,
        // apply through the adapter, then audit either failure or success.
        string username = this.GetAuthenticatedUsername();
        string host = this.GetHostName();

        if (body is null)
        {
            logger.LogDenialAuditMessageForInvalidRequest("Other Settings", username, host);
            return BadRequest(new LocalErrorResponseStatus { ErrorCause = ErrorCause.MalformedBody, Message = "The body is undefined or incorrectly formatted." });
        }

        // The outcome is compared only against Success, so any other value returns 500.
        var outcome = await diagnosticsR5Adapter.SetDiagnosticOtherSettingsAsync(body);

        if (outcome != OperationOutcome.Success)
        {
            // This should never happen, internal error, log it so we can make sure our code is OK.
            logger.LogFailureAuditMessage("Other Settings", username, host, body.ToString());
            string errorMessage = "Unable to set the Other settings.";
            return StatusCode(StatusCodes.Status500InternalServerError, errorMessage);
        }

        logger.LogSuccessAuditMessage("Other Settings", username, host, body.ToString());
        return NoContent();
    }
}
