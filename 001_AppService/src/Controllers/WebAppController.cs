/*
 * Serves the HTTP endpoints for web settings per source, for folder settings that carry an
 * uploaded image, and for the list of known usb device ids. Every action passes its work to the
 * one injected adapter and turns the adapter's result into a status code, with a
 * LocalErrorResponseStatus body on errors. None of the actions awaits anything: each does its work
 * synchronously and hands back a finished task through Task.FromResult. Most write actions first
 * read the caller's username and host, then check the input, then call the adapter, and record the
 * result as an audit log entry.
 */
using InternalTypes.Device;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using ServiceCommon.Extensions;
using ServiceCommon.Extensions.AuditLogging;
using System.IO;

namespace AppService.Controllers
{
    /// <summary>
    /// Manages the web application settings of sources, folders and usb devices.
    /// </summary>
    [Consumes("application/json")]
    [Produces("application/json")]
    public class WebAppController : WebAppService.Controllers.WebappControllerBase
    {
        /// <summary>
        /// Logger for both audit entries and plain information messages; its category comes from
        /// the controller's runtime type.
        /// </summary>
        private readonly Microsoft.Extensions.Logging.ILogger logger;

        /// <summary>
        /// The single backing store for all actions here: source settings, folder settings and usb
        /// ids all go through it, despite the folder-only name.
        /// </summary>
        private readonly WebAppService.Controllers.IWebSettingsAdapter folderSettingsAdapter;

        /// <summary>
        /// Controller for managing web application settings.
        /// </summary>
        public WebAppController(Microsoft.Extensions.Logging.ILoggerFactory loggerFactory,       
            WebAppService.Controllers.IWebSettingsAdapter folderSettingsAdapter)
        {
            // GetType() returns the runtime type, so a derived controller would log under its own
            // category, not this one.
            this.logger = loggerFactory.CreateLogger(GetType());
            this.folderSettingsAdapter = folderSettingsAdapter;
        }

        /// <summary>
        /// Gets the source identifiers.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <response code="200">The source identifiers were obtained.</response>  
        /// <response code="500">Failed to retrieve source identifiers.</response>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IList<string>>> GetSourceIds(CancellationToken cancellationToken = default)
        {
            // A null result is the only failure signal here and becomes a 500, while an empty list
            // is still a normal 200 with an empty array.
            var sourceIds = folderSettingsAdapter.GetSourcesIds();

            if (sourceIds == null)
            {
                return Task.FromResult<ActionResult<IList<string>>>(
                    StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus
                    {
                        ErrorCause = ErrorCause.InternalNullData,
                        Message = "Failed to retrieve source Ids."
                    }));
            }

            return Task.FromResult<ActionResult<IList<string>>>(
                Ok(sourceIds));
        }

        /// <summary> 
        /// Gets the web application settings.
        /// </summary> 
        /// <param name="cancellationToken">A cancellation token.</param> 
        /// <response code="200">The web application settings were obtained.</response>  
        /// <response code="404">Web application settings not found.</response> 
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<WebAppService.Controllers.WebSourceSettings>> GetWebSourceSettings(string sourceId, CancellationToken cancellationToken = default)
        {
            WebAppService.Controllers.WebSourceSettings settings;

            // Two failure modes are told apart: a false result means the source id is unknown
            // (404), while true with null settings means the id exists but holds no data (500).
            var result = folderSettingsAdapter.TryGetSourceWebAppSettings(sourceId, out settings);

            if (!result)
            {
                return Task.FromResult<ActionResult<WebAppService.Controllers.WebSourceSettings>>(
                    StatusCode(StatusCodes.Status404NotFound, new LocalErrorResponseStatus
                    {
                        ErrorCause = ErrorCause.NotFound,
                        Message = "Source identifier not found."
                    }));
            }
            
            // Reached only after a successful lookup, so null here means stored-but-undefined
            // settings, not a missing source.
            if(settings == null)
            {
                return Task.FromResult<ActionResult<WebAppService.Controllers.WebSourceSettings>>(
                    StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus
                    {
                        ErrorCause = ErrorCause.InternalNullData,
                        Message = "Source settings for id " + sourceId + " is not defined."
                    }));
            }

