using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using AppService.Controllers.PublicDataAdapters;
using AppService.Controllers.PublicDataAdapters.Dispatchers;
using AppService.Controllers.PublicDataAdapters.GenericDataExtenders;
using AppService.Controllers.PublicDataAdapters.Locale;
using AppService.RequestProcessors;

using FileStoreLib;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;

using ServiceCommon.Extensions;
using ServiceCommon.Extensions.AuditLogging;
using ServiceCommon.Interfaces;

namespace AppService.Controllers
{
    [Consumes("application/json")]
    [Produces("application/json")]
    public partial class AppSettingsController : SettingsControllerBase
    {
        private readonly ILogger logger;
        private readonly INetworkSettingsAdapter networkSettingsAdapter;
        private readonly IDevicePublicDataAdapter deviceAdapter;
        private readonly IStreamingAdapter streamingAdapter;
        private readonly INetworkDiscoverySettingsAdapter networkDiscoveryAdapter;
        private readonly ITimeSettingsAdapter timeAdapter;
        private readonly INmosPublicDataAdapter nmosAdapter;
        private readonly IUsbReceiverDataAdapter usbReceiverAdapter;
        private readonly IUsbTransmitterDataAdapter usbTransmitterAdapter;
        private readonly IReceiverConnectionAdapter rxConnectionAdapter;
        private readonly ITransmitterConnectionAdapter txConnectionAdapter;
        private readonly ISourceSettingsAdapter sourceSettingsAdapter;
        private readonly IVideoAdapter videoSettingsAdapter;
        private readonly IAudioAdapter audioSettingsAdapter;
        private readonly IHotkeysDataAdapter hotkeysAdapter;
        private readonly ILocaleAdapter localeAdapter;
        private readonly ICertificatesAdapter certificatesAdapter;
        private readonly ILicensesAdapter licenseAdapter;
        private readonly IEncryptionAdapter encryptionAdapter;

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IList<AudioConnectorInfo>>> GetAllAudioConnectorsDetails(CancellationToken cancellationToken = default)
        {
            // Returns every known connector's info as a list, which is empty when none are
            // registered.
            return Task.FromResult<ActionResult<IList<AudioConnectorInfo>>>(Ok(audioSettingsAdapter.ConnectorInfos.Values.ToList()));
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<AudioConnectorInfo>> GetAudioConnectorDetails(int audioConnectorId, CancellationToken cancellationToken = default)
        {
            // The id is checked for being defined first, which gives 400. A defined id with no
            // stored info gives 404, so the two cases stay distinct for clients.
            if (!audioSettingsAdapter.ConnectorIdIsValid(audioConnectorId))
            {
                return Task.FromResult<ActionResult<AudioConnectorInfo>>(BadRequest(new LocalErrorResponseStatus
                {
                    ErrorCause = ErrorCause.ParameterInvalid,
                    Message = $"The audio connector id {audioConnectorId} is not defined."
                }));
            }

            if (audioSettingsAdapter.TryGetAudioConnectorInfo(audioConnectorId, out AudioConnectorInfo info))
            {
                return Task.FromResult<ActionResult<AudioConnectorInfo>>(Ok(info));
            }

            return Task.FromResult<ActionResult<AudioConnectorInfo>>(StatusCode(404, new LocalErrorResponseStatus
            {
                ErrorCause = ErrorCause.NotFound,
                Message = $"No information found for audio connector id :{audioConnectorId}."
            }));
        }

        [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IList<string>>> GetCertificatesNames(CancellationToken cancellationToken)
        {
            // Names only, never content. Content is fetched one certificate at a time through
            // GetCertificate.
            return Task.FromResult<ActionResult<IList<string>>>(Ok(certificatesAdapter.Certificates.Keys));
        }

        [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
        [Produces("application/octet-stream")]
        public override Task<IActionResult> GetCertificate(string certificateName, CancellationToken cancellationToken)
        {
            string user = this.GetAuthenticatedUsername();
            string host = this.GetHostName();

            // An unknown name returns 404 and is audited as a denial. A known name is audited as a
            // success before the response is chosen.
            if (certificatesAdapter.TryGetCertificateContent(certificateName, out string content))
            {
                // Content is sent as UTF-8 bytes, with the name and ".crt" as the download file
                // name, for example "server" gives "server.crt".
                FileContentResult fileContentResult = new FileContentResult(System.Text.Encoding.UTF8.GetBytes(content), "application/octet-stream")
                {
                    FileDownloadName = certificateName + ".crt"
                };

                logger.LogOperationSuccessAuditMessage("Get certificate file for " + certificateName, "Get certificate", user, host);

                // A certificate that exists but whose content is blank returns 204 instead of an
                // empty file. The success audit entry is written in both cases.
                return Task.FromResult<IActionResult>(string.IsNullOrWhiteSpace(content) ? NoContent() : fileContentResult);
            }
            else
            {
                logger.LogDenialAuditMessageForInvalidRequest("Get certificate", user, host, "No certificate found with name :" + certificateName + ".");

                return Task.FromResult<IActionResult>(StatusCode(404, new LocalErrorResponseStatus()
                {
                    ErrorCause = ErrorCause.NotFound,
                    Message = "No certificate found with name :" + certificateName + "."
                }));
            }
        }

        [Consumes("multipart/form-data")]
        [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> UpdateCertificate(ICollection<IFormFile> b_, string certificateName, CancellationToken cancellationToken)
        {
            IFormFileCollection formFiles = this.ControllerContext.HttpContext.Request.Form.Files;

            // Several form field names are accepted for each part. The first name present wins, in
            // the order listed, and a part is null when none of its names is present.
            IFormFile certFile = formFiles.GetFile("certificate") ?? formFiles.GetFile("cert") ?? formFiles.GetFile("crt");
            IFormFile keyFile = formFiles.GetFile("key") ?? formFiles.GetFile("privatekey") ?? formFiles.GetFile("private");

            // The route name is passed on unchanged. Whether the name may create a new certificate
            // depends on the route template check in the shared helper.
            IActionResult result = await UpdateCertificate(certificateName, certFile, keyFile, cancellationToken);

            return result;
        }

        [Consumes("multipart/form-data")]
        [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> UploadCertificate(ICollection<IFormFile> b_, CancellationToken cancellationToken)
        {
            IFormFileCollection formFiles = this.ControllerContext.HttpContext.Request.Form.Files;

            // The name comes from the form field "name". If it is absent the StringValues is
            // empty, converts to null, and the helper rejects it as ParameterMissing.
            this.ControllerContext.HttpContext.Request.Form.TryGetValue("name", out StringValues certificateName);
            IFormFile certFile = formFiles.GetFile("certificate") ?? formFiles.GetFile("cert") ?? formFiles.GetFile("crt");
            IFormFile keyFile = formFiles.GetFile("key") ?? formFiles.GetFile("privatekey") ?? formFiles.GetFile("private");

            IActionResult result = await UpdateCertificate(certificateName, certFile, keyFile, cancellationToken);

            return result;
        }

        [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> DeleteCertificate(string certificateName, CancellationToken cancellationTokens)
        {
            string user = this.GetAuthenticatedUsername();
            string host = this.GetHostName();

            // Deleting an unknown name returns 404 and changes nothing. The audit entry records
            // the denied name.
            if (!certificatesAdapter.Certificates.ContainsKey(certificateName))
            {
                logger.LogDenialAuditMessageForInvalidRequest("Delete certificate", user, host, $"Certificate '{certificateName}' not found");

                return StatusCode(404, new LocalErrorResponseStatus()
                {
                    ErrorCause = ErrorCause.NotFound,
                    Message = "No certificate found with name :" + certificateName + "."
                });
            }

            // ConfigureAwait(false) means the audit log and the response below may run without the
            // request context.
            await certificatesAdapter.DeleteCertificateAsync(certificateName).ConfigureAwait(false);

            logger.LogOperationSuccessAuditMessage("Delete certificate " + certificateName, AuditOperation.ServerAccess, user, host);

            return NoContent();
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<string>> GetWebServerCertificate(CancellationToken cancellationToken)
        {
            // Returns only the name of the current server certificate, and any authenticated user
            // may read it.
            string certificateName = certificatesAdapter.WebServerCertificate.Name;

            return Task.FromResult<ActionResult<string>>(Ok(certificateName));
        }

        [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> SetWebServerCertificate([FromBody] string body, CancellationToken cancellationToken)
        {
            string user = this.GetAuthenticatedUsername();
            string host = this.GetHostName();

            // A null body is rejected before any lookup, so ContainsKey is never called with null.
            if (body == null)
                return BadRequest(new ErrorResponseStatus(ErrorCause.ParameterInvalid, ParameterName.Body));

            // Only names already in the certificate store can be chosen. Others get 404 and an
            // audit denial, and nothing is reloaded.
            if(!certificatesAdapter.Certificates.ContainsKey(body))
            {
                logger.LogDenialAuditMessageForInvalidRequest("Spefified certificate can not be used as server certificate", user, host, "No certificate found with name :" + body );

                return NotFound(new ErrorResponseStatus(ErrorCause.NotFound, ParameterName.Body, "Specified certificate can not be used as the Server Certificate as no certificate with that name is found on this device"));
            }
            else
            {
                //In future when we are allowing different certificate names, we need to load those when the name selected is not default.
                certificatesAdapter.LoadDefaultCertificate();
                // Clears cached certificate data, if a handler is set, so later requests see the
                // certificate loaded above.
                expireCertificateCache?.Invoke();

                var result = NoContent();
                
                // Updating settings is skipped when no settings adapter or no
                // WebServerCertificateSettings object is available. The call still returns 204 and
                // is audited as a success.
                if (settingsAdapter != null)
                {
                    var webServerCertificateSettings = settingsAdapter.GetSettingsWithReflection(SettingsIds.WebServerCertificate, deviceAdapter) as WebServerCertificateSettings;

                    if (webServerCertificateSettings != null)
                    {
                        webServerCertificateSettings.CommonName = body;
                    }
                }

                logger.LogOperationSuccessAuditMessage("Set WebServer certificate to :" + body, AuditOperation.WebServerCertificateChange, user, host);

                return result;
            }
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IList<string>>> GetAuthoritiesCertificates(CancellationToken cancellationToken)
        {
            // Lists CA names only, for any authenticated user. Adding and removing them requires
            // Admin.
            return Task.FromResult<ActionResult<IList<string>>>(Ok(certificatesAdapter.CertificateAuthorities.Keys));
        }


        [Consumes("multipart/form-data")]
        [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> AddAuthorityCertificate(ICollection<IFormFile> b_, CancellationToken cancellationToken)
        {
            IFormFileCollection formFiles = this.ControllerContext.HttpContext.Request.Form.Files;

            this.ControllerContext.HttpContext.Request.Form.TryGetValue("name", out StringValues certificateName);
            // CA uploads have no key part, so only the certificate field names are read.
            IFormFile certFile = formFiles.GetFile("certificate") ?? formFiles.GetFile("cert") ?? formFiles.GetFile("crt");

            IActionResult result = await UpdateCACertificate(certificateName, certFile, cancellationToken);

            return result;
        }

        [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> RemoveAuthorityCertificate(string certificateName, CancellationToken cancellationToken)
        {
            string user = this.GetAuthenticatedUsername();
            string host = this.GetHostName();

            //Regardless of whether the file exists or not set Certificate setting's credential to empty.
            SetCACertificateCredentialToEmpty(certificateName);

            // A missing CA name still returns 204 after being audited as a denial, so removing the
            // same name twice gives the same answer both times.
            if (!certificatesAdapter.CertificateAuthorities.ContainsKey(certificateName))
            {
                logger.LogDenialAuditMessageForInvalidRequest("Remove certificate authoriry", user, host, $"CA Certificate '{certificateName}' not found");

                //In case of CA Certificate remove, we are setting the credential to empty.
                return NoContent();
            }

            // Removal runs on a pool thread and the request waits for it. It returns 204 once the
            // audit entry is written.
            return await Task.Factory.StartNew(() =>
            {
                certificatesAdapter.RemoveCACertificate(certificateName);

                logger.LogOperationSuccessAuditMessage("Removed authority certificate " + certificateName, AuditOperation.ServerAccess, user, host);

                return NoContent();

            });
        }

        private async Task<IActionResult> UpdateCertificate(string certificateName, IFormFile certFile, IFormFile keyFile, CancellationToken cancellationToken)
        {
            string user = this.GetAuthenticatedUsername();
            string host = this.GetHostName();

            // A name and at least one file part are both required. Otherwise the request is
            // audited as a denial and answered with ParameterMissing.
            if (!string.IsNullOrWhiteSpace(certificateName) && (certFile != null || keyFile != null))
            {
                // Defaults to 204, and is replaced with 201 only when a new certificate is
                // created.
                IActionResult result = NoContent();

                string certContent = null;
                string keyContent = null;

                if (certFile != null)
                {
                    using StreamReader sr = new StreamReader(certFile.OpenReadStream());
                    certContent = await sr.ReadToEndAsync(); // We shouldn't need to explicitly cancel this
                }

                if (keyFile != null)
                {
                    using StreamReader sr = new StreamReader(keyFile.OpenReadStream());
                    keyContent = await sr.ReadToEndAsync(); // We shouldn't need to explicitly cancel this
                }

                if (!certificatesAdapter.Certificates.TryGetValue(certificateName, out Certificate certificateToUpdate))
                {
                    // Only reached when no certificate with this name exists yet. A new
                    // certificate may only be created through the route whose template, without
                    // its trailing separator, equals parentPath; any other route gets 400 before
                    // anything is added.
                    var childFrom = this.ControllerContext.ActionDescriptor.AttributeRouteInfo.Template.TrimEnd(RestConstants.PathSeparatorChar);
                    var parentFrom = parentPath;

                    if (childFrom != parentFrom)
                    {
                        logger.LogDenialAuditMessageForInvalidRequest("UpdateCertificate as " + certificateName, user, host, "Certificate name does not match the one used to GET");

                        return BadRequest(new ErrorResponseStatus(ErrorCause.ParameterInvalid, ParameterName.Name, "Certificate name does not match the one used to GET"));
                    }

                    // The new certificate takes both uploaded parts as they are, even empty or
                    // null ones, because the whitespace checks below only apply when updating an
                    // existing certificate.
                    certificateToUpdate = certificatesAdapter.AddCertificate(new Certificate(certificateName, certificatesAdapter) { Credential = certContent, PrivateKey = keyContent });
                    // A newly created certificate returns 201 pointing at GetCertificate, with the
                    // name URL-encoded as a single path segment so names containing separators
                    // still resolve.
                    result = CreatedAtAction("GetCertificate", new { certificateName = certificateName.UrlEncodeSegment() }, "");
                }
                else
                {
                    // An existing certificate is updated part by part. A blank upload leaves that
                    // part unchanged, so a request can replace only the key or only the
                    // certificate.
                    if (!string.IsNullOrWhiteSpace(certContent))
                    {
                        if (certContent.Contains("Name=MN"))
                        {
                            logger.LogDenialAuditMessageForInvalidRequest("UpdateCertificate Failed to update/upload " + certificateName, user, host, "Expected certificate but was provided a private key");

                            return BadRequest("Expected certificate but was provided a private key");
                        }

                        certificateToUpdate.Credential = certContent;

                        logger.LogOperationSuccessAuditMessage("UpdateCertificate (crt upload) for " + certificateName, AuditOperation.ServerAccess, user, host);
                    }

                    if (!string.IsNullOrWhiteSpace(keyContent))
                    {
                        if (keyContent.Contains("Name=MN"))
                        {
                            logger.LogDenialAuditMessageForInvalidRequest("UpdateCertificate Failed to update/upload " + certificateName, user, host, "Expected private key but was provided certificate");
                            return BadRequest("Expected private key but was provided certificate");
                        }

                        certificateToUpdate.PrivateKey = keyContent;

                        logger.LogOperationSuccessAuditMessage("UpdateCertificate (key upload) for " + certificateName, AuditOperation.ServerAccess, user, host);
                    }
                }

                return result;
            }
            else
            {
                logger.LogDenialAuditMessageForInvalidRequest("Update/upload of certificate",
                    user,
                    host,
                    "BadRequest Either we have no name, or we have no certificate parts to update");

                // Either we have no name, or we have no certificate parts to update
                return BadRequest(new ErrorResponseStatus(ErrorCause.ParameterMissing, ParameterName.Body));
            }
        }

        private async Task<IActionResult> UpdateCACertificate(string certificateName, IFormFile certFile, CancellationToken cancellationToken)
        {
            // The whole body runs on a pool thread. The returned action result is what the outer
            // await hands back.
            return await Task.Factory.StartNew(() =>
            {
                string user = this.GetAuthenticatedUsername();
                string host = this.GetHostName();

                if (!string.IsNullOrWhiteSpace(certificateName))
                {
                    IActionResult result = NoContent();

                    // Stays null when no file is sent, so a CA entry can be added with no
                    // credential.
                    string certContent = null;

                    if (certFile != null)
                    {
                        using StreamReader s = new StreamReader(certFile.OpenReadStream());
                        // This reads synchronously, which blocks only the pool thread started by
                        // StartNew and not the request thread.
                        certContent = s.ReadToEnd();
                    }

                    // A CA certificate is always added, never updated in place, so the route check
                    // runs on every call, not only for unknown names.
                    var childFrom = this.ControllerContext.ActionDescriptor.AttributeRouteInfo.Template.TrimEnd(RestConstants.PathSeparatorChar);
                    var parentFrom = parentPath;

                    if (childFrom != parentFrom)
                    {
                        logger.LogDenialAuditMessageForInvalidRequest("UpdateCertificate as " + certificateName, user, host, "Certificate name does not match the one used to GET");

                        return BadRequest(nameof(certificateName) + ": Certificate name does not match the one used to GET");
                    }

                    certificatesAdapter.AddCertificateAuthority(new Certificate(certificateName, certificatesAdapter) { Credential = certContent});

                    result = CreatedAtAction("GetAuthoritiesCertificates", new { certificateName = certificateName.UrlEncodeSegment() }, "");

                    return result;
                }
                else
                {
                    logger.LogDenialAuditMessageForInvalidRequest("Update/upload of CA certificate",
                        user,
                        host,
                        "BadRequest Either we have no name, or we have no certificate parts to update");

                    // Either we have no name, or we have no certificate parts to update
                    return BadRequest(new ErrorResponseStatus(ErrorCause.ParameterMissing, ParameterName.Body));
                }
            });
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<ConnectionSettings>> GetConnectionSettings(CancellationToken cancellationToken = default)
        {
            // Receiver connection settings exist only in Rx mode. In any other mode the conflict
            // result is returned before the adapter is touched.
            if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out ConflictObjectResult err))
            {
                return Task.FromResult<ActionResult<ConnectionSettings>>(err);
            }

            ConnectionSettings connectionSettings = rxConnectionAdapter.ConnectionSettings;
            // No stored settings give 204 rather than an empty object.
            if (connectionSettings is not null)
            {
                return Task.FromResult<ActionResult<ConnectionSettings>>(Ok(connectionSettings));
            }

            return Task.FromResult<ActionResult<ConnectionSettings>>(NoContent());
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<IActionResult> SetConnectionSettings([FromBody] ConnectionSettings body, CancellationToken cancellationToken = default)
        {
            // The mode check comes before the body checks, so a device in the wrong mode answers
            // 409 even for a missing or invalid body.
            if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out ConflictObjectResult err))
            {
                return Task.FromResult<IActionResult>(err);
            }

            if (body is null)
            {
                return Task.FromResult<IActionResult>(BadRequest(new ErrorResponseStatus(ErrorCause.ParameterMissing, ParameterName.Body)));
            }

            // Validation names the failing property so the 400 response can point the client at
            // it.
            if (!body.TryValidate(out string propertyName, out string validationMessage))
            {
                return Task.FromResult<IActionResult>(BadRequest(new ErrorResponseStatus(ErrorCause.ParameterInvalid, propertyName, validationMessage)));
            }

            // The whole settings object is replaced. Fields left out of the body are not merged
            // with the stored ones.
            rxConnectionAdapter.ConnectionSettings = body;
            return Task.FromResult<IActionResult>(NoContent());
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<IActionResult> DeleteConnectionSettings(CancellationToken cancellationToken = default)
        {
            // Deleting is also limited to Rx mode, and returns 204 whether or not settings were
            // stored.
            if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out ConflictObjectResult err))
            {
                return Task.FromResult<IActionResult>(err);
            }

            rxConnectionAdapter.DeleteConnectionSettings();
            return Task.FromResult<IActionResult>(NoContent());
        }


        [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
        public override async Task<ActionResult<ConnectionSharingSettings>> GetConnectionSharingSettings(CancellationToken cancellationToken = default)
        {
            // Awaiting a completed task only lets this method be async. It does not yield.
            await Task.CompletedTask.ConfigureAwait(false);

            string user = this.GetAuthenticatedUsername();
            string host = this.GetHostName();

            // Sharing settings exist only in Tx mode. Reads in other modes are audited as denials
            // with the current mode in the message.
            if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Tx, out ConflictObjectResult err))
            {
                logger.LogDenialAuditMessageForInvalidRequest("Connection sharing settings", user, host, $"Operation not supported - device is configured as {deviceAdapter.OperationalModeStatus}.");

                return err;
            }

            return Ok(txConnectionAdapter.ConnectionSharingSettings);
        }

        [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
        public override Task<IActionResult> SetConnectionSharingSettings([FromBody] ConnectionSharingSettings body, CancellationToken cancellationToken = default)
        {
            string user = this.GetAuthenticatedUsername();
            string host = this.GetHostName();

            // The mode is checked before the body, so 409 wins over 400 for a wrong-mode request.
            if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Tx, out ConflictObjectResult err))
            {
                logger.LogDenialAuditMessageForInvalidRequest("Attempt to set Connection sharing settings", user, host, $"Operation not supported - device is configured as {deviceAdapter.OperationalModeStatus}.");
                return Task.FromResult<IActionResult>(err);
            }

            if (body is null)
            {
                logger.LogDenialAuditMessageForInvalidRequest("Attempt to set Connection sharing settings", user, host, $"Request body is missing a valid object.");
                return Task.FromResult<IActionResult>(BadRequest(new ErrorResponseStatus(ErrorCause.ParameterMissing, ParameterName.Body)));
            }

            // The whole sharing settings object is replaced without validation beyond the null
            // check.
            txConnectionAdapter.ConnectionSharingSettings = body;

            logger.LogOperationSuccessAuditMessage($"Set Connection sharing settings", AuditOperation.ConfigurationChange, user, host);

            return Task.FromResult<IActionResult>(NoContent());
        }

        public AppSettingsController(ILoggerFactory loggerFactory, INetworkSettingsAdapter networkSettingsAdapter, IDevicePublicDataAdapter deviceAdapter,
            INetworkDiscoverySettingsAdapter networkDiscoveryAdapter, ITimeSettingsAdapter timeAdapter, INmosPublicDataAdapter nmosAdapter, IStreamingAdapter streamingAdapter,  IUsbReceiverDataAdapter usbReceiverAdapter,
            IUsbTransmitterDataAdapter usbTransmitterAdapter, IReceiverConnectionAdapter rxConnectionAdapter, ITransmitterConnectionAdapter txConnectionAdapter,
            ISourceSettingsAdapter sourceSettingsAdapter, IVideoAdapter videoSettingsAdapter, IAudioAdapter audioSettingsAdapter, IHotkeysDataAdapter hotkeysAdapter, 
            ILocaleAdapter localeAdapter, ICertificatesAdapter certificatesAdapter, ILicensesAdapter licenseAdapter, IEncryptionAdapter txEncryptionAdapter)
        {
            // The logger category is the runtime type, so a subclass logs under its own name.
            logger = loggerFactory.CreateLogger(GetType());
            this.networkDiscoveryAdapter = networkDiscoveryAdapter;
            this.networkSettingsAdapter = networkSettingsAdapter;
            this.deviceAdapter = deviceAdapter;
            this.streamingAdapter = streamingAdapter;
            this.timeAdapter = timeAdapter;
            this.nmosAdapter = nmosAdapter;
            this.usbReceiverAdapter = usbReceiverAdapter;
            this.usbTransmitterAdapter = usbTransmitterAdapter;
            this.rxConnectionAdapter = rxConnectionAdapter;
            this.txConnectionAdapter = txConnectionAdapter;
            this.sourceSettingsAdapter = sourceSettingsAdapter;
            this.videoSettingsAdapter = videoSettingsAdapter;
            this.audioSettingsAdapter = audioSettingsAdapter;
            this.hotkeysAdapter = hotkeysAdapter;
            this.localeAdapter = localeAdapter;
            this.certificatesAdapter = certificatesAdapter;
            this.licenseAdapter = licenseAdapter;
            // The encryption adapter arrives as txEncryptionAdapter and is stored under the
            // generic name.
            this.encryptionAdapter = txEncryptionAdapter;
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<OperationalModeValue>> GetOperationalModeSettings(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<OperationalModeValue>>(Ok(new OperationalModeValue(deviceAdapter.OperationalModeSettings)));
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> SetOperationalModeSettings([FromBody] OperationalModeValue body, CancellationToken cancellationToken = default)
        {
            return await Task.Factory.StartNew(() =>
            {
                // body is used without a null check here, so a null body fails inside the task
                // instead of returning ParameterMissing.
                if (!body.TryValidate(out string propertyName, out string validationMessage))
                {
                    return BadRequest(new ErrorResponseStatus(ErrorCause.ParameterInvalid, propertyName, validationMessage));
                }

                // The adapter decides whether the mode can be applied. Its result is turned into
                // the HTTP response by CheckAndHandleInvalidValue, with the setting name and the
                // rejected value for the message.
                var result = deviceAdapter.SetOperationalMode(body.Value);

                return (IActionResult)ControllerUtils.CheckAndHandleInvalidValue(result, "OperationalModeSettings", body.Value);
            });
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<int>> GetVolume(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<int>>(Ok(deviceAdapter.Volume));
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> SetVolume([FromBody] int body, CancellationToken cancellationToken = default)
        {
            return await Task.Factory.StartNew(() =>
            {
                // No range check is done here. The adapter's result decides whether the value is
                // rejected, for example an out-of-range volume.
                var result = deviceAdapter.SetVolume(body);

                return ControllerUtils.CheckAndHandleInvalidValue(result, "Volume", body);
            });
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<bool>> GetMute(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<bool>>(Ok(deviceAdapter.MuteStatus));
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> SetMute([FromBody] bool body, CancellationToken cancellationToken = default)
        {
            // Mute always returns 204 once the adapter call completes. No result is checked,
            // unlike volume.
            await deviceAdapter.MuteVolumeAsync(body);
            return NoContent();
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<DeviceIdentity>> GetDeviceIdentity(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<DeviceIdentity>>(Ok(deviceAdapter.DeviceIdentity));
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> SetDeviceIdentity([FromBody] DeviceIdentity body, CancellationToken cancellationToken = default)
        {
            return await Task.Factory.StartNew(() =>
            {
                // The identity is passed to the adapter without a null check or TryValidate, so
                // the adapter's result is the only check.
                var result = deviceAdapter.SetDeviceIdentity(body);

                return ControllerUtils.CheckAndHandleInvalidValue(result, "DeviceIdentity", body);
            });
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> SetButtonSettings([FromBody] HardwareButtons body, CancellationToken cancellationToken = default)
        {
            return await Task.Factory.StartNew(() =>
            {
                // Null and invalid bodies are rejected before the adapter is called, so the
                // adapter only ever sees validated button settings.
                if (body is null)
                {
                    return BadRequest(new ErrorResponseStatus(ErrorCause.ParameterMissing, ParameterName.Body));
                }

                if (!body.TryValidate(out string propertyName, out string validationMessage))
                {
                    return BadRequest(new ErrorResponseStatus(ErrorCause.ParameterInvalid, propertyName, validationMessage));
                }

                var result = deviceAdapter.SetButtonSettings(body);

                return ControllerUtils.CheckAndHandleInvalidValue(result, nameof(HardwareButtons), body);
            });
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<HardwareButtons>> GetButtonSettings(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<HardwareButtons>>(Ok(deviceAdapter.ButtonSettings));
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> SetLocateDevice([FromBody] LocateDevice body, CancellationToken cancellationToken = default)
        {
            return await Task.Factory.StartNew(() =>
            {
                // Same order as the button settings: null check, then validation, then apply
                // through the adapter.
                if (body is null)
                {
                    return BadRequest(new ErrorResponseStatus(ErrorCause.ParameterMissing, ParameterName.Body));
                }

                if (!body.TryValidate(out string propertyName, out string validationMessage))
                {
                    return BadRequest(new ErrorResponseStatus(ErrorCause.ParameterInvalid, propertyName, validationMessage));
                }

                var result = deviceAdapter.SetLocateDevice(body);

                return ControllerUtils.CheckAndHandleInvalidValue(result, nameof(LocateDevice), body);
            });
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IList<NetworkDiscoveryMethod>>> GetNetworkDiscoveryMethods(CancellationToken cancellationToken = default)
        {
            // Lists only the discovery methods the adapter reports as valid, not every defined
            // method.
            return Task.FromResult<ActionResult<IList<NetworkDiscoveryMethod>>>(Ok(networkDiscoveryAdapter.ValidDiscoveryMethods));
        }
    }
}
