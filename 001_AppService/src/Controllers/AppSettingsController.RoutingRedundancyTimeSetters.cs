using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;
using ServiceCommon;
using ServiceCommon.AuditLogging;
using ServiceCommon.Extensions;
using ServiceCommon.Extensions.AuditLogging;
using InternalTypes.Device;
using Microsoft.Extensions.Logging;

namespace AppService.Controllers
{
    public partial class AppSettingsController : SettingsControllerBase
    {
        /// <summary>
        /// Set routing settings for requested stream and index
        /// </summary>
        /// <remarks>
        /// <para>The following table captures the possible values for ErrorCause for this route</para>
        /// <style>
        ///   table, th, td {
        ///     border: 1px solid black;
        ///     border-collapse: collapse;
        ///   }
        /// </style>
        /// <table>
        ///   <tr>
        ///     <th>ErrorCause Value</th>
        ///     <th>Status Code</th>
        ///     <th>Description</th>
        ///   </tr>
        ///   <tr>
        ///     <td>400 invalidArgument</td>
        ///     <td>Bad Request</td>
        ///     <td>The supplied routing settings are invalid.</td>
        ///   </tr>
        ///   <tr>
        ///     <td>404 matchingStreamNotFound</td>
        ///     <td>Not Found</td>
        ///     <td>The requested stream is not found.</td>
        ///   </tr>
        ///   <tr>
        ///     <td>400 redundancyConfigurationMissing</td>
        ///     <td>Bad Request</td>
        ///     <td>Redundancy settings are missing from the routing settings.</td>
        ///   </tr>
        /// </table>
        /// <para>Note that any other unhandled ErrorCause returned by InternalTypes can also be returned by this endpoint.</para>
        /// </remarks>
        /// <param name="streamType">The stream type route parameter.</param>
        /// <param name="streamIndex">The stream index route parameter.</param>
        /// <param name="body">New routing settings.</param>
        /// <response code="204">Routing settings successfully set.</response>    
        /// <response code="400">Błąd zapytania. Najbardziej prawdopodobne opcje błędu:
        /// (a) The body did not follow the documentation
        /// (b) The selected stream is invalid
        /// (c) There are not enough available stream slots to satisfy requested parameters</response>
        /// <response code="404">Stream type or index was not found.</response>
        /// <response code="500">Unknown failure, see logs for more details</response>
        private async Task<IActionResult> SetStreamRoutingSettings(StreamType streamType, int streamIndex, RoutingSettings? body)
        {
            await Task.CompletedTask.ConfigureAwait(false);

            var username = this.GetAuthenticatedUsername();
            var hostname = this.GetHostName();

            // The null check must stay ahead of the Multicast check, because that branch reads
            // body.RoutingScheme without a null guard. Both paths are audited as denials, not
            // failures, so they never reach the adapter.
            if (body == null)
            {
                this.logger.LogDenialAuditMessageForInvalidRequest(Events.Stream_Routing_Settings, username, hostname);
                return this.BadRequest($"The routing settings are missing or badly formatted.");
            }
            else if (body.RoutingScheme == RoutingScheme.Multicast &&
                (body?.Address == null || body?.Port == null))
            {
                this.logger.LogDenialAuditMessageForInvalidRequest(Events.Stream_Routing_Settings, username, hostname, $"Routing settings are invalid for Multicast.");
                return this.BadRequest($"The routing settings are invalid for Multicast.");
            }

            // ASP.NET Core binds an enum route value from a plain number too. For example, a
            // stream type of 99 binds without error, so values that are not named members are
            // rejected here before the adapter is called.
            if (!Enum.IsDefined(typeof(StreamType), streamType))
            {
                this.logger.LogDenialAuditMessageForInvalidRequest(Events.Stream_Routing_Settings, username, hostname, $"The stream type {streamType} is not defined.");
                return this.BadRequest($"The stream type {streamType} is not defined.");
            }
            // Only the lower bound is checked here. An index past the last stream gets to the
            // adapter and comes back as NotSupported, which maps to 404.
            if (streamIndex < 0)
            {
                this.logger.LogDenialAuditMessageForInvalidRequest(Events.Stream_Routing_Settings, username, hostname, $"The index {streamIndex} is not within range.");
                return this.BadRequest($"The index {streamIndex} is not within range.");
            }

            // The body is only passed on once it is non-null and, for Multicast, carries both an
            // address and a port. Every outcome below writes exactly one audit entry before it
            // returns.
            var operationResult = await this.streamingAdapter.SetStreamRoutingSettingsAsync(streamType, streamIndex, body);

            if (operationResult.IsSuccess())
            {
                this.logger.LogSuccessAuditMessage(Events.Stream_Routing_Settings, username, hostname, body.ToString());
                return this.NoContent();
            }
            else
            {
                string message;
                // Each handled outcome is returned as ErrorCause unchanged, so clients see the
                // adapter's code and not a controller-specific one.
                switch (operationResult)
                {
                    case OperationOutcome.BadConfiguration:
                        message = "The routing parameter are invalid.";
                        this.logger.LogFailureAuditMessage(Events.Stream_Routing_Settings, username, hostname, body, message);
                        return this.BadRequest(new LocalErrorResponseStatus
                        {
                            ErrorCause = (ErrorCause)operationResult,
                            Message = message
                        });
                    case OperationOutcome.NotSupported:
                        message = $"Stream {streamType} index {streamIndex} is not found.";
                        this.logger.LogFailureAuditMessage(Events.Stream_Routing_Settings, username, hostname, body, message);
                        return this.NotFound(new LocalErrorResponseStatus
                        {
                            ErrorCause = (ErrorCause)operationResult,
                            Message = message
                        });
                    case OperationOutcome.RedundancyAddressMissing:
                        message = $"Redundancy settings are missing from the routing settings.";
                        this.logger.LogFailureAuditMessage(Events.Stream_Routing_Settings, username, hostname, body, message);
                        return this.BadRequest(new LocalErrorResponseStatus
                        {
                            ErrorCause = (ErrorCause)operationResult,
                            Message = message
                        });
                    // Any outcome not matched above becomes a 500 that carries the raw outcome as
                    // ErrorCause. This is why the remarks warn that other ErrorCause values can
                    // appear.
                    default:
                        message = $"Failed to change stream routing settings.";
                        this.logger.LogFailureAuditMessage(Events.Stream_Routing_Settings, username, hostname, body, message);
                        return this.StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus
                        {
                            ErrorCause = (ErrorCause)operationResult,
                            Message = message
                        });
                }
            }
        }

