using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using InternalTypes.Device;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using ServiceCommon.Extensions.AuditLogging;

using System.Collections.Generic;
using System.Linq;
using ServiceCommon.Extensions;




namespace AppService.Controllers
{
    /// <summary>
    /// Controller for REST endpoints responsible for working with the device's settings.
    /// </summary>
#if AUTH
     [Authorize]
#endif
    public partial class AppSettingsController : SettingsControllerBase
    {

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
        private async Task<IActionResult> DeleteCertificateAuthority(string certificateName)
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
                        new LocalErrorResponseStatus(null, (ErrorCause)OperationOutcome.NotPresent, HttpStatusCode.NotFound.ToString(), "The specified certificate name was not found on the device."));
                }
                default:
                {
                    this.logger.LogDenialAuditMessageForInvalidRequest("Remove certificate authority", username, hostname);
                    return this.StatusCode(
                        500,
                        new LocalErrorResponseStatus(null, (ErrorCause)operation, HttpStatusCode.InternalServerError.ToString(), "Failed to remove the certificate from the certificate authority list."));
                }
            }
        }
        
    }
}
