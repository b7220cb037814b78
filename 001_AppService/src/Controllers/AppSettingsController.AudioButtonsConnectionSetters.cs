/*
 * Three private async controller actions take a request body, check it, pass it to an adapter,
 * write an audit entry and turn the adapter's OperationOutcome into an HTTP result. The actions
 * set the audio stream input source, the hardware button lock and the receiver connection
 * settings. They share the class's logger and its device, streaming and receiver-connection
 * adapters. The two mode-dependent actions first ask ControllerUtils whether the device's
 * operational mode conflicts with the mode they name, and return its ready 409 result if so. Only
 * after that do they validate the body and call the adapter.
 */
using System;
using System.Threading.Tasks;
using InternalTypes.Device;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using ServiceCommon.Extensions;
using ServiceCommon.Extensions.AuditLogging;

namespace AppService.Controllers
{
    public partial class AppSettingsController : SettingsControllerBase
    {
        /// <summary>
        ///         The body is the value that the audio input source is set to.
        ///         Must be one of.
        ///         Defined: 0
        ///         Camera: 1
        ///         Mic: 2
        ///         Unknown: 3
        ///         1
        ///         See Integrator Manual for more details.
        /// </summary>
        /// <param name="body">AudioStreamInputSourceSettings object.</param>
        /// <response code="401">Unauthorized.</response>
        /// <response code="403">Forbidden.</response>
        /// <response code="409">
        ///         Operation is not supported due to Device configured to conflicting operational mode.
        /// </response>
        /// <response code="5xx">Unexpected Error</response>
        /// <response code="204">Audio Stream Input Source set.</response>
        /// <response code="400">Validation error due to issues such as missing mandatory field.</response>
        private async Task<IActionResult> SetAudioStreamInputSource([FromBody] AudioStreamInputSourceSettings body)
        {
            // Awaiting an already completed task finishes at once without yielding, so nothing
            // runs between entry and the mode check.
            await Task.CompletedTask.ConfigureAwait(false);

            // When the helper reports a conflict with the Tx mode, its ConflictObjectResult is
            // returned as is. This exit comes before the username and host are read, so unlike
            // SetConnectionSettings it writes no audit entry.
            if (ControllerUtils.CheckForConflictWithDeviceMode(this.deviceAdapter, OperationalMode.Tx, out ConflictObjectResult errorResponse))
            {
                return errorResponse;
            }

            // The caller's username and host are read once and reused in every audit entry below,
            // whichever branch is taken.
            var username = this.GetAuthenticatedUsername();
            var hostname = this.GetHostName();

            // check the request itself
            if (body == null)
            {
                // A null body is recorded as a denial, not a failure, because the adapter is never
                // reached. The response is a plain string rather than a LocalErrorResponseStatus.
                AuditLogsExtensions.LogDenialAuditMessageForInvalidRequest(this.logger, "Audio stream input source", username, hostname);

                return this.BadRequest("The audio stream input source setting is missing or badly formatted.");
            }

            // Only the null check happens here. Whether body.Selection names a defined source is
            // left to the streaming adapter, which reports an undefined value as InvalidArgument.
            InternalTypes.Device.OperationOutcome operationOutcome = await this.streamingAdapter.SetAudioStreamInputSource(body);

            // Which outcomes count as success is decided by the IsSuccess extension. Every one of
            // them gives 204, and the chosen Selection is written to the audit log.
            if (operationOutcome.IsSuccess())
            {
                AuditLogsExtensions.LogSuccessAuditMessage(this.logger, "Audio stream input source", username, hostname, body.Selection);

                return this.NoContent();
            }

            // Each failing outcome below is audited with the requested Selection and its own
            // message before the response is built, so every adapter failure leaves exactly one
            // audit entry.
            switch (operationOutcome)
            {
                // An undefined selection becomes 400 with ErrorCause.NotDefined, and the rejected
                // value appears in the message.
                case InternalTypes.Device.OperationOutcome.InvalidArgument:
                    {
                        string message = $"The audio stream input source {body.Selection} is not defined.";
                        AuditLogsExtensions.LogFailureAuditMessage(this.logger, "Audio stream input source", username, hostname, body.Selection, message);
                        return this.BadRequest(
                            new LocalErrorResponseStatus()
                            {
                                ErrorCause = ErrorCause.NotDefined,
                                Message = message,
                            });
                    }

                // OperationNotSupported becomes 409, the same status the mode check above returns.
                // The audit message and the response message are separate strings here.
                case InternalTypes.Device.OperationOutcome.OperationNotSupported:
                    {
                        string message = "Cannot set the audio stream input source setting on Tx";
                        AuditLogsExtensions.LogFailureAuditMessage(this.logger, "Audio stream input source", username, hostname, body.Selection, message);
                        return this.Conflict(
                            new LocalErrorResponseStatus()
                            {
                                ErrorCause = ErrorCause.InvalidOperation,
                                Message = "Operation invalid on Rx.",
                            });
                    }

                // InvalidOperation is reported as 400 with ErrorCause.NotSupported, not as a
                // conflict.
                case InternalTypes.Device.OperationOutcome.InvalidOperation:
                    {
                        string message = "Cannot set the audio stream input source with the passed-in value.";
                        AuditLogsExtensions.LogFailureAuditMessage(this.logger, "Audio stream input source", username, hostname, body.Selection, message);
                        return this.BadRequest(
                           new LocalErrorResponseStatus()
                           {
                               ErrorCause = ErrorCause.NotSupported,
                               Message = message,
                           });
                    }

                case InternalTypes.Device.OperationOutcome.Failure:
                    {
                        string message = "Failed to update the audio stream input source.";
                        AuditLogsExtensions.LogFailureAuditMessage(this.logger, "Audio stream input source", username, hostname, body.Selection, message);
                        return this.StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus()
                        {
                            ErrorCause = ErrorCause.Failure,
                            Message = message,
                        });
                    }

                // Any outcome not listed gives 500, with the outcome cast numerically into
                // ErrorCause. That cause only means something where the two enums share numeric
                // values.
                default:
                    {
                        string message = "Failed to set the audio stream input source.";
                        AuditLogsExtensions.LogFailureAuditMessage(this.logger, "Audio stream input source", username, hostname, body.Selection, message);
                        return this.StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus()
                        {
                            ErrorCause = (ErrorCause)operationOutcome,
                            Message = message,
                        });
                    }
            }
        }

        /// <summary>
        /// Set hardware buttons setting.
        ///
        /// This API is used to enable/disable external buttons: MUTE, MUTE_RX and MUTE_TX.
        ///
        /// Soft mute buttons only mute separated signals.
        /// Hard mute buttons affect both audio/video signals.
        ///
        /// These setting will not be persisted.
        /// </summary>
        /// <param name="body">HardwareButtons object.</param>
        /// <response code="401">Unauthorized.</response>
        /// <response code="403">Forbidden.</response>
        /// <response code="5xx">Unexpected Error</response>
        /// <response code="204">Hardware button setting set.</response>
        /// <response code="400">Validation error due to issues such as missing mandatory field.</response>
        private async Task<IActionResult> SetHardwareButtonsSetting([FromBody] HardwareButtons body)
        {
            // Like the other actions, this one awaits a finished task before any work, which does
            // not yield.
            await Task.CompletedTask.ConfigureAwait(false);

            var username = this.GetAuthenticatedUsername();
            var hostname = this.GetHostName();

            // The null test must come first: the || short-circuits, so ButtonsLock is never read
            // on a null body. Enum.IsDefined rejects any number that deserialized into ButtonsLock
            // but names no member, so both cases give the same 400 MalformedBody answer.
            if (body == null || !Enum.IsDefined(body.ButtonsLock))
            {
                AuditLogsExtensions.LogDenialAuditMessageForInvalidRequest(this.logger, "Hardware buttons", username, hostname);

                return this.BadRequest(
                    new LocalErrorResponseStatus
                    {
                        ErrorCause = ErrorCause.MalformedBody,
                        Message = "The body is missing or incorrectly formatted.",
                    });
            }

            // Only ButtonsLock is forwarded to the device adapter; the rest of the body is used
            // just for the audit text.
            InternalTypes.Device.OperationOutcome result = await this.deviceAdapter.SetHardwareButtonsLockAsync(body.ButtonsLock);

            // This compares directly with Success instead of using IsSuccess, so every other
            // outcome, whatever it means, becomes 500. The outcome is cast into the ErrorCause.
            if (result != InternalTypes.Device.OperationOutcome.Success)
            {
                AuditLogsExtensions.LogFailureAuditMessage(this.logger, "Hardware buttons", username, hostname, body.ToString(), "Internal error when processing the request.");
                return this.StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus
                {
                    ErrorCause = (ErrorCause)result,
                    Message = "Internal error when processing the request.",
                });
            }

            // The whole body, formatted by its ToString, is the value recorded for a successful
            // change.
            AuditLogsExtensions.LogSuccessAuditMessage(this.logger, "Hardware Buttons", username, hostname, body.ToString());
            return this.NoContent();
        }

        /// <summary>
        /// Gets and sets the connection settings for the Rx.
        /// </summary>
        /// <remarks>
        /// This API is used to provide the basic set of parameters used to establish a connection between transmitter and receiver.
        ///
        /// See Integrator Guide for more details on the default operation of this &apos;connect&apos; process.
        ///
        /// </remarks>
        /// <param name="body">ConnectionSettings object.</param>
        /// <response code="401">Unauthorized.</response>
        /// <response code="403">Forbidden.</response>
        /// <response code="409">
        /// Operation is not supported due to Device configured to conflicting operational mode.
        /// </response>
        /// <response code="5xx">Unexpected Error</response>
        /// <response code="204">Connection Settings set.</response>
        /// <response code="400">Validation error due to issues such as missing mandatory field.</response>
        /// <response code="404">Source Not Found.</response>
        /// <response code="424">Remote Error Status.</response>
        /// <response code="503">Receiver not ready for operation.</response>
        private async Task<IActionResult> SetConnectionSettings([FromBody] ConnectionSettings body)
        {
            // An already completed task is awaited, so the method goes on without yielding.
            await Task.CompletedTask.ConfigureAwait(false);

            var username = this.GetAuthenticatedUsername();
            var hostname = this.GetHostName();

            // Here the mode check is for Rx, and a conflict is audited as a denial that names the
            // device's current OperationalModeStatus before the helper's 409 is returned.
            if (ControllerUtils.CheckForConflictWithDeviceMode(this.deviceAdapter, OperationalMode.Rx, out ConflictObjectResult errorResponse))
            {
                AuditLogsExtensions.LogDenialAuditMessageForInvalidRequest(this.logger, "Connection settings", username, hostname, $"Operation not supported - device is configured as {this.deviceAdapter.OperationalModeStatus}.");
                return errorResponse;
            }

            // Validation runs in a fixed order: null body, then connection type, then auto source.
            // Each check relies on the one before it, so a null body never reaches the property
            // reads.
            if (body == null)
            {
                AuditLogsExtensions.LogDenialAuditMessageForInvalidRequest(this.logger, "Connection settings", username, hostname);

                return this.BadRequest(
                    new LocalErrorResponseStatus()
                    {
                        ErrorCause = ErrorCause.MalformedBody,
                        Message = "The connection settings are null.",
                    });
            }

            // A numeric ConnectionType that names no enum member is refused with NotDefined before
            // any adapter call.
            if (!Enum.IsDefined(body.ConnectionType))
            {
                AuditLogsExtensions.LogDenialAuditMessageForInvalidRequest(this.logger, "Connection settings", username, hostname);

                return this.BadRequest(
                    new LocalErrorResponseStatus()
                    {
                        ErrorCause = ErrorCause.NotDefined,
                        Message = "The connection type is undefined.",
                    });
            }

            // AutoSource is required only for the Auto type. For example, Auto with no AutoSource
            // gives 400 ParameterHasNullValue, while any other defined type with a null AutoSource
            // passes on to the adapter.
            if (body.ConnectionType == ConnectionType.Auto && body.AutoSource == null)
            {
                AuditLogsExtensions.LogDenialAuditMessageForInvalidRequest(this.logger, "Connection settings", username, hostname);

                return this.BadRequest(
                    new LocalErrorResponseStatus()
                    {
                        ErrorCause = ErrorCause.ParameterHasNullValue,
                        Message = "The auto source connection is missing.",
                    });
            }

            // Only bodies that passed all three checks reach the receiver connection adapter. All
            // later checks, such as an empty device id or bad explicit-connection values, come
            // back as outcomes.
            InternalTypes.Device.OperationOutcome operationOutcome = await this.rxConnectionAdapter.SetConnectionSettingsAsync(body);

            // The audit entry is written once, before the outcome is mapped. Every adapter result
            // is therefore logged as success or failure, whatever HTTP status follows.
            if (operationOutcome.IsSuccess())
            {
                AuditLogsExtensions.LogSuccessAuditMessage(this.logger, "Connection settings", username, hostname, body.ToString());
            }
            else
            {
                // A failure is logged with the raw outcome formatted into the text, including any
                // extension flag.
                AuditLogsExtensions.LogFailureAuditMessage(this.logger, "Connection settings", username, hostname, body.ToString(), $"Error {operationOutcome}");
            }

            // Outcomes with ExtensionBit set mean the other device in the connection failed. They
            // are handled before the plain switch because a flagged value would match none of its
            // cases. ExtractOperationOutcome gives the inner outcome, and each branch returns 424
            // with a RemoteErrorResponseStatus.
            if (operationOutcome.HasFlag(InternalTypes.Device.OperationOutcome.ExtensionBit))
            {
                InternalTypes.Device.OperationOutcome extensionOutcome = operationOutcome.ExtractOperationOutcome();
                switch (extensionOutcome)
                {
                    // An inner AuthenticationFailed is reported as the remote device not knowing
                    // the USB PSK identifier.
                    case InternalTypes.Device.OperationOutcome.AuthenticationFailed:
                        return this.StatusCode(StatusCodes.Status424FailedDependency, new RemoteErrorResponseStatus()
                        {
                            ErrorCause = (ErrorCause)extensionOutcome,
                            Message = "Other device involved with the operation doesn't know the USB PSK identifier.",
                        });
                    case InternalTypes.Device.OperationOutcome.AuthenticatedConfigurationFailed:
                        return this.StatusCode(StatusCodes.Status424FailedDependency, new RemoteErrorResponseStatus()
                        {
                            ErrorCause = (ErrorCause)extensionOutcome,
                            Message = "Other device involved with the operation failed to configure USB.",
                        });
                    // Any other inner outcome still gives 424, with a generic remote message and
                    // the inner outcome as the cause.
                    default:
                        return this.StatusCode(StatusCodes.Status424FailedDependency, new RemoteErrorResponseStatus()
                        {
                            ErrorCause = (ErrorCause)extensionOutcome,
                            Message = "Error with the other device involved with the operation.",
                        });
                }
            }

            // Pending, None and OperationPending give the same 204 as Success. A caller therefore
            // cannot tell a connection that is still being set up from one that is finished.
            switch (operationOutcome)
            {
                case InternalTypes.Device.OperationOutcome.Success:
                case InternalTypes.Device.OperationOutcome.Pending:
                case InternalTypes.Device.OperationOutcome.None:
                case InternalTypes.Device.OperationOutcome.OperationPending:
                    return this.NoContent();
                // Running out of ports and a general Failure both give 424 but, unlike the
                // extension branch, use LocalErrorResponseStatus.
                case InternalTypes.Device.OperationOutcome.AllPortsUnavailable:
                    return this.StatusCode(StatusCodes.Status424FailedDependency, new LocalErrorResponseStatus()
                    {
                        ErrorCause = (ErrorCause)operationOutcome,
                        Message = "Unable to obtain a port to establish the connection.",
                    });
                case InternalTypes.Device.OperationOutcome.Failure:
                    return this.StatusCode(StatusCodes.Status424FailedDependency, new LocalErrorResponseStatus()
                    {
                        ErrorCause = (ErrorCause)operationOutcome,
                        Message = "Error while connecting to transmitter.",
                    });
                // FileNotFound and OperationNotAllowed both become 404, with different messages
                // and causes.
                case InternalTypes.Device.OperationOutcome.FileNotFound:
                    return this.NotFound(new LocalErrorResponseStatus()
                    {
                        ErrorCause = (ErrorCause)operationOutcome,
                        Message = "Source not found.",
                    });
                // An InvalidOperation from the adapter gives 409, the same status as the early
                // mode check.
                case InternalTypes.Device.OperationOutcome.InvalidOperation:
                    return this.Conflict(new LocalErrorResponseStatus()
                    {
                        ErrorCause = (ErrorCause)operationOutcome,
                        Message = "Conflict: the device is configured as a transmitter and thus doesn't support this operation.",
                    });
                // InvalidArgument and ParameterHasNullValue are argument errors found by the
                // adapter, so they give 400 even though the body passed the checks above.
                case InternalTypes.Device.OperationOutcome.InvalidArgument:
                    return this.BadRequest(new LocalErrorResponseStatus()
                    {
                        ErrorCause = (ErrorCause)operationOutcome,
                        Message = "Connection mode not defined.",
                    });
                case InternalTypes.Device.OperationOutcome.ParameterHasNullValue:
                    return this.BadRequest(new LocalErrorResponseStatus()
                    {
                        ErrorCause = (ErrorCause)operationOutcome,
                        Message = "Connection device id is null, empty or contains only white space.",
                    });
                case InternalTypes.Device.OperationOutcome.OperationNotAllowed:
                    return this.NotFound(new LocalErrorResponseStatus()
                    {
                        ErrorCause = (ErrorCause)operationOutcome,
                        Message = "Source not allowed.",
                    });
                // A timeout talking to the other device is a 500, not a 424 like the other
                // remote-side problems.
                case InternalTypes.Device.OperationOutcome.Timeout:
                    return this.StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus()
                    {
                        ErrorCause = (ErrorCause)operationOutcome,
                        Message = "A time out has occurred while contacting the other device involved with the operation.",
                    });
                // The three explicit-connection lookups (stream id, display region, stream output)
                // each give 400 with their own message.
                case InternalTypes.Device.OperationOutcome.UriNotFoundStreamIdInExplicitConnection:
                    return this.BadRequest(new LocalErrorResponseStatus()
                    {
                        ErrorCause = (ErrorCause)operationOutcome,
                        Message = "Invalid stream id in explicit connection.",
                    });
                case InternalTypes.Device.OperationOutcome.UriNotFoundDisplayRegionInExplicitConnection:
                    return this.BadRequest(new LocalErrorResponseStatus()
                    {
                        ErrorCause = (ErrorCause)operationOutcome,
                        Message = "Invalid display region in explicit connection.",
                    });
                case InternalTypes.Device.OperationOutcome.UriNotFoundUndefinedStreamOutputInExplicitConnection:
                    return this.BadRequest(new LocalErrorResponseStatus()
                    {
                        ErrorCause = (ErrorCause)operationOutcome,
                        Message = "Undefined stream output in explicit connection.",
                    });
                // A display pipeline not ready to decode JPEG XS or ProAV gives 409 through
                // StatusCode, not Conflict.
                case InternalTypes.Device.OperationOutcome.UriNotFoundJpegXSDisplayPipelineNotReady:
                    return this.StatusCode(StatusCodes.Status409Conflict, new LocalErrorResponseStatus()
                    {
                        ErrorCause = (ErrorCause)operationOutcome,
                        Message = "JPEG XS stream cannot be decoded.",
                    });
                case InternalTypes.Device.OperationOutcome.UriNotFoundProAvDisplayPipelineNotReady:
                    return this.StatusCode(StatusCodes.Status409Conflict, new LocalErrorResponseStatus()
                    {
                        ErrorCause = (ErrorCause)operationOutcome,
                        Message = "ProAV stream cannot be decoded.",
                    });
                // Any other outcome gives 500, with the outcome's name placed in the message and
                // its numeric value cast into ErrorCause.
                default:
                    return this.StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus()
                    {
                        ErrorCause = (ErrorCause)operationOutcome,
                        Message = $"Failed to set connection {operationOutcome}.",
                    });
            }
        }

    }
}
