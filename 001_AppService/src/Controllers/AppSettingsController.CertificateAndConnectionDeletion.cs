using System.Net;
using InternalTypes.Device;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using ServiceCommon.Extensions;
using ServiceCommon.Extensions.AuditLogging;

namespace AppService.Controllers;

/// <summary>
/// Device's application settings controller
/// </summary>
public partial class AppSettingsController : SettingsControllerBase
{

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
    private async Task<IActionResult> DeleteUserCertificate(string certificateName)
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
                    new LocalErrorResponseStatus(null, (ErrorCause)OperationOutcome.UnknownSourceId,
                        HttpStatusCode.NotFound.ToString(), "The specified certificate name was not found."));
            // Any outcome other than Success or UnknownSourceId, including partial or unexpected
            // ones, ends as 500 carrying that outcome as the error cause.
            default:
                logger.LogDenialAuditMessageForInvalidRequest("Delete certificate", username, hostName);

                return StatusCode((int)HttpStatusCode.InternalServerError,
                    new LocalErrorResponseStatus(null, (ErrorCause)outcome, HttpStatusCode.InternalServerError.ToString(),
                        "Failed to delete the certificate."));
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
    private async Task<IActionResult> DeleteRxConnectionSettings()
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
                    ErrorCause = (ErrorCause)result,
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
                        ErrorCause = (ErrorCause)result,
                        Message = "Conflict: the device is configured as a transmitter and thus doesn't support this operation."
                    }
                );
            default:
                logger.LogOperationFailureAuditMessage("delete", "Connection settings", username, hostName);
                return StatusCode((int)HttpStatusCode.InternalServerError,
                    new LocalErrorResponseStatus { ErrorCause = (ErrorCause)result, Message = $"Failed to delete connection {result}." });
        }
    }

}
