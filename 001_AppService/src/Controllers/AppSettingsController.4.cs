using System.Net;
using System.Net.Mime;
using AppCacheSharedData;
using AppService.ServiceRxConnection;
using AppService.ServiceTxConnection;
using InternalTypes.Device;
using InternalTypes.EdidRam;
using InternalTypes.ServiceRxConnection;
using InternalTypes.ServiceTxConnection;
using ManagementConnectorLib.ManagementRequest;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using ServiceCommon.Extensions;
using ServiceCommon.Extensions.AuditLogging;

namespace AppService.Controllers;

/// <summary>
/// Device's application settings controller
/// </summary>
[Consumes(MediaTypeNames.Application.Json)]
[Produces(MediaTypeNames.Application.Json)]
public partial class AppSettingsController : SettingsControllerBase
{

    /// <summary>
    /// Clears the hotkeys of all sources.
    /// </summary>
    /// <open-api tags="Hotkeys" operationId="ClearAllSourcesHotkeys"/>   
    /// <open-api-responses>
    ///     <open-api-response status-code="204" description="No Content " />
    ///     <open-api-response status-code="409" description="Conflict ">
    ///         <open-api-header name="Content-Type" value="application/json"/>
    ///         <code language="json">
    ///             {
    ///               "error": {
    ///                 "errorCause": 73,
    ///                 "httpStatus": "Conflict ",
    ///                 "message": "Failed to clear all sources hotkeys because one or more hotkeys would be used for more than one action. ",
    ///               }
    ///             }
    ///     </code>
    ///     </open-api-response>
    ///     <open-api-response status-code="424" description="Failed Dependency" />
    ///     <open-api-response status-code="500" description="Internal Server Error ">
    ///         <open-api-header name="Content-Type" value="application/json"/>
    ///         <code language="json">
    ///             {
    ///               "error": {
    ///                 "errorCause": 1,
    ///                 "httpStatus": "Internal Server Error",
    ///                 "message": "Failed to clear all hotkeys (1)."
    ///               }
    ///             }
    ///     </code>
    ///     </open-api-response>
    /// </open-api-responses>
    [HttpDelete("settings/actions/clear-all-sources-hotkeys")]
    public async Task<IActionResult> ClearAllSourcesHotkeys()
    {
        string username = this.GetAuthenticatedUsername();
        string hostName = this.GetHostName();
        // The mode check comes before any adapter call, so a device in the wrong mode is never
        // modified. When the check returns true, deviceModeConflict holds the 409 result that is
        // returned as is.
        if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx,
            out ConflictObjectResult? deviceModeConflict))
        {
            // The denial text names the mode setting the device is currently configured with. It
            // does not name the mode the operation requires.
            logger.LogDenialAuditMessageForInvalidRequest("Clear all sources hotkeys", username, hostName,
                $"Hotkeys only supported in {deviceAdapter.OperationalModeSettings} operational mode");

            return deviceModeConflict;
        }

        OperationOutcome outcome = await hotkeysAdapter.ClearAllSourcesHotkeysAsync().ConfigureAwait(false);

        if (outcome.IsSuccess())
        {
            // Clearing all hotkeys has no single subject, so an empty HotkeysCombinations is
            // recorded as the audit payload on both success and failure.
            logger.LogSuccessAuditMessage("Clear all sources hotkeys", username, hostName, new HotkeysCombinations());

            return NoContent();
        }

        logger.LogFailureAuditMessage("Clear all sources hotkeys", username, hostName, new HotkeysCombinations());

        // The failure audit is written once, before the outcome is mapped to a status code. Every
        // non-success outcome is therefore logged the same way, whichever of the three responses
        // follows.
        if (outcome == OperationOutcome.SourceIsUsedSeveralTimes)
        {
            return Conflict(new LocalErrorResponseStatus
            {
                ErrorCause = outcome,
                Message = "Failed to clear all sources hotkeys because one or more hotkeys would be used for more than one action."
            });
        }

        // A hotkey manager that is not initialized is reported as 424 Failed Dependency rather
        // than 500. This signals that a component the request depends on is not ready.
        if (outcome == OperationOutcome.NotInitialized)
        {
            return StatusCode((int)HttpStatusCode.FailedDependency,
                new LocalErrorResponseStatus { ErrorCause = outcome, Message = "Hotkey manager is not initialized." });
        }

        // Interpolating the enum gives its member name, or its number if no member matches. For
        // example, a NotInitialized-like outcome that reached here would read "Failed to clear all
        // hotkeys (NotInitialized)."
        return StatusCode((int)HttpStatusCode.InternalServerError,
            new LocalErrorResponseStatus { ErrorCause = outcome, Message = $"Failed to clear all hotkeys ({outcome})." });
    }

    /// <summary>
    ///  Deletes user certificate presented earlier, if any
    /// </summary>
    /// <open-api tags="Security" operationId="DeleteUserCertificate"/>
    /// <open-api-responses>
    ///     <open-api-response status-code="204" description="No Content " />
    ///     <open-api-response status-code="404" description="Not Found ">
    ///         <open-api-header name="Content-Type" value="application/json"/>
    ///         <code language="json">
    ///             {
    ///               "error": {
    ///                 "errorCause": 71,
    ///                 "httpStatus": "Not Found ",
    ///                 "message": "The specified certificate name was not found. ",
    ///               }
    ///             }
    ///     </code>
    ///     </open-api-response> 
    ///     <open-api-response status-code="500" description="Internal Server Error ">
    ///         <open-api-header name="Content-Type" value="application/json"/>
    ///         <code language="json">
    ///             {
    ///               "error": {
    ///                 "errorCause": 71,
    ///                 "httpStatus": "Internal Server Error ",
    ///                 "message": "Failed to delete the certificate. ",
    ///               }
    ///             }
    ///     </code>
    ///     </open-api-response>
    /// </open-api-responses>
    [HttpDelete("settings/actions/delete-user-certificate")]
    public async Task<IActionResult> DeleteUserCertificate(string certificateName)
    {
        await Task.CompletedTask.ConfigureAwait(false);     
        
        string username = this.GetAuthenticatedUsername();
        string hostName = this.GetHostName();
        // There is no mode check and no validation of certificateName here. Null or blank names go
        // straight to the adapter, and its outcome alone decides the response.
        OperationOutcome outcome = await certificatesAdapter.RemoveUserCertificateAsync(certificateName);

        switch (outcome)
        {
            case OperationOutcome.Success:
                logger.LogOperationSuccessAuditMessage("delete", "certificate", username, hostName);

                return NoContent();
            // The adapter reports a missing certificate with the same UnknownSourceId outcome used
            // for hotkey sources. It is mapped to 404 with a certificate-specific message.
            case OperationOutcome.UnknownSourceId:
                logger.LogDenialAuditMessageForInvalidRequest("Delete certificate", username, hostName);

                return StatusCode((int)HttpStatusCode.NotFound,
                    new LocalErrorResponseStatus(null, OperationOutcome.UnknownSourceId,
                        HttpStatusCode.NotFound.ToString(), "The specified certificate name was not found."));
            // Any outcome other than Success or UnknownSourceId, including partial or unexpected
            // ones, ends as 500 carrying that outcome as the error cause.
            default:
                logger.LogDenialAuditMessageForInvalidRequest("Delete certificate", username, hostName);

                return StatusCode((int)HttpStatusCode.InternalServerError,
                    new LocalErrorResponseStatus(null, outcome, HttpStatusCode.InternalServerError.ToString(),
                        "Failed to delete the certificate."));
        }
    }


    /// <summary>
    /// Delete the specific source hotkey 
    /// </summary>
    /// <open-api tags="Hotkeys" operationId="DeleteSourceHotkey"/>
    /// <open-api-responses>
    ///     <open-api-response status-code="204" description="No Content " />
    ///     <open-api-response status-code="400" description="Bad Request " >
    ///         <open-api-header name="Content-Type" value="application/json"/>
    ///         <code language="json">
    ///             {
    ///               "error": {
    ///                 "errorCause": 11,
    ///                 "httpStatus": "Bad Request",
    ///                 "message": "The request's source ID is missing or consists of white spaces."
    ///               }
    ///             }
    ///     </code>
    ///     </open-api-response>
    ///     <open-api-response status-code="404" description="Not Found ">
    ///         <open-api-header name="Content-Type" value="application/json"/>
    ///         <code language="json">
    ///             {
    ///               "error": {
    ///                 "errorCause": 71,
    ///                 "httpStatus": "Not Found",
    ///                 "message": "The passed source ID currently is either unknown or has no hotkey assigned."
    ///               }
    ///             }
    ///     </code>
    ///     </open-api-response>
    ///     <open-api-response status-code="424" description="Failed Dependency" />
    ///     <open-api-response status-code="500" description="Internal Server Error "  >
    ///         <open-api-header name="Content-Type" value="application/json"/>
    ///         <code language="json">
    ///             {
    ///               "error": {
    ///                 "errorCause": 1,
    ///                 "httpStatus": "Internal Server Error",
    ///                 "message": "Failed to set source hotkey (1)."
    ///               }
    ///             }
    ///     </code>
    ///</open-api-response>
    ///</open-api-responses>
    [HttpDelete("settings/actions/delete-source-hotkey")]
    public async Task<IActionResult> DeleteSourceHotkey([FromQuery] string sourceId)
    {
        string username = this.GetAuthenticatedUsername();
        string hostName = this.GetHostName();
        // The mode check runs before the sourceId validation. A request on a device in the wrong
        // mode therefore gets 409 even when sourceId is also empty, never 400.
        if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx,
            out ConflictObjectResult? deviceModeConflict))
        {
            logger.LogDenialAuditMessageForInvalidRequest("Delete source hotkey", username, hostName,
                $"Hotkeys only supported in {deviceAdapter.OperationalModeSettings} operational mode");

            return deviceModeConflict;
        }

        // Null, empty and whitespace-only IDs are all rejected here, before the adapter is called.
        // The same text is used for both the audit reason and the response message.
        if (string.IsNullOrWhiteSpace(sourceId))
        {
            const string errorMessage = "The request's source ID is missing or consists of white spaces.";

            logger.LogDenialAuditMessageForInvalidRequest(
                "Delete source hotkey", username, hostName, errorMessage);

            return BadRequest(new LocalErrorResponseStatus
            {
                ErrorCause = ErrorCause.ParameterEmpty,
                Message = errorMessage
            });
        }

        var outcome = await hotkeysAdapter.RemoveSourceHotkeyAsync(sourceId).ConfigureAwait(false);

        if (outcome.IsSuccess())
        {
            logger.LogSuccessAuditMessage("Delete source hotkey", username, hostName, sourceId);

            return NoContent();
        }

        // As in ClearAllSourcesHotkeys, every failed outcome is audited once with the rejected
        // sourceId before being mapped to a status code.
        logger.LogFailureAuditMessage("Delete source hotkey", username, hostName, sourceId);

        switch (outcome)
        {
            // UnknownSourceId covers both an ID the device does not know and a known source with
            // no hotkey assigned. Both answer 404.
            case OperationOutcome.UnknownSourceId:
                return NotFound(new LocalErrorResponseStatus
                {
                    ErrorCause = outcome,
                    Message = "The passed source ID currently is either unknown or has no hotkey assigned."
                });
            case OperationOutcome.NotInitialized:
                return StatusCode((int)HttpStatusCode.FailedDependency,
                    new LocalErrorResponseStatus { ErrorCause = outcome, Message = "Hotkey manager is not initialized." });
            default:
                return StatusCode((int)HttpStatusCode.InternalServerError,
                    new LocalErrorResponseStatus { ErrorCause = outcome, Message = $"Failed to set source hotkey ({outcome})." });
        }

    }

    /// <summary>
    /// Deletes the settings of the Rx connection.
    /// </summary>
    /// <remarks>
    /// Deleting the Rx connection stops the Device service and triggers a system reboot.
    /// </remarks>
    /// <open-api tags="Connection Settings" operationId="DeleteRxConnectionSettings"/>
    /// <open-api-responses>
    ///     <open-api-response status-code="204" description="No Content " />
    ///     <open-api-response status-code="409" description="Conflict ">
    ///         <open-api-header name="Content-Type" value="application/json"/>
    ///         <code language="json">
    ///         {
    ///               "error": {
    ///                 "errorCause": 73,
    ///                 "httpStatus": "Conflict ",
    ///               }
    ///         }
    ///         </code>
    ///     </open-api-response>
    ///     <open-api-response status-code="424">
    ///         <open-api-header name="Content-Type" value="application/json"/>
    ///         <code language="json">
    ///             {
    ///               "error": {
    ///                 "errorCause": -2147483647,
    ///                 "httpStatus": "Failed Dependency ",
    ///                 "message": "Error with the other device involved with the operation. "
    ///               }
    ///             }
    ///         </code>
    ///     </open-api-response>
    ///     <open-api-response status-code="500" description="Internal Server Error ">
    ///         <open-api-header name="Content-Type" value="application/json"/>
    ///         <code language="json">
    ///             {
    ///               "error": {
    ///                 "errorCause": 1,
    ///                 "httpStatus": "Internal Server Error ",
    ///                 "message": "Failed to delete connection 1. "
    ///               }
    ///             }
    ///         </code>
    ///     </open-api-response>
    /// </open-api-responses >
    [HttpDelete("settings/connection")]
    public async Task<IActionResult> DeleteRxConnectionSettings()
    {
        await Task.CompletedTask.ConfigureAwait(false);

        string username = this.GetAuthenticatedUsername();
        string hostName = this.GetHostName();

        if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx,
            out ConflictObjectResult? deviceModeConflict))
        {
            // This message reports the mode status, while the hotkey endpoints report the mode
            // settings. The audit text shows what the device currently runs as.
            logger.LogOperationDenialAuditMessage("delete", "Connection settings", username, hostName,
                $"Operation not supported - device is configured as {deviceAdapter.OperationalModeStatus}.");

            return deviceModeConflict;
        }

        OperationOutcome result = await rxConnectionAdapter.DeleteConnectionSettingsAsync();

        // OperationOutcome is tested as a flags value here, so any result that carries the
        // OtherError bit becomes 424, whatever other bits it has. This check runs before the
        // switch, so the switch below only sees results without that bit. Moving it after the
        // switch would let a combined value fall into the default 500 branch instead. No audit
        // message is written on this path.
        if (result.HasFlag(OperationOutcome.OtherError))
        {
            return StatusCode((int)HttpStatusCode.FailedDependency,
                new LocalErrorResponseStatus
                {
                    ErrorCause = result,
                    Message = "Error with the other device involved with the operation."
                }
            );
        }

        switch (result)
        {
            case OperationOutcome.Success:
            // A deletion that needed an extra recovery step still counts as done. It is audited
            // and answered exactly like a plain success, so the client cannot tell the two apart.
            case OperationOutcome.OperationCompletedWithAdditionalRecovery:
                logger.LogOperationSuccessAuditMessage("delete", "Connection settings", username, hostName);
                return NoContent();
            // The adapter can report a conflict even after the operational-mode check above has
            // passed. That case is audited as a denial rather than a failure and is returned as
            // 409.
            case OperationOutcome.ConflictWithOtherDevice:
                logger.LogOperationDenialAuditMessage("delete", "Connection settings", username, hostName);

                return Conflict(new LocalErrorResponseStatus
                    {
                        ErrorCause = result,
                        Message = "Conflict: the device is configured as a transmitter and thus doesn't support this operation."
                    }
                );
            default:
                logger.LogOperationFailureAuditMessage("delete", "Connection settings", username, hostName);
                return StatusCode((int)HttpStatusCode.InternalServerError,
                    new LocalErrorResponseStatus { ErrorCause = result, Message = $"Failed to delete connection {result}." });
        }
    }

    /// <summary>
    /// Upload video connector's certificate file.
    /// </summary>
    /// <remarks>
    /// If the certificate needs a passphrase to be used, it must be set in the AddUserCertificateOptions.userPassphrase
    /// request's property.
    /// </remarks>
    /// <open-api tags="Security" operationId="AddUserCertificate"/>
    /// <open-api-responses>
    ///     <open-api-response status-code="201" description="Created " >
    ///         <open-api-header name="Content-Type" value="application/json"/>
    ///     </open-api-response>
    /// </open-api-responses>
    /// <open-api-form-body>
    ///     <open-api-body-parameter name="State">
    ///         <description>State of the operation. The possible values are: <br/>dhc-complete : The transfer operation was successfully completed. <br/>dhc-on-going : The transfer operation is still under way. <br/>dhc-error : The transfer operation failed because of an error.  <br/></description>
    ///     </open-api-body-parameter>
    ///     <open-api-body-parameter name="Video connector ID">
    ///         <description>Video connector's ID</description>
    ///     </open-api-body-parameter>
    ///     <open-api-body-parameter name="Body">
    ///         <description>Contains the binary contents of the certificate file.</description>
    ///     </open-api-body-parameter>
    ///     <open-api-body-parameter name="CancellationToken">
    ///         <description>Propagates notification that the action should be canceled.</description>
    ///     </open-api-body-parameter>
    /// </open-api-form-body>
    [HttpPut("settings/upload-user-certificate")]
    [DisableFormValueModelBinding]
    [MaxSizeRequestBodyLimit(SecurityGlobals.MAX_X509_CERTIFICATE_SIZE)]
    public async Task<IActionResult> AddUserCertificate(int videoConnectorId,
        IFormFile? body, CancellationToken cancellationToken)
    {
        // The parameter is nullable because form binding is disabled on this action and no file
        // may be bound. A missing file is thrown as an exception here rather than answered with a
        // JSON error body.
        if (body is null)
        {
            throw new ArgumentNullException(nameof(body));
        }

        string username = this.GetAuthenticatedUsername();
        string hostName = this.GetHostName();

        // The uploaded bytes are passed as a read stream without being buffered here. The request
        // body size is already capped by the MaxSizeRequestBodyLimit attribute at
        // SecurityGlobals.MAX_X509_CERTIFICATE_SIZE.
        OperationOutcome outcome =
            await certificatesAdapter.AddUserCertificateAsync(videoConnectorId, body.OpenReadStream());

        // Only an exact Success counts as created. Any other outcome, including ones that the
        // IsSuccess check used elsewhere might accept, is logged as a denial and answered with
        // 500.
        if (outcome == OperationOutcome.Success)
        {
            // The audit entry records the file name as the client sent it in the form. It does not
            // record the video connector ID.
            logger.LogCreatedEntityAuditMessage("Certificate", body.FileName, username, hostName);

            // 201 is returned with no body and no location header.
            return new StatusCodeResult(StatusCodes.Status201Created);
        }

        logger.LogCreatedEntityDenialAuditMessage("certificate", username, hostName);

        return StatusCode((int)HttpStatusCode.InternalServerError, new LocalErrorResponseStatus());
    }

}
