/*
 * Applies three kinds of device configuration from this partial controller: global network
 * settings, NMOS node settings and the operational mode. Each handler follows the same path. It
 * reads the caller's user name and host name for auditing, rejects a null or invalid body with 400
 * and a denial audit entry, and hands the body to its adapter (networkSettingsAdapter, nmosAdapter
 * or deviceAdapter). It then turns the returned OperationOutcome into 204 or an error status
 * carrying a LocalErrorResponseStatus, writing a success or failure audit entry. Outcomes without
 * a dedicated branch are reported by casting the OperationOutcome's numeric value straight to
 * ErrorCause.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using AppService.Controllers.PublicDataAdapters;
using AppService.Controllers.PublicDataAdapters.Network;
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
        /// Sets the device network settings.
        /// </summary>
        /// <param name="body">The new global network settings with basic type element.</param>
        /// <response code="204">Settings successfully applied.</response>
        /// <response code="400">Malformed body content or invalid argument value.</response>
        /// <response code="403">Network related control forbidden when SDVoIP bitstream is received.</response>
        /// <response code="404">Control connector network interface is no found.</response>
        /// <response code="409">Bad request due to exclusivity of control interfaces.</response>
        /// <response code="500">Internal failure.</response>
        /// <response code="503">Resource busy.</response>
        private async Task<IActionResult> SetNetworkSettings(NetworkSettings body)
        {
            // Awaiting an already completed task continues synchronously, so the only real
            // asynchronous wait in this method is the adapter call below.
            await Task.CompletedTask.ConfigureAwait(false);

            // Both values are captured once and passed into every audit entry this method writes,
            // whether it denies the request, succeeds or fails.
            var username = this.GetAuthenticatedUsername();
            var hostName = this.GetHostName();

            if (body == null)
            {
                this.logger.LogDenialAuditMessageForInvalidRequest("Global Network Settings", username, hostName);

                return this.BadRequest(new ErrorResponseStatus
                {
                    ErrorCause = ErrorCause.MalformedBody,
                    Message = "The body is null or deserialization error.",
                });
            }

            // The checks run in a fixed order and the first failure returns, so a body with both a
            // bad hostname and an undefined IGMP value is reported only as ParameterInvalid for
            // the hostname.
            if (!ControllerUtils.ValidateHostname(body.HostName))
            {
                this.logger.LogDenialAuditMessageForInvalidRequest("Global Network Settings Hostname", username, hostName, "The hostname is missing or invalid.");

                return this.BadRequest(new LocalErrorResponseStatus
                {
                    ErrorCause = ErrorCause.ParameterInvalid,
                    Message = "The hostname is missing or invalid.",
                });
            }

            // An enum field can hold any integer of its underlying type, so this rejects values
            // that match no declared member before they reach the adapter.
            if (!Enum.IsDefined(body.ControlNetworkConnector))
            {
                this.logger.LogDenialAuditMessageForInvalidRequest("Global Network Settings Network Control Connector", username, hostName);

                return this.BadRequest(new LocalErrorResponseStatus
                {
                    ErrorCause = ErrorCause.NotDefined,
                    Message = "The network control connector value is undefined.",
                });
            }

            if (!Enum.IsDefined(body.IgmpControl))
            {
                this.logger.LogDenialAuditMessageForInvalidRequest("Global Network Settings IGMP", username, hostName);

                return this.BadRequest(new LocalErrorResponseStatus
                {
                    ErrorCause = ErrorCause.NotDefined,
                    Message = "The IGMP value is undefined.",
                });
            }

            // The adapter returns one outcome per setting, keyed by GlobalNetworkSettingId; a
            // setting whose key is absent is simply not examined below.
            var outcomes = await this.networkSettingsAdapter.SetGlobalNetworkSettingsAsync(body);

            // Holds the error response to return. Hostname, connector and IGMP are examined in
            // that order and each failure overwrites it, so the last failing setting decides the
            // status: a failed hostname (500) followed by an unsupported IGMP setting (409)
            // returns 409.
            ObjectResult result = null;

            // Any is false on an empty collection, so an adapter that reports no outcomes at all
            // falls through to the 204 branch. Once any setting fails, the settings that did
            // succeed still get their own success audit entries, which records the partial
            // application.
            if (outcomes.Values.Any(o => !o.IsSuccess()))
            {
                if (outcomes.TryGetValue(GlobalNetworkSettingId.Hostname, out var hostnameOutcome))
                {
                    if (hostnameOutcome.IsSuccess())
                    {
                        this.logger.LogSuccessAuditMessage("Device Hostname", username, hostName, body.ToString());
                    }
                    else
                    {
                        // Only an empty hostname is treated as a client error (400,
                        // ParameterEmpty); every other hostname failure becomes a 500 whose cause
                        // is the outcome's own value.
                        if (hostnameOutcome == OperationOutcome.DeviceHostnameIsEmpty)
                        {
                            var message = "The device's hostname is empty.";
                            this.logger.LogFailureAuditMessage("Device's hostname", username, hostName, body.HostName, message);

                            result = this.BadRequest(new LocalErrorResponseStatus
                            {
                                ErrorCause = ErrorCause.ParameterEmpty,
                                Message = message,
                            });
                        }
                        else
                        {
                            var message = "Failed to set the device's hostname.";
                            this.logger.LogFailureAuditMessage("Device's hostname", username, hostName, body.HostName, message);

                            result = this.StatusCode((int)HttpStatusCode.InternalServerError, new LocalErrorResponseStatus
                            {
                                ErrorCause = (ErrorCause)hostnameOutcome,
                                Message = message,
                            });
                        }
                    }
                }

                if (outcomes.TryGetValue(GlobalNetworkSettingId.ControlNetworkConnector, out var ncci))
                {
                    if (ncci.IsSuccess())
                    {
                        this.logger.LogSuccessAuditMessage("Network Control Connector", username, hostName, body.ToString());
                    }
                    else
                    {
                        // A missing control interface maps to 404 and an interface that is not up
                        // maps to 409. Anything else becomes a 500 whose cause is the outcome cast
                        // to ErrorCause.
                        switch (ncci)
                        {
                            case OperationOutcome.NetworkControlInterfaceIsNotFound:
                            {
                                var message = "Network control interface is not found.";
                                this.logger.LogFailureAuditMessage("Network Control Connector", username, hostName, body.ControlNetworkConnector, message);

                                result = StatusCode((int)HttpStatusCode.NotFound, new LocalErrorResponseStatus
                                {
                                    ErrorCause = ErrorCause.NotFound,
                                    Message = message,
                                });
                                break;
                            }

                            case OperationOutcome.NetworkControlInterfaceNotUp:
                            {
                                var message = "Network control interface is not up.";
                                this.logger.LogFailureAuditMessage("Network Control Connector", username, hostName, body.ControlNetworkConnector, message);

                                result = StatusCode((int)HttpStatusCode.Conflict, new LocalErrorResponseStatus
                                {
                                    ErrorCause = ErrorCause.InvalidOperation,
                                    Message = message,
                                });
                                break;
                            }

                            default:
                            {
                                // Interpolating the enum writes the outcome's member name into the
                                // message, so the caller sees which outcome occurred.
                                var message = $"Internal error {ncci} when processing the request.";
                                this.logger.LogFailureAuditMessage("Network Control Connector", username, hostName, body.ToString(), message);

                                result = StatusCode((int)HttpStatusCode.InternalServerError, new LocalErrorResponseStatus
                                {
                                    ErrorCause = (ErrorCause)ncci,
                                    Message = message,
                                });
                                break;
                            }
                        }
                    }
                }

                if (outcomes.TryGetValue(GlobalNetworkSettingId.Igmp, out var igmpo))
                {
                    if (igmpo.IsSuccess())
                    {
                        this.logger.LogSuccessAuditMessage("IGMP", username, hostName, body.ToString());
                    }
                    else
                    {
                        // UnsupportedParameters maps to 409. A plain Failed maps to 500 with the
                        // generic Failure cause, and any other outcome maps to 500 with the
                        // outcome cast as the cause.
                        switch (igmpo)
                        {
                            case OperationOutcome.UnsupportedParameters:
                            {
                                var message = $"Cannot set IGMP control setting on Tx";
                                this.logger.LogFailureAuditMessage("IGMP control", username, hostName, body.IgmpControl, message);

                                result = StatusCode((int)HttpStatusCode.Conflict, new LocalErrorResponseStatus
                                {
                                    ErrorCause = ErrorCause.InvalidOperation,
                                    Message = message,
                                });
                                break;
                            }

                            case OperationOutcome.Failed:
                            {
                                var message = $"Internal error when processing the request.";
                                this.logger.LogFailureAuditMessage("IGMP control", username, hostName, body.IgmpControl, message);

                                result = StatusCode((int)HttpStatusCode.InternalServerError, new LocalErrorResponseStatus
                                {
                                    ErrorCause = ErrorCause.Failure,
                                    Message = message,
                                });
                                break;
                            }

                            default:
                            {
                                var message = $"Internal error: {igmpo} when processing the request.";
                                this.logger.LogFailureAuditMessage("IGMP control", username, hostName, body.IgmpControl, message);

                                result = StatusCode((int)HttpStatusCode.InternalServerError, new LocalErrorResponseStatus
                                {
                                    ErrorCause = (ErrorCause)igmpo,
                                    Message = message,
                                });
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached only when no outcome failed. The whole body is audited as one success
                // entry instead of one entry per setting.
                this.logger.LogSuccessAuditMessage("Global Network Settings", username, hostName, body.ToString());

                return this.NoContent();
            }

            // This stays null when every failing outcome sits under a key other than the three
            // handled above, which leads to the generic 500 below.
            if (result is not null)
            {
                return result;
            }

            // Fallback so that a failed application never ends in 204 even when no branch above
            // built a response.
            return StatusCode((int)HttpStatusCode.InternalServerError, new LocalErrorResponseStatus
            {
                ErrorCause = ErrorCause.Failure,
                Message = "Unknown error occured when applying global network settings",
            });
        }

        /// <summary>
        /// Sets the device NMOS settings.
        /// </summary>
        /// <param name="body">The new NMOS settings.</param>
        /// <response code="204">Settings successfully applied.</response>
        /// <response code="400">Malformed body content or invalid argument value.</response>
        /// <response code="403">NMOS setting is currently forbidden.</response>
        /// <response code="500">Internal failure.</response>
        /// <response code="501">Feature not supported.</response>
        /// <response code="503">Resource busy.</response>
        private async Task<IActionResult> SetNmosSettings(NmosSettings body)
        {
            // Unlike the other two handlers, this one has no leading await of a completed task;
            // its only await is the adapter call.
            var username = this.GetAuthenticatedUsername();
            var hostName = this.GetHostName();

            if (body == null)
            {
                this.logger.LogDenialAuditMessageForInvalidRequest("Nmos Node Settings", username, hostName);

                return this.BadRequest(new LocalErrorResponseStatus
                {
                    ErrorCause = ErrorCause.MalformedBody,
                    Message = "The body is null or deserialization error.",
                });
            }

            // Registry fields are validated only when NMOS is being enabled with manual discovery.
            // A disabled body or another discovery method skips the address and port checks
            // entirely.
            if (body.IsEnabled && body.RegistrySettings.DiscoveryMethod == NmosRegistryDiscoveryMethod.Manual)
            {
                // A null address is replaced by an empty string so that all three validators
                // receive a non-null value. The address passes if it is a valid IPv4 address, an
                // IPv6 address or a hostname.
                var ip = body.RegistrySettings.ManualAddress ?? string.Empty;
                if (!(ControllerUtils.ValidateIPv4(ip) || ControllerUtils.ValidateIPv6(ip) || ControllerUtils.ValidateHostname(ip)))
                {
                    this.logger.LogDenialAuditMessageForInvalidRequest("Nmos", username, hostName, "Configured IP address or hostname was missing or invalid.");

                    // This rejection and the two below return a plain string body rather than a
                    // LocalErrorResponseStatus.
                    return this.BadRequest("Configured IP address or hostname was missing or invalid.");
                }
            }

            if (body.IsEnabled && body.RegistrySettings.DiscoveryMethod == NmosRegistryDiscoveryMethod.Manual)
            {
                // Both ports are nullable, and only their presence is checked here; no range check
                // is made on their values.
                if (body.RegistrySettings.ManualRegistrationPort == null || body.RegistrySettings.ManualQueryPort == null)
                {
                    this.logger.LogDenialAuditMessageForInvalidRequest("Nmos", username, hostName, "Registration or query port was missing or invalid.");

                    return this.BadRequest("Registration or query port was missing or invalid.");
                }
            }

            if (body.IsEnabled)
            {
                // Only the two listed older versions are refused. Any other NmosApiVersion value
                // is passed on to the adapter.
                if (body.RegistrySettings.NmosApiVersion == NmosApiVersion.V1_0 ||
                    body.RegistrySettings.NmosApiVersion == NmosApiVersion.V1_1)
                {
                    this.logger.LogDenialAuditMessageForInvalidRequest("Nmos", username, hostName, "Device only supports NMOS API version 1.2 or newer.");

                    return this.BadRequest("Device only supports NMOS API version 1.2 or newer.");
                }
            }

            // Unlike the network adapter, the NMOS adapter yields a single outcome for the whole
            // settings object.
            var outcomes = await this.nmosAdapter.SetNmosSettingsAsync(body);
            // Only Ok leads to 204. Every other outcome, including an incomplete
            // initialization, becomes a 500 that carries the adapter's outcome as the cause.
            switch (outcomes)
            {
                case OperationOutcome.Ok:
                    this.logger.LogSuccessAuditMessage("Nmos Node Settings", username, hostName, body.ToString());

                    return NoContent();
                // This branch and the default produce the same status and cause mapping and differ
                // only in the message text.
                case OperationOutcome.NmosInitializationIncomplete:
                {
                    var message = "Initialization incomplete.";
                    this.logger.LogFailureAuditMessage("Nmos Node Settings", username, hostName, body.ToString(), message);

                    return StatusCode((int)HttpStatusCode.InternalServerError, new LocalErrorResponseStatus
                    {
                        ErrorCause = (ErrorCause)outcomes,
                        Message = message,
                    });
                }

                default:
                {
                    var message = "Unknown error when processing the request.";
                    this.logger.LogFailureAuditMessage("Nmos Node Settings", username, hostName, body.ToString(), message);

                    return StatusCode((int)HttpStatusCode.InternalServerError, new LocalErrorResponseStatus
                    {
                        ErrorCause = (ErrorCause)outcomes,
                        Message = message,
                    });
                }
            }
        }

        /// <summary>
        /// Selects an operational mode that will be used in place of the current one.
        /// </summary>
        /// <response code="204">The settings have been successfully applied to the device.</response>
        /// <response code="400">Uploaded data is invalid.</response>
        /// <response code="403">The device is licensed but cannot be manually configured due to integration limitations.</response>
        /// <response code="500">An internal error occured while processing the request.</response>
        /// <response code="503">Service Unavailable.</response>
        private async Task<IActionResult> SetOperationalModeAsync(OperationalModeValue body)
        {
            // As in SetNetworkSettings, this await completes synchronously; the real wait is the
            // device adapter call.
            await Task.CompletedTask.ConfigureAwait(false);

            var username = this.GetAuthenticatedUsername();
            var hostName = this.GetHostName();

            if (body == null)
            {
                this.logger.LogDenialAuditMessageForInvalidRequest("Operational mode settings", username, hostName);

                return BadRequest(new LocalErrorResponseStatus { ErrorCause = ErrorCause.MalformedBody, Message = "The body is missing or empty." });
            }

            // The non-generic overload is used here. The mode is checked against the declared
            // OperationalMode members before the device is asked to switch.
            if (!Enum.IsDefined(typeof(OperationalMode), body.Mode))
            {
                this.logger.LogDenialAuditMessageForInvalidRequest("Operational mode settings", username, hostName, $"The operational mode {body.Mode} is not defined.");

                return BadRequest(new LocalErrorResponseStatus
                {
                    ErrorCause = ErrorCause.NotDefined,
                    Message = $"The operational mode {body.Mode} is not defined.",
                });
            }

            var outcome = await this.deviceAdapter.SetOperationModeAsync(body.Mode);
            // Success is decided by IsSuccess rather than by comparing against Ok, which matches
            // how the network handler tests each of its outcomes.
            if (outcome.IsSuccess())
            {
                this.logger.LogSuccessAuditMessage("Operational mode", username, hostName, body.Mode);
                return NoContent();
            }

            // The failure audit entry carries no message text. The response is a 500 whose cause
            // is the adapter's outcome cast to ErrorCause, whatever that outcome was.
            this.logger.LogFailureAuditMessage("Operational mode", username, hostName, body.Mode);
            return StatusCode((int)HttpStatusCode.InternalServerError, new LocalErrorResponseStatus
            {
                ErrorCause = (ErrorCause)outcome,
                Message = "Failed to change the operational mode.",
            });
        }
    }
}
