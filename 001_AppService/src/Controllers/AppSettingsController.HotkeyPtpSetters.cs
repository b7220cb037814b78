using Microsoft.AspNetCore.Mvc;
using System.Net;


using InternalTypes;
using InternalTypes.Device;


using ServiceCommon.Extensions;
using ServiceCommon.Extensions.AuditLogging;

namespace AppService.Controllers;

/// <summary>
/// Represents the service Settings API controller.
/// </summary>
public partial class AppSettingsController : SettingsControllerBase
{
    /// <summary>
    /// Sets the OSD hotkey configuration.
    /// </summary>
    /// <param name="body">The new hotkey to set. It must contain a active key like F1, F2, F3, etc. and at least one or none modifiers of type (Left-Alt, Right-Alt, Left-Control, Right-Control, Left-Shift, Right-Shift). The active key is mandatory to configure the hotkey.</param>
    /// <response code="204">The OSD hotkey was set with success.</response>
    /// <response code="400">The OSD hotkey cannot be set because one or more parameters are invalid, including when the active key is not set or the request body is malformed.</response>
    /// <response code="409">The OSD hotkey cannot be set because one or more hotkeys are already in use for a different actions.</response>
    /// <response code="424">The OSD hotkey cannot be set because the HotkeyManager is not initialized yet.</response>
    /// <response code="500">The OSD hotkey cannot be set because of an internal error.</response>
    private async Task<IActionResult> SetOsdHotkeyAsync(HotkeysCombination body)
    {
        var authenticatedUsername = this.GetAuthenticatedUsername();
        var hostName = this.GetHostName();

        // Checked before the body, so a device in the wrong operational mode answers 409 even when
        // the body is null or invalid. The conflict result comes from the device adapter and is
        // returned unchanged.
        if (deviceAdapter.CheckForConflictWithDeviceMode(OperationalMode.Rx, out ConflictObjectResult? conflictObjectResult))
        {
            logger.LogDenialAuditMessageForInvalidRequest("Set OSD hotkey", authenticatedUsername, hostName, $"Hotkeys only supported in {deviceAdapter.OperationalModeSettings} operational mode");

            return conflictObjectResult;
        }
        else if (body is null)
        {
            var message = "The request's OSD hotkey is invalid or incorrectly formatted.";
            logger.LogDenialAuditMessageForInvalidRequest("Set OSD hotkey", authenticatedUsername, hostName, message);

            return BadRequest(new LocalErrorResponseStatus()
            {
                ErrorCause = ErrorCause.MalformedBody,
                Message = message
            });
        }
        else if (body.ActiveKey == ActiveKey.NoKey)
        {
            var message = "The request's OSD hotkey active key must be set to a valid value.";
            logger.LogDenialAuditMessageForInvalidRequest("Set OSD hotkey", authenticatedUsername, hostName, message);

            return BadRequest(new LocalErrorResponseStatus()
            {
                ErrorCause = ErrorCause.ParameterInvalid,
                Message = message
            });
        }
        else
        {
            var operationOutcome = await hotkeysAdapter.SetOsdHotkeyAsync(body).ConfigureAwait(continueOnCapturedContext: false);

            if (operationOutcome.IsSuccess())
            {
                logger.LogSuccessAuditMessage("Set OSD hotkey", authenticatedUsername, hostName, body);

                return NoContent();
            }
            else
            {
                // The failure audit entry is written before the status is chosen, so every
                // non-success outcome is audited the same way whatever code the client gets.
                logger.LogFailureAuditMessage("Set OSD hotkey", authenticatedUsername, hostName, body);

                // Only HotkeysConflict maps to 409 and HotkeysUnsupportedOperation to 424. Any
                // other failed outcome falls through to 500 with the outcome name in the message,
                // so a new outcome added to the adapter surfaces as 500 until it is given a case
                // here.
                return operationOutcome switch
                {
                    OperationOutcome.HotkeysConflict => Conflict(new LocalErrorResponseStatus()
                    {
                        ErrorCause = (ErrorCause)operationOutcome,
                        Message = "Failed to set OSD hotkey because one or more hotkeys would be used for more than one action."
                    }),
                    OperationOutcome.HotkeysUnsupportedOperation => StatusCode((int)HttpStatusCode.FailedDependency, new LocalErrorResponseStatus()
                    {
                        ErrorCause = (ErrorCause)operationOutcome,
                        Message = $"Hotkey manager is not initialized."
                    }),
                    _ => StatusCode((int)HttpStatusCode.InternalServerError, new LocalErrorResponseStatus()
                    {
                        ErrorCause = (ErrorCause)operationOutcome,
                        Message = $"Failed to set OSD hotkey ({operationOutcome})."
                    }),
                };
            }
        }
    }

