/*
 * Serves the device's settings over HTTP as JSON endpoints. The settings cover audio connectors,
 * TLS and authority certificates, receiver and transmitter connection settings, operational mode,
 * volume and mute, identity, buttons, sources, USB rules, streams, time, PTP and NMOS. Each
 * endpoint reads from or writes to one of the adapters injected into the constructor and turns the
 * outcome into an ActionResult. Simple getters run synchronously and are wrapped in
 * Task.FromResult. Most setters hand their body to a same-named helper of the partial class, or
 * they go through the shared null-body and CheckAndHandleInvalidValue path. Every endpoint
 * requires the Bearer scheme, and many also require the Admin role; certificate and mode-conflict
 * paths write audit log entries with the caller's user and host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using AppService.Controllers.PublicDataAdapters;
using AppService.Controllers.PublicDataAdapters.Locale;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;

using ServiceCommon.Extensions;
using ServiceCommon.Extensions.AuditLogging;

namespace AppService.Controllers
{
    [Consumes("application/json")]
    [Produces("application/json")]
    public partial class AppSettingsController : SettingsControllerBase
    {
        /// <summary>
        /// Every field below is set once in the constructor and only read afterwards; endpoints act
        /// on the device solely through these adapters.
        /// </summary>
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

        /// <summary>
        /// Returns a new list built from ConnectorInfos.Values, so the response does not expose the
        /// adapter's own collection.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IList<AudioConnectorInfo>>> GetAllAudioConnectorsDetails(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<IList<AudioConnectorInfo>>>(Ok(audioSettingsAdapter.ConnectorInfos.Values.ToList()));
        }

        /// <summary>
        /// Validation comes in two steps. An id rejected by ConnectorIdIsValid gets 400
        /// ParameterInvalid. An id that passes but has no stored info gets 404 NotFound. For
        /// example, a defined connector whose info lookup fails answers 404, not 400.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<AudioConnectorInfo>> GetAudioConnectorDetails(int audioConnectorId, CancellationToken cancellationToken = default)
        {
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

        /// <summary>
        /// Admin-only listing of the keys of the certificates dictionary; only the names are
        /// returned, never the certificate contents.
        /// </summary>
        [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IList<string>>> GetCertificatesNames(CancellationToken cancellationToken)
        {
            return Task.FromResult<ActionResult<IList<string>>>(Ok(certificatesAdapter.Certificates.Keys));
        }

        /// <summary>
        /// Returns the stored certificate text as a downloadable "&lt;name&gt;.crt" file encoded in
        /// UTF-8. A name the adapter does not know is audited as a denial and answered 404. The
        /// user and host are resolved first so that both branches can audit with them.
        /// </summary>
        [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
        [Produces("application/octet-stream")]
        public override Task<IActionResult> GetCertificate(string certificateName, CancellationToken cancellationToken)
        {
            string user = this.GetAuthenticatedUsername();
            string host = this.GetHostName();

            if (certificatesAdapter.TryGetCertificateContent(certificateName, out string content))
            {
                // The body bytes are built before the whitespace check on the next lines, so they
                // are discarded when the content turns out to be blank.
                FileContentResult fileContentResult = new FileContentResult(System.Text.Encoding.UTF8.GetBytes(content), "application/octet-stream")
                {
                    FileDownloadName = certificateName + ".crt"
                };

                // Success is audited before the content is checked, so a certificate whose text is
                // empty or whitespace is still logged as a successful get.
                logger.LogOperationSuccessAuditMessage("Get certificate file for " + certificateName, "Get certificate", user, host);

                // A known certificate with blank content answers 204 instead of an empty file
                // download.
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

        /// <summary>
        /// Replaces the named certificate from a multipart form. The bound b_ collection is
        /// ignored; the files are read directly from Request.Form.Files.
        /// </summary>
        [Consumes("multipart/form-data")]
        [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> UpdateCertificate(ICollection<IFormFile> b_, string certificateName, CancellationToken cancellationToken)
        {
            IFormFileCollection formFiles = this.ControllerContext.HttpContext.Request.Form.Files;

            // Each ?? chain takes the first field name present, in the order listed. A form that
            // carries both "certificate" and "cert" therefore uses "certificate". When no alias
            // matches, null is passed on to PostCertificateFormAsync.
            IFormFile certFile = formFiles.GetFile("certificate") ?? formFiles.GetFile("cert") ?? formFiles.GetFile("crt");
            // The private key is looked up through the same alias-chain pattern, as "key", then
            // "privatekey", then "private".
            IFormFile keyFile = formFiles.GetFile("key") ?? formFiles.GetFile("privatekey") ?? formFiles.GetFile("private");

            return await PostCertificateFormAsync(certificateName, certFile, keyFile, cancellationToken);
        }

        /// <summary>
        /// Creates a certificate from a multipart form. Unlike UpdateCertificate, the name comes
        /// from the form field "name" rather than from the route.
        /// </summary>
        [Consumes("multipart/form-data")]
        [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> UploadCertificate(ICollection<IFormFile> b_, CancellationToken cancellationToken)
        {
            IFormFileCollection formFiles = this.ControllerContext.HttpContext.Request.Form.Files;

            // The TryGetValue result is not checked. A form without a "name" field leaves
            // certificateName empty, and it is still passed on to PostCertificateFormAsync.
            this.ControllerContext.HttpContext.Request.Form.TryGetValue("name", out StringValues certificateName);
            IFormFile certFile = formFiles.GetFile("certificate") ?? formFiles.GetFile("cert") ?? formFiles.GetFile("crt");
            IFormFile keyFile = formFiles.GetFile("key") ?? formFiles.GetFile("privatekey") ?? formFiles.GetFile("private");

            return await PostCertificateFormAsync(certificateName, certFile, keyFile, cancellationToken);
        }

        /// <summary>
        /// An unknown name is audited as a denial and answered 404 before any deletion is
        /// attempted. Deletion itself is left to DeleteUserCertificate.
        /// </summary>
        [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> DeleteCertificate(string certificateName, CancellationToken cancellationToken)
        {
            string user = this.GetAuthenticatedUsername();
            string host = this.GetHostName();

            if (!certificatesAdapter.Certificates.ContainsKey(certificateName))
            {
                logger.LogDenialAuditMessageForInvalidRequest("Delete certificate", user, host, $"Certificate '{certificateName}' not found");

                return StatusCode(404, new LocalErrorResponseStatus()
                {
                    ErrorCause = ErrorCause.NotFound,
                    Message = "No certificate found with name :" + certificateName + "."
                });
            }

            // ConfigureAwait(false) means the continuation does not resume on the request's
            // captured context; only the returned result is used afterwards.
            return await DeleteUserCertificate(certificateName).ConfigureAwait(false);
        }

        /// <summary>
        /// Reports only the Name of the certificate the web server uses, not its content.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<string>> GetWebServerCertificate(CancellationToken cancellationToken)
        {
            string certificateName = certificatesAdapter.WebServerCertificate.Name;

            return Task.FromResult<ActionResult<string>>(Ok(certificateName));
        }

        /// <summary>
        /// The JSON string body is expected to be a certificate name and is handed unchanged to
        /// SetWebserverCertificate; the cancellation token is not forwarded.
        /// </summary>
        [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> SetWebServerCertificate([FromBody] string body, CancellationToken cancellationToken)
        {
            return await SetWebserverCertificate(body);
        }

        /// <summary>
        /// Lists the authority certificate names. Unlike GetCertificatesNames, this listing needs
        /// only Bearer authentication, not the Admin role.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IList<string>>> GetAuthoritiesCertificates(CancellationToken cancellationToken)
        {
            return Task.FromResult<ActionResult<IList<string>>>(Ok(certificatesAdapter.CertificateAuthorities.Keys));
        }


        /// <summary>
        /// Takes a name field and a single certificate file. No key file is read, in contrast to
        /// the server-certificate upload.
        /// </summary>
        [Consumes("multipart/form-data")]
        [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> AddAuthorityCertificate(ICollection<IFormFile> b_, CancellationToken cancellationToken)
        {
            IFormFileCollection formFiles = this.ControllerContext.HttpContext.Request.Form.Files;

            this.ControllerContext.HttpContext.Request.Form.TryGetValue("name", out StringValues certificateName);
            // The alias order is the same as in UploadCertificate, so clients can use one field
            // naming for both forms.
            IFormFile certFile = formFiles.GetFile("certificate") ?? formFiles.GetFile("cert") ?? formFiles.GetFile("crt");

            return await UploadCaCertificate(certificateName, certFile, cancellationToken);
        }

        /// <summary>
        /// Removing an authority certificate that does not exist is audited as a denial but answers
        /// 204, not 404. Repeating a removal therefore looks successful to the client, unlike
        /// DeleteCertificate.
        /// </summary>
        [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> RemoveAuthorityCertificate(string certificateName, CancellationToken cancellationToken)
        {
            string user = this.GetAuthenticatedUsername();
            string host = this.GetHostName();

            if (!certificatesAdapter.CertificateAuthorities.ContainsKey(certificateName))
            {
                logger.LogDenialAuditMessageForInvalidRequest("Remove certificate authoriry", user, host, $"CA Certificate '{certificateName}' not found");

                return NoContent();
            }

            return await DeleteCertificateAuthority(certificateName);
        }

        /// <summary>
        /// When ControllerUtils reports a conflict between the device's mode and the receiver mode,
        /// its ConflictObjectResult is returned unchanged. If no conflict is reported and the
        /// receiver adapter holds no settings, the response is 204 rather than 200 with null.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<ConnectionSettings>> GetConnectionSettings(CancellationToken cancellationToken = default)
        {
            if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out ConflictObjectResult err))
            {
                return Task.FromResult<ActionResult<ConnectionSettings>>(err);
            }

            ConnectionSettings connectionSettings = rxConnectionAdapter.ConnectionSettings;
            if (connectionSettings is not null)
            {
                return Task.FromResult<ActionResult<ConnectionSettings>>(Ok(connectionSettings));
            }

            return Task.FromResult<ActionResult<ConnectionSettings>>(NoContent());
        }

        /// <summary>
        /// Calls the one-argument SetConnectionSettings overload with the body; the cancellation
        /// token is not forwarded.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<IActionResult> SetConnectionSettings([FromBody] ConnectionSettings body, CancellationToken cancellationToken = default)
        {
            return SetConnectionSettings(body);
        }

        /// <summary>
        /// Clearing the receiver connection settings is left entirely to
        /// DeleteRxConnectionSettings.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<IActionResult> DeleteConnectionSettings(CancellationToken cancellationToken = default)
        {
            return DeleteRxConnectionSettings();
        }


        /// <summary>
        /// Admin-only read of the transmitter connection-sharing settings, guarded by a check
        /// against the transmitter mode.
        /// </summary>
        [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
        public override async Task<ActionResult<ConnectionSharingSettings>> GetConnectionSharingSettings(CancellationToken cancellationToken = default)
        {
            // Awaiting a completed task adds no delay; it only gives the async method an await.
            await Task.CompletedTask.ConfigureAwait(false);

            string user = this.GetAuthenticatedUsername();
            string host = this.GetHostName();

            if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Tx, out ConflictObjectResult err))
            {
                // The denial audit records the device's current OperationalModeStatus, so the log
                // shows which mode blocked the request.
                logger.LogDenialAuditMessageForInvalidRequest("Connection sharing settings", user, host, $"Operation not supported - device is configured as {deviceAdapter.OperationalModeStatus}.");

                return err;
            }

            return Ok(txConnectionAdapter.ConnectionSharingSettings);
        }

        /// <summary>
        /// Passes the body straight to ConfigureConnectionSharingSettingsAsync. Any mode check for
        /// the setter happens there, not in this method.
        /// </summary>
        [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
        public override Task<IActionResult> SetConnectionSharingSettings([FromBody] ConnectionSharingSettings body, CancellationToken cancellationToken = default)
        {
            return ConfigureConnectionSharingSettingsAsync(body);
        }

        /// <summary>
        /// Stores each injected adapter in its field. The logger is created for GetType(), so its
        /// category is the controller's runtime type.
        /// </summary>
        public AppSettingsController(ILoggerFactory loggerFactory, INetworkSettingsAdapter networkSettingsAdapter, IDevicePublicDataAdapter deviceAdapter,
            INetworkDiscoverySettingsAdapter networkDiscoveryAdapter, ITimeSettingsAdapter timeAdapter, INmosPublicDataAdapter nmosAdapter, IStreamingAdapter streamingAdapter,  IUsbReceiverDataAdapter usbReceiverAdapter,
            IUsbTransmitterDataAdapter usbTransmitterAdapter, IReceiverConnectionAdapter rxConnectionAdapter, ITransmitterConnectionAdapter txConnectionAdapter,
            ISourceSettingsAdapter sourceSettingsAdapter, IVideoAdapter videoSettingsAdapter, IAudioAdapter audioSettingsAdapter, IHotkeysDataAdapter hotkeysAdapter, 
            ILocaleAdapter localeAdapter, ICertificatesAdapter certificatesAdapter, ILicensesAdapter licenseAdapter, IEncryptionAdapter txEncryptionAdapter)
        {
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
            // The parameter named txEncryptionAdapter is stored in the field encryptionAdapter.
            this.encryptionAdapter = txEncryptionAdapter;
        }

        /// <summary>
        /// Wraps the adapter's OperationalModeSettings in a new OperationalModeValue, which is the
        /// shape that SetOperationalModeSettings accepts as its body.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<OperationalModeValue>> GetOperationalModeSettings(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<OperationalModeValue>>(Ok(new OperationalModeValue(deviceAdapter.OperationalModeSettings)));
        }

        /// <summary>
        /// Hands the body to SetOperationalModeAsync; the cancellation token is not forwarded.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> SetOperationalModeSettings([FromBody] OperationalModeValue body, CancellationToken cancellationToken = default)
        {
            return await SetOperationalModeAsync(body);
        }

        /// <summary>
        /// Returns the adapter's Volume as a bare integer in the response body.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<int>> GetVolume(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<int>>(Ok(deviceAdapter.Volume));
        }

        /// <summary>
        /// Calls the one-argument SetVolume overload with the body; the cancellation token is not
        /// forwarded.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> SetVolume([FromBody] int body, CancellationToken cancellationToken = default)
        {
            return await SetVolume(body);
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<bool>> GetMute(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<bool>>(Ok(deviceAdapter.MuteStatus));
        }

        /// <summary>
        /// Unlike most setters, this one calls the device adapter directly, with no validation or
        /// audit, and answers 204 once MuteVolumeAsync completes.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> SetMute([FromBody] bool body, CancellationToken cancellationToken = default)
        {
            await deviceAdapter.MuteVolumeAsync(body);
            return NoContent();
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<DeviceIdentity>> GetDeviceIdentity(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<DeviceIdentity>>(Ok(deviceAdapter.DeviceIdentity));
        }

        /// <summary>
        /// Configuring the identity is left to ConfigureDeviceIdentityAsync; this method only
        /// forwards the body.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> SetDeviceIdentity([FromBody] DeviceIdentity body, CancellationToken cancellationToken = default)
        {
            return await ConfigureDeviceIdentityAsync(body);
        }

        /// <summary>
        /// Forwards the button body to SetHardwareButtonsSetting; the getter below reads the same
        /// settings back from the device adapter.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> SetButtonSettings([FromBody] HardwareButtons body, CancellationToken cancellationToken = default)
        {
            return await SetHardwareButtonsSetting(body);
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<HardwareButtons>> GetButtonSettings(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<HardwareButtons>>(Ok(deviceAdapter.ButtonSettings));
        }

        /// <summary>
        /// Forwards the locate request to ConfigureLocateDevice; there is no matching getter in
        /// this class.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> SetLocateDevice([FromBody] LocateDevice body, CancellationToken cancellationToken = default)
        {
            return await ConfigureLocateDevice(body);
        }

        /// <summary>
        /// Lists the discovery methods the adapter reports as valid, not the method currently in
        /// use.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IList<NetworkDiscoveryMethod>>> GetNetworkDiscoveryMethods(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<IList<NetworkDiscoveryMethod>>>(Ok(networkDiscoveryAdapter.ValidDiscoveryMethods));
        }

        /// <summary>
        /// Returns every source's settings, keyed by source id.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IDictionary<string, SourceSettings>>> GetSourcesSettings(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<IDictionary<string, SourceSettings>>>(Ok(sourceSettingsAdapter.AllSourceSettings));
        }

        /// <summary>
        /// Admin setters in this class that take a settings body follow one pattern. A null body,
        /// which also covers bodies that failed to deserialize, goes to MalformedBody for a 400.
        /// Otherwise the adapter's result, together with a settings name and the submitted value,
        /// goes to CheckAndHandleInvalidValue, which turns it into the response.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override Task<IActionResult> SetSourcesSettings([FromBody] IDictionary<string, SourceSettings> body, CancellationToken cancellationToken = default)
        {
            return body == null ? MalformedBody("SourcesSettings") : Task.FromResult(ControllerUtils.CheckAndHandleInvalidValue(sourceSettingsAdapter.Set(body), "SourcesSettings", body));
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<SourceSettings>> GetDefaultSourceSettings(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<SourceSettings>>(Ok(sourceSettingsAdapter.DefaultSettings));
        }

        /// <summary>
        /// Replaces the default source settings; the null-body and validation pattern is the same
        /// as for SetSourcesSettings.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override Task<IActionResult> SetDefaultSourceSettings([FromBody] SourceSettings body, CancellationToken cancellationToken = default)
        {
            return body == null ? MalformedBody("DefaultSourceSettings") : Task.FromResult(ControllerUtils.CheckAndHandleInvalidValue(sourceSettingsAdapter.SetDefault(body), "DefaultSourceSettings", body));
        }

        /// <summary>
        /// An unknown sourceId answers a bare 404 with no error body, unlike the audio connector
        /// lookup.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<SourceSettings>> GetSourceSettings(string sourceId, CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<SourceSettings>>(sourceSettingsAdapter.TryGetSourceSettings(sourceId, out var settings) ? Ok(settings) : NotFound());
        }

        /// <summary>
        /// Stores the body under the route's sourceId through the adapter's Add method.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override Task<IActionResult> SetSourceSettings([FromBody] SourceSettings body, string sourceId, CancellationToken cancellationToken = default)
        {
            return body == null ? MalformedBody("SourceSettings") : Task.FromResult(ControllerUtils.CheckAndHandleInvalidValue(sourceSettingsAdapter.Add(sourceId, body), "SourceSettings", body));
        }

        /// <summary>
        /// No null check is made here because the only input is the route's sourceId. The removal
        /// result goes through the same CheckAndHandleInvalidValue path, with sourceId as the
        /// reported value.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override Task<IActionResult> DeleteSourceSettings(string sourceId, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(ControllerUtils.CheckAndHandleInvalidValue(sourceSettingsAdapter.Remove(sourceId), "SourceSettings", sourceId));
        }

        /// <summary>
        /// Returns the fixed child path segments of the USB resource, always these three in this
        /// order.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IList<string>>> GetUsbChildrenUrls(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<IList<string>>>(Ok(new List<string> { "rulefamilies", "overrides", "hosthid" }));
        }

        /// <summary>
        /// Lists the family ids that currently have a rule, taken from the keys of
        /// AllCurrentUsbRulesById.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IList<UsbFamilyId>>> GetUsbRuleFamilies(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<IList<UsbFamilyId>>>(Ok(usbReceiverAdapter.AllCurrentUsbRulesById.Keys.ToList()));
        }

        /// <summary>
        /// A found rule's Rule is wrapped in a new UsbRuleHolder, the same shape that
        /// SetUsbFamilyRule accepts as its body.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<UsbRuleHolder>> GetUsbFamilyRule(UsbFamilyId usbFamilyId, CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<UsbRuleHolder>>(usbReceiverAdapter.TryGetCurrentUsbRule(usbFamilyId, out var rule) ? Ok(new UsbRuleHolder(rule.Rule)) : NotFound());
        }

        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override Task<IActionResult> SetUsbFamilyRule([FromBody] UsbRuleHolder body, UsbFamilyId usbFamilyId, CancellationToken cancellationToken = default)
        {
            // body.UsbRule is read only after the null check, so a missing body returns 400
            // instead of throwing.
            return body == null ? MalformedBody("UsbFamilyRule") : Task.FromResult(ControllerUtils.CheckAndHandleInvalidValue(usbReceiverAdapter.SetUsbFamilyRule(usbFamilyId, body.UsbRule), "UsbFamilyRule", body.UsbRule));
        }

        /// <summary>
        /// Reads the family's default rule instead of the current one and answers 404 when the
        /// adapter has no default for that family.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<UsbRuleHolder>> GetUsbFamilyRuleDefault(UsbFamilyId usbFamilyId, CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<UsbRuleHolder>>(usbReceiverAdapter.TryGetDefaultUsbRule(usbFamilyId, out var rule) ? Ok(new UsbRuleHolder(rule.Rule)) : NotFound());
        }

        /// <summary>
        /// Lists the USB device ids that have a per-device override, taken from the keys of
        /// AllUsbDeviceSettingsById.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IList<string>>> GetUsbIdsWithRuleOverride(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<IList<string>>>(Ok(usbReceiverAdapter.AllUsbDeviceSettingsById.Keys.ToList()));
        }

        /// <summary>
        /// An unknown usbId answers a bare 404 with no error body.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<UsbDeviceSettings>> GetUsbOverrideRule(string usbId, CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<UsbDeviceSettings>>(usbReceiverAdapter.TryGetUsbDeviceSettings(usbId, out var settings) ? Ok(settings) : NotFound());
        }

        /// <summary>
        /// Stores the per-device override through the adapter; the null-body and validation pattern
        /// is the same as for the other USB setters.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override Task<IActionResult> SetUsbOverrideRule([FromBody] UsbDeviceSettings body, string usbId, CancellationToken cancellationToken = default)
        {
            return body == null ? MalformedBody("UsbOverrideRule") : Task.FromResult(ControllerUtils.CheckAndHandleInvalidValue(usbReceiverAdapter.SetUsbOverrideRule(usbId, body), "UsbOverrideRule", body));
        }

        /// <summary>
        /// Answers a null (unreadable) body as the other setters do: a denial audit and
        /// 400 MalformedBody.
        /// </summary>
        private Task<IActionResult> MalformedBody(string settingsName)
        {
            // The denial is audited with the settings name before the 400 is built, so every
            // rejected null body appears in the audit log.
            this.logger.LogDenialAuditMessageForInvalidRequest(settingsName, this.GetAuthenticatedUsername(), this.GetHostName());
            return Task.FromResult<IActionResult>(BadRequest(new LocalErrorResponseStatus { ErrorCause = ErrorCause.MalformedBody, Message = "The body is null or deserialization error." }));
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IList<StreamType>>> GetStreamTypes(CancellationToken cancellationToken = default)
        {
            // Returns every stream type the streaming adapter knows about.
            return Task.FromResult<ActionResult<IList<StreamType>>>(Ok(streamingAdapter.AllStreamTypes));
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IList<int>>> GetStreamIndexes(StreamType streamType, CancellationToken cancellationToken = default)
        {
            // Each known stream type selects its own id array from the adapter. Any other
            // StreamType value falls through to null, which the next statement turns into 404. For
            // example, Audio returns AudioStreamIndices, while an enum value outside Video, Audio
            // and Usb returns 404.
            int[] indexes = streamType switch
            {
                StreamType.Video => streamingAdapter.VideoStreamIds,
                StreamType.Audio => streamingAdapter.AudioStreamIndices,
                StreamType.Usb => streamingAdapter.UsbStreamIds,
                _ => null
            };

            // An array that is present is returned even when it is empty, so 404 means only that
            // the stream type itself is unknown.
            return Task.FromResult<ActionResult<IList<int>>>(indexes is null ? NotFound() : Ok(indexes));
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<RoutingSettings>> GetStreamRoutingSettings(StreamType streamType, int streamIndex, CancellationToken cancellationToken = default)
        {
            // Both the stream type and the index must resolve in the adapter; otherwise the
            // response is a bare 404.
            return Task.FromResult<ActionResult<RoutingSettings>>(streamingAdapter.TryGetRoutingSettings(streamType, streamIndex, out var settings) ? Ok(settings) : NotFound());
        }

        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override Task<IActionResult> SetStreamRoutingSettings(StreamType streamType, int streamIndex, [FromBody] RoutingSettings body, CancellationToken cancellationToken = default)
        {
            // Calls the three-argument SetStreamRoutingSettings overload, which gets no
            // cancellation token.
            return SetStreamRoutingSettings(streamType, streamIndex, body);
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<EnableSetting>> GetStreamsRedundancySettings(CancellationToken cancellationToken = default)
        {
            // Returns the redundancy switch as an EnableSetting, the same type that the setter
            // below accepts.
            return Task.FromResult<ActionResult<EnableSetting>>(Ok(streamingAdapter.StreamRedundancyEnableSetting));
        }

        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override Task<IActionResult> SetStreamsRedundancySettings([FromBody] EnableSetting body, CancellationToken cancellationToken = default)
        {
            // Forwards the body to SetStreamRedundancy; the cancellation token is not forwarded.
            return SetStreamRedundancy(body);
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<AudioStreamInputSourceSettings>> GetAudioStreamInputSourceSettings(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<AudioStreamInputSourceSettings>>(Ok(streamingAdapter.AudioStreamInputSourceSettings));
        }

        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override Task<IActionResult> SetAudioStreamInputSourceSettings([FromBody] AudioStreamInputSourceSettings body, CancellationToken cancellationToken = default)
        {
            // Forwards the body to SetAudioStreamInputSource; the cancellation token is not
            // forwarded.
            return SetAudioStreamInputSource(body);
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IList<VideoBandwidthLevel>>> GetAvailableBandwidthLevels(CancellationToken cancellationToken = default)
        {
            // Lists the bandwidth levels offered for video streams; the per-stream choice is read
            // with GetVideoStreamBandwidth.
            return Task.FromResult<ActionResult<IList<VideoBandwidthLevel>>>(Ok(streamingAdapter.AvailableVideoBandwidthLevels));
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<VideoBandwidthSettings>> GetVideoStreamBandwidth(int streamIndex, CancellationToken cancellationToken = default)
        {
            // An index without bandwidth settings in the adapter answers a bare 404.
            return Task.FromResult<ActionResult<VideoBandwidthSettings>>(streamingAdapter.TryGetVideoBandwidthSettings(streamIndex, out var settings) ? Ok(settings) : NotFound());
        }

        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override Task<IActionResult> SetVideoStreamBandwidth(int streamIndex, [FromBody] VideoBandwidthSettings body, CancellationToken cancellationToken = default)
        {
            // The argument order is swapped here: the body comes first and the stream index second
            // in SetVideoBandwidthSettings.
            return SetVideoBandwidthSettings(body, streamIndex);
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<TimeSettings>> GetTimeSettings(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<TimeSettings>>(Ok(timeAdapter.TimeSettings));
        }

        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override Task<IActionResult> SetTimeSettings([FromBody] TimeSettingsChanges body, CancellationToken cancellationToken = default)
        {
            // The body is a TimeSettingsChanges rather than the TimeSettings returned by the
            // getter, and it is handed to the one-argument SetTimeSettings overload.
            return SetTimeSettings(body);
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<PtpGlobalSettings>> GetPtpSettings(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<PtpGlobalSettings>>(Ok(timeAdapter.PtpSettings));
        }

        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override Task<IActionResult> SetPtpSettings([FromBody] PtpGlobalSettings body, CancellationToken cancellationToken = default)
        {
            // Forwards the PTP body to SetPtpSettingsAsync; the cancellation token is not
            // forwarded.
            return SetPtpSettingsAsync(body);
        }

        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<NmosSettings>> GetNmosSettings(CancellationToken cancellationToken = default)
        {
            // Returns the adapter's global NMOS settings.
            return Task.FromResult<ActionResult<NmosSettings>>(Ok(nmosAdapter.GlobalSettings));
        }

        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override Task<IActionResult> SetNmosSettings([FromBody] NmosSettings body, CancellationToken cancellationToken = default)
        {
            // Calls the one-argument SetNmosSettings overload with the body; the cancellation
            // token is not forwarded.
            return SetNmosSettings(body);
        }
    }
}
