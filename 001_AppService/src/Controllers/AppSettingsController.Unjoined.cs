// Methods of the AppSettingsController pieces that stay out of the build (README lists them):
// each repeats a route that an override in AppSettingsController.cs, .DiscoveryHotkeysNetworkRoutes
// or .UsbVideoRoutes serves, or serves a route SettingsControllerBase does not declare, or is
// written against types of another version.
// - AppSettingsController.cs: UpdateCertificate, UpdateCACertificate (Certificate, parentPath,
//   RestConstants, UrlEncodeSegment, AuditOperation); the overrides call .CertificateFormUpload
//   and .BandwidthVolumeCertificateSetters instead.
// - .CertificateAndConnectionDeletion: ClearAllSourcesHotkeys, DeleteSourceHotkey (routes
//   settings/actions/...; the .DiscoveryHotkeysNetworkRoutes overrides serve DELETE
//   hotkeys/sources[/{id}]), AddUserCertificate (AddUserCertificateAsync(int, Stream),
//   DisableFormValueModelBinding, MaxSizeRequestBodyLimit, SecurityGlobals).
// - .CertificateAuthorityDeletion: SetEdidOverride, DeleteEdidOverride
//   (edid-overrides/videoInput/{id}; .UsbVideoRoutes serves the EDID routes), SetAllSourcesHotkeys
//   (hotkeys/cec/all-sources; HotkeysCombination.IsValid; .DiscoveryHotkeysNetworkRoutes serves
//   the route).
// - .AudioButtonsConnectionSetters: SetConnectionSharingSettings (UsbPsk, Sharability,
//   AccessPermission; .ConfigureActions serves the route).
// - .RoutingRedundancyTimeSetters: SetVideoCodecSettings (.DiscoveryHotkeysNetworkRoutes serves
//   the route), SetStreamEncryptionSettings (HDCP route, SetHdcpSettings); both name Routes,
//   Authorization and Events.
// - .BandwidthVolumeCertificateSetters: SetVideoPassThroughSettings (PassThrough/{id};
//   .UsbVideoRoutes serves the route).
namespace AppService.Controllers
{
    public partial class AppSettingsController
    {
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

    /// <summary>
    /// Clears the hotkeys of all sources.
    /// </summary>
    /// <open-api tags="Hotkeys" operationId="ClearAllSourcesHotkeys"/>   
    /// <open-api-responses>
    ///     <open-api-response status-code="204" description="No Content " />
    ///     <open-api-response status-code="409" description="Conflict ">
    ///         <open-api-header name="Content-Type" value="application/json"/>
    ///         <code language="json">
    ///             {
    ///               "error": {
    ///                 "errorCause": 73,
    ///                 "httpStatus": "Conflict ",
    ///                 "message": "Failed to clear all sources hotkeys because one or more hotkeys would be used for more than one action. ",
    ///               }
    ///             }
    ///     </code>
    ///     </open-api-response>
    ///     <open-api-response status-code="424" description="Failed Dependency" />
    ///     <open-api-response status-code="500" description="Internal Server Error ">
    ///         <open-api-header name="Content-Type" value="application/json"/>
    ///         <code language="json">
    ///             {
    ///               "error": {
    ///                 "errorCause": 1,
    ///                 "httpStatus": "Internal Server Error",
    ///                 "message": "Failed to clear all hotkeys (1)."
    ///               }
    ///             }
    ///     </code>
    ///     </open-api-response>
    /// </open-api-responses>
    [HttpDelete("settings/actions/clear-all-sources-hotkeys")]
    public async Task<IActionResult> ClearAllSourcesHotkeys()
    {
        string username = this.GetAuthenticatedUsername();
        string hostName = this.GetHostName();
        // The mode check comes before any adapter call, so a device in the wrong mode is never
        // modified. When the check returns true, deviceModeConflict holds the 409 result that is
        // returned as is.
        if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx,
            out ConflictObjectResult? deviceModeConflict))
        {
            // The denial text names the mode setting the device is currently configured with. It
            // does not name the mode the operation requires.
            logger.LogDenialAuditMessageForInvalidRequest("Clear all sources hotkeys", username, hostName,
                $"Hotkeys only supported in {deviceAdapter.OperationalModeSettings} operational mode");

            return deviceModeConflict;
        }

