using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Threading.Tasks;
using AppCacheSharedData;
using AppCacheSharedData.Data;
using AppService.Controllers.Attributes;
using InternalTypes.Device;
using InternalTypes.Extensions;
using InternalTypes.Settings;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using ServiceCommon.Extensions.AuditLogging;
using SignalRLib;

using System.Collections.Generic;
using System.Linq;
using FrameworkExt;
using Microsoft.AspNetCore.Http.Features;
using ServiceCommon.Extensions;
using Microsoft.Net.Http.Headers;
using HidExtLib;




namespace AppService.Controllers
{
    /// <summary>
    /// Controller for REST endpoints responsible for working with the device's settings.
    /// </summary>
#if AUTH
     [Authorize]
#endif
    [Consumes("application/json")]
    [Produces("application/json")]
    public partial class AppSettingsController : SettingsControllerBase
    {
        /// <summary>
        /// Sets the EDID override.
        /// </summary>
        /// <returns>Status code 204</returns>
        /// <response code="204">EDID override set successfully</response>
        /// <response code="401">User is unauthorized to perform this request</response>
        [HttpPost("edid-overrides/videoInput/{videoConnectorId}")]
        [ValidateModelState]
        [ProducesResponseType(204)]
#if AUTH
        [ProducesResponseType(401)]
        [RequiresAuthorization(Role = UserRole.Admin)]
#endif
        [AcceptsBinaryContent]
        public async Task<IActionResult> SetEdidOverride(int videoConnectorId, [FromBody] IFormFile body, CancellationToken cancellationToken = default)
        {
            await Task.CompletedTask.ConfigureAwait(false);

            var username = this.GetAuthenticatedUsername();
            var hostname = this.GetHostName();

            if(this.videoSettingsAdapter.ConnectorIdIsValid(videoConnectorId) == false)
            {
                this.logger.LogDenialAuditMessageForInvalidRequest(
                    "Edid Override",
                    username,
                    hostname,
                    $"The video connector id {videoConnectorId} is not defined.");

                return this.BadRequest(new LocalErrorResponseStatus { ErrorCause = ErrorCause.ParameterInvalid, Message = $"The video connector id {videoConnectorId} is not defined." });
            }

            byte[] data;
            using (MemoryStream readStream = new MemoryStream())
            {

                Stream stream = body?.OpenReadStream() ?? this.HttpContext?.Request?.Body;

                stream?.CopyToAsync(readStream, cancellationToken)
                    ?.Wait(cancellationToken);
                data = readStream.ToArray();
            }

            if (data.Length == 0)
            {
                this.logger.LogDenialAuditMessageForInvalidRequest(
                  "Edid Override",
                  username,
                  hostname,
                  $"Request body was empty or couldn't be parsed.");

                return this.BadRequest(new LocalErrorResponseStatus { ErrorCause = ErrorCause.MalformedBody, Message = "Request body was empty or couldn't be parsed." });
            }

            OperationOutcome operationOutcome = 
                await this.videoSettingsAdapter.SetEdidOverride(videoConnectorId, data);

            if (operationOutcome.IsSuccess())
            {

                this.logger.LogOperationSuccessAuditMessage($"Set EDID override on connector {videoConnectorId}",
                    "Edid Override",
                    username,
                    hostname);
                return this.NoContent();
            }

            this.logger.LogDenialAuditMessageForInvalidRequest("Edid Override",
                username,
                hostname,
                $"Encountered error {operationOutcome} when trying to override EDID.");

            return this.StatusCode(
                        500,
                        new LocalErrorResponseStatus
                        {
                            ErrorCause = operationOutcome,
                            Message = $"Encountered error {operationOutcome} when trying to override EDID."
                        });

        }

        /// <summary>
        /// Deletes the EDID override.
        /// </summary>
        /// <returns>Status code 204</returns>
        /// <response code="204">EDID override deleted successfully</response>
        /// <response code="401">User is unauthorized to perform this request</response>
        [HttpDelete("edid-overrides/videoInput/{videoConnectorId}")]
        [ValidateModelState]
        [ProducesResponseType(204)]
#if AUTH
        [ProducesResponseType(401)]
        [RequiresAuthorization(Role = UserRole.Admin)]
#endif
        public async Task<IActionResult> DeleteEdidOverride(int videoConnectorId, CancellationToken cancellationToken = default)
        {
            var username = this.GetAuthenticatedUsername();
            var hostname = this.GetHostName();

            if (this.videoSettingsAdapter.ConnectorIdIsValid(videoConnectorId) == false)
            {
                this.logger.LogDenialAuditMessageForInvalidRequest(
                    "Edid Override",
                    username,
                    hostname,
                    $"The video connector id {videoConnectorId} is not defined.");

                return this.BadRequest(new LocalErrorResponseStatus { ErrorCause = ErrorCause.ParameterInvalid, Message = $"The video connector id {videoConnectorId} is not defined." });
            }

            OperationOutcome operationOutcome = 
                await this.videoSettingsAdapter.DeleteEdidOverride(videoConnectorId);

            if (operationOutcome.IsSuccess())
            {
                this.logger.LogOperationSuccessAuditMessage($"Delete EDID override on connector {videoConnectorId}",
                    "Edid Override",
                    username,
                    hostname);
                return this.NoContent();
            }

            this.logger.LogDenialAuditMessageForInvalidRequest("Edid Override",
                username,
                hostname,
                $"Encountered error {operationOutcome} when trying to override EDID.");

            return this.StatusCode(
                        500,
                        new LocalErrorResponseStatus
                        {
                            ErrorCause = operationOutcome,
                            Message = $"Encountered error {operationOutcome} when trying to delete EDID."
                        });

        }

