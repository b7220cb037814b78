using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using InternalTypes.Device;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using ServiceCommon.Extensions.AuditLogging;
using ServiceCommon.Extensions;

namespace AppService.Controllers;

/// <summary>
/// Holds all API calls related to the settings of the application which go beyond the device.
/// </summary>
public partial class AppSettingsController : SettingsControllerBase
{

    /// <summary>
    /// Set the video stream bitrate.
    /// </summary>
    /// <param name="body">New streaming settings</param>
    /// <response code="204">Success and no content to return.</response>
    /// <response code="400">The codification of the transmitter is not correct.</response>
    /// <response code="401">Unauthorized.</response>
    /// <response code="403">The operation is denied because of business logic like more privilege is needed to run it.</response>
    /// <response code="409">Conflict of the action. Probably the device is working as receiver.</response>
    /// <response code="500">Unexpected error.</response>
    private async Task<IActionResult> SetVideoBandwidthSettings([FromBody] VideoBandwidthSettings body, [FromRoute] int index)
    {
        // In this method the mode conflict is returned before the username and host are read, so
        // it leaves no audit entry.
        if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Tx, out var conflictResult))
        {
            return conflictResult;
        }

        var username = this.GetAuthenticatedUsername();
        var remoteIpAddress = this.GetHostName();

        if (body == null)
        {
            this.logger.LogDenialAuditMessageForInvalidRequest("Video bandwidth settings", username, remoteIpAddress);
            return BadRequest(new LocalErrorResponseStatus { ErrorCause = ErrorCause.MalformedBody, Message = "The body is null or deserialization error." });
        }

        // The stream index from the route is handed to the adapter without a range check here; an
        // invalid index comes back as BadIndex and is turned into 400.
        var result = await this.streamingAdapter.SetVideoStreamBandwidthSettingsAsync(index, body);

        if (result.IsSuccess())
        {
            this.logger.LogSuccessAuditMessage("Video bandwidth settings", username, remoteIpAddress, body.ToString());
            return NoContent();
        }

        // Each known adapter outcome maps to its own HTTP status and error cause; any other
        // failure falls through to 500 and passes the raw outcome back as the cause.
        switch (result)
        {
            // NotFound here means no video stream exists on the device, not that the index is out
            // of range.
            case InternalTypes.Device.OperationOutcome.NotFound:
                {
                    var errorMessage = $"No video stream found.";
                    this.logger.LogFailureAuditMessage("Video bandwidth settings", username, remoteIpAddress, body.ToString(), errorMessage);
                    return NotFound(new LocalErrorResponseStatus { ErrorCause = ErrorCause.NotFound, Message = errorMessage });
                }

            case InternalTypes.Device.OperationOutcome.SettingNotDefined:
                {
                    var errorMessage = $"The video quality {body.Level} is not defined.";
                    this.logger.LogFailureAuditMessage("Video bandwidth settings", username, remoteIpAddress, body.ToString(), errorMessage);
                    return BadRequest(new LocalErrorResponseStatus { ErrorCause = ErrorCause.NotDefined, Message = errorMessage });
                }

            case InternalTypes.Device.OperationOutcome.BadIndex:
                {
                    var errorMessage = $"The stream index {index} or the target bitrate is not valid.";
                    this.logger.LogFailureAuditMessage("Video bandwidth settings", username, remoteIpAddress, body.ToString(), errorMessage);
                    return BadRequest(new LocalErrorResponseStatus { ErrorCause = ErrorCause.OutOfRange, Message = errorMessage });
                }

            case InternalTypes.Device.OperationOutcome.InternalNullData:
                {
                    var errorMessage = $"Internal null data while setting the video quality.";
                    this.logger.LogFailureAuditMessage("Video bandwidth settings", username, remoteIpAddress, body.ToString(), errorMessage);
                    return StatusCode((int)HttpStatusCode.InternalServerError, new LocalErrorResponseStatus { ErrorCause = ErrorCause.InternalNullData, Message = errorMessage });
                }

            default:
                {
                    var errorMessage = $"Failed to set the video bandwidth settings.";
                    this.logger.LogFailureAuditMessage("Video bandwidth settings", username, remoteIpAddress, body.ToString(), errorMessage);
                    return StatusCode((int)HttpStatusCode.InternalServerError, new LocalErrorResponseStatus { ErrorCause = (ErrorCause)result, Message = errorMessage });
                }
        }
    }

    /// <summary>
    /// Sets the volume of the device.
    /// </summary>
    /// <param name="body">The volume to set. From 0-100.</param>
    private async Task<IActionResult> SetVolume([Required][FromBody] int body)
    {
        var username = this.GetAuthenticatedUsername();
        var remoteIpAddress = this.GetHostName();
        // Both ends are inclusive, so 0 and 100 are accepted and -1 or 101 are refused before the
        // device is called.
        if (body < 0 || body > 100)
        {
            this.logger.LogDenialAuditMessageForInvalidRequest("Set Volume", username, remoteIpAddress);
            return BadRequest(new LocalErrorResponseStatus { ErrorCause = ErrorCause.OutOfRange, Message = "Volume must be a value between 0-100." });
        }

        // The volume goes to the device adapter only after the range check, so the adapter never
        // sees a value outside 0-100 from this endpoint.
        var result = await deviceAdapter.SetVolumeAsync(body);
        if (result.IsSuccess())
        {
            this.logger.LogSuccessAuditMessage("Set Volume", username, remoteIpAddress, body);
            return NoContent();
        }

        this.logger.LogFailureAuditMessage("Set Volume", username, remoteIpAddress, body);
        return StatusCode((int)HttpStatusCode.InternalServerError, new LocalErrorResponseStatus { ErrorCause = (ErrorCause)result, Message = "Failed to change the volume." });
    }

    /// <summary>
    /// Sets the webserver certificate.
    /// </summary>
    /// <param name="body">The name of the certificate to use for the webserver.</param>
    /// <response code="204">The certificate was successfully set to be used as the webserver certificate.</response>
    /// <response code="400">The name of the certificate is null or empty.</response>
    /// <response code="404">The name was not found on the device.</response>
    /// <response code="500">Internal error prevented to set the webserver certificate.</response>
    private async Task<IActionResult> SetWebserverCertificate([FromBody] string body)
    {
        // Awaiting the completed task adds no delay; the method continues synchronously up to the
        // real adapter call.
        await Task.CompletedTask.ConfigureAwait(false);
        var username = this.GetAuthenticatedUsername();
        var remoteIpAddress = this.GetHostName();
        // Whitespace-only names are treated like a missing body and refused with 400 before any
        // certificate lookup.
        if (string.IsNullOrWhiteSpace(body))
        {
            this.logger.LogDenialAuditMessageForInvalidRequest("Set web server certificate", username, remoteIpAddress);
            return StatusCode(400, new LocalErrorResponseStatus(null, ErrorCause.MalformedBody, HttpStatusCode.BadRequest.ToString(), "Body is incorrectly formatted or empty."));
        }

        var result = await certificatesAdapter.SetWebserverCertificateAsync(body);

        switch (result)
        {
            case InternalTypes.Device.OperationOutcome.Success:
                this.logger.LogOperationSuccessAuditMessage("Set web server", "certificate", username, remoteIpAddress);
                return NoContent();

            // A certificate without a private key cannot serve TLS for the web server, so this
            // outcome is reported as a client error rather than an internal one.
            case InternalTypes.Device.OperationOutcome.ProtectedEntry:
                this.logger.LogDenialAuditMessageForInvalidRequest("Set web server certificate", username, remoteIpAddress);
                return StatusCode(400, new LocalErrorResponseStatus(null, ErrorCause.CertificateNeedsPrivateKey, HttpStatusCode.BadRequest.ToString(), "Certificate needs a private key to be used for the webserver."));

            case InternalTypes.Device.OperationOutcome.FileNotFound:
                this.logger.LogDenialAuditMessageForInvalidRequest("Set web server certificate", username, remoteIpAddress);
                return StatusCode(404, new LocalErrorResponseStatus(null, ErrorCause.NotFound, HttpStatusCode.NotFound.ToString(), "The specified certificate name was not found."));

            // All failures below, the default included, are logged as denials for an invalid
            // request, even when the response is 500.
            default:
                this.logger.LogDenialAuditMessageForInvalidRequest("Set web server certificate", username, remoteIpAddress);
                return StatusCode(500, new LocalErrorResponseStatus(null, (ErrorCause)result, HttpStatusCode.InternalServerError.ToString(), "Failed to set the web server certificate."));
        }
    }

    /// <summary>
    /// Uploads a CA Certificate.
    /// </summary>
    /// <param name="certificateName">The name of the certificate.</param>
    /// <param name="certFile">The certificate uploaded in form body.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <response code="204">The certificate was successfully added to the CA list.</response>
    /// <response code="400">The name of the certificate is missing or the certificate itself is not provided.</response>
    /// <response code="404">The name was not found on the device.</response>
    /// <response code="500">Internal error prevented to add the certificate.</response>
    private async Task<IActionResult> UploadCaCertificate(string certificateName, IFormFile? certFile, CancellationToken cancellationToken)
    {
        var username = this.GetAuthenticatedUsername();
        var remoteIpAddress = this.GetHostName();

        // The buffer is created before validation so that one using declaration covers every
        // return path; on the early returns it simply stays empty.
        using var certBlob = new MemoryStream();

        // The name is checked before the file so that a request missing both reports the name
        // first.
        if (string.IsNullOrWhiteSpace(certificateName))
        {
            this.logger.LogDenialAuditMessageForInvalidRequest("Upload CA certificate", username, remoteIpAddress);
            return StatusCode(400, new LocalErrorResponseStatus(null, ErrorCause.MalformedBody, HttpStatusCode.BadRequest.ToString(), "Certificate name was empty or could not be parsed."));
        }

        // A null file means model binding found no form file matching the parameter; the message
        // tells the caller which form field name to use.
        if (certFile == null)
        {
            this.logger.LogDenialAuditMessageForInvalidRequest("Upload CA certificate", username, remoteIpAddress);
            return StatusCode(400, new LocalErrorResponseStatus(null, ErrorCause.MalformedBody, HttpStatusCode.BadRequest.ToString(), "CA Certificate could not be found in form body. Ensure to identify the certificate with \"certificate\"."));
        }

        // The upload stream is disposed straight after copying, so everything that follows works
        // only on the in-memory bytes.
        using (var certStream = certFile.OpenReadStream())
        {
            // The copy is blocked on synchronously rather than awaited, so it finishes before the
            // stream is disposed and before the buffer is read; a cancelled token makes Wait throw
            // instead of returning an error response.
            certStream.CopyToAsync(certBlob, cancellationToken)?.Wait(cancellationToken);
        }

        // ToArray copies whatever the buffer holds, so an uploaded file of zero bytes is passed on
        // as an empty array rather than rejected here.
        var result = await certificatesAdapter.AddCertificateAuthorityAsync(certificateName, certBlob.ToArray());

        switch (result)
        {
            case InternalTypes.Device.OperationOutcome.Success:
                this.logger.LogOperationSuccessAuditMessage("Add certificate authority", "certificate", username, remoteIpAddress);
                return NoContent();

            // For a CA upload, NotFound from the adapter is reported as the certificate name not
            // existing on the device.
            case InternalTypes.Device.OperationOutcome.NotFound:
                this.logger.LogDenialAuditMessageForInvalidRequest("Add certificate authority", username, remoteIpAddress);
                return StatusCode(404, new LocalErrorResponseStatus(null, ErrorCause.NotFound, HttpStatusCode.NotFound.ToString(), "The specified certificate name was not found on the device."));

            default:
                this.logger.LogDenialAuditMessageForInvalidRequest("Add certificate authority", username, remoteIpAddress);
                return StatusCode(500, new LocalErrorResponseStatus(null, (ErrorCause)result, HttpStatusCode.InternalServerError.ToString(), "Failed to add the certificate to the certificate authority list."));
        }
    }
}
