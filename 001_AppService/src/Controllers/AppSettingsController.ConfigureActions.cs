/*
 * Handles the settings controller's PUT operations for connection sharing, device identity,
 * keyboard layout, the locate-device indicator and network discovery clients. Each handler reads
 * the authenticated username and host name and rejects bad requests early: a null body, a
 * conflicting device operational mode, a caller that isn't local, or a disallowed discovery mode.
 * It then passes the validated body to one of the injected adapters (txConnectionAdapter,
 * deviceAdapter, localeAdapter or networkDiscoveryAdapter). The adapter's outcome is mapped to an
 * HTTP response, and most branches write a denial, success or failure audit entry first.
 */
using InternalTypes.Device;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using ServiceCommon;
using ServiceCommon.Extensions;
using ServiceCommon.Extensions.AuditLogging;
using System.Net;

namespace AppService.Controllers;

public partial class AppSettingsController : SettingsControllerBase
{
    /// <summary>
    /// PUT method to set the connection sharing mode and settings.
    /// </summary>
    /// <responsecode name="204">No content if the settings are successfully updated</responsecode>
    /// <responsecode name="400">Returns information it is a bad request (e.g. invalid sharing mode, not all parameters are present or request body is empty etc</responsecode>
    /// <responsecode name="409">Operation not supported. <see href="https://en.wikipedia.org/wiki/List_of_HTTP_status_codes"/> </responsecode>
    /// <responsecode name="500">Internal/unknown error while processing the request <see href="https://en.wikipedia.org/wiki/List_of_HTTP_status_codes"/> </responsecode>
    private async Task<IActionResult> ConfigureConnectionSharingSettingsAsync([FromBody] ConnectionSharingSettings? body)
    {
        // Awaiting an already completed task continues synchronously, so this line never yields
        // the thread; the real asynchronous work is the adapter call further down.
        await Task.CompletedTask.ConfigureAwait(false);

        var user = ControllerExtensions.GetAuthenticatedUsername(this);
        var hostName = this.GetHostName();
        // The operational-mode check runs before the body check, so a request with no body sent to
        // a device in a conflicting mode gets the helper's 409 ConflictObjectResult rather than a
        // 400.
        if (ControllerUtils.CheckForConflictWithDeviceMode(
            deviceAdapter,
            OperationalMode.Tx,
            out ConflictObjectResult result))
        {
            logger.LogDenialAuditMessageForInvalidRequest(
                "Connection sharing settings",
                user,
                hostName,
                $"Operation not supported - device is configured as {deviceAdapter.OperationalModeStatus}.");
            return result;
        }
        // The type pattern fails for null and otherwise binds a non-nullable local, which is what
        // the adapter call and the audit messages below use.
        if (body is not ConnectionSharingSettings settings)
        {
            logger.LogDenialAuditMessageForInvalidRequest(
                "Connection sharing settings",
                user,
                hostName);
            return BadRequest(new LocalErrorResponseStatus
            {
                ErrorCause = ErrorCause.MalformedBody,
                Message = "The connection sharing settings are missing or deserialization error."
            });
        }
        var outcome = await txConnectionAdapter
            .SetConnectionSharingSettingsAsync(settings);

        switch (outcome)
        {
            // AlreadyAsRequested shares the success branch, so repeating a PUT with settings the
            // device already has still yields 204 and a success audit entry.
            case OperationOutcome.Success:
            case OperationOutcome.AlreadyAsRequested:
                logger.LogSuccessAuditMessage(
                    "Connection sharing settings",
                    user,
                    hostName,
                    settings.ToString());
                return NoContent();
            case OperationOutcome.Undefined:
                //  セッティングの値がUndefinedだったら判定不能なのでUndefinedのエラーケースをレスポンスで返す。
                logger.LogFailureAuditMessage(
                    "Connection sharing settings",
                    user,
                    hostName,
                    settings.ToString(),
                    "The sharing value is not defined.");
                // Casting the outcome to ErrorCause keeps its underlying integer, so the client
                // sees whichever ErrorCause member has the same numeric value as
                // OperationOutcome.Undefined.
                return BadRequest(new LocalErrorResponseStatus
                {
                    ErrorCause = (ErrorCause)outcome,
                    Message = "Connection sharing not defined."
                });
            case OperationOutcome.ExceptionOccured:
                logger.LogFailureAuditMessage(
                    "Connection sharing settings",
                    user,
                    hostName,
                    settings.ToString(),
                    "An error occurred while processing this request.");
                // ExceptionOccured and InitializationIncomplete both return 500 and differ only in
                // the audit reason and the response message.
                return StatusCode(500, new LocalErrorResponseStatus
                {
                    ErrorCause = (ErrorCause)outcome,
                    Message = "Internal error when processing the request."
                });
            case OperationOutcome.InitializationIncomplete:
                logger.LogFailureAuditMessage(
                    "Connection sharing settings",
                    user,
                    hostName,
                    settings.ToString(),
                    "Initialization Incomplete.");
                return StatusCode(500, new LocalErrorResponseStatus
                {
                    ErrorCause = (ErrorCause)outcome,
                    Message = "Initialization incomplete."
                });
            // Catches every outcome not listed above and still reports its numeric value through
            // the ErrorCause cast, so a client can tell apart outcomes that share this generic
            // message.
            default:
                logger.LogFailureAuditMessage(
                    "Connection sharing settings",
                    user,
                    hostName,
                    settings.ToString(),
                    "An error occurred while processing this request.");
                return StatusCode(500, new LocalErrorResponseStatus
                {
                    ErrorCause = (ErrorCause)outcome,
                    Message = "Unknown error while processing the request."
                });
        }

    }

