/*
 * Declares the contracts through which the controllers read and change device state, one adapter
 * per area: audio, certificates, device identity and controls, R5 diagnostics, encryption,
 * hotkeys, licenses, network, NMOS, OSD, connections, sources, streaming, time, USB and video.
 * Every interface except IDiagnosticR5Getters derives from IPublicDataEventSource. Most adapters
 * follow the same pattern: read-only properties return current data, TryGet methods look up one
 * item by key, and Set, Add, Remove or Delete methods apply a change and return an
 * OperationOutcome, usually through a Task. Lookup keys are integer connector or stream indices,
 * strings such as names or source ids, or typed ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using InternalTypes.Device;
using InternalTypes.Streaming;
using SignalR.Events;
using AppService.Controllers.PublicDataAdapters.Network;
using LocalService.Controllers;

namespace AppService.Controllers
{
    /// <summary>
    /// Audio connectors keyed by integer id. ConnectorIdIsValid lets a caller check an id before a
    /// lookup. The TryGet methods use NotNullWhen(true), so nullable analysis treats the out value
    /// as non-null only when the call returns true.
    /// </summary>
    public interface IAudioAdapter : IPublicDataEventSource
    {
        Dictionary<int, AudioConnectorInfo> ConnectorInfos { get; }

        bool ConnectorIdIsValid(int connectorId);
        bool TryGetAudioConnectorInfo(int connector, [NotNullWhen(true)] out AudioConnectorInfo? info);
        /// <summary>
        /// Uses the same integer connector key as TryGetAudioConnectorInfo but yields an AudioInfo
        /// instead of connector details, so one connector can be queried two ways.
        /// </summary>
        bool TryGetPublicAudioInfo(int connector, [NotNullWhen(true)] out AudioInfo? audioInfo);
    }

    /// <summary>
    /// Certificate authorities and user certificates sit in separate dictionaries keyed by name,
    /// and the web server certificate is a single property. Every change is asynchronous and
    /// returns an OperationOutcome rather than throwing through this contract.
    /// </summary>
    public interface ICertificatesAdapter : IPublicDataEventSource
    {
        Dictionary<string, CertificateStatus> CertificateAuthorities { get; }
        CertificateStatus WebServerCertificate { get; }
        Dictionary<string, CertificateStatus> Certificates { get; }

        bool TryGetCertificate(string name, [NotNullWhen(true)] out CertificateStatus? infos);
        /// <summary>
        /// Returns the certificate content as a string, unlike the add methods, which take raw byte
        /// arrays.
        /// </summary>
        bool TryGetCertificateContent(string name, [NotNullWhen(true)] out string? content);
        /// <summary>
        /// The certificate and its private key are passed as separate byte arrays.
        /// AddCertificateAuthorityAsync, by contrast, takes no key.
        /// </summary>
        Task<OperationOutcome> AddUserCertificateAsync(string name, byte[] certificate, byte[] privatekey);
        Task<OperationOutcome> RemoveUserCertificateAsync(string name);
        Task<OperationOutcome> AddCertificateAuthorityAsync(string name, byte[] certificate);
        Task<OperationOutcome> RemoveCertificateAuthorityAsync(string name);
        /// <summary>
        /// Takes only a name, so the web server certificate is chosen by name instead of being
        /// uploaded as bytes.
        /// </summary>
        Task<OperationOutcome> SetWebserverCertificateAsync(string name);
    }

    /// <summary>
    /// Several values come as two properties of the same type, one named Settings and one named
    /// Status (operational mode, buttons, locate), so a value read back after a set may differ
    /// depending on which property is read. All changes go through the asynchronous Set methods,
    /// because the properties have no setters.
    /// </summary>
    public interface IDevicePublicDataAdapter : IPublicDataEventSource
    {
        OperationalMode OperationalModeSettings { get; }
        OperationalMode OperationalModeStatus { get; }
        DeviceIdentity DeviceIdentity { get; }
        HardwareButtons ButtonStatus { get; }
        HardwareButtons ButtonSettings { get; }
        LocateDevice IsLocateSettingEnabled { get; }
        LocateDevice IsLocateStatusEnabled { get; }
        DeviceTemperature DeviceTemperatureInCelsius { get; } // current temperature measurement
        /// <summary>
        /// Volume and mute are separate values: SetVolumeAsync changes Volume and MuteVolumeAsync
        /// changes MuteStatus, each on its own. This contract does not fix a range for the volume.
        /// </summary>
        int Volume { get; }
        bool MuteStatus { get; }

        bool IsRebootNeeded { get; }

        Task<OperationOutcome> SetOperationModeAsync(OperationalMode operationMode);
        Task<OperationOutcome> SetDeviceIdentityAsync(DeviceIdentity newIdentity);
        Task<OperationOutcome> SetVolumeAsync(int volume);
        Task<OperationOutcome> MuteVolumeAsync(bool status);
        /// <summary>
        /// Takes a ButtonLock value, while the two button properties expose HardwareButtons.
        /// </summary>
        Task<OperationOutcome> SetHardwareButtonsLockAsync(ButtonLock hardwareButtonsLock);
        Task<OperationOutcome> SetLocateDeviceEnabledAsync(bool enabled);
    }

    /// <summary>
    /// Read-only subset of the R5 diagnostics, kept apart so code that only reads can depend on it
    /// without the event source. All three properties are nullable, so callers must handle null.
    /// </summary>
    public interface IDiagnosticR5Getters
    {
        R5DiagnosticControlSettings? R5DiagnosticControlSettings { get; }
        R5DiagnosticStreamingData? R5DiagnosticData { get; }
        R5OtherSettings? R5OtherSettings { get; }
    }

    /// <summary>
    /// Adds asynchronous reads and writes on top of the nullable getters and the event source.
    /// </summary>
    public interface IDiagnosticsR5Adapter : IDiagnosticR5Getters, IPublicDataEventSource
    {
        Task<R5Status> GetDiagnosticR5StatusAsync();
        /// <summary>
        /// Unlike the nullable R5DiagnosticData property, this returns a non-nullable
        /// R5DiagnosticStreamingData through a Task.
        /// </summary>
        Task<R5DiagnosticStreamingData> GetR5DiagnosticStreamingDataAsync();
        Task<OperationOutcome> SetR5DiagnosticControlSettingsAsync(R5DiagnosticControlSettings diagnosticControlSettings);
        Task<OperationOutcome> SetDiagnosticOtherSettingsAsync(R5OtherSettings otherSettings);
    }

    /// <summary>
    /// The only change method here, Configure, is synchronous and returns its OperationOutcome
    /// directly. PepSettings is nullable.
    /// </summary>
    public interface IEncryptionAdapter : IPublicDataEventSource
    {
        PepSettings? PepSettings { get; }
        OperationOutcome Configure(PepSettings pepSettings);
    }

    /// <summary>
    /// The OSD hotkey has both a default and a current value. Per-source hotkeys are keyed by
    /// string source id and can be replaced as a whole, cleared, updated one at a time or removed
    /// one at a time.
    /// </summary>
    public interface IHotkeysDataAdapter : IPublicDataEventSource
    {
        HotkeysCombination DefaultOsdHotkey { get; }
        HotkeysCombination OsdHotkey { get; }
        /// <summary>
        /// Uses the HotkeysCombinations collection type, the same type SetAllSourcesHotkeysAsync
        /// takes.
        /// </summary>
        HotkeysCombinations AllSourceIdHotkeys { get; }

        bool TryGetSourceIdHotkey(string sourceId, [NotNullWhen(true)] out HotkeysCombination? hotkey);

        Task<OperationOutcome> SetOsdHotkeyAsync(HotkeysCombination osdHotkey);
        Task<OperationOutcome> SetAllSourcesHotkeysAsync(HotkeysCombinations sourcesHotkeys);
        Task<OperationOutcome> ClearAllSourcesHotkeysAsync();
        Task<OperationOutcome> UpdateSourceHotkeyAsync(string sourceId, HotkeysCombination hotkey);
        Task<OperationOutcome> RemoveSourceHotkeyAsync(string sourceId);
    }

    /// <summary>
    /// Codec is exposed as a settings and a status value. InstalledLicenses is a plain list of
    /// strings.
    /// </summary>
    public interface ILicensesAdapter : IPublicDataEventSource
    {
        Codec CodecSettings { get; }
        Codec CodecStatus { get; }
        List<string> InstalledLicenses { get; }

        /// <summary>
        /// Takes no arguments and returns only an outcome.
        /// </summary>
        Task<OperationOutcome> UpdateLicensesList();
        Task<OperationOutcome> SetCodecSettings(Codec newCodec);
    }

    /// <summary>
    /// LLMNR and mDNS each have their own settings property, but both use the same
    /// NetworkDiscoverySettings type.
    /// </summary>
    public interface INetworkDiscoverySettingsAdapter : IPublicDataEventSource
    {
        NetworkDiscoverySettings LlmnrDiscoverySettings { get; }
        NetworkDiscoverySettings MdnsDiscoverySettings { get; }

        List<NetworkDiscoveryMethod> ValidDiscoveryMethods { get; }

        /// <summary>
        /// used for uniform client discovery both llmnr and mdns.
        /// </summary>
        /// <param name="method">passed method only for swagger doc</param>
        List<NetworkDiscoveryMode> AccessibleClientDiscModes(NetworkDiscoveryMethod method);

        /// <summary>
        /// One update method serves both discovery methods, and discoMethod selects which one the
        /// new settings apply to.
        /// </summary>
        Task<OperationOutcome> UpdateClientSettingsAsync(NetworkDiscoverySettings newSettings, NetworkDiscoveryMethod discoMethod);
    }

    /// <summary>
    /// Settings are exposed as a whole (PublicNetworkSettings) and per interface, with interfaces
    /// addressed by their public name.
    /// </summary>
    public interface INetworkSettingsAdapter : IPublicDataEventSource
    {
        NetworkSettings PublicNetworkSettings { get; }

        List<NetworkInterfaceSettings> AllPublicNetworkInterfaceSettings { get; }

        /// <summary>
        /// Try to get one NetworkInterfaceSettings from its public interface name.
        /// </summary>
        /// <param name="publicInterfaceName"> Public interface name, for example "net0".</param>
        /// <param name="interfaceSettings"> null if no interface found</param>
        /// <returns> true if a corresponding public NetworkInterfaceSetting was found. </returns>
        bool TryGetPublicNetworkInterfaceSettings(string publicInterfaceName, [NotNullWhen(true)] out NetworkInterfaceSettings? interfaceSettings);

        /// <summary>
        /// The interface is named by a separate string argument, not only inside netParams.
        /// </summary>
        Task<OperationOutcome> SetNetworkInterfaceSettingsAsync(NetworkInterfaceSettings netParams, string interfaceName);
        /// <summary>
        /// Returns an outcome for each GlobalNetworkSettingId instead of a single one, so each
        /// global setting in the update can succeed or fail on its own.
        /// </summary>
        Task<IDictionary<GlobalNetworkSettingId, OperationOutcome>> SetGlobalNetworkSettingsAsync(NetworkSettings completeNetworkSettings);
    }

    /// <summary>
    /// Status is given per network connector, where each entry also carries interface ids, and per
    /// interface. It can be looked up by NetworkConnectorId or by public interface name.
    /// </summary>
    public interface INetworkStatusAdapter : IPublicDataEventSource
    {
        NetworkStatus PublicNetworkStatus { get; }
        List<NetworkConnectorStatusWithInterfaceIds> AllPublicNetworkConnectorIdStatus { get; }

        List<NetworkInterfaceStatus> AllPublicNetworkInterfaceStatus { get; }

        /// <summary>
        /// Get one NetworkConnectorStatus from its public network connector.
        /// The public network connector is defined by the network ports connected to one switch.
        /// The NetworkConnectorStatus associated to a network connector ID contains the configuration state and status of the connections.
        /// </summary>
        /// <param name="networkConnectorId"> The ID of the public network connector.</param>
        /// <param name="connectorStatus"> null if no network connector ID are provided or no connector was found.</param>
        /// <returns> true if a corresponding public network connector was found. False otherwise</returns>
        bool TryGetPublicNetworkConnectorIdStatus(NetworkConnectorId networkConnectorId, [NotNullWhen(true)] out NetworkConnectorStatusWithInterfaceIds? connectorStatus);

        /// <summary>
        /// Try to get one NetworkInterfaceStatus from its public interface name.
        /// </summary>
        /// <param name="interfaceName"> Public interface name, for example "net0".</param>
        /// <param name="interfaceStatus"> null if no interface found</param>
        /// <returns> true if a corresponding public NetworkInterfaceSetting was found. </returns>
        bool TryGetPublicNetworkInterfaceStatus(string interfaceName, [NotNullWhen(true)] out NetworkInterfaceStatus? interfaceStatus);

        /// <summary>
        /// Get the NetworkInterfaceStatus from its control connection id (net0 or net1).
        /// </summary>
        /// <param name="networkConnectorId"> Connection id that define the connection type of the networkConnectorId : connection0 for CONTROL,</param>
        /// <returns> The interface status corresponding to the networkConnectorId</returns>
        NetworkInterfaceStatus GetControlInterfaceStatusOfConnectionId(NetworkConnectorId networkConnectorId);
    }

    /// <summary>
    /// Global NMOS settings and status, with one asynchronous setter that replaces the settings.
    /// </summary>
    public interface INmosPublicDataAdapter : IPublicDataEventSource
    {
        NmosSettings GlobalSettings { get; }
        NmosStatus GlobalStatus { get; }

        Task<OperationOutcome> SetNmosSettingsAsync(NmosSettings newSettings);
    }

    /// <summary>
    /// OSD visibility is changed only through the show and hide methods. The message box settings
    /// and the message each have their own set and clear pair.
    /// </summary>
    public interface IOSDDataAdapter : IPublicDataEventSource
    {
        bool IsOSDVisible { get; }
        OverlayMessageBoxSettings OverlayMessageBoxSettings { get; }
        OverlayMessage OverlayMessage { get; }

        Task<OperationOutcome> ShowOSDAsync();
        Task<OperationOutcome> HideOSDAsync();
        Task<OperationOutcome> SetOverlayMessageBoxSettingsAsync(OverlayMessageBoxSettings overlayMessageBoxSettings);
        Task<OperationOutcome> ClearOverlayMessageBoxSettingsAsync();
        Task<OperationOutcome> SetOverlayMessageAsync(OverlayMessage overlayMessage);
        Task<OperationOutcome> ClearOverlayMessageAsync();
    }

    /// <summary>
    /// Connection settings can be replaced or deleted. DeleteConnectionSettingsAsync takes no
    /// arguments, so it acts on the single settings object exposed by ConnectionSettings.
    /// </summary>
    public interface IReceiverConnectionAdapter : IPublicDataEventSource
    {
        ConnectionSettings ConnectionSettings { get; }
        /// <summary>
        /// Has the same name and type as ITransmitterConnectionAdapter.AllConnectedDevices.
        /// </summary>
        List<ConnectedDevice> AllConnectedDevices { get; }

        Task<OperationOutcome> SetConnectionSettingsAsync(ConnectionSettings newSettings);

        Task<OperationOutcome> DeleteConnectionSettingsAsync();
    }

    /// <summary>
    /// Read-only source information keyed by string source id. There are no change methods here,
    /// unlike ISourceSettingsAdapter.
    /// </summary>
    public interface ISourceInfoAdapter : IPublicDataEventSource
    {
        Dictionary<string, SourceInfo> AllSourceInfos { get; }

        bool TryGetSourceInfo(string sourceId, [NotNullWhen(true)] out SourceInfo? sourceInfo);
    }

    /// <summary>
    /// Per-source settings keyed by string source id, plus one default. All changes are synchronous
    /// and return an OperationOutcome.
    /// </summary>
    public interface ISourceSettingsAdapter : IPublicDataEventSource
    {
        SourceSettings DefaultSettings { get; }
        Dictionary<string, SourceSettings> AllSourceSettings { get; }

        bool TryGetSourceSettings(string sourceId, [NotNullWhen(true)] out SourceSettings? settings);
        /// <summary>
        /// Takes a whole dictionary of settings by source id, while Add and Remove work on one
        /// entry at a time.
        /// </summary>
        OperationOutcome Set(IDictionary<string, SourceSettings> settingsBySourceId);
        OperationOutcome Add(string sourceId, SourceSettings settings);
        OperationOutcome Remove(string sourceId);
        OperationOutcome SetDefault(SourceSettings settings);
    }

    /// <summary>
    /// Routing and sharing settings are keyed by the pair (StreamType, index), so the same index
    /// can occur once for each stream type. Video bandwidth is keyed by index alone, since it only
    /// concerns video. The three id arrays list the valid indices for video, audio and USB streams.
    /// </summary>
    public interface IStreamingAdapter : IPublicDataEventSource
    {
        Dictionary<int, VideoBandwidthSettings> AllVideoStreamBandwidthSettings { get; }
        Dictionary<(StreamType, int), RoutingSettings> AllStreamRoutingSettings { get; }
        Dictionary<(StreamType, int), StreamSharingSettings> AllStreamSharingSettings { get; }
        List<StreamType> AllStreamTypes { get; }
        List<VideoBandwidthLevel> AvailableVideoBandwidthLevels { get; }
        BitrateBounds BitrateBounds { get; }
        int[] VideoStreamIds { get; }
        int[] AudioStreamIndices { get; }
        int[] UsbStreamIds { get; }
        AudioStreamInputSourceSettings AudioStreamInputSourceSettings { get; }
        EnableSetting StreamRedundancyEnableSetting { get; }

        bool TryGetRoutingSettings(StreamType type, int streamIndex, [NotNullWhen(true)] out RoutingSettings? routingSettings);
        bool TryGetVideoBandwidthSettings(int streamIndex, [NotNullWhen(true)] out VideoBandwidthSettings? videoBandwidthSettings);
        Task<OperationOutcome> SetStreamRoutingSettingsAsync(StreamType type, int streamIndex, RoutingSettings newSettings);
        Task<OperationOutcome> SetVideoStreamBandwidthSettingsAsync(int streamIndex, VideoBandwidthSettings videoBandwidthSettings);
        /// <summary>
        /// Returns nothing and writes two bitrates through out parameters, one for HD and one for
        /// UHD, for the given bandwidth level.
        /// </summary>
        void FindLevelTargetBitrate(VideoBandwidthLevel level, out int hdBitrate, out int uhdBitrate);
        /// <summary>
        /// Returns the status as AVStreamStatusBase, so the caller gets the base type for both
        /// audio and video streams. USB stream status has its own method.
        /// </summary>
        bool TryGetAVStreamStatus(StreamType type, int streamIndex, [NotNullWhen(true)] out AVStreamStatusBase? streamStatus);
        bool TryGetUsbStreamStatus(int streamIndex, [NotNullWhen(true)] out UsbStreamStatus? streamStatus);
        Task<OperationOutcome> SetAudioStreamInputSource(AudioStreamInputSourceSettings audioStreamSource);
        /// <summary>
        /// Unlike the other lookups here, it reports the result as an OperationOutcome instead of a
        /// bool, and its out parameter carries no nullability attribute, so callers check the
        /// outcome before using the value.
        /// </summary>
        OperationOutcome TryGetStreamSharingSettings(StreamType type, int streamIndex, out StreamSharingSettings streamStatus);
        Task<OperationOutcome> SetStreamSharingSettingsAsync(StreamType type, int streamIndex, StreamSharingSettings newSettings);
        Task<OperationOutcome> SetStreamRedundancy(EnableSetting enable);
    }

    /// <summary>
    /// All four properties are nullable, so time and PTP data may be missing when read.
    /// </summary>
    public interface ITimeSettingsAdapter : IPublicDataEventSource
    {
        TimeSettings? TimeSettings { get; }
        TimeKeepingStatus? TimeStatus { get; }
        PtpGlobalSettings? PtpSettings { get; }
        PtpStatus? PtpStatus { get; }

        /// <summary>
        /// Takes the NTP changes together with a DateTime. SetDeviceTime takes only a DateTime.
        /// </summary>
        Task<OperationOutcome> SetNtpSettings(TimeSettingsChanges deviceTimeSettings, DateTime dateTime);
        Task<OperationOutcome> SetDeviceTime(DateTime dateTime);
        Task<OperationOutcome> SetPtpSettings(PtpGlobalSettings ptpSettings);
    }

    /// <summary>
    /// Exposes connection sharing settings with one asynchronous setter, plus the list of connected
    /// devices.
    /// </summary>
    public interface ITransmitterConnectionAdapter : IPublicDataEventSource
    {
        ConnectionSharingSettings ConnectionSharingSettings { get; }
        List<ConnectedDevice> AllConnectedDevices { get; }

        Task<OperationOutcome> SetConnectionSharingSettingsAsync(ConnectionSharingSettings newSettings);
    }

    /// <summary>
    /// USB rules are kept twice, defaults and current, both keyed by UsbFamilyId. Per-device status
    /// and override settings are keyed by a string device id. All rule changes are synchronous.
    /// </summary>
    public interface IUsbReceiverDataAdapter : IPublicDataEventSource
    {
        Dictionary<UsbFamilyId, UsbRuleWithFamilyId> AllDefaultUsbRulesById { get; } // USB rules, for each supportedusb familyId
        Dictionary<UsbFamilyId, UsbRuleWithFamilyId> AllCurrentUsbRulesById { get; } // USB rules, for each supportedusb familyId
        /// <summary>
        /// Device status and device settings share the same kind of string key, but they are
        /// separate dictionaries.
        /// </summary>
        Dictionary<string, UsbDeviceStatus> AllUsbDeviceStatusById { get; }
        Dictionary<string, UsbDeviceSettings> AllUsbDeviceSettingsById { get; }

        bool TryGetDefaultUsbRule(UsbFamilyId id, [NotNullWhen(true)] out UsbRuleWithFamilyId? defaultUsbRule);
        bool TryGetCurrentUsbRule(UsbFamilyId id, [NotNullWhen(true)] out UsbRuleWithFamilyId? currentUsbRule);
        bool TryGetUsbDeviceStatus(string id, [NotNullWhen(true)] out UsbDeviceStatus? usbDeviceStatus);
        bool TryGetUsbDeviceSettings(string id, [NotNullWhen(true)] out UsbDeviceSettings? usbDeviceSettings);

        /// <summary>
        /// Set new USB rules for family Id. Overrides all UsbRules for that familyId.
        /// </summary>
        /// <param name="familyId"></param>
        /// <param name="rule"></param>
        OperationOutcome SetUsbFamilyRule(UsbFamilyId familyId, UsbRule rule);

        /// <summary>
        /// sets Usb device settings with validity checks 
        /// </summary>
        OperationOutcome SetUsbOverrideRule(string usbId, UsbDeviceSettings settings);


        /// <summary>
        /// Takes the same string device id that SetUsbOverrideRule uses to add an override.
        /// </summary>
        OperationOutcome DeleteUsbOverrideRule(string usbId);
    }

    /// <summary>
    /// Host HID is exposed as a setting (EnableSetting) and a status (ActiveStatus), with a
    /// synchronous setter for the setting only.
    /// </summary>
    public interface IUsbTransmitterDataAdapter : IPublicDataEventSource
    {
        EnableSetting HostHidEnableSettings { get; }
        ActiveStatus UsbHostHidStatus { get; }

        OperationOutcome SetHostHidEnableSettings(EnableSetting newSettings);
    }

    /// <summary>
    /// Video connectors are keyed by integer id, with info, status, EDID and pass-through lookups
    /// for each. MaximumNumberOfDisplays and IsPassThroughEnabled are single device-wide values.
    /// </summary>
    public interface IVideoAdapter : IPublicDataEventSource
    {
        int MaximumNumberOfDisplays { get; }

        Dictionary<int, VideoConnectorInfo> ConnectorInfos { get; }
        VideoInfo VideoSignalInfo { get; }
        Dictionary<int, VideoConnectorStatus> ConnectorStatus { get; }

        bool IsPassThroughEnabled { get; }

        bool TryGetVideoConnectorInfo(int connector, [NotNullWhen(true)] out VideoConnectorInfo? info);
        bool TryGetVideoConnectorStatus(int connector, [NotNullWhen(true)] out VideoConnectorStatus? info);
        bool TryGetEdidStatus(int connector, [NotNullWhen(true)] out EdidStatus? edidStatus);
        /// <summary>
        /// The out value is a nullable (name, data) tuple. When the method returns true it has a
        /// value, so callers read it through .Value. TryGetEdidOverride works the same way.
        /// </summary>
        bool TryGetEdidDefault(int connector, [NotNullWhen(true)] out (string name, byte[] data)? edid);
        bool TryGetEdidOverride(int connector, [NotNullWhen(true)] out (string name, byte[] data)? edid);
        bool ConnectorIdIsValid(int connectorId);

        /// <summary>
        /// Takes only the EDID bytes, with no name, even though the getters return a name alongside
        /// the data.
        /// </summary>
        Task<OperationOutcome> SetEdidOverride(int connector, byte[] edid);
        Task<OperationOutcome> DeleteEdidOverride(int connector);
        /// <summary>
        /// Pass-through can be queried per connector through this method, while
        /// IsPassThroughEnabled is a single flag without a connector.
        /// </summary>
        bool TryGetVideoPassThroughSettings(int connector, [NotNullWhen(true)] out EnableSetting? enableSettings);
        Task<OperationOutcome> SetVideoPassThroughSettings(int connector, EnableSetting enable);
        bool TryGetVideoPassThroughStatus(int connector, [NotNullWhen(true)] out VideoPassThroughStatusValue? status);
    }
}
