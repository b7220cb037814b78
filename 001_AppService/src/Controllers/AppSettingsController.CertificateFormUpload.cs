/*
 * Handles a multipart certificate upload. It checks that a certificate name and a certificate file
 * were supplied, copies the certificate and the optional private key into byte arrays, and hands
 * them to the certificates adapter. The adapter's outcome becomes the HTTP response: 204 No
 * Content on success, or a status code with an error body otherwise. Every exit path writes an
 * audit log entry with the authenticated user and host name.
 */
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using InternalTypes.Device;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Http;
using ServiceCommon.Extensions;
using ServiceCommon.Extensions.AuditLogging;
using System;

namespace AppService.Controllers
{
    /// <summary>
    /// The controller class for appliances extensions application settings endpoints
    /// </summary>
    public partial class AppSettingsController : SettingsControllerBase
    {
        /// <summary>
        /// Upload a certificate
        /// </summary>
        private async Task<IActionResult> PostCertificateFormAsync(string certificateName, IFormFile certFile, IFormFile keyFile, CancellationToken cancellationToken)
        {
            // User and host are read before validation because every return path below, including
            // the early rejections, passes them to the audit logger.
            var userName = this.GetAuthenticatedUsername();
            var hostName = this.GetHostName();

            // A name made only of spaces, such as "  ", is rejected the same way as null or empty,
            // before any file content is read.
            if (string.IsNullOrWhiteSpace(certificateName))
            {
                this.logger.LogDenialAuditMessageForInvalidRequest("Upload certificate", userName, hostName);

                return this.StatusCode(
                    (int)HttpStatusCode.BadRequest,
                    new LocalErrorResponseStatus(null, ErrorCause.MalformedBody, HttpStatusCode.BadRequest.ToString(), "Certificate name was empty or could not be parsed."));
            }

            // The certificate file is required, while the key file is optional and checked
            // separately below.
            if (certFile == null)
            {
                this.logger.LogDenialAuditMessageForInvalidRequest("Upload certificate", userName, hostName);

                return this.StatusCode(
                    (int)HttpStatusCode.BadRequest,
                    new LocalErrorResponseStatus(null, ErrorCause.MalformedBody, HttpStatusCode.BadRequest.ToString(), "Certificate could not be found in form body. Ensure to identify the certificate with \"certificate\" and the private key with \"key\" in the form body."));
            }

            // Each upload is copied fully into memory because the adapter takes byte arrays, and
            // the copy stops if the request is cancelled.
            MemoryStream certStream = new MemoryStream();
            await certFile.OpenReadStream().CopyToAsync(certStream, cancellationToken);

            MemoryStream keyStream = null;
            if(keyFile != null)
            {
                keyStream = new MemoryStream();
                await keyFile.OpenReadStream().CopyToAsync(keyStream, cancellationToken);
            }

            // When no key file was sent, keyStream is null and the null-conditional passes null
            // rather than an empty array.
            OperationOutcome result = await this.certificatesAdapter.AddUserCertificateAsync(certificateName, certStream.ToArray(), keyStream?.ToArray());

            switch (result)
            {
                case OperationOutcome.Success:
                    this.logger.LogOperationSuccessAuditMessage("upload", "certificate", userName, hostName);

                    return this.NoContent();
                case OperationOutcome.CertificateInvalid:
                    this.logger.LogDenialAuditMessageForInvalidRequest("Upload certificate", userName, hostName);

                    return this.StatusCode(
                        (int)HttpStatusCode.BadRequest,
                        new LocalErrorResponseStatus(null, ErrorCause.MalformedBody, HttpStatusCode.BadRequest.ToString(), "Error while parsing certificate. N.B. Certificates must use the the RFC 7468 PEM-encoded format."));
                case OperationOutcome.ProtectedEntry:
                    this.logger.LogDenialAuditMessageForInvalidRequest("Upload certificate", userName, hostName);

                    return this.StatusCode(
                        (int)HttpStatusCode.BadRequest,
                        new LocalErrorResponseStatus(null, ErrorCause.ReservedKeyword, HttpStatusCode.BadRequest.ToString(), "Cannot use default name for a certificate."));

                // Reaching the certificate limit maps to 409 Conflict rather than 400.
                case OperationOutcome.MaximumNumberReached:
                    this.logger.LogDenialAuditMessageForInvalidRequest("Upload certificate", userName, hostName);

                    return this.StatusCode(
                        (int)HttpStatusCode.Conflict,
                        new LocalErrorResponseStatus(null, ErrorCause.NotAllowedOverLimit, HttpStatusCode.BadRequest.ToString(), "Cannot upload certificate: device certificates limit reached."));

                // Any other outcome, including values not listed above, is returned as 500, with
                // the outcome's numeric value cast straight into the error cause.
                default:
                    this.logger.LogDenialAuditMessageForInvalidRequest("Upload certificate", userName, hostName);

                    return this.StatusCode(
                        (int)HttpStatusCode.InternalServerError,
                        new LocalErrorResponseStatus(null, (ErrorCause)result, HttpStatusCode.InternalServerError.ToString(), "Failed to upload the certificate."));
            }
        }
    }
}
