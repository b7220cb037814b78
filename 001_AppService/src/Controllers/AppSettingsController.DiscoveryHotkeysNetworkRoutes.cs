/*
 * Serves HTTP endpoints that read and update device settings: network discovery, encryption (Pep),
 * hotkeys, video codec, keyboard layout, and network and interface settings. Each endpoint reads
 * from or writes to an adapter field shared across the controller (networkDiscoveryAdapter,
 * encryptionAdapter, hotkeysAdapter, licenseAdapter, localeAdapter, networkSettingsAdapter,
 * deviceAdapter). Some writes hand off to helpers such as ConfigureNetworkDiscoveryAsync or
 * SetOsdHotkeyAsync, whose result becomes the response. Reads need a bearer token, and most writes
 * also need the Admin role. Hotkey and keyboard reads first ask
 * ControllerUtils.CheckForConflictWithDeviceMode about OperationalMode.Rx, and the keyboard
 * endpoints skip authentication but accept only loopback callers.
 */
using AppService.Controllers.PublicDataAdapters.Locale;
using FrameworkExt;
using InternalTypes.Device;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using ServiceCommon.Extensions;
using ServiceCommon.Extensions.AuditLogging;

namespace AppService.Controllers
{
    /// <summary>
    ///     Private controller with support for updating certain public settings.
    /// </summary>
    public partial class AppSettingsController : SettingsControllerBase
    {
        /// <summary>
        /// Any bearer-authenticated caller may read this. Only MDNS and LLMNR have settings on the
        /// adapter, and each is returned as the adapter holds it.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<NetworkDiscoverySettings>> GetNetworkDiscoveryMethodSettings(
            NetworkDiscoveryMethod discoMethod, CancellationToken cancellationToken = default)
        {
            if (discoMethod == NetworkDiscoveryMethod.MDNS)
            {
                return Task.FromResult<ActionResult<NetworkDiscoverySettings>>(Ok(networkDiscoveryAdapter.MdnsDiscoverySettings));
            }

            if (discoMethod == NetworkDiscoveryMethod.LLMNR)
            {
                return Task.FromResult<ActionResult<NetworkDiscoverySettings>>(Ok(networkDiscoveryAdapter.LlmnrDiscoverySettings));
            }

            // Any other value reaches here, including an integer with no named member, and gets
            // 500 rather than 400.
            return Task.FromResult<ActionResult<NetworkDiscoverySettings>>(StatusCode(
                StatusCodes.Status500InternalServerError,
                "Unable to retrieve the discovery methods settings."));
        }