    /// <summary>
    /// Sets the encryption adapter configuration.
    /// </summary>
    /// <param name="body">The encryption configuration to set, including the pre-shared keys used to encrypt the streams.</param>
    /// <response code="204">The encryption adapter settings was set with success.</response>
    /// <response code="400">The encryption adapter cannot be set because the body is incorrectly formatted or one or more pre-shared keys are invalid.</response>
    /// <response code="500">The encryption adapter cannot be set because of an internal error.</response>
    async Task<IActionResult> SetEncryptionAdapterAsync(PepSettings body)
    {
        // The method has no other await; this keeps the asynchronous signature while the
        // encryption configuration itself runs synchronously.
        await Task.CompletedTask;

        // Unlike the other setters, this one writes no audit entries on any path, neither for
        // denial nor for success or failure.
        if (body == null)
        {
            return BadRequest(new LocalErrorResponseStatus()
            {
                ErrorCause = ErrorCause.MalformedBody,
                Message = "The body is empty or badly formatted."
            });
        }

        // Configure both validates and applies the settings; a validation failure comes back only
        // as an outcome, so every check on keys and stream types happens inside the adapter.
        OperationOutcome operationOutcome = this.encryptionAdapter.Configure(body);

        if (operationOutcome.IsSuccess())
        {
            return NoContent();
        }
        else
        {
            // Validation outcomes become 400 and anything unrecognised becomes 500 with the raw
            // outcome name. Message texts are fixed per outcome and do not say which key or stream
            // was at fault.
            return operationOutcome switch
            {
                OperationOutcome.OnlyHexadecimalValuesAllowed => BadRequest(new LocalErrorResponseStatus()
                {
                    ErrorCause = (ErrorCause)operationOutcome,
                    Message = $"The configuration contains at least one invalid hexadecimal string."
                }),
                OperationOutcome.MissingPreSharedKeyIdentifier => BadRequest(new LocalErrorResponseStatus()
                {
                    ErrorCause = (ErrorCause)operationOutcome,
                    Message = $"At least one pre-shared key identifier to encrypt a stream is not found in the configured pre-shared keys or the pre-shared key identifier is not already configured; the pre-shared key must be provided."
                }),
                OperationOutcome.StreamTypeIsNotDefined => BadRequest(new LocalErrorResponseStatus()
                {
                    ErrorCause = (ErrorCause)operationOutcome,
                    Message = $"Stream type to encrypt is not a defined value."
                }),
                OperationOutcome.NumberOfPreSharedKeysHasBeenReached => BadRequest(new LocalErrorResponseStatus()
                {
                    ErrorCause = (ErrorCause)operationOutcome,
                    Message = "A maximum of four pre-shared keys can be configured."
                }),
                OperationOutcome.UdpStreamMustBeSetToNoEncryption => BadRequest(new LocalErrorResponseStatus()
                {
                    ErrorCause = (ErrorCause)operationOutcome,
                    Message = "The USB stream must be encrypted."
                }),
                _ => StatusCode((int)HttpStatusCode.InternalServerError, new LocalErrorResponseStatus()
                {
                    ErrorCause = (ErrorCause)operationOutcome,
                    Message = $"Error {operationOutcome}"
                })
            };
        }
    }