    /// <summary>
    /// PUT method to set the device identity name, label, code, and frame enrollment code
    /// </summary>
    /// <responsecode name="204">no content if the settings are successfully updated</responsecode>
    /// <responsecode name="400">if the request body is null, or bad request (e.g. no name or label is supplied, code is supplied but frame enrollment code is not, etc.)</responsecode>
    /// <responsecode name="500">Internal error while processing the request <see href="https://en.wikipedia.org/wiki/List_of_HTTP_status_codes"/> </responsecode>
    private async Task<IActionResult> ConfigureDeviceIdentityAsync(
        [FromBody] DeviceIdentity? body)
    {
        // Like the connection sharing handler, this await completes at once and adds no real
        // asynchrony.
        await Task.CompletedTask.ConfigureAwait(false);

        var user = ControllerExtensions.GetAuthenticatedUsername(this);
        var hostName = this.GetHostName();

        // Unlike the connection sharing handler, no operational-mode conflict check is done here,
        // so the identity can be set whatever mode the device is in.
        if (body is null)
        {
            logger.LogDenialAuditMessageForInvalidRequest(
                "Device Identity",
                user,
                hostName);
            return BadRequest(new LocalErrorResponseStatus
            {
                ErrorCause = ErrorCause.MalformedBody,
                Message = "The body is null or empty."
            });
        }

        var outcome = await deviceAdapter.SetDeviceIdentityAsync(body);

        switch (outcome)
        {
            // Only Success maps to 204 here; an AlreadyAsRequested outcome, had the adapter
            // returned one, has no case of its own and would reach the default branch and get a
            // 500.
            case OperationOutcome.Success:
                logger.LogSuccessAuditMessage(
                    "Device Identity",
                    user,
                    hostName,
                    body.ToString()
                );
                return NoContent();
            case OperationOutcome.InitializationIncomplete:
                logger.LogFailureAuditMessage(
                    "Device Identity",
                    user,
                    hostName,
                    body.ToString(),
                    "Initialization Incomplete.");
                return StatusCode(500, new LocalErrorResponseStatus
                {
                    ErrorCause = (ErrorCause)outcome,
                    Message = "Initialization incomplete."
                });
            case OperationOutcome.ExceptionOccured:
                logger.LogFailureAuditMessage(
                    "Device Identity",
                    user,
                    hostName,
                    body.ToString(),
                    "An error occurred while processing this request.");
                return StatusCode(500, new LocalErrorResponseStatus
                {
                    ErrorCause = (ErrorCause)outcome,
                    Message = "Internal error when processing the request."
                });
            default:
                logger.LogFailureAuditMessage(
                    "Device Identity",
                    user,
                    hostName,
                    body.ToString(),
                    "An error occurred while processing this request.");
                return StatusCode(500, new LocalErrorResponseStatus
                {
                    ErrorCause = (ErrorCause)outcome,
                    Message = "Unknown error while processing the request."
                });
        }
    }    