        /// <summary>
        /// Enum.IsDefined rejects an integer bound from the request that has no named member. For
        /// example, 99 gets 400 before the adapter is asked which client discovery modes the method
        /// allows.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IList<NetworkDiscoveryMode>>> GetAvailableModes(
            NetworkDiscoveryMethod discoMethod,
            CancellationToken cancellationToken = default)
        {
            if (!Enum.IsDefined(typeof(NetworkDiscoveryMethod), discoMethod))
            {
                return Task.FromResult<ActionResult<IList<NetworkDiscoveryMode>>>(BadRequest($"The discovery method {discoMethod} is not defined."));
            }

            return Task.FromResult<ActionResult<IList<NetworkDiscoveryMode>>>(Ok(networkDiscoveryAdapter.AccessibleClientDiscModes(discoMethod)));
        }

        /// <summary>
        /// Admin-only. A null body gets 400. Otherwise the response is whatever
        /// ConfigureNetworkDiscoveryAsync returns, so checking discoMethod is left to it.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override async Task<IActionResult> SetNetworkDiscoveryMethodSettings(
            [FromBody] NetworkDiscoverySettings body,
            NetworkDiscoveryMethod discoMethod,
            CancellationToken cancellationToken = default)
        {
            if (body == null)
            {
                return BadRequest("The request object is empty.");
            }

            return await ConfigureNetworkDiscoveryAsync(body, discoMethod);
        }

        /// <summary>
        /// Unlike the other reads in this controller, the Pep settings need the Admin role as well
        /// as a bearer token.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override async Task<ActionResult<PepSettings>> GetPepSettings(CancellationToken cancellationToken = default)
        {
            // Already completed, so the method does no real asynchronous work and returns the
            // adapter's current settings.
            await Task.CompletedTask;
            return Ok(encryptionAdapter.PepSettings);
        }

        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override async Task<IActionResult> SetPepSettings([FromBody] PepSettings body, CancellationToken cancellationToken = default)
        {
            // The response, success or error, comes entirely from SetEncryptionAdapterAsync.
            return await SetEncryptionAdapterAsync(body);
        }

        /// <summary>
        /// Returns a fixed list of two child path segments, "osd" and "sources", once the mode
        /// check passes.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IList<string>>> GetHotkeysChildrenUrls(CancellationToken cancellationToken = default)
        {
            // When the check reports a conflict, its out value converts to this endpoint's result
            // type and is returned instead of data. Every hotkey read and both keyboard reads
            // follow this pattern.
            if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out var errorMessage))
            {
                return Task.FromResult<ActionResult<IList<string>>>(errorMessage);
            }

            return Task.FromResult<ActionResult<IList<string>>>(
                Ok(new List<string> { "osd", "sources" }));
        }

        /// <summary>
        /// Returns the OSD hotkey currently set on the adapter, as opposed to the default one
        /// served by GetDefaultOsdHotkey.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<HotkeysCombination>> GetOsdHotkey(CancellationToken cancellationToken = default)
        {
            if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out var errorMessage))
            {
                return Task.FromResult<ActionResult<HotkeysCombination>>(errorMessage);
            }

            return Task.FromResult<ActionResult<HotkeysCombination>>(Ok(hotkeysAdapter.OsdHotkey));
        }

        /// <summary>
        /// Admin-only. No mode check is made here; SetOsdHotkeyAsync builds the whole response.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override async Task<IActionResult> SetOsdHotkey([FromBody] HotkeysCombination body, CancellationToken cancellationToken = default)
        {
            return await SetOsdHotkeyAsync(body);
        }

        /// <summary>
        /// Returns the adapter's default OSD hotkey, which lets a client compare it with or restore
        /// it over the current one.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<HotkeysCombination>> GetDefaultOsdHotkey(CancellationToken cancellationToken = default)
        {
            if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out var errorMessage))
            {
                return Task.FromResult<ActionResult<HotkeysCombination>>(errorMessage);
            }

            return Task.FromResult<ActionResult<HotkeysCombination>>(Ok(hotkeysAdapter.DefaultOsdHotkey));
        }

        /// <summary>
        /// Returns every source's hotkey, keyed by source ID string, after the same Rx mode check.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<IDictionary<string, HotkeysCombination>>> GetAllSourcesHotkeys(CancellationToken cancellationToken = default)
        {
            if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out var errorMessage))
            {
                return Task.FromResult<ActionResult<IDictionary<string, HotkeysCombination>>>(errorMessage);
            }

            return Task.FromResult<ActionResult<IDictionary<string, HotkeysCombination>>>(Ok(hotkeysAdapter.AllSourceIdHotkeys));
        }

        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override async Task<IActionResult> SetAllSourcesHotkeys([FromBody] IDictionary<string, HotkeysCombination> body, CancellationToken cancellationToken = default)
        {
            // Setting all sources and clearing them are Admin-only. Unlike the reads, they are not
            // subject to the Rx mode check. The dictionary is copied into the adapter's collection.
            var sourcesHotkeys = new HotkeysCombinations();
            DictionaryHelper.AddRange(sourcesHotkeys, body);
            // The adapter receives a fresh HotkeysCombinations built from the request, not the
            // bound dictionary itself.
            await hotkeysAdapter.SetAllSourcesHotkeysAsync(sourcesHotkeys);
            return NoContent();
        }

        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override async Task<IActionResult> ClearAllSourcesHotkeys(CancellationToken cancellationToken = default)
        {
            // Responds 204 once the adapter finishes clearing. An exception from the adapter
            // propagates out of the action.
            await hotkeysAdapter.ClearAllSourcesHotkeysAsync();
            return NoContent();
        }

        /// <summary>
        /// The checks run in a fixed order: mode conflict, then an empty or whitespace ID, then the
        /// lookup. So "  " gets 400 ParameterEmpty, and a well-formed ID with no hotkey gets 404
        /// NotFound.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<HotkeysCombination>> GetSourceHotkey(string sourceId, CancellationToken cancellationToken = default)
        {
            if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out var errorMessage))
            {
                return Task.FromResult<ActionResult<HotkeysCombination>>(errorMessage);
            }

            if (string.IsNullOrWhiteSpace(sourceId))
            {
                return Task.FromResult<ActionResult<HotkeysCombination>>(BadRequest(new LocalErrorResponseStatus
                {
                    ErrorCause = ErrorCause.ParameterEmpty,
                    Message = "The passed-in source ID is missing or consists of white spaces."
                }));
            }

            // TryGetSourceIdHotkey fails both for an unknown ID and for a known ID without a
            // hotkey, and the 404 message covers both cases.
            if (hotkeysAdapter.TryGetSourceIdHotkey(sourceId, out var sourceIdHotkey))
            {
                return Task.FromResult<ActionResult<HotkeysCombination>>(Ok(sourceIdHotkey));
            }

            return Task.FromResult<ActionResult<HotkeysCombination>>(NotFound(new LocalErrorResponseStatus
            {
                ErrorCause = ErrorCause.NotFound,
                Message = "The passed source ID currently is either unknown or has no hotkey assigned."
            }));
        }

        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override async Task<IActionResult> SetSourceHotkey([FromBody] HotkeysCombination body, string sourceId, CancellationToken cancellationToken = default)
        {
            // The mode, source ID and body checks and the outcome mapping are in SetSourceHotkeyAsync.
            return await SetSourceHotkeyAsync(sourceId, body);
        }

        /// <summary>
        /// Admin-only. The source ID goes straight to the adapter with no mode or empty-ID check,
        /// and the reply is 204 once the removal completes.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override async Task<IActionResult> DeleteSourceHotkey(string sourceId, CancellationToken cancellationToken = default)
        {
            await hotkeysAdapter.RemoveSourceHotkeyAsync(sourceId);
            return NoContent();
        }

        /// <summary>
        /// Codec settings are held by licenseAdapter, not by a separate codec adapter.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<Codec>> GetVideoCodecSettings(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<ActionResult<Codec>>(Ok(licenseAdapter.CodecSettings));
        }

        /// <summary>
        /// Admin-only. Responds 204 after licenseAdapter.SetCodecSettings completes, whatever body
        /// it was given.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override async Task<IActionResult> SetVideoCodecSettings(
            Codec body,
            CancellationToken cancellationToken = default)
        {
            await licenseAdapter.SetCodecSettings(body);
            return NoContent();
        }

        /// <summary>
        /// No token is needed; access is limited by the caller's remote address instead, then by
        /// the Rx mode check.
        /// </summary>
        [AllowAnonymous]
        public override Task<ActionResult<IList<KeyboardLayout>>> GetAvailableKeyboardLayouts(CancellationToken cancellationToken)
        {
            // A null remote address becomes an empty string. That matches neither loopback test
            // below, so such a request gets 403.
            var remoteIpAddress = HttpContext.Connection.RemoteIpAddress?.ToString() ?? string.Empty;
            if (!remoteIpAddress.Contains("127.0.0.1") && !remoteIpAddress.Equals("::1"))
            {
                return Task.FromResult<ActionResult<IList<KeyboardLayout>>>(
                    StatusCode(StatusCodes.Status403Forbidden, new LocalErrorResponseStatus { ErrorCause = ErrorCause.NotAllowed, Message = "Keyboard operations are not allowed from outside the device." }));
            }

            // The address test runs first, so a remote caller gets 403 even while the device mode
            // would also conflict.
            if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out var errorMessage))
            {
                return Task.FromResult<ActionResult<IList<KeyboardLayout>>>(errorMessage);
            }

            return Task.FromResult<ActionResult<IList<KeyboardLayout>>>(Ok(localeAdapter.AvailableLayouts));
        }

        /// <summary>
        /// Reads the layout currently active, under the same loopback and Rx mode gates as the list
        /// of available layouts.
        /// </summary>
        [AllowAnonymous]
        public override Task<ActionResult<KeyboardLayout>> GetKeyboardLayout(CancellationToken cancellationToken)
        {
            var remoteIpAddress = HttpContext.Connection.RemoteIpAddress?.ToString() ?? string.Empty;
            if (!remoteIpAddress.Contains("127.0.0.1") && !remoteIpAddress.Equals("::1") && !remoteIpAddress.Equals("::1"))
            {
                return Task.FromResult<ActionResult<KeyboardLayout>>(
                    StatusCode(StatusCodes.Status403Forbidden, new LocalErrorResponseStatus { ErrorCause = ErrorCause.NotAllowed, Message = "Keyboard operations are not allowed from outside the device." }));
            }

            if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out var errorMessage))
            {
                return Task.FromResult<ActionResult<KeyboardLayout>>(errorMessage);
            }

            // Returns the adapter's current layout object unchanged.
            return Task.FromResult<ActionResult<KeyboardLayout>>(Ok(localeAdapter.CurrentKeyboardLayout));
        }

        [AllowAnonymous]
        public override async Task<IActionResult> SetKeyboardLayout(
            [FromBody] KeyboardCode body,
            CancellationToken cancellationToken)
        {
            // The same local-only rule as the reads applies; ConfigureKeyboardLayoutAsync repeats it
            // and checks the body and the device mode.
            var remoteIpAddress = HttpContext.Connection.RemoteIpAddress?.ToString() ?? string.Empty;
            if (!remoteIpAddress.Contains("127.0.0.1") && !remoteIpAddress.Equals("::1") && !remoteIpAddress.Equals("::1"))
            {
                return StatusCode(StatusCodes.Status403Forbidden, new LocalErrorResponseStatus { ErrorCause = ErrorCause.NotAllowed, Message = "Keyboard operations are not allowed from outside the device." });
            }
            return await ConfigureKeyboardLayoutAsync(body);
        }

        /// <summary>
        /// interfaceId is checked before connectorId. Only interfaceId is used for the lookup;
        /// connectorId is only validated and placed into the error message.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<NetworkInterfaceSettings>> GetNetworkInterfaceSettings(
            NetworkConnectorId connectorId,
            string interfaceId,
            CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrWhiteSpace(interfaceId))
            {
                return Task.FromResult<ActionResult<NetworkInterfaceSettings>>(BadRequest("The parameter interfaceId is missing or empty."));
            }

            if (!Enum.IsDefined(typeof(NetworkConnectorId), connectorId))
            {
                return Task.FromResult<ActionResult<NetworkInterfaceSettings>>(BadRequest($"The connector id {connectorId} is not defined."));
            }

            if (networkSettingsAdapter.TryGetPublicNetworkInterfaceSettings(interfaceId, out var settings))
            {
                return Task.FromResult<ActionResult<NetworkInterfaceSettings>>(Ok(settings));
            }

            // A failed lookup gives 500 with both IDs joined by a dot in the message, for example
            // "Control.<interfaceId>".
            return Task.FromResult<ActionResult<NetworkInterfaceSettings>>(StatusCode(
                StatusCodes.Status500InternalServerError,
                $"Unable to retrieve the settings for interface {connectorId}.{interfaceId}."));
        }

        /// <summary>
        /// Builds a response that pairs the public network settings with each connector and the
        /// names of its interfaces.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer")]
        public override Task<ActionResult<NetworkSettingsWithConnectorsAndInterfaceIds>> GetNetworkSettings(CancellationToken cancellationToken = default)
        {
            var allSettingsAvailable = networkSettingsAdapter.AllPublicNetworkInterfaceSettings;
            var networkSettings = networkSettingsAdapter.PublicNetworkSettings;
            // Distinct keeps the order in which each connector ID first appears in the interface
            // list.
            var connectorIds = allSettingsAvailable.Select(i => i.ConnectorId).Distinct().ToList();

            var allConnectors = new List<Connectors>();
            foreach (var id in connectorIds)
            {
                // For each connector the whole interface list is scanned again, collecting the
                // names of the interfaces on that connector.
                var ids = allSettingsAvailable.Where(i => i.ConnectorId == id).Select(i => i.Name).ToList();
                allConnectors.Add(new Connectors(id, ids));
            }

            // Control gets sort key 0 and every other connector gets 1, so Control leads whatever
            // its numeric value. The rest follow by ascending enum value, so connectors valued 3,
            // Control and 1 come out as Control, 1, 3.
            allConnectors = allConnectors.OrderBy(x => x.ConnectorId == NetworkConnectorId.Control ? 0 : 1)
                                         .ThenBy(x => (int)x.ConnectorId) //force control connector first
                                         .ToList();

            // A missing settings object is logged and replaced with a default NetworkSettings. The
            // response still succeeds, carrying the connector list.
            if (networkSettings == null)
            {
                logger.LogError("Unable to retrieve the network settings!");

                networkSettings = new NetworkSettings();
            }

            var result = new NetworkSettingsWithConnectorsAndInterfaceIds
            {
                Connectors = allConnectors,
                Settings = networkSettings
            };

            return Task.FromResult<ActionResult<NetworkSettingsWithConnectorsAndInterfaceIds>>(Ok(result));
        }

        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override async Task<IActionResult> SetNetworkSettings([FromBody] NetworkSettings body, CancellationToken cancellationToken = default)
        {
            // A null body gets 400 without calling the adapter; the validation and the outcome
            // mapping of the update are in SetNetworkSettings(NetworkSettings).
            if (body == null)
            {
                return BadRequest("NetworkSettings object is empty.");
            }

            return await SetNetworkSettings(body);
        }

        /// <summary>
        /// Admin-only. Validates the request, applies it through the adapter, and writes a denial,
        /// failure or success audit entry for each outcome.
        /// </summary>
        [Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override async Task<IActionResult> SetNetworkInterfaceSettings(
            NetworkConnectorId connectorId,
            string interfaceId,
            [FromBody] NetworkInterfaceSettings body, CancellationToken cancellationToken = default)
        {
            // Already completed, so nothing is actually awaited before the checks run.
            await Task.CompletedTask.ConfigureAwait(false);
            // Username and host are read before any check, so every denial audit below can include
            // them.
            var username = this.GetAuthenticatedUsername();
            var host = this.GetHostName();

            // Body, interfaceId and connectorId are checked in that order, and the first failure
            // is the one reported and audited.
            if (body == null)
            {
                return HandleInvalidNetworkSettings(username, host, "The parameter body is null or empty.");
            }

            if (string.IsNullOrWhiteSpace(interfaceId))
            {
                return HandleInvalidNetworkSettings(username, host, "The parameter interfaceId is missing or empty.");
            }

            if (!Enum.IsDefined(typeof(NetworkConnectorId), connectorId))
            {
                return HandleInvalidNetworkSettings(username, host, $"The connector ID {connectorId} is not defined.");
            }

            // Address and netmask are checked only for Manual assignment. A null Ipv4 or any other
            // assignment method skips both checks.
            if (body.Ipv4?.AddressAssignmentMethod == AssignmentMethod.Manual)
            {
                // A missing address is passed as an empty string, so the validator decides that
                // case and the message covers both missing and invalid.
                if (!ControllerUtils.ValidateIPv4(body.Ipv4?.Address ?? string.Empty))
                {
                    return HandleInvalidNetworkSettings(username, host, "Configured IP address was missing or invalid.");
                }
            }

            if (body.Ipv4?.AddressAssignmentMethod == AssignmentMethod.Manual)
            {
                if (!ControllerUtils.ValidateIpv4Netmask(body.Ipv4?.NetMask ?? string.Empty))
                {
                    return HandleInvalidNetworkSettings(username, host, "Configured net mask was missing or invalid.");
                }
            }

            // Only interfaceId and the body reach the adapter; connectorId is used just for
            // validation and audit text.
            var outcome = await networkSettingsAdapter.SetNetworkInterfaceSettingsAsync(body, interfaceId);
            // On failure the outcome value is cast straight to ErrorCause, so the 500 response
            // carries the adapter's code under that enum.
            if (outcome.IsFailure())
            {
                // Failure and success audits record the target as "Network <connector>
                // <interface>" along with body.ToString().
                logger.LogFailureAuditMessage($"Network {connectorId} {interfaceId}", username, host, body.ToString());

                return StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus { ErrorCause = (ErrorCause)outcome, Message = "Failed to set the network interface settings." });
            }

            logger.LogSuccessAuditMessage($"Network {connectorId} {interfaceId}", username, host, body.ToString());

            return NoContent();
        }

        /// <summary>
        /// Every validation failure in SetNetworkInterfaceSettings ends here. It writes a denial
        /// audit under the target "Network" and returns 400 with ParameterInvalid and the same
        /// message.
        /// </summary>
        private IActionResult HandleInvalidNetworkSettings(string username, string host, string message)
        {
            logger.LogDenialAuditMessageForInvalidRequest("Network", username, host, message);

            return BadRequest(new LocalErrorResponseStatus { ErrorCause = ErrorCause.ParameterInvalid, Message = message });
        }
    }
}