    /// <summary>
    /// Sets the PTP settings.
    /// </summary>
    /// <param name="body">The PTP settings to set containing mode configuration parameters and a global settings section.</param>
    /// <response code="204">Ptp settings were set with success.</response>
    /// <response code="400">Ptp settings request is invalid or incorrectly formatted.</response>
    /// <response code="422">Ptp settings request contains some parameters that are not in allowed range.</response>
    /// <response code="500">Ptp settings could not be set because of an internal error or because the specified mode is not allowed.</response>
    private async Task<IActionResult> SetPtpSettingsAsync(PtpGlobalSettings body)
    {
        // No other work here is asynchronous before the time adapter call; the completed task only
        // keeps the method shape consistent.
        await Task.CompletedTask.ConfigureAwait(false);

        var authenticatedUsername = this.GetAuthenticatedUsername();
        var hostName = this.GetHostName();

        if (body == null)
        {
            // This denial entry carries no reason text, unlike the denials further down.
            this.logger.LogDenialAuditMessageForInvalidRequest("PTP settings", authenticatedUsername, hostName);

            return this.StatusCode((int)HttpStatusCode.BadRequest, new LocalErrorResponseStatus()
            {
                ErrorCause = ErrorCause.MalformedBody,
                Message = "Request body or inputs are incorrectly formatted",
                ExceptionType = "BadRequest"
            });
        }

        // Three failure outcomes get their own response below. Any other failed outcome is
        // reported as 500; only a successful outcome reaches the success audit and 204.
        var operationOutcome = await this.timeAdapter.SetPtpSettings(body);

        if (operationOutcome == OperationOutcome.PtpFailedToStopTimeSync)
        {
            this.logger.LogFailureAuditMessage("PTP settings", authenticatedUsername, hostName, body.ToString());

            return this.StatusCode((int)HttpStatusCode.InternalServerError, new LocalErrorResponseStatus()
            {
                ErrorCause = (ErrorCause)operationOutcome,
                Message = "Failed to set Ptp settings",
                ExceptionType = "InternalServerError"
            });
        }

        // A forbidden mode is reported with status 500 while ExceptionType says Forbidden; callers
        // that rely on the status code cannot tell it apart from an internal error without reading
        // ErrorCause.
        if (operationOutcome == OperationOutcome.ForbiddenPtpMode)
        {
            // Settings may be null even when the body is not, so the mode is read with a
            // null-conditional and "(null settings)" is printed instead.
            this.logger.LogDenialAuditMessageForInvalidRequest("PTP settings", authenticatedUsername, hostName, $"Settings has a forbidden value for mode {body.Settings?.Mode.ToString() ?? "(null settings)"}.");

            return this.StatusCode((int)HttpStatusCode.InternalServerError, new LocalErrorResponseStatus()
            {
                ErrorCause = (ErrorCause)operationOutcome,
                Message = $"The specified PTP mode {body.Settings?.Mode.ToString() ?? "(null settings)"} is not allowed.",
                ExceptionType = "Forbidden"
            });
        }

        // Log interval ranges are enforced by the time adapter; the bounds in the message (Sync
        // -1..1, Announce 0..4, DelayReq 0..5) are text only and must be kept in step with that
        // adapter by hand.
        if (operationOutcome == OperationOutcome.PtpLogIntervalsOutOfRange)
        {
            this.logger.LogDenialAuditMessageForInvalidRequest("PTP settings", authenticatedUsername, hostName, $"Settings has one or more Log Intervals out of range.");

            return this.StatusCode((int)HttpStatusCode.UnprocessableEntity, new LocalErrorResponseStatus()
            {
                ErrorCause = (ErrorCause)operationOutcome,
                Message = "Invalid parameters for Log Intervals. Values must be an integer between -1 and 1 (Sync), 0 and 4 (Announce) or 0 and 5 (DelayReq).",
                ExceptionType = "UnprocessableEntity"
            });
        }

        if (!operationOutcome.IsSuccess())
        {
            this.logger.LogFailureAuditMessage("PTP settings", authenticatedUsername, hostName, body.ToString());

            return this.StatusCode((int)HttpStatusCode.InternalServerError, new LocalErrorResponseStatus()
            {
                ErrorCause = (ErrorCause)operationOutcome,
                Message = $"Failed to set Ptp settings ({operationOutcome}).",
                ExceptionType = "InternalServerError"
            });
        }

        // Reached only for successful outcomes.
        this.logger.LogSuccessAuditMessage("PTP Settings", authenticatedUsername, hostName, body.ToString());

        return this.NoContent();
    }