        /// <summary>
        /// Delete the certificate authority certificate.
        /// </summary>
        /// <param name="certificateName">The name of the certificate to delete from the certificate authority list.</param>
        /// <returns>ActionResult.</returns>
        /// <response code="204">The endpoint was successful</response>
        /// <response code="400">The endpoint was unable to parse the request, or the request parameters were incorrect in some way. Contents of response will contain more detail.</response>
        /// <response code="401">The user is unauthorized to perform this request</response>
        /// <response code="404">The requested certificate was not found on the device</response>
        /// <response code="500">The server encountered an unexpected error that was unrelated to user input. Contents of response will contain more detail.</response>
        [HttpDelete("delete-ca-certificate/{certificateName}")]
        [ValidateModelState]
        [ProducesResponseType(204)]
#if AUTH
        [ProducesResponseType(401)]
        [RequiresAuthorization(Role = UserRole.Admin)]
#endif
        public async Task<IActionResult> DeleteCertificateAuthority(string certificateName)
        {
            await Task.CompletedTask.ConfigureAwait(false);

            var username = this.GetAuthenticatedUsername();
            var hostname = this.GetHostName();
           
            OperationOutcome operation = await this.certificatesAdapter.RemoveCertificateAuthorityAsync(certificateName);
            switch (operation)
            {
                case OperationOutcome.Success:
                {
                    this.logger.LogOperationSuccessAuditMessage("Remove certificate authority", "certificate", username, hostname);
                    return this.NoContent();
                }
                case OperationOutcome.NotPresent:
                {
                    this.logger.LogDenialAuditMessageForInvalidRequest("Remove certificate authority", username, hostname);
                    return this.StatusCode(
                        404,
                        new LocalErrorResponseStatus(null, OperationOutcome.NotPresent, HttpStatusCode.NotFound.ToString(), "The specified certificate name was not found on the device."));
                }
                default:
                {
                    this.logger.LogDenialAuditMessageForInvalidRequest("Remove certificate authority", username, hostname);
                    return this.StatusCode(
                        500,
                        new LocalErrorResponseStatus(null, operation, HttpStatusCode.InternalServerError.ToString(), "Failed to remove the certificate from the certificate authority list."));
                }
            }
        }
        
        /// <summary>
        /// Set all sources cec hotkeys.
        /// </summary>
        /// <param name="body">The hotkeys list.</param>
        /// <returns>ActionResult(204 NO CONTENT) to indicate that the operation was successfull.</returns>
        [HttpPut("hotkeys/cec/all-sources")]
        [ProducesResponseType(204)]
#if AUTH
        [ProducesResponseType(401)]
        [RequiresAuthorization(Role = UserRole.Admin)]
#endif
        public async Task<IActionResult> SetAllSourcesHotkeys([FromBody] IDictionary<string, HotkeysCombination> body)
        {
            string username = this.GetAuthenticatedUsername();
            string hostname = this.GetHostName();


            if (ControllerUtils.CheckForConflictWithDeviceMode(this.deviceAdapter, OperationalMode.Rx, out ConflictObjectResult res))
            {
                this.logger.LogDenialAuditMessageForInvalidRequest(
                    "Set all sources hotkeys",
                    username,
                    hostname,
                    $"Hotkeys only supported in {this.deviceAdapter.OperationalModeSettings} operational mode");

                return res;
            }

            if (body is null || body.Any(kv => string.IsNullOrWhiteSpace(kv.Key) || kv.Value.IsValid() == false))
            {
                string errorMessage = "One or more of the request's sources and hotkeys are invalid or incorrectly formatted.";
                this.logger.LogDenialAuditMessageForInvalidRequest(
                    "Set all sources hotkeys",
                    username,
                    hostname,
                    errorMessage);

                return this.BadRequest(
                    new LocalErrorResponseStatus
                    {
                        ErrorCause = ErrorCause.MalformedBody,
                        Message = errorMessage
                    });
            }
            HotkeysCombinations hotkeysCombinations = new HotkeysCombinations();
            hotkeysCombinations.AddRange(body);
               
            OperationOutcome outcome = await this.hotkeysAdapter.SetAllSourcesHotkeysAsync(hotkeysCombinations).ConfigureAwait(false);

            if (outcome.IsSuccess())
            {
                this.logger.LogSuccessAuditMessage("Set all sources hotkeys", username, hostname, hotkeysCombinations);
                return this.NoContent();
            }
            else
            {
                this.logger.LogFailureAuditMessage("Set all sources hotkeys", username, hostname, hotkeysCombinations);

                switch (outcome)
                {
                    case OperationOutcome.Conflict:
                        return this.Conflict(new LocalErrorResponseStatus { ErrorCause = outcome, Message = "Failed to set all sources hotkeys because one or more hotkeys would be used for more than one action." });
                    case OperationOutcome.ManagerNotInitialized:
                        return this.StatusCode(StatusCodes.Status424FailedDependency, new LocalErrorResponseStatus() { ErrorCause = outcome, Message = "Hotkey manager is not initialized." });
                    default:
                        return this.StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus() { ErrorCause = outcome, Message = $"Failed to set all sources hotkeys ({outcome})." });
                }
            }
        }
    }
}
