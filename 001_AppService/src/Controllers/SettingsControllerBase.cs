using System.CodeDom.Compiler;
using System.Net.Mime;
using System.Security.Claims;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace AppService.Controllers
{
    [GeneratedCode("NSwag", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [Microsoft.AspNetCore.Mvc.Route("app")]
    public abstract class SettingsControllerBase : ControllerBase
    {
        /// <summary>
        /// Gets the device identification settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/identity", Name = "GetDeviceIdentity")]
        public abstract Task<ActionResult<DeviceIdentity>> GetDeviceIdentity(CancellationToken cancellationToken = default);

        /// <summary>
        /// Updates the device identification settings.
        /// </summary>
        /// <param name="body">The body containing the changes to the settings.</param>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/identity", Name = "SetDeviceIdentity")]
        public abstract Task<IActionResult> SetDeviceIdentity([Microsoft.AspNetCore.Mvc.FromBody] DeviceIdentity body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the details for all the audio connectors.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/info/audio", Name = "GetAllAudioConnectorsDetails")]
        public abstract Task<ActionResult<System.Collections.Generic.IList<AudioConnectorInfo>>> GetAllAudioConnectorsDetails(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the details for a specific audio connector.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/info/audio/{audioConnectorId}", Name = "GetAudioConnectorDetails")]
        public abstract Task<ActionResult<AudioConnectorInfo>> GetAudioConnectorDetails(int audioConnectorId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the information regarding all the video connectors.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/info/video", Name = "GetAllVideoConnectorsInfo")]
        public abstract Task<ActionResult<System.Collections.Generic.IList<VideoConnectorInfo>>> GetAllVideoConnectorsInfo(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the information regarding the video connector.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/info/video/{videoConnectorId}", Name = "GetVideoConnectorInfo")]
        public abstract Task<ActionResult<VideoConnectorInfo>> GetVideoConnectorInfo(int videoConnectorId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the statuses of all the video connectors.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/status/video", Name = "GetAllVideoConnectorsStatus")]
        public abstract Task<ActionResult<System.Collections.Generic.IList<VideoConnectorStatus>>> GetAllVideoConnectorsStatus(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the status of the specified video connector.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/status/video/{videoConnectorId}", Name = "GetVideoConnectorStatus")]
        public abstract Task<ActionResult<VideoConnectorStatus>> GetVideoConnectorStatus(int videoConnectorId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the Id's of video connectors that are currently active.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/video", Name = "GetAvailableVideoConnectors")]
        public abstract Task<ActionResult<System.Collections.Generic.IList<int>>> GetAvailableVideoConnectors(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the video codec settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/video/codec", Name = "GetVideoCodecSettings")]
        public abstract Task<ActionResult<Codec>> GetVideoCodecSettings(CancellationToken cancellationToken = default);

        /// <summary>
        /// Updates the video codec.
        /// </summary>
        /// <param name="body">The body contains codec settings.</param>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/video/codec", Name = "SetVideoCodecSettings")]
        public abstract Task<IActionResult> SetVideoCodecSettings([Microsoft.AspNetCore.Mvc.FromBody] Codec body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the EDID override of a video connector.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/video/{videoConnectorId}/edid/override", Name = "GetEdidOverride")]
        public abstract Task<IActionResult> GetEdidOverride(int videoConnectorId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Overrides the EDID assigned to a video connector with the provided file.
        /// </summary>
        /// <param name="body">Content type must be application/octet-stream.</param>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/video/{videoConnectorId}/edid/override", Name = "OverrideEdid")]
        public abstract Task<IActionResult> OverrideEdid(Microsoft.AspNetCore.Http.IFormFile body, int videoConnectorId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Removes the EDID override of a video connector assigning a default EDID.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpDelete]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/video/{videoConnectorId}/edid/override", Name = "RemoveEdidOverride")]
        public abstract Task<IActionResult> RemoveEdidOverride(int videoConnectorId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the file containing the default EDID of a video connector.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/video/{videoConnectorId}/edid/default", Name = "GetDefaultEdid")]
        public abstract Task<IActionResult> GetDefaultEdid(int videoConnectorId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the video passthrough settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/video/{videoConnectorId}/passthrough", Name = "GetVideoPassThroughSettings")]
        public abstract Task<ActionResult<EnableSetting>> GetVideoPassThroughSettings(int videoConnectorId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the pass through settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/video/{videoConnectorId}/passthrough", Name = "SetVideoPassThroughSettings")]
        public abstract Task<IActionResult> SetVideoPassThroughSettings([Microsoft.AspNetCore.Mvc.FromBody] EnableSetting body, int videoConnectorId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the network shared settings and the interfaces settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/network", Name = "GetNetworkSettings")]
        public abstract Task<ActionResult<NetworkSettingsWithConnectorsAndInterfaceIds>> GetNetworkSettings(CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the network settings for all network interfaces.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/network", Name = "SetNetworkSettings")]
        public abstract Task<IActionResult> SetNetworkSettings([Microsoft.AspNetCore.Mvc.FromBody] NetworkSettings body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the network settings for specified interface.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/network/{connectorId}/{interfaceId}", Name = "GetNetworkInterfaceSettings")]
        public abstract Task<ActionResult<NetworkInterfaceSettings>> GetNetworkInterfaceSettings(NetworkConnectorId connectorId, string interfaceId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the network settings for specified interface.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/network/{connectorId}/{interfaceId}", Name = "SetNetworkInterfaceSettings")]
        public abstract Task<IActionResult> SetNetworkInterfaceSettings(NetworkConnectorId connectorId, string interfaceId, [Microsoft.AspNetCore.Mvc.FromBody] NetworkInterfaceSettings body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the operational mode.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/operationalmode", Name = "GetOperationalModeSettings")]
        public abstract Task<ActionResult<OperationalModeValue>> GetOperationalModeSettings(CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the operational mode settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/operationalmode", Name = "SetOperationalModeSettings")]
        public abstract Task<IActionResult> SetOperationalModeSettings([Microsoft.AspNetCore.Mvc.FromBody] OperationalModeValue body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the device's volume level.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/volume", Name = "GetVolume")]
        public abstract Task<ActionResult<int>> GetVolume(CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the volume level.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/volume", Name = "SetVolume")]
        public abstract Task<IActionResult> SetVolume([Microsoft.AspNetCore.Mvc.FromBody] int body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the current 'Mute' value (Enabled/Disabled)
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/volume/mute", Name = "GetMute")]
        public abstract Task<ActionResult<bool>> GetMute(CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the 'Mute' value to be disabled/enabled.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/volume/mute", Name = "SetMute")]
        public abstract Task<IActionResult> SetMute([Microsoft.AspNetCore.Mvc.FromBody] bool body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets available network interface discovery methods
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/discovery", Name = "GetNetworkDiscoveryMethods")]
        public abstract Task<ActionResult<System.Collections.Generic.IList<NetworkDiscoveryMethod>>> GetNetworkDiscoveryMethods(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets enabled interface discovery methods for a network interface
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/discovery/{discoMethod}", Name = "GetNetworkDiscoveryMethodSettings")]
        public abstract Task<ActionResult<NetworkDiscoverySettings>> GetNetworkDiscoveryMethodSettings(NetworkDiscoveryMethod discoMethod, CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets discovery mode (destination) for a discovery method.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/discovery/{discoMethod}", Name = "SetNetworkDiscoveryMethodSettings")]
        public abstract Task<IActionResult> SetNetworkDiscoveryMethodSettings([Microsoft.AspNetCore.Mvc.FromBody] NetworkDiscoverySettings body, NetworkDiscoveryMethod discoMethod, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets available interface discovery destinations settings for a discovery method
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/discovery/{discoMethod}/availablemodes", Name = "GetAvailableModes")]
        public abstract Task<ActionResult<System.Collections.Generic.IList<NetworkDiscoveryMode>>> GetAvailableModes(NetworkDiscoveryMethod discoMethod, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the configuration settings of all the available sources.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/sources", Name = "GetSourcesSettings")]
        public abstract Task<ActionResult<System.Collections.Generic.IDictionary<string, SourceSettings>>> GetSourcesSettings(CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the configuration of all the sources. This replaces the whole sources settings with whatever was provided.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/sources", Name = "SetSourcesSettings")]
        public abstract Task<IActionResult> SetSourcesSettings([Microsoft.AspNetCore.Mvc.FromBody] System.Collections.Generic.IDictionary<string, SourceSettings> body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the default source settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/sources/default", Name = "GetDefaultSourceSettings")]
        public abstract Task<ActionResult<SourceSettings>> GetDefaultSourceSettings(CancellationToken cancellationToken = default);

        /// <summary>
        /// Modifies the default source settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/sources/default", Name = "SetDefaultSourceSettings")]
        public abstract Task<IActionResult> SetDefaultSourceSettings([Microsoft.AspNetCore.Mvc.FromBody] SourceSettings body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the settings for a specific source.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/sources/{sourceId}", Name = "GetSourceSettings")]
        public abstract Task<ActionResult<SourceSettings>> GetSourceSettings(string sourceId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Modifies the sources settings for a specific source.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/sources/{sourceId}", Name = "SetSourceSettings")]
        public abstract Task<IActionResult> SetSourceSettings([Microsoft.AspNetCore.Mvc.FromBody] SourceSettings body, string sourceId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Deletes source settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpDelete]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/sources/{sourceId}", Name = "DeleteSourceSettings")]
        public abstract Task<IActionResult> DeleteSourceSettings(string sourceId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets a list of USB ids that can be overridden.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/usb", Name = "GetUsbChildrenUrls")]
        public abstract Task<ActionResult<System.Collections.Generic.IList<string>>> GetUsbChildrenUrls(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets a list of all supported block families.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/usb/rulefamilies", Name = "GetUsbRuleFamilies")]
        public abstract Task<ActionResult<System.Collections.Generic.IList<UsbFamilyId>>> GetUsbRuleFamilies(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the current configured block rule for a usb block family.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/usb/rulefamilies/{usbFamilyId}", Name = "GetUsbFamilyRule")]
        public abstract Task<ActionResult<UsbRuleHolder>> GetUsbFamilyRule(UsbFamilyId usbFamilyId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the configured block rule for a usb block family.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/usb/rulefamilies/{usbFamilyId}", Name = "SetUsbFamilyRule")]
        public abstract Task<IActionResult> SetUsbFamilyRule([Microsoft.AspNetCore.Mvc.FromBody] UsbRuleHolder body, UsbFamilyId usbFamilyId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the default block rule for a usb block family.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/usb/rulefamilies/{usbFamilyId}/default", Name = "GetUsbFamilyRuleDefault")]
        public abstract Task<ActionResult<UsbRuleHolder>> GetUsbFamilyRuleDefault(UsbFamilyId usbFamilyId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets a list of USB ids that have a rule override.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/usb/overrides", Name = "GetUsbIdsWithRuleOverride")]
        public abstract Task<ActionResult<System.Collections.Generic.IList<string>>> GetUsbIdsWithRuleOverride(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets a specific override block rule.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/usb/overrides/{usbId}", Name = "GetUsbOverrideRule")]
        public abstract Task<ActionResult<UsbDeviceSettings>> GetUsbOverrideRule(string usbId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets an override block rule for a specific usb id.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/usb/overrides/{usbId}", Name = "SetUsbOverrideRule")]
        public abstract Task<IActionResult> SetUsbOverrideRule([Microsoft.AspNetCore.Mvc.FromBody] UsbDeviceSettings body, string usbId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Removes an override block rule for a specific usb id.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpDelete]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/usb/overrides/{usbId}", Name = "DeleteUsbOverrideRule")]
        public abstract Task<IActionResult> DeleteUsbOverrideRule(string usbId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the USB host settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/usb/hosthid", Name = "GetUsbHostSettings")]
        public abstract Task<ActionResult<EnableSetting>> GetUsbHostSettings(CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the USB host settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/usb/hosthid", Name = "SetUsbHostSettings")]
        public abstract Task<IActionResult> SetUsbHostSettings([Microsoft.AspNetCore.Mvc.FromBody] EnableSetting body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the Url of the submodules.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/hotkeys", Name = "GetHotkeysChildrenUrls")]
        public abstract Task<ActionResult<System.Collections.Generic.IList<string>>> GetHotkeysChildrenUrls(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the On Screen Display Hotkey combination.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/hotkeys/osd", Name = "GetOsdHotkey")]
        public abstract Task<ActionResult<HotkeysCombination>> GetOsdHotkey(CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the On Screen Display Hotkey combination.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/hotkeys/osd", Name = "SetOsdHotkey")]
        public abstract Task<IActionResult> SetOsdHotkey([Microsoft.AspNetCore.Mvc.FromBody] HotkeysCombination body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the default On Screen Display Hotkey combination.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/hotkeys/osd/default", Name = "GetDefaultOsdHotkey")]
        public abstract Task<ActionResult<HotkeysCombination>> GetDefaultOsdHotkey(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets all of the source hotkeys.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/hotkeys/sources", Name = "GetAllSourcesHotkeys")]
        public abstract Task<ActionResult<System.Collections.Generic.IDictionary<string, HotkeysCombination>>> GetAllSourcesHotkeys(CancellationToken cancellationToken = default);

        /// <summary>
        /// Replaces all of the sources hotkeys.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/hotkeys/sources", Name = "SetAllSourcesHotkeys")]
        public abstract Task<IActionResult> SetAllSourcesHotkeys([Microsoft.AspNetCore.Mvc.FromBody] System.Collections.Generic.IDictionary<string, HotkeysCombination> body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Deletes all the settings related to sources hotkeys.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpDelete]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/hotkeys/sources", Name = "ClearAllSourcesHotkeys")]
        public abstract Task<IActionResult> ClearAllSourcesHotkeys(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets a source hotkey combination.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/hotkeys/sources/{sourceId}", Name = "GetSourceHotkey")]
        public abstract Task<ActionResult<HotkeysCombination>> GetSourceHotkey(string sourceId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Replaces a source hotkey combinations.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/hotkeys/sources/{sourceId}", Name = "SetSourceHotkey")]
        public abstract Task<IActionResult> SetSourceHotkey([Microsoft.AspNetCore.Mvc.FromBody] HotkeysCombination body, string sourceId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Deletes the source hotkey settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpDelete]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/hotkeys/sources/{sourceId}", Name = "DeleteSourceHotkey")]
        public abstract Task<IActionResult> DeleteSourceHotkey(string sourceId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the connection security level.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/connection", Name = "GetConnectionSettings")]
        public abstract Task<ActionResult<ConnectionSettings>> GetConnectionSettings(CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the connection security level.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/connection", Name = "SetConnectionSettings")]
        public abstract Task<IActionResult> SetConnectionSettings([Microsoft.AspNetCore.Mvc.FromBody] ConnectionSettings body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Deletes the connection security level.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpDelete]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/connection", Name = "DeleteConnectionSettings")]
        public abstract Task<IActionResult> DeleteConnectionSettings(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the connection sharing setting (whether to allow or disallow connection sharing).
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/connection/sharing", Name = "GetConnectionSharingSettings")]
        public abstract Task<ActionResult<ConnectionSharingSettings>> GetConnectionSharingSettings(CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the connection sharing setting (whether to allow or disallow connection sharing).
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/connection/sharing", Name = "SetConnectionSharingSettings")]
        public abstract Task<IActionResult> SetConnectionSharingSettings([Microsoft.AspNetCore.Mvc.FromBody] ConnectionSharingSettings body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the stream types that are present in the device.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/streams", Name = "GetStreamTypes")]
        public abstract Task<ActionResult<System.Collections.Generic.IList<StreamType>>> GetStreamTypes(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the stream indexes of a specific stream type.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/streams/{streamType}", Name = "GetStreamIndexes")]
        public abstract Task<ActionResult<System.Collections.Generic.IList<int>>> GetStreamIndexes(StreamType streamType, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the routing settings of a specific stream.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/streams/{streamType}/{streamIndex}/routing", Name = "GetStreamRoutingSettings")]
        public abstract Task<ActionResult<RoutingSettings>> GetStreamRoutingSettings(StreamType streamType, int streamIndex, CancellationToken cancellationToken = default);

        /// <summary>
        /// Updates the routing settings of a specific stream
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/streams/{streamType}/{streamIndex}/routing", Name = "SetStreamRoutingSettings")]
        public abstract Task<IActionResult> SetStreamRoutingSettings(StreamType streamType, int streamIndex, [Microsoft.AspNetCore.Mvc.FromBody] RoutingSettings body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the videostream redundancy settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/streams/redundancy", Name = "GetStreamsRedundancySettings")]
        public abstract Task<ActionResult<EnableSetting>> GetStreamsRedundancySettings(CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the video redundancy settings.
        /// </summary>
        /// <param name="body">The redundancy setting to activate.</param>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/streams/redundancy", Name = "SetStreamsRedundancySettings")]
        public abstract Task<IActionResult> SetStreamsRedundancySettings([Microsoft.AspNetCore.Mvc.FromBody] EnableSetting body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the audio stream input source settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/streams/audio/inputsource", Name = "GetAudioStreamInputSourceSettings")]
        public abstract Task<ActionResult<AudioStreamInputSourceSettings>> GetAudioStreamInputSourceSettings(CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the audio stream input source settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/streams/audio/inputsource", Name = "SetAudioStreamInputSourceSettings")]
        public abstract Task<IActionResult> SetAudioStreamInputSourceSettings([Microsoft.AspNetCore.Mvc.FromBody] AudioStreamInputSourceSettings body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the list of all the supported video bandwidth levels by a device.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/streams/video/available-bandwidth-levels", Name = "GetAvailableBandwidthLevels")]
        public abstract Task<ActionResult<System.Collections.Generic.IList<VideoBandwidthLevel>>> GetAvailableBandwidthLevels(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the current video stream bandwidth settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/streams/video/{streamIndex}/bandwidth", Name = "GetVideoStreamBandwidth")]
        public abstract Task<ActionResult<VideoBandwidthSettings>> GetVideoStreamBandwidth(int streamIndex, CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets a bandwidth level for the specified video stream, defining effectively the quality of the encoding.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/streams/video/{streamIndex}/bandwidth", Name = "SetVideoStreamBandwidth")]
        public abstract Task<IActionResult> SetVideoStreamBandwidth(int streamIndex, [Microsoft.AspNetCore.Mvc.FromBody] VideoBandwidthSettings body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the current time settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/time", Name = "GetTimeSettings")]
        public abstract Task<ActionResult<TimeSettings>> GetTimeSettings(CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the current time.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/time", Name = "SetTimeSettings")]
        public abstract Task<IActionResult> SetTimeSettings([Microsoft.AspNetCore.Mvc.FromBody] TimeSettingsChanges body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the PTP settings for the device.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/time/ptp", Name = "GetPtpSettings")]
        public abstract Task<ActionResult<PtpGlobalSettings>> GetPtpSettings(CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the PTP settings for the device.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/time/ptp", Name = "SetPtpSettings")]
        public abstract Task<IActionResult> SetPtpSettings([Microsoft.AspNetCore.Mvc.FromBody] PtpGlobalSettings body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the NMOS settings for the device.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/nmos", Name = "GetNmosSettings")]
        public abstract Task<ActionResult<NmosSettings>> GetNmosSettings(CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the NMOS settings for the device.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/nmos", Name = "SetNmosSettings")]
        public abstract Task<IActionResult> SetNmosSettings([Microsoft.AspNetCore.Mvc.FromBody] NmosSettings body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the hardware buttons settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/buttons", Name = "GetButtonSettings")]
        public abstract Task<ActionResult<HardwareButtons>> GetButtonSettings(CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the hardware buttons settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/buttons", Name = "SetButtonSettings")]
        public abstract Task<IActionResult> SetButtonSettings([Microsoft.AspNetCore.Mvc.FromBody] HardwareButtons body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Performs a locate action for the device.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/locatedevice", Name = "SetLocateDevice")]
        public abstract Task<IActionResult> SetLocateDevice([Microsoft.AspNetCore.Mvc.FromBody] LocateDevice body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets all available keyboard layouts.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/keyboardlayout/availablelayouts", Name = "GetAvailableKeyboardLayouts")]
        public abstract Task<ActionResult<System.Collections.Generic.IList<KeyboardLayout>>> GetAvailableKeyboardLayouts(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the current keyboard layout.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/keyboardlayout", Name = "GetKeyboardLayout")]
        public abstract Task<ActionResult<KeyboardLayout>> GetKeyboardLayout(CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the current keyboard layout.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/keyboardlayout", Name = "SetKeyboardLayout")]
        public abstract Task<IActionResult> SetKeyboardLayout([Microsoft.AspNetCore.Mvc.FromBody] KeyboardCode body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the names of all uploaded certificates.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/certificates/store", Name = "GetCertificatesNames")]
        public abstract Task<ActionResult<System.Collections.Generic.IList<string>>> GetCertificatesNames(CancellationToken cancellationToken = default);

        /// <summary>
        /// Uploads a certificate in P12 format (external certificate).
        /// </summary>
        /// <param name="body">Content type must be application/zip.</param>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/certificates/store", Name = "UploadCertificate")]
        public abstract Task<IActionResult> UploadCertificate(System.Collections.Generic.ICollection<Microsoft.AspNetCore.Http.IFormFile> body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the contents of a specific certificate.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/certificates/store/{certificateName}", Name = "GetCertificate")]
        public abstract Task<IActionResult> GetCertificate(string certificateName, CancellationToken cancellationToken = default);

        /// <summary>
        /// Updates a certificate.
        /// </summary>
        /// <param name="body">Content type must be application/zip.</param>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/certificates/store/{certificateName}", Name = "UpdateCertificate")]
        public abstract Task<IActionResult> UpdateCertificate(System.Collections.Generic.ICollection<Microsoft.AspNetCore.Http.IFormFile> body, string certificateName, CancellationToken cancellationToken = default);

        /// <summary>
        /// Deletes a certificate.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpDelete]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/certificates/store/{certificateName}", Name = "DeleteCertificate")]
        public abstract Task<IActionResult> DeleteCertificate(string certificateName, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the name of the currently loaded webserver certificate.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/certificates/webserver", Name = "GetWebServerCertificate")]
        public abstract Task<ActionResult<string>> GetWebServerCertificate(CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets a loaded certificate as the current device webserver certificate.
        /// </summary>
        /// <param name="body">Content type must be application/json.</param>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/certificates/webserver", Name = "SetWebServerCertificate")]
        public abstract Task<IActionResult> SetWebServerCertificate([Microsoft.AspNetCore.Mvc.FromBody] string body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the names of all the certificates currently loaded as certificate authorities.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/certificates/authorities", Name = "GetAuthoritiesCertificates")]
        public abstract Task<ActionResult<System.Collections.Generic.IList<string>>> GetAuthoritiesCertificates(CancellationToken cancellationToken = default);

        /// <summary>
        /// Adds the specified certificate as a certificate authority.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/certificates/authorities", Name = "AddAuthorityCertificate")]
        public abstract Task<IActionResult> AddAuthorityCertificate(System.Collections.Generic.ICollection<Microsoft.AspNetCore.Http.IFormFile> body, CancellationToken cancellationToken = default);

        /// <summary>
        /// Removes the certificate from the certificate authorities.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpDelete]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/certificates/authorities/{certificateName}", Name = "RemoveAuthorityCertificate")]
        public abstract Task<IActionResult> RemoveAuthorityCertificate(string certificateName, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the Pep Authentication Settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/pep", Name = "GetPepSettings")]
        public abstract Task<ActionResult<PepSettings>> GetPepSettings(CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the Pep Authentication Settings.
        /// </summary>
        /// <exception cref="StatusCodeException">An unexpected error happened.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("v1/device/settings/pep", Name = "SetPepSettings")]
        public abstract Task<IActionResult> SetPepSettings([Microsoft.AspNetCore.Mvc.FromBody] PepSettings body, CancellationToken cancellationToken = default);

        protected SettingsControllerBase()
        {
        }
    }
}