    /// <summary>
    /// Update the active source hotkeys configuration.
    /// </summary>
    /// <param name="sourceId">The identifier of the active source to update the hotkeys of.</param>
    /// <param name="body">The new hotkey to set. It must contain a active key like F4, F5, F6, F7, F8 or NumpadKey and at least one or none modifiers of type (Left-Alt, Right-Alt, Left-Control, Right-Control, Left-Shift, Right-Shift). The active key is mandatory to configure the hotkey.</param>
    /// <response code="204">The source hotkey was set with success.</response>
    /// <response code="400">The source hotkey cannot be set because one or more parameters are invalid, including when the source ID is empty or the request body is missing or malformed.</response>
    /// <response code="409">The source hotkey cannot be set because one or more hotkeys are already in use for a different actions.</response>
    /// <response code="424">The source hotkey cannot be set because the HotkeyManager is not initialized yet.</response>
    /// <response code="500">The source hotkey cannot be set because of an internal error.</response>
    private async Task<IActionResult> SetSourceHotkeyAsync(string sourceId, HotkeysCombination body)
    {
        var authenticatedUsername = this.GetAuthenticatedUsername();
        var hostName = this.GetHostName();

        // The mode check runs first, as in the OSD setter, so a device in the wrong mode returns
        // 409 before the source ID or body is looked at.
        if (deviceAdapter.CheckForConflictWithDeviceMode(OperationalMode.Rx, out ConflictObjectResult? conflictObjectResult))
        {
            logger.LogDenialAuditMessageForInvalidRequest("Set source hotkey", authenticatedUsername, hostName, $"Hotkeys only supported in {deviceAdapter.OperationalModeSettings} operational mode");

            return conflictObjectResult;
        }
        else if (string.IsNullOrWhiteSpace(sourceId))
        {
            var message = "The request's source ID is missing or consists of white spaces.";
            logger.LogDenialAuditMessageForInvalidRequest("Set source hotkey", authenticatedUsername, hostName, message);

            return BadRequest(new LocalErrorResponseStatus()
            {
                ErrorCause = ErrorCause.ParameterEmpty,
                Message = message
            });
        }
        else if (body is null)
        {
            var message = "The request's source hotkey setting is invalid or incorrectly formatted.";
            logger.LogDenialAuditMessageForInvalidRequest("Set source hotkey", authenticatedUsername, hostName, message);

            return BadRequest(new LocalErrorResponseStatus()
            {
                ErrorCause = ErrorCause.MalformedBody,
                Message = message
            });
        }
        else
        {
            var operationOutcome = await hotkeysAdapter.UpdateSourceHotkeyAsync(sourceId, body).ConfigureAwait(continueOnCapturedContext: false);

            if (operationOutcome.IsSuccess())
            {
                logger.LogSuccessAuditMessage("Set source hotkey", authenticatedUsername, hostName, body);

                return NoContent();
            }
            else
            {
                logger.LogFailureAuditMessage("Set source hotkey", authenticatedUsername, hostName, body);

                // Same mapping as the OSD setter: conflict is 409, an uninitialised hotkey manager
                // is 424, and every other failure is 500 naming the outcome.
                return operationOutcome switch
                {
                    OperationOutcome.HotkeysConflict => Conflict(new LocalErrorResponseStatus()
                    {
                        ErrorCause = (ErrorCause)operationOutcome,
                        Message = "Failed to set source hotkey because one or more hotkeys would be used for more than one action."
                    }),
                    OperationOutcome.HotkeysUnsupportedOperation => StatusCode((int)HttpStatusCode.FailedDependency, new LocalErrorResponseStatus()
                    {
                        ErrorCause = (ErrorCause)operationOutcome,
                        Message = $"Hotkey manager is not initialized."
                    }),
                    _ => StatusCode((int)HttpStatusCode.InternalServerError, new LocalErrorResponseStatus()
                    {
                        ErrorCause = (ErrorCause)operationOutcome,
                        Message = $"Failed to set source hotkey ({operationOutcome})."
                    }),
                };
            }
        }
    }
}