        OperationOutcome outcome = await hotkeysAdapter.ClearAllSourcesHotkeysAsync().ConfigureAwait(false);

        if (outcome.IsSuccess())
        {
            // Clearing all hotkeys has no single subject, so an empty HotkeysCombinations is
            // recorded as the audit payload on both success and failure.
            logger.LogSuccessAuditMessage("Clear all sources hotkeys", username, hostName, new HotkeysCombinations());

            return NoContent();
        }

        logger.LogFailureAuditMessage("Clear all sources hotkeys", username, hostName, new HotkeysCombinations());

        // The failure audit is written once, before the outcome is mapped to a status code. Every
        // non-success outcome is therefore logged the same way, whichever of the three responses
        // follows.
        if (outcome == OperationOutcome.SourceIsUsedSeveralTimes)
        {
            return Conflict(new LocalErrorResponseStatus
            {
                ErrorCause = outcome,
                Message = "Failed to clear all sources hotkeys because one or more hotkeys would be used for more than one action."
            });
        }

        // A hotkey manager that is not initialized is reported as 424 Failed Dependency rather
        // than 500. This signals that a component the request depends on is not ready.
        if (outcome == OperationOutcome.NotInitialized)
        {
            return StatusCode((int)HttpStatusCode.FailedDependency,
                new LocalErrorResponseStatus { ErrorCause = outcome, Message = "Hotkey manager is not initialized." });
        }