            return Task.FromResult<ActionResult<WebAppService.Controllers.WebSourceSettings>>(
                Ok(settings));

        }

        /// <summary> 
        /// Sets the web application settings. 
        /// </summary>
        /// <param name="body">Web application settings to set.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <response code="204">Web application settings successfully set.</response>
        /// <response code="500">Unable to set web application settings.</response>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<IActionResult> SetWebSourceSettings([FromBody] WebAppService.Controllers.WebSourceSettings body, string sourceId, CancellationToken cancellationToken = default)
        {
            // Username and host are read before the body check so that the denial entry for a
            // missing body can still name the caller.
            string username = this.GetAuthenticatedUsername();
            string hostName = this.GetHostName();

            // A request without a usable JSON body arrives here as null and is refused with 400
            // before the adapter is touched.
            if (body == null)
            {
                logger.LogDenialAuditMessageForInvalidRequest("Web source settings", username, hostName);

                return Task.FromResult<IActionResult>(
                    BadRequest(new LocalErrorResponseStatus
                    {
                        ErrorCause = ErrorCause.MalformedBody,
                        Message = "The body is missing or empty."
                    }));
            }
            // The outcome is checked from most to least specific: INVALID_VALUE gives 404,
            // DUPLICATE gives 304, any other failure gives 500, and anything else gives 204. The
            // two named outcomes are tested before IsFailure, so if IsFailure also counts them,
            // they still get their own status codes rather than the general 500.
            var operationStatus = folderSettingsAdapter.SetSourceWebAppSettings(sourceId, body);

            if (operationStatus == OperationOutcome.INVALID_VALUE)
            {
                logger.LogFailureAuditMessage("Web source settings", username, hostName,
                        body, "Failed to set source settings, no corresponding folder found retaining source.");

                return Task.FromResult<IActionResult>(
                    StatusCode(StatusCodes.Status404NotFound, new LocalErrorResponseStatus
                    {
                        ErrorCause = (ErrorCause)operationStatus,
                        Message = "Failed to set source settings, no corresponding folder found retaining source."
                    }));
            }

            // DUPLICATE means the stored settings already match the body. It is logged as a
            // failure with its own message and answered with 304 Not Modified.
            if (operationStatus == OperationOutcome.DUPLICATE)
            {
                logger.LogFailureAuditMessage("Web source settings", username, hostName,
                        body, "No changes were set to source settings.");

                return Task.FromResult<IActionResult>(
                    StatusCode(StatusCodes.Status304NotModified, new LocalErrorResponseStatus
                    {
                        ErrorCause = (ErrorCause)operationStatus,
                        Message = "No changes were set to source settings."
                    }));
            }

            // Catch-all for every remaining failure outcome; the outcome is cast to ErrorCause so
            // the client sees which failure occurred.
            if (operationStatus.IsFailure())
            {
                logger.LogFailureAuditMessage("Web source settings", username, hostName,
                        body);
                return Task.FromResult<IActionResult>(
                    StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus
                    {
                        ErrorCause = (ErrorCause)operationStatus,
                        Message = "Failed to set source settings."
                    }));
            }

            // A success entry is written only after every failure branch has been passed, so each
            // request leaves one audit entry of one kind.
            logger.LogSuccessAuditMessage("Web source settings", username, hostName, body);

            return Task.FromResult<IActionResult>(
                NoContent());
        }

        /// <summary> 
        /// Deletes the web application settings.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <response code="204">Web application settings successfully deleted.</response>
        /// <response code="404">Unable to delete web application settings.</response>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<IActionResult> DeleteWebSourceSettings(string sourceId, CancellationToken cancellationToken = default)
        {

            string username = this.GetAuthenticatedUsername();
            string hostName = this.GetHostName();

            // Any failure outcome from the delete is answered with 404 and a "does not exist"
            // message, whatever the adapter's actual cause was.
            var operationStatus = this.folderSettingsAdapter.DeleteSourceWebAppSettings(sourceId);

            if (operationStatus.IsFailure())
            {
                // Structured log template: the four arguments fill the named placeholders in
                // order, giving for example "Denied delete to Web source settings, as requested by
                // alice at host1."
                logger.LogInformation("Denied {Operation} to {SettingsName}, as requested by {Username} at {Origin}.", 
                    "delete","Web source settings", username, hostName);
                
                return Task.FromResult<IActionResult>(
                    StatusCode(StatusCodes.Status404NotFound, new LocalErrorResponseStatus
                    {
                        ErrorCause = (ErrorCause)operationStatus,
                        Message = $"Source {sourceId} does not exist."
                    }));
            }

            logger.LogOperationSuccessAuditMessage("delete", 
                "Web source settings", username, hostName);

            return Task.FromResult<IActionResult>(
                NoContent());
        }

        /// <summary>
        /// Gets the folders.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <response code="200">The folders successfully obtained.</response>  
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IList<string>>> GetFolders(CancellationToken cancellationToken = default)
        {
            // Unlike GetSourceIds and GetUsbDevices, this result is passed to Ok without a null
            // check.
            var folderIds = this.folderSettingsAdapter.GetFolderIds();

            return Task.FromResult<ActionResult<IList<string>>>(
                Ok(folderIds));
        }

        /// <summary> 
        /// Gets the folder settings.
        /// </summary> 
        /// <param name="cancellationToken">A cancellation token.</param> 
        /// <response code="200">The folder settings were obtained.</response>  
        /// <response code="404">Folder settings not found.</response> 
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<WebAppService.Controllers.FolderSettings>> GetFolderSettings(string folderId, CancellationToken cancellationToken = default)
        {
            WebAppService.Controllers.FolderSettings settings;

            // The mapping here is the reverse of GetWebSourceSettings: a false result gives 500,
            // and a successful lookup that yields null settings gives 404.
            var result = folderSettingsAdapter.TryGetFolderSettings(folderId, out settings);

            if (!result)
            {
                return Task.FromResult<ActionResult<WebAppService.Controllers.FolderSettings>>(
                    StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus
                    {
                        ErrorCause = ErrorCause.Failure,
                        Message = "Failed to retrieve folder settings."
                    }));
            }

            if (settings == null)
            {
                return Task.FromResult<ActionResult<WebAppService.Controllers.FolderSettings>>(
                    StatusCode(StatusCodes.Status404NotFound, new LocalErrorResponseStatus
                    {
                        ErrorCause = ErrorCause.InternalNullData,
                        Message = "Folder settings for id " + folderId + " is not defined."
                    }));
            }
            return Task.FromResult<ActionResult<WebAppService.Controllers.FolderSettings>>(
                Ok(settings));
        }

        /// <summary> 
        /// Sets the folder settings. 
        /// </summary> 
        /// <param name="body">Folder image files to set.</param> 
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <response code="204">Folders settings successfully set.</response>
        /// <response code="500">Unable to set folder settings.</response>
        [Consumes("multipart/form-data")]
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<IActionResult> SetFolderSettings(ICollection<Microsoft.AspNetCore.Http.IFormFile> body, string folderId, CancellationToken cancellationToken = default)
        {

            // Caller identity is captured up front because every branch below, denial, failure or
            // success, writes an audit entry with it.
            string username = this.GetAuthenticatedUsername();
            string hostName = this.GetHostName();

            // The file is read straight from the request form, not from the bound body parameter.
            // Only the first uploaded file is used and any further files are ignored.
            var form = (this.ControllerContext.HttpContext.Request.Form.Files).FirstOrDefault();

            // The optional form field "label" becomes the folder's label. If the field is absent,
            // formLabel holds an empty value and the upload still goes ahead.
            this.ControllerContext.HttpContext.Request.Form.TryGetValue("label", out var formLabel);

            // No file in the form means nothing to store, so the request is refused with 400
            // before any content type check.
            if (form == null)
            {
                logger.LogDenialAuditMessageForInvalidRequest("Folder settings", username, hostName);

                return Task.FromResult<IActionResult>(
                    this.BadRequest(new LocalErrorResponseStatus
                    {
                        ErrorCause = ErrorCause.MalformedBody,
                        Message = "The body is missing or empty."
                    }));
            }

            // The check is on the client-supplied content type and is a case-sensitive prefix
            // match: "image/png" and "image/svg+xml" pass, while "Image/png" or "application/pdf"
            // are refused with 400.
            if (!form.ContentType.StartsWith("image"))
            {
                logger.LogDenialAuditMessageForInvalidRequest("Folder settings", username, hostName, 
                    "The body is not an image type.");

                return Task.FromResult<IActionResult>(
                    this.BadRequest(new LocalErrorResponseStatus
                    {
                        ErrorCause = ErrorCause.ParameterInvalid,
                        Message = "The body is not an image type."
                    }));
            }

            // The whole upload is buffered in memory before it is stored, so its size is bounded
            // only by the request limits in force.
            var stream = new MemoryStream();

            form.CopyTo(stream);

            // ToArray returns the full contents whatever the stream's current position, so no
            // rewind is needed after CopyTo.
            var bytes = stream.ToArray();

            // The content type saved here is the one GetFolderSettingsImage later sends back with
            // the image, so whatever the client declared at upload is what readers of the image
            // receive.
            var operationStatus = folderSettingsAdapter.SetFolderSettings(folderId, new WebAppService.Controllers.FolderSettings(folderId, bytes, formLabel, form.ContentType));

            if (operationStatus.IsFailure())
            {
                // The audit entry is given the bound body collection, not the image bytes or the
                // label that were actually stored.
                logger.LogFailureAuditMessage("Folder settings", username, hostName,
                        body);

                return Task.FromResult<IActionResult>(
                    StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus
                    {
                        ErrorCause = (ErrorCause)operationStatus,
                        Message = "Failed to set folder settings."
                    }));
            }

            logger.LogSuccessAuditMessage("Folder settings", username, hostName, body);

            return Task.FromResult<IActionResult>(
                NoContent());
        }
        

        /// <summary> 
        /// Deletes the folder settings.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <response code="204">Folder settings successfully deleted.</response>
        /// <response code="404">Unable to delete folder settings.</response>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<IActionResult> DeleteFolderSettings(string folderId, CancellationToken cancellationToken = default)
        {
            string username = this.GetAuthenticatedUsername();
            string hostName = this.GetHostName();

            WebAppService.Controllers.FolderSettings settings;

            // The lookup's return value is not used; only whether settings came back non-null
            // decides what happens next.
            this.folderSettingsAdapter.TryGetFolderSettings(folderId, out settings);

            // When no settings exist for the id, nothing is deleted and nothing is logged, and the
            // request still ends in 204 below. Deleting an unknown or already deleted folder
            // therefore looks like a success.
            if (settings != null)
            {
                // The adapter receives the settings object just read, together with the id, so the
                // delete acts on what the lookup returned.
                var operationStatus = this.folderSettingsAdapter.DeleteFolder(folderId, settings);

                // Any failure from the delete is reported as 404, and the denial entry records
                // that the folder does not exist.
                if (operationStatus.IsFailure())
                {
                    logger.LogOperationDenialAuditMessage("delete", "Folder settings", username, hostName, 
                        $"Folder {folderId} does not exist.");
                    return Task.FromResult<IActionResult>(
                        StatusCode(StatusCodes.Status404NotFound, new LocalErrorResponseStatus
                        {
                            ErrorCause = (ErrorCause)operationStatus,
                            Message = "Failed to delete folder settings."
                        }));
                }

                logger.LogOperationSuccessAuditMessage("delete", "Folder settings", username, hostName);
            }

            // Reached both after a successful delete and when there was nothing to delete.
            return Task.FromResult<IActionResult>(
                NoContent());
        }


        /// <summary> 
        /// Gets the folder settings image.
        /// </summary> 
        /// <param name="cancellationToken">A cancellation token.</param> 
        /// <response code="200">The image obtained.</response>  
        /// <response code="404">Image not defined.</response> 
        [Produces("image/jpeg", "image/png", "image/svg+xml", "image/tiff", "image/avif", "image/bmp", "image/gif", "image/vnd.microsoft.icon", "image/webp", "application/json")]
        public override Task<IActionResult> GetFolderSettingsImage(string folderId, CancellationToken cancellationToken)
        {
            WebAppService.Controllers.FolderSettings settings;

            // The result is kept but checked only after the null test below, so a lookup that
            // fails and leaves settings null gives 404. A 500 comes back only when the lookup
            // reports false yet still fills in settings.
            var result = folderSettingsAdapter.TryGetFolderSettings(folderId, out settings);

            if (settings == null)
            {
                return Task.FromResult<IActionResult>(
                    StatusCode(StatusCodes.Status404NotFound, new LocalErrorResponseStatus
                    {
                        ErrorCause = ErrorCause.NotFound,
                        Message = "Folder settings for id " + folderId + " is not defined."
                    }));
            }

            if (!result)
            {
                return Task.FromResult<IActionResult>(
                    StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus
                    {
                        ErrorCause = ErrorCause.Failure,
                        Message = "Failed to retrieve folder settings."
                    }));
            }

            // The image is sent only when both the bytes and a MIME type are stored. Settings
            // without an image give 204 rather than 404.
            if (settings?.Image != null && settings.MimeType != null)
            {
                // The type is the one given at upload; the sandbox keeps a script in the image
                // (an SVG) from running when the image is opened on its own.
                this.Response.Headers.ContentSecurityPolicy = "sandbox";
                // With a non-empty FileDownloadName, ASP.NET Core adds a Content-Disposition
                // attachment header named after the label. With an empty label no such header is
                // added and the image is sent inline.
                var file = new FileContentResult(settings.Image, settings.MimeType)
                {
                    FileDownloadName = settings.Label,
                };

                return Task.FromResult<IActionResult>(
                    file);
            }

            // Folder exists and the lookup succeeded, but there is no image to return.
            return Task.FromResult<IActionResult>(
                NoContent());
        }

        /// <summary>
        /// Gets all folder settings.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <response code="200">The folder settings list obtained.</response>  
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IList<WebAppService.Controllers.FolderSettings>>> GetAllFoldersAndSettings(CancellationToken cancellationToken = default)
        {
            // The dictionary's values are copied into a new list in the dictionary's enumeration
            // order, so the response is a snapshot taken at this moment.
            var settings = folderSettingsAdapter.AllFolderSettingsByFolderIds.Values.ToList();

            if (settings == null)
            {
                return Task.FromResult<ActionResult<IList<WebAppService.Controllers.FolderSettings>>>(
                    StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus
                    {
                        ErrorCause = ErrorCause.Failure,
                        Message = "Failed to retrieve all folder settings."
                    }));
            }

            return Task.FromResult<ActionResult<IList<WebAppService.Controllers.FolderSettings>>>(
                Ok(settings));
        }

        /// <summary>
        /// Gets the usb id list.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <response code="200">The usb id list was obtained.</response>  
        /// <response code="404">The usb id list was not found.</response>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IList<string>>> GetUsbDevices(CancellationToken cancellationToken = default)
        {
            // A null list is reported as 404 here, whereas a null list of source ids in
            // GetSourceIds gives 500.
            var usbIds = this.folderSettingsAdapter.GetUsbIds();

            if (usbIds == null)
            {
                return Task.FromResult<ActionResult<IList<string>>>(
                    StatusCode(StatusCodes.Status404NotFound, new LocalErrorResponseStatus
                    {
                        ErrorCause = ErrorCause.NotFound,
                        Message = "Usb list is not defined."
                    }));
            }

            return Task.FromResult<ActionResult<IList<string>>>(
                Ok(usbIds));
        }

        /// <summary>
        /// Submits a specific usb id.
        /// </summary>
        /// <param name="body">Usb device identifier to set.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <response code="204">Usb id successfully set.</response>
        /// <response code="400">The usb id is missing or empty.</response>
        public override Task<IActionResult> SetUsbDeviceId(WebAppService.Controllers.UsbDeviceKnownId body, CancellationToken cancellationToken = default)
        {
            
            // Username and host are needed only for the log lines below. A successful set writes
            // no audit entry.
            string username = this.GetAuthenticatedUsername();
            string hostName = this.GetHostName();

            // A missing body is logged as a plain information message with its own template, not
            // through the audit helpers the other setters use.
            if (body == null)
            {
                logger.LogInformation("Denied change to '{SettingsName}' as requested by {UserName} at {Origin}: invalid request body.",
                    "Usb Devices", username, hostName);

                return Task.FromResult<IActionResult>(
                    BadRequest(new LocalErrorResponseStatus
                    {
                        ErrorCause = ErrorCause.MalformedBody,
                        Message = "The body is missing or empty."
                    }));
            }

            // The stored id joins DeviceId and SerialNumber with an underscore; for example,
            // DeviceId "1234:abcd" with SerialNumber "SN01" gives "1234:abcd_SN01", and a null or
            // empty serial leaves just "1234:abcd". string.Join treats a null DeviceId as empty,
            // so a serial alone gives "_SN01".
            var id = string.IsNullOrEmpty(body.SerialNumber) ? 
                body.DeviceId 
                : string.Join("_", new string[] { body.DeviceId, body.SerialNumber });

            // The adapter decides whether the composed id is acceptable. The outcomes below are
            // mapped as follows: NULL_VALUE gives 400, DUPLICATE is treated as success, and any
            // other failure gives 500.
            var operationStatus = folderSettingsAdapter.SetUsbId(id);

            // NULL_VALUE is the adapter rejecting an empty id, which happens when DeviceId is null
            // or empty and there is no serial. It is answered as a client error (400), not a
            // server fault.
            if (operationStatus == OperationOutcome.NULL_VALUE)
            {
                logger.LogFailureAuditMessage("Usb Devices", username, hostName, body);

                return Task.FromResult<IActionResult>(
                    BadRequest(new LocalErrorResponseStatus 
                    { 
                        ErrorCause = (ErrorCause)operationStatus,
                        Message = "The provided Id is empty."
                    }));
            }

            // A repeated id is already stored, so it still gets 204.
            if (operationStatus.IsFailure() && operationStatus != OperationOutcome.DUPLICATE)
            {
                // The failure entry records the request body as received, not the composed id that
                // was passed to the adapter.
                logger.LogFailureAuditMessage("Usb Devices", username, hostName, body);

                return Task.FromResult<IActionResult>(
                    StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus
                    {
                        ErrorCause = (ErrorCause)operationStatus,
                        Message = "Failed to set usb id."
                    }));
            }

            // Both a new id and a repeated one end here with 204, so a client cannot tell them
            // apart from the response.
            return Task.FromResult<IActionResult>(NoContent());
        }
    }
}