    /// <summary>
    /// PUT method to configure device keyboard language layout.
    /// </summary>
    /// <responsecode name="204">No content if the settings are successfully updated</responsecode>
    /// <responsecode name="400">if the request body is malformed, null, or empty</responsecode>
    /// <responsecode name="403">if the request is from a remote device</responsecode>
    /// <responsecode name="409">if there's a conflict with device mode</responsecode>
    /// <responsecode name="500">if the keyboard layout could not be changed</responsecode>
    private async Task<IActionResult> ConfigureKeyboardLayoutAsync([FromBody] KeyboardCode? body)
    {
        // A missing remote address becomes an empty string, which matches neither loopback form
        // below and so ends in the 403.
        var remoteAddress = HttpContext.Connection.RemoteIpAddress?.ToString() ?? string.Empty;
        if (!remoteAddress.Contains(IPAddress.Loopback.ToString()) && !remoteAddress.Equals(IPAddress.IPv6Loopback.ToString()))
        {
            // This rejection happens before the username is read, and no audit entry is written
            // for it.
            return StatusCode(403, new LocalErrorResponseStatus
            {
                ErrorCause = ErrorCause.NotAllowed,
                Message = "Keyboard operations are not allowed from outside the device."
            });
        }

        string user = ControllerExtensions.GetAuthenticatedUsername(this);
        string hostName = this.GetHostName();

        // Here the body check comes before the mode check, the reverse of the connection sharing
        // handler: a null body always gives 400, even on a device in a conflicting mode.
        if (body is null)
        {
            logger.LogDenialAuditMessageForInvalidRequest(
                "Keyboard layout settings",
                user,
                hostName);
            // Unlike the other handlers, this 400 carries a plain string instead of a
            // LocalErrorResponseStatus.
            return BadRequest("The parameter body is null, empty or couldn't be parsed.");
        }

        // The keyboard can only be changed when the device mode doesn't conflict with Rx; on a
        // conflict the helper's 409 is returned unchanged after a denial audit entry.
        if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out ConflictObjectResult result))
        {
            logger.LogDenialAuditMessageForInvalidRequest(
                "Keyboard layout settings",
                user,
                hostName,
                $"Operation not supported - device is configured as {deviceAdapter.OperationalModeStatus}.");
            return result;
        }

        var outcome = await localeAdapter.SetKeyboardLayout(body);

        // Every outcome other than Success, however the adapter reports it, is collapsed into a
        // single 500 with the shared message below.
        if (outcome is OperationOutcome.Success)
        {
            logger.LogSuccessAuditMessage(
                "Keyboard layout",
                user,
                hostName,
                body);
            return NoContent();
        }
        else
        {
            const string message = "Failed to change the keyboard layout.";

            // The KeyboardCode object is passed to the audit call as it is, where the other
            // handlers pass the result of ToString().
            logger.LogFailureAuditMessage("Keyboard layout", user, hostName, body, message);
            return StatusCode(500, new LocalErrorResponseStatus
            {
                ErrorCause = (ErrorCause)outcome,
                Message = message
            });
        }
    }

    /// <summary>
    /// PUT method to locate device
    /// </summary>
    /// <responsecode name="204">No content if the settings are successfully set</responsecode>
    /// <responsecode name="400">Returns information to indicate the operation is a bad request</responsecode>
    /// <responsecode name="500">Internal/unknown error while processing the request <see href="https://en.wikipedia.org/wiki/List_of_HTTP_status_codes"/> </responsecode>
    private async Task<IActionResult> ConfigureLocateDevice([FromBody] LocateDevice? body)
    {
        // No loopback or operational-mode check is made, so any authenticated caller can switch
        // the indicator in any mode.
        var user = ControllerExtensions.GetAuthenticatedUsername(this);
        var hostName = this.GetHostName();

        if (body is null)
        {
            logger.LogDenialAuditMessageForInvalidRequest(
                "Locate device",
                user,
                hostName);
            return BadRequest(new LocalErrorResponseStatus
            {
                ErrorCause = ErrorCause.MalformedBody,
                Message = "The body is missing or incorrectly formatted."
            });
        }

        // Only the Enable flag of the body reaches the adapter; the whole body is used only in the
        // audit text.
        var outcome = await deviceAdapter
            .SetLocateDeviceEnabledAsync(body.Enable);

        // Any non-success outcome, including AlreadyAsRequested if the adapter returned it, leads
        // to 500 with the outcome cast to ErrorCause.
        if (outcome is not OperationOutcome.Success)
        {
            logger.LogFailureAuditMessage(
                "Locate device",
                user,
                hostName,
                body.ToString(),
                "Internal error when processing the request.");
            return StatusCode(500, new LocalErrorResponseStatus()
            {
                ErrorCause = (ErrorCause)outcome,
                Message = "Internal error when processing the request."
            });
        }
        else
        {
            logger.LogSuccessAuditMessage(
                "Locate device",
                user,
                hostName,
                body.ToString());
            return NoContent();
        }
    }

    /// <summary>
    /// PUT method to change the discovery method between mDLNA and LLMNR.
    /// </summary>
    /// <responsecode name="204">Successfully changed.</responsecode>
    /// <responsecode name="400">When the discovery method or mode the parameter body has malformed.</responsecode>
    /// <responsecode name="403">When the device is in a mode that the request doesn't allow.<see href="https://en.wikipedia.org/wiki/List_of_HTTP_status_codes"/> </responsecode>
    private async Task<IActionResult> ConfigureNetworkDiscoveryAsync(
        [FromBody] NetworkDiscoverySettings? body,
        NetworkDiscoveryMethod discoMethod)
    {
        var user = ControllerExtensions.GetAuthenticatedUsername(this);
        var hostName = this.GetHostName();

        if (body is null)
        {
            logger.LogDenialAuditMessageForInvalidRequest(
                "Network Discovery Method settings",
                user,
                hostName);
            return StatusCode(400,
                new LocalErrorResponseStatus(null,
                    ErrorCause.MalformedBody,
                    HttpStatusCode.BadRequest.ToString(),
                    "Request body or inputs are incorrectly formatted"));
        }

        // The operational mode is read once here and this value is used by the Tx check below,
        // even if the device mode changes while the request is being handled.
        OperationalMode currentMode = deviceAdapter.OperationalModeStatus;

        //  When the set network discovery method isn't appropriate
        if (!Enum.IsDefined(typeof(NetworkDiscoveryMethod), discoMethod))
        {
            logger.LogDenialAuditMessageForInvalidRequest(
                "Network Discovery Method settings",
                user,
                hostName,
                $"Parameter {discoMethod} in the request is not defined.");
            return StatusCode(
                StatusCodes.Status403Forbidden,
                new LocalErrorResponseStatus(
                    null,
                    ErrorCause.Undefined,
                    HttpStatusCode.BadRequest.ToString(),
                    $"The operational mode {body} is not defined."));
        }

        //  When the set mode isn't valid for LLMNR
        if (discoMethod is NetworkDiscoveryMethod.LLMNR &&
            body.Mode.HasFlag(NetworkDiscoveryMode.Resolver))
        {
            logger.LogDenialAuditMessageForInvalidRequest(
                "Network Discovery Method settings",
                user,
                hostName,
                $"Discovery mode '{body.Mode}' is not supported under LLMNR settings.");
            return StatusCode(
                StatusCodes.Status403Forbidden,
                new LocalErrorResponseStatus(
                    null,
                    ErrorCause.NotAllowed,
                    HttpStatusCode.Forbidden.ToString(),
                    $"Mode '{body.Mode}' is not an allowed mode for network discovery method '{discoMethod}'")
            );
        }

        //  When Tx can't set a resolver mode
        if (currentMode.HasFlag(OperationalMode.Tx) && body.Mode.HasFlag(NetworkDiscoveryMode.Resolver))
        {
            logger.LogDenialAuditMessageForInvalidRequest(
                "Network Discovery Method settings",
                user,
                hostName,
                $"Discovery mode {body.Mode} is invalid for a device in {currentMode} operational mode");
            return StatusCode(
                StatusCodes.Status403Forbidden,
                new LocalErrorResponseStatus(
                    null,
                    ErrorCause.NotAllowed,
                    HttpStatusCode.Forbidden.ToString(),
                    $"Mode '{body.Mode}' is not an allowed mode for a device configured as '{currentMode}'")
            );
        }        

        // The adapter gets both the body and the method; the result is tested with IsFailure()
        // rather than compared to a single success value.
        var result = await networkDiscoveryAdapter.UpdateClientSettingsAsync(
            body, discoMethod);

        if (result.IsFailure())
        {
            // Failure audit entries here record the body, while the success entry below records
            // only the discovery method.
            logger.LogFailureAuditMessage(
                "Network Discovery Method settings",
                user,
                hostName,
                body);
            // The failed result is cast straight to ErrorCause, so its numeric value is what the
            // client sees as the error cause.
            return StatusCode(
                StatusCodes.Status500InternalServerError,
                new LocalErrorResponseStatus
                {
                    ErrorCause = (ErrorCause)result,
                    Message = "Failed to update discovery client settings"
                });
        }

        logger.LogSuccessAuditMessage(
            "Network Discovery Method settings",
            user,
            hostName,
            discoMethod);
        // Success returns 200 with a text message, unlike the 204 NoContent of the other handlers;
        // the message names the method and the applied mode.
        return Ok($"Successfully updated {discoMethod}'s interfaces and set Mode to : {body.Mode}");
    }
}