        // Interpolating the enum gives its member name, or its number if no member matches. For
        // example, a NotInitialized-like outcome that reached here would read "Failed to clear all
        // hotkeys (NotInitialized)."
        return StatusCode((int)HttpStatusCode.InternalServerError,
            new LocalErrorResponseStatus { ErrorCause = outcome, Message = $"Failed to clear all hotkeys ({outcome})." });
    }

    /// <summary>
    /// Delete the specific source hotkey 
    /// </summary>
    /// <open-api tags="Hotkeys" operationId="DeleteSourceHotkey"/>
    /// <open-api-responses>
    ///     <open-api-response status-code="204" description="No Content " />
    ///     <open-api-response status-code="400" description="Bad Request " >
    ///         <open-api-header name="Content-Type" value="application/json"/>
    ///         <code language="json">
    ///             {
    ///               "error": {
    ///                 "errorCause": 11,
    ///                 "httpStatus": "Bad Request",
    ///                 "message": "The request's source ID is missing or consists of white spaces."
    ///               }
    ///             }
    ///     </code>
    ///     </open-api-response>
    ///     <open-api-response status-code="404" description="Not Found ">
    ///         <open-api-header name="Content-Type" value="application/json"/>
    ///         <code language="json">
    ///             {
    ///               "error": {
    ///                 "errorCause": 71,
    ///                 "httpStatus": "Not Found",
    ///                 "message": "The passed source ID currently is either unknown or has no hotkey assigned."
    ///               }
    ///             }
    ///     </code>
    ///     </open-api-response>
    ///     <open-api-response status-code="424" description="Failed Dependency" />
    ///     <open-api-response status-code="500" description="Internal Server Error "  >
    ///         <open-api-header name="Content-Type" value="application/json"/>
    ///         <code language="json">
    ///             {
    ///               "error": {
    ///                 "errorCause": 1,
    ///                 "httpStatus": "Internal Server Error",
    ///                 "message": "Failed to set source hotkey (1)."
    ///               }
    ///             }
    ///     </code>
    ///</open-api-response>
    ///</open-api-responses>
    [HttpDelete("settings/actions/delete-source-hotkey")]
    public async Task<IActionResult> DeleteSourceHotkey([FromQuery] string sourceId)
    {
        string username = this.GetAuthenticatedUsername();
        string hostName = this.GetHostName();
        // The mode check runs before the sourceId validation. A request on a device in the wrong
        // mode therefore gets 409 even when sourceId is also empty, never 400.
        if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx,
            out ConflictObjectResult? deviceModeConflict))
        {
            logger.LogDenialAuditMessageForInvalidRequest("Delete source hotkey", username, hostName,
                $"Hotkeys only supported in {deviceAdapter.OperationalModeSettings} operational mode");

            return deviceModeConflict;
        }

        // Null, empty and whitespace-only IDs are all rejected here, before the adapter is called.
        // The same text is used for both the audit reason and the response message.
        if (string.IsNullOrWhiteSpace(sourceId))
        {
            const string errorMessage = "The request's source ID is missing or consists of white spaces.";

            logger.LogDenialAuditMessageForInvalidRequest(
                "Delete source hotkey", username, hostName, errorMessage);

            return BadRequest(new LocalErrorResponseStatus
            {
                ErrorCause = ErrorCause.ParameterEmpty,
                Message = errorMessage
            });
        }

        var outcome = await hotkeysAdapter.RemoveSourceHotkeyAsync(sourceId).ConfigureAwait(false);

        if (outcome.IsSuccess())
        {
            logger.LogSuccessAuditMessage("Delete source hotkey", username, hostName, sourceId);

            return NoContent();
        }

        // As in ClearAllSourcesHotkeys, every failed outcome is audited once with the rejected
        // sourceId before being mapped to a status code.
        logger.LogFailureAuditMessage("Delete source hotkey", username, hostName, sourceId);

        switch (outcome)
        {
            // UnknownSourceId covers both an ID the device does not know and a known source with
            // no hotkey assigned. Both answer 404.
            case OperationOutcome.UnknownSourceId:
                return NotFound(new LocalErrorResponseStatus
                {
                    ErrorCause = outcome,
                    Message = "The passed source ID currently is either unknown or has no hotkey assigned."
                });
            case OperationOutcome.NotInitialized:
                return StatusCode((int)HttpStatusCode.FailedDependency,
                    new LocalErrorResponseStatus { ErrorCause = outcome, Message = "Hotkey manager is not initialized." });
            default:
                return StatusCode((int)HttpStatusCode.InternalServerError,
                    new LocalErrorResponseStatus { ErrorCause = outcome, Message = $"Failed to set source hotkey ({outcome})." });
        }

    }

    /// <summary>
    /// Upload video connector's certificate file.
    /// </summary>
    /// <remarks>
    /// If the certificate needs a passphrase to be used, it must be set in the AddUserCertificateOptions.userPassphrase
    /// request's property.
    /// </remarks>
    /// <open-api tags="Security" operationId="AddUserCertificate"/>
    /// <open-api-responses>
    ///     <open-api-response status-code="201" description="Created " >
    ///         <open-api-header name="Content-Type" value="application/json"/>
    ///     </open-api-response>
    /// </open-api-responses>
    /// <open-api-form-body>
    ///     <open-api-body-parameter name="State">
    ///         <description>State of the operation. The possible values are: <br/>dhc-complete : The transfer operation was successfully completed. <br/>dhc-on-going : The transfer operation is still under way. <br/>dhc-error : The transfer operation failed because of an error.  <br/></description>
    ///     </open-api-body-parameter>
    ///     <open-api-body-parameter name="Video connector ID">
    ///         <description>Video connector's ID</description>
    ///     </open-api-body-parameter>
    ///     <open-api-body-parameter name="Body">
    ///         <description>Contains the binary contents of the certificate file.</description>
    ///     </open-api-body-parameter>
    ///     <open-api-body-parameter name="CancellationToken">
    ///         <description>Propagates notification that the action should be canceled.</description>
    ///     </open-api-body-parameter>
    /// </open-api-form-body>
    [HttpPut("settings/upload-user-certificate")]
    [DisableFormValueModelBinding]
    [MaxSizeRequestBodyLimit(SecurityGlobals.MAX_X509_CERTIFICATE_SIZE)]
    public async Task<IActionResult> AddUserCertificate(int videoConnectorId,
        IFormFile? body, CancellationToken cancellationToken)
    {
        // The parameter is nullable because form binding is disabled on this action and no file
        // may be bound. A missing file is thrown as an exception here rather than answered with a
        // JSON error body.
        if (body is null)
        {
            throw new ArgumentNullException(nameof(body));
        }

        string username = this.GetAuthenticatedUsername();
        string hostName = this.GetHostName();

        // The uploaded bytes are passed as a read stream without being buffered here. The request
        // body size is already capped by the MaxSizeRequestBodyLimit attribute at
        // SecurityGlobals.MAX_X509_CERTIFICATE_SIZE.
        OperationOutcome outcome =
            await certificatesAdapter.AddUserCertificateAsync(videoConnectorId, body.OpenReadStream());

        // Only an exact Success counts as created. Any other outcome, including ones that the
        // IsSuccess check used elsewhere might accept, is logged as a denial and answered with
        // 500.
        if (outcome == OperationOutcome.Success)
        {
            // The audit entry records the file name as the client sent it in the form. It does not
            // record the video connector ID.
            logger.LogCreatedEntityAuditMessage("Certificate", body.FileName, username, hostName);

            // 201 is returned with no body and no location header.
            return new StatusCodeResult(StatusCodes.Status201Created);
        }

        logger.LogCreatedEntityDenialAuditMessage("certificate", username, hostName);

        return StatusCode((int)HttpStatusCode.InternalServerError, new LocalErrorResponseStatus());
    }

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


        /// <summary>
        /// Set Connection sharing settings.
        ///
        /// Set receiver sharability and USB PSK.
        /// </summary>
        /// <param name="body">ConnectionSharingSettings object.</param>
        /// <response code="401">Unauthorized.</response>
        /// <response code="403">Forbidden.</response>
        /// <response code="5xx">Unexpected Error</response>
        /// <response code="204">Connection Sharing Settings set.</response>
        /// <response code="400">Validation error due to issues such as missing mandatory field.</response>
        public async Task<IActionResult> SetConnectionSharingSettings([FromBody] ConnectionSharingSettings body)
        {
            await Task.CompletedTask.ConfigureAwait(false);

            string username = this.GetAuthenticatedUsername();
            string hostname = this.GetHostName();

            // A null body is reported with ParameterHasNullValue here, where the other endpoints
            // use MalformedBody.
            if (body == null)
            {
                AuditLogsExtensions.LogDenialAuditMessageForInvalidRequest(this.logger, "Connection Sharing Settings", username, hostname);

                return this.BadRequest(
                    new LocalErrorResponseStatus()
                    {
                        ErrorCause = ErrorCause.ParameterHasNullValue,
                        Message = "The connection sharing settings are null.",
                    });
            }

            // Private sharing must not carry a USB PSK; a null or empty PSK passes with any
            // sharability. This rejection answers 500 and is logged as a denial, not a failure.
            if (!string.IsNullOrEmpty(body.UsbPsk) && body.Sharability == AccessPermission.Private)
            {
                AuditLogsExtensions.LogDenialAuditMessageForInvalidRequest(this.logger, "Connection Sharing Settings", username, hostname);

                const string message = "The USB PSK is being set for Private sharing.";
                return this.StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus()
                {
                    Message = message,
                    ErrorCause = InternalTypes.Device.OperationOutcome.ParameterHasNullValue,
                });
            }

            // Only this endpoint's adapter await uses ConfigureAwait(false); the others resume on
            // the captured context.
            InternalTypes.Device.OperationOutcome operationOutcome = await this.rxConnectionAdapter.SetConnectionSharingSettingsAsync(body).ConfigureAwait(false);

            if (operationOutcome.IsSuccess())
            {
                AuditLogsExtensions.LogSuccessAuditMessage(this.logger, "Connection Sharing Settings", username, hostname, body.ToString());
                return this.NoContent();
            }
            else
            {
                AuditLogsExtensions.LogFailureAuditMessage(this.logger, "Connection Sharing Settings", username, hostname, body.ToString(), $"Error {operationOutcome}");
            }

            // Every non-success outcome from the adapter becomes 500, with the outcome value
            // embedded in the message.
            string message2 = $"Failed to set connection sharing settings {operationOutcome}.";
            return this.StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus()
            {
                Message = message2,
                ErrorCause = operationOutcome,
            });
        }

        /// <summary>
        /// Configure Video Codec settings.
        /// </summary>
        /// <param name="body">Codec settings</param>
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
        ///     <td>403 notAllowed</td>
        ///     <td>Forbidden</td>
        ///     <td>Requested codec requires a license.</td>
        ///   </tr>
        /// </table>
        /// <para>Note that any other unhandled ErrorCause returned by InternalTypes can also be returned by this endpoint.</para>
        /// </remarks>
        /// <response code="204">Settings applied successfully.</response>
        /// <response code="400">Video Codec setting request malformed, refer to documentation.</response>
        /// <response code="403">Software package does not include a valid license for this feature.</response>
        /// <response code="500">Internal server error.</response>
        [HttpPost]
        [Authorize(Policy = Authorization.MAINTENANCE)]
        [Route(Routes.VideoSettingsCodecRoute)]
        [ProducesResponseType(204)]
        [ProducesResponseType(typeof(LocalErrorResponseStatus), 400)]
        [ProducesResponseType(typeof(LocalErrorResponseStatus), 403)]
        [ProducesResponseType(typeof(LocalErrorResponseStatus), 500)]
        public async Task<IActionResult> SetVideoCodecSettings(Codec body)
        {
            var username = this.GetAuthenticatedUsername();
            var hostname = this.GetHostName();

            // The codec comes straight from the body as a non-nullable enum. Numbers that are not
            // named members are rejected here, so the license adapter only ever sees defined
            // codecs.
            if (!Enum.IsDefined(typeof(Codec), body))
            {
                this.logger.LogDenialAuditMessageForInvalidRequest(Events.Video_Codec_Settings, username, hostname, $"Codec {body} is undefined.");
                return this.BadRequest(new LocalErrorResponseStatus
                {
                    ErrorCause = ErrorCause.NotDefined,
                    Message = $"Codec {body} is undefined.",
                });
            }

            // Licensing is checked inside the adapter. Whether a codec needs a license is not
            // known in this controller.
            var operationResult = await this.licenseAdapter.SetCodecSettings(body);
            switch (operationResult)
            {
                case OperationOutcome.Success:
                    this.logger.LogSuccessAuditMessage("Codec", username, hostname, body);
                    return this.NoContent();
                // LicenseRequired is translated to ErrorCause NotAllowed with a 403, matching the
                // remarks table. It is not passed through like other outcomes.
                case OperationOutcome.LicenseRequired:
                    string errorMessage = $"Requested codec requires a license.";
                    this.logger.LogFailureAuditMessage("Codec", username, hostname, body, errorMessage);
                    return this.StatusCode(StatusCodes.Status403Forbidden, new LocalErrorResponseStatus
                    {
                        ErrorCause = ErrorCause.NotAllowed,
                        Message = errorMessage
                    });
                // Every other outcome is returned as-is in ErrorCause with a 500.
                default:
                    errorMessage = $"Failed to change the codec settings.";
                    this.logger.LogFailureAuditMessage("Codec", username, hostname, body, errorMessage);
                    return this.StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus
                    {
                        ErrorCause = operationResult,
                        Message = errorMessage
                    });
            }
        }

        /// <summary>
        /// Set HDCP settings
        /// </summary>
        /// <remarks>
        /// <para>This route enables or disables HDCP for the selected video connector.</para>
        /// </remarks>
        /// <param name="videoConnectorId">The video connector the setting is associated with</param>
        /// <param name="body">The HDCP setting</param>
        /// <response code="204">Settings applied successfully.</response>
        /// <response code="400">Video Codec setting request malformed, refer to documentation.</response>
        /// <response code="403">Software package does not include a valid license for this feature.</response>
        /// <response code="500">Internal server error.</response>
        [Authorize(Policy = Authorization.MAINTENANCE)]
        [Route(Routes.VideoSettingsConnectorsStreamTypesVideoConnectorIdHdcpRoute)]
        [ProducesResponseType(204)]
        [ProducesResponseType(typeof(LocalErrorResponseStatus), 400)]
        [ProducesResponseType(typeof(LocalErrorResponseStatus), 403)]
        [ProducesResponseType(typeof(LocalErrorResponseStatus), 404)]
        [ProducesResponseType(typeof(LocalErrorResponseStatus), 500)]
        public async Task<IActionResult> SetStreamEncryptionSettings(int videoConnectorId, EnableSetting? body)
        {
            var username = this.GetAuthenticatedUsername();
            var hostname = this.GetHostName();

            // A missing or unbindable body is rejected before the connector id is used, so the
            // adapter never receives a null setting.
            if (body == null)
            {
                this.logger.LogDenialAuditMessageForInvalidRequest(Events.Video_Encryption_Settings, username, hostname);
                return this.BadRequest(new LocalErrorResponseStatus
                {
                    ErrorCause = ErrorCause.MalformedBody,
                    Message = "The HDCP enable settings are missing or badly formatted."
                });
            }

            // The connector id is not range-checked here. An unknown or negative id is left to the
            // adapter, which reports VideoConnectorNotFound.
            var result = await this.deviceAdapter.SetHdcpSettings(videoConnectorId, body).ConfigureAwait(false);

            switch (result)
            {
                case OperationOutcome.Success:
                    // The audit text records both the setting and the connector, so entries for
                    // different connectors can be told apart.
                    this.logger.LogSuccessAuditMessage(Events.Video_Encryption_Settings, username, hostname, $"HDCP setting set to {body} for connector {videoConnectorId}.");
                    return this.NoContent();
                // An unknown connector is reported as 404 with the adapter's outcome as
                // ErrorCause.
                case OperationOutcome.VideoConnectorNotFound:
                    var errorMessage = $"Failed to set the HDCP setting, video connector {videoConnectorId} not found.";
                    this.logger.LogFailureAuditMessage(Events.Video_Encryption_Settings, username, hostname, body, errorMessage);
                    return this.StatusCode(StatusCodes.Status404NotFound, new LocalErrorResponseStatus
                    {
                        ErrorCause = result,
                        Message = errorMessage
                    });
                // The outcome code is included in the message, and any other outcome becomes a
                // 500.
                default:
                    errorMessage = $"Failed to set the HDCP setting; code: {result}.";
                    this.logger.LogFailureAuditMessage(Events.Video_Encryption_Settings, username, hostname, body, errorMessage);
                    return this.StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus
                    {
                        ErrorCause = result,
                        Message = errorMessage
                    });
            }
        }

    /// <summary>
    /// Sets then configuration of the video pass through.
    /// </summary>
    /// <param name="body">New configuration of the pass through</param>
    /// <param name="videoConnectorId">The video connector to enable or disable</param>
    /// <returns>Nothing on sucess, error otherwise</returns>
    /// <response code="204">On success.</response>
    /// <response code="400">Error in the body.</response>
    /// <response code="401">Unauthorized.</response>
    /// <response code="409">Conflict: video passthrough available only for Tx mode.</response>
    /// <response code="500">Other errors</response>
    [Authorize(Policy = AuthorizationPolicies.RequireAdministratorRole)]
    [Route("PassThrough/{videoConnectorId:int}")]
    [HttpPut]
    [ProducesResponseType((int)HttpStatusCode.NoContent)]
    [ProducesResponseType(typeof(LocalErrorResponseStatus), (int)HttpStatusCode.BadRequest)]
    [ProducesResponseType((int)HttpStatusCode.Unauthorized)]
    [ProducesResponseType(typeof(LocalErrorResponseStatus), (int)HttpStatusCode.Conflict)]
    [ProducesResponseType(typeof(LocalErrorResponseStatus), (int)HttpStatusCode.InternalServerError)]
    public async Task<IActionResult> SetVideoPassThroughSettings([FromBody] EnableSetting body, [FromRoute] int videoConnectorId)
    {
        var username = this.GetAuthenticatedUsername();
        var remoteIpAddress = this.GetHostName();
        // The device mode check runs before the body is inspected, so a device outside Tx mode
        // answers with the conflict result even for a malformed request.
        if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Tx, out var conflictResult))
        {
            // The denial message interpolates the device's current mode settings, not the required
            // Tx mode.
            this.logger.LogOperationDenialAuditMessage("set", "PassThrough", username, remoteIpAddress, $"Pass through is only for {deviceAdapter.OperationalModeSettings} operational mode");
            return conflictResult;
        }

        if (body == null)
        {
            this.logger.LogDenialAuditMessageForInvalidRequest("PassThrough", username, remoteIpAddress);
            return BadRequest(new LocalErrorResponseStatus { ErrorCause = ErrorCause.MalformedBody, Message = "The body is empty or badly formatted." });
        }

        // ConnectorIdIsValid rejects unknown ids with 400 and an audit entry; the lookup below can
        // still miss, in which case 404 is returned without an audit entry.
        if (!videoSettingsAdapter.ConnectorIdIsValid(videoConnectorId))
        {
            this.logger.LogDenialAuditMessageForInvalidRequest("PassThrough", username, remoteIpAddress, $"The video connector id {videoConnectorId} is not defined.");
            return BadRequest(new LocalErrorResponseStatus { ErrorCause = ErrorCause.ParameterInvalid, Message = $"The video connector id {videoConnectorId} is not defined." });
        }

        if (!videoSettingsAdapter.ConnectorInfos.TryGetValue(videoConnectorId, out var connectorInfo))
        {
            return NotFound();
        }

        // Only output connectors accept pass-through; input connectors are rejected with 400 and
        // no audit entry.
        if (connectorInfo.Direction != IoConnectorDirection.Output)
        {
            return BadRequest(new LocalErrorResponseStatus { ErrorCause = ErrorCause.ParameterInvalid, Message = $"The video connector id {videoConnectorId} is not an output connector." });
        }

        var hidSettings = this.usbTransmitterAdapter.HostHidEnableSettings;
        // Disabling pass-through is refused while the USB host HID setting is enabled, so HID has
        // to be turned off before pass-through can be switched off; enabling is never blocked by
        // this check.
        if (hidSettings.Enable && !body.Enable)
        {
            return BadRequest(new LocalErrorResponseStatus { ErrorCause = ErrorCause.InvalidOperation, Message = "The USB host HID device must be disable first." });
        }

        // The adapter receives the body unchanged; only a success outcome leads to 204, and every
        // other outcome, including validation-like ones, becomes 500 carrying the adapter's
        // outcome as the error cause.
        var status = await videoSettingsAdapter.SetVideoPassThroughSettings(videoConnectorId, body).ConfigureAwait(false);

        if (status.IsSuccess())
        {
            this.logger.LogOperationSuccessAuditMessage($"Set video pass through on video connector id {videoConnectorId}", "PassThrough", username, remoteIpAddress);
            return NoContent();
        }

        this.logger.LogDenialAuditMessageForInvalidRequest("PassThrough", username, remoteIpAddress, $"Encountered error {status} when trying to update the video passs through.");
        return StatusCode(500, new LocalErrorResponseStatus { ErrorCause = status, Message = $"Encountered error {status} when trying to update the video passs through." });
    }

    }
}