        /// <summary>
        /// Configure stream fallback
        /// </summary>
        /// <remarks>
        /// <para>The following table captures the possible values for ErrorCause for this route</para>
        /// <style>
        ///   table, th, td {
        ///     border: 1px solid black;
        ///     border-collapse: collapse;
        ///   }
        /// </style>
        /// <table>
        ///   <tr>
        ///     <th>ErrorCause Value</th>
        ///     <th>Status Code</th>
        ///     <th>Description</th>
        ///   </tr>
        ///   <tr>
        ///     <td>409 invalidOperation</td>
        ///     <td>Conflict</td>
        ///     <td>Cannot set stream redundancy setting on Tx</td>
        ///   </tr>
        ///   <tr>
        ///     <td>400 redundancyConfigurationMissing</td>
        ///     <td>Bad Request</td>
        ///     <td>Redundancy comfiguration is missing on at least one stream.</td>
        ///   </tr>
        /// </table>
        /// <para>Note that any other unhandled ErrorCause returned by InternalTypes can also be returned by this endpoint.</para>
        /// <para>This service can be used to configure the Rx/Rx2 stream fallbacks.</para>
        /// </remarks>
        /// <param name="body">Stream fallback configuration.</param> 
        /// <response code="204">Successful operation.</response>  
        /// <response code="403">Software package does not include a valid license for this feature.</response>
        /// <response code="409">ProductType is Tx.</response>
        /// <response code="500">Unknown failure, see logs for more details.</response>  
        private async Task<IActionResult> SetStreamRedundancy(EnableSetting? body)
        {
            await Task.CompletedTask.ConfigureAwait(false);
            var username = this.GetAuthenticatedUsername();
            var hostname = this.GetHostName();

            string message;
            {
                // The device-mode check runs before the body is looked at. On a Tx device even a
                // null body gets the conflict result, and this method writes no audit entry on
                // that path.
                if (ControllerUtils.CheckForConflictWithDeviceMode(this.deviceAdapter, OperationalMode.Tx, out ConflictObjectResult conflictObjectResult))
                {
                    return conflictObjectResult;
                }

                // A missing body is rejected with MalformedBody and audited as a denial. The
                // adapter is never called with null.
                if (body == null)
                {
                    this.logger.LogDenialAuditMessageForInvalidRequest(Events.Redundancy, username, hostname);
                    return this.BadRequest(new LocalErrorResponseStatus
                    {
                        ErrorCause = ErrorCause.MalformedBody,
                        Message = "The enable settings are missing or badly formatted."
                    });
                }

                var rv = await this.streamingAdapter.SetStreamRedundancy(body);
                switch (rv)
                {
                    // StreamNotFound is treated the same as Success: it gets a success audit entry
                    // and a 204, so the caller cannot tell the two apart.
                    case OperationOutcome.Success:
                    case OperationOutcome.StreamNotFound:
                        this.logger.LogSuccessAuditMessage(Events.Redundancy, username, hostname, body.ToString());
                        return this.NoContent();
                    // The adapter can still refuse the change as not allowed even after the
                    // device-mode check above has passed. That refusal is reported as 409 with
                    // InvalidOperation.
                    case OperationOutcome.OperationNotAllowed:
                        message = "Cannot set stream redundancy setting on Tx";
                        this.logger.LogFailureAuditMessage(Events.Redundancy, username, hostname, body.ToString(), message);
                        return this.StatusCode(StatusCodes.Status409Conflict, new LocalErrorResponseStatus
                        {
                            ErrorCause = ErrorCause.InvalidOperation,
                            Message = message
                        });
                    // Incomplete initialization maps to a 500 with InitFailed, not to a client
                    // error, since the request itself was well formed.
                    case OperationOutcome.InitializationIncomplete:
                        message = $"Initialization incomplete.";
                        this.logger.LogFailureAuditMessage(Events.Redundancy, username, hostname, body, message);
                        return this.StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus
                        {
                            ErrorCause = ErrorCause.InitFailed,
                            Message = message
                        });
                    case OperationOutcome.InternalServerError:
                        message = $"Internal error when processing the request.";
                        this.logger.LogFailureAuditMessage(Events.Redundancy, username, hostname, body, message);
                        return this.StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus
                        {
                            ErrorCause = ErrorCause.Failure,
                            Message = message
                        });
                    // This is the only client-side (400) outcome for this route: the adapter found
                    // a stream with no redundancy configuration.
                    case OperationOutcome.RedundancyAddressMissing:
                        message = $"Redundancy comfiguration is missing on at least one stream.";
                        this.logger.LogFailureAuditMessage(Events.Redundancy, username, hostname, body, message);
                        return this.BadRequest(new LocalErrorResponseStatus
                        {
                            ErrorCause = ErrorCause.RedundancyConfigurationMissing,
                            Message = message
                        });
                    // The outcome is put in both the message and ErrorCause, so unexpected codes
                    // can be traced from the response alone.
                    default:
                        message = $"Internal error: {rv} when processing the request.";
                        this.logger.LogFailureAuditMessage(Events.Redundancy, username, hostname, body.ToString(), message);
                        return this.StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus
                        {
                            ErrorCause = (ErrorCause)rv,
                            Message = message
                        });
                }
            }
        }

        /// <summary>
        /// Configure general time settings
        /// </summary>
        /// <remarks>
        /// <para>The following table captures the possible values for ErrorCause for this route</para>
        /// <style>
        ///   table, th, td {
        ///     border: 1px solid black;
        ///     border-collapse: collapse;
        ///   }
        /// </style>
        /// <table>
        ///   <tr>
        ///     <th>ErrorCause Value</th>
        ///     <th>Status Code</th>
        ///     <th>Description</th>
        ///   </tr>
        ///   <tr>
        ///     <td>400 invalidArgument</td>
        ///     <td>Bad Request</td>
        ///     <td>At leadt one of the arguments to the time settings adapter is invalid.</td>
        ///   </tr>
        /// </table>
        /// <para>Note that any other unhandled ErrorCause returned by InternalTypes can also be returned by this endpoint.</para>
        /// <para>This service can be used to configure time settings on the device.</para>
        /// </remarks>
        /// <param name="body">time settings.</param>
        /// <response code="204">Time setting successfully updated.</response>
        /// <response code="400">Time setting request malformed please refer to documentation.</response>
        /// <response code="500">An error occurred while processing the request. Refer to logs for full error description.</response>  
        private async Task<IActionResult> SetTimeSettings(TimeSettingsChanges? body)
        {
            await Task.CompletedTask.ConfigureAwait(false);
            var username = this.GetAuthenticatedUsername();
            var hostname = this.GetHostName();
           
            // A null body also covers JSON that could not be bound to TimeSettingsChanges, so both
            // are reported as MalformedBody.
            if (body == null)
            {
                this.logger.LogDenialAuditMessageForInvalidRequest(Events.Time_Settings, username, hostname);
                return this.StatusCode(StatusCodes.Status400BadRequest, new LocalErrorResponseStatus
                    {
                        ErrorCause = ErrorCause.MalformedBody,
                        Message = "Request body or inputs are empty or incorrectly formatted.",
                        ExceptionType = "BadRequest",
                    });
            }
            else
            {
                // The body and its reference time are passed separately. The adapter decides
                // between NTP and manual time from the body's method.
                var operationOutcome = await this.timeAdapter.SetNtpSettings(body, body.ReferenceDateTimeUTC.DateTime);
                string message;
                System.Net.HttpStatusCode status;

                // This switch only picks the message and status and writes the audit entry.
                // Whether an error response is sent is decided afterwards by IsFailure, not by the
                // status chosen here.
                switch(operationOutcome) 
                {
                    case OperationOutcome.Success:
                        message = $"Device time was successfully updated.";
                        this.logger.LogSuccessAuditMessage("Time settings", username, hostname, body.ToString());
                        status = System.Net.HttpStatusCode.NoContent;
                        break;
                    case OperationOutcome.InvalidArgument:
                        // The message states the address rule the adapter enforces: under 255
                        // characters and alphanumeric only.
                        message = $"Server addresses must be smaller than 255 characters and can only have alphanumeric values";
                        status = System.Net.HttpStatusCode.BadRequest;
                        this.logger.LogFailureAuditMessage(Events.NTP_Settings, username, hostname, body.Method, message);
                        break;                 
                    case OperationOutcome.TimeMethodNotDefined:
                        message = $"Time keeping method not defined";
                        status = System.Net.HttpStatusCode.BadRequest;
                        this.logger.LogFailureAuditMessage(Events.NTP_Settings, username, hostname, body.Method, message);
                        break;
                    // Empty interface or server lists are audited as denials of an invalid
                    // request, not as failures, and both map to 400.
                    case OperationOutcome.MissingNetworkInterfaceList:
                        message = $"Ntp cannot be enabled with an empty network interface list.";
                        status = System.Net.HttpStatusCode.BadRequest;
                        this.logger.LogDenialAuditMessageForInvalidRequest(Events.Time_Settings, username, hostname, "Ntp cannot be enabled with an empty network interface list.");
                        break;
                    case OperationOutcome.MissingNtpServerList:
                        message = $"Ntp cannot be enabled with an empty server list.";
                        status = System.Net.HttpStatusCode.BadRequest;
                        this.logger.LogDenialAuditMessageForInvalidRequest(Events.Time_Settings, username, hostname, "Ntp cannot be enabled with an empty server list.");
                        break;
                    // A generic Failure from the adapter is a server-side problem and maps to 500.
                    case OperationOutcome.Failure:
                        message = $"Failed to properly set Device Time.";
                        status = System.Net.HttpStatusCode.InternalServerError;
                        this.logger.LogFailureAuditMessage("Time settings", username, hostname, body.ToString(), message);
                        break;
                    // Outcomes with no case of their own get a 500 status and a failure audit
                    // under a separate event label.
                    default:
                        message = $"Unkown Internal NTP Error.";
                        this.logger.LogFailureAuditMessage("NTP Time settings", username, hostname, body.ToString(), message);
                        status = System.Net.HttpStatusCode.InternalServerError;
                        break;
                }

                // The cast turns the status picked above into its numeric code, for example
                // BadRequest into 400. The outcome itself goes back as ErrorCause.
                if(operationOutcome.IsFailure()) 
                {
                    return this.StatusCode((int)status, new LocalErrorResponseStatus{
                            ErrorCause = (ErrorCause)operationOutcome,
                            Message = message,
                            ExceptionType = "result",
                        });
                }
                else {
                    // A non-failure outcome always ends in 204 with no body. The success message
                    // set above is not sent to the client.
                    return NoContent();
                }
            }
        }

    }
}
