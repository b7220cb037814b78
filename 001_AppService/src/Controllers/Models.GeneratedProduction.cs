namespace AppService.Controllers
{
    using System = global::System;
    using System.Linq;
    using FrameworkExt;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class R5DiagnosticStreamingData : System.IEquatable<R5DiagnosticStreamingData>
    {
        [System.Text.Json.Serialization.JsonPropertyName("streamIndex")]
        [System.ComponentModel.DataAnnotations.Range(0, 10240)]
        public int StreamIndex { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("missingPacketMain")]
        [System.ComponentModel.DataAnnotations.Range(0, 4294967295)]
        public long MissingPacketMain { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("missingPacketSec")]
        [System.ComponentModel.DataAnnotations.Range(0, 4294967295)]
        public long MissingPacketSec { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("fecCorErr")]
        [System.ComponentModel.DataAnnotations.Range(0, 4294967295)]
        public long FecCorErr { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("replay")]
        [System.ComponentModel.DataAnnotations.Range(0, 4294967295)]
        public long Replay { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("skip")]
        [System.ComponentModel.DataAnnotations.Range(0, 4294967295)]
        public long Skip { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("frameErr")]
        [System.ComponentModel.DataAnnotations.Range(0, 4294967295)]
        public long FrameErr { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("firstPacketToNextFrame")]
        [System.ComponentModel.DataAnnotations.Range(0, 4294967295)]
        public long FirstPacketToNextFrame { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("firstPacketToLastPacket")]
        [System.ComponentModel.DataAnnotations.Range(0, 4294967295)]
        public long FirstPacketToLastPacket { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("firstPacketVsRedundancy")]
        [System.ComponentModel.DataAnnotations.Range(0, 4294967295)]
        public long FirstPacketVsRedundancy { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("firstPacketWdmaVsVout")]
        [System.ComponentModel.DataAnnotations.Range(0, 4294967295)]
        public long FirstPacketWdmaVsVout { get; init; }

        /// <example>true</example>
        [System.Text.Json.Serialization.JsonPropertyName("isFirstPacketOnPrimary")]
        public bool IsFirstPacketOnPrimary { get; init; } = true;

        [System.Text.Json.Serialization.JsonPropertyName("jitterValue")]
        [System.ComponentModel.DataAnnotations.Range(0, 4294967295)]
        public long JitterValue { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("isMacPacketDetected")]
        public bool IsMacPacketDetected { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("isUdpPacketDetected")]
        public bool IsUdpPacketDetected { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("isPTypePacketDetected")]
        public bool IsPTypePacketDetected { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("igmpQueryCounter0")]
        public int IgmpQueryCounter0 { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("igmpQueryCounter1")]
        public int IgmpQueryCounter1 { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("bitrateInInterface0")]
        [System.ComponentModel.DataAnnotations.Range(0, 10240)]
        public int BitrateInInterface0 { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("bitrateInInterface1")]
        [System.ComponentModel.DataAnnotations.Range(0, 10240)]
        public int BitrateInInterface1 { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("bitrateOutInterface0")]
        [System.ComponentModel.DataAnnotations.Range(0, 10240)]
        public int BitrateOutInterface0 { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("bitrateOutInterface1")]
        [System.ComponentModel.DataAnnotations.Range(0, 10240)]
        public int BitrateOutInterface1 { get; init; }


        [System.Text.Json.Serialization.JsonConstructor]
        public R5DiagnosticStreamingData()
        {
        }

        public R5DiagnosticStreamingData(int bitrateInInterface0, int bitrateInInterface1, int bitrateOutInterface0, int bitrateOutInterface1, long fecCorErr, long firstPacketToLastPacket, long firstPacketToNextFrame, long firstPacketVsRedundancy, long firstPacketWdmaVsVout, long frameErr, int igmpQueryCounter0, int igmpQueryCounter1, bool isFirstPacketOnPrimary, bool isMacPacketDetected, bool isPTypePacketDetected, bool isUdpPacketDetected, long jitterValue, long missingPacketMain, long missingPacketSec, long replay, long skip, int streamIndex)
        {
            StreamIndex = streamIndex;
            MissingPacketMain = missingPacketMain;
            MissingPacketSec = missingPacketSec;
            FecCorErr = fecCorErr;
            Replay = replay;
            Skip = skip;
            FrameErr = frameErr;
            FirstPacketToNextFrame = firstPacketToNextFrame;
            FirstPacketToLastPacket = firstPacketToLastPacket;
            FirstPacketVsRedundancy = firstPacketVsRedundancy;
            FirstPacketWdmaVsVout = firstPacketWdmaVsVout;
            IsFirstPacketOnPrimary = isFirstPacketOnPrimary;
            JitterValue = jitterValue;
            IsMacPacketDetected = isMacPacketDetected;
            IsUdpPacketDetected = isUdpPacketDetected;
            IsPTypePacketDetected = isPTypePacketDetected;
            IgmpQueryCounter0 = igmpQueryCounter0;
            IgmpQueryCounter1 = igmpQueryCounter1;
            BitrateInInterface0 = bitrateInInterface0;
            BitrateInInterface1 = bitrateInInterface1;
            BitrateOutInterface0 = bitrateOutInterface0;
            BitrateOutInterface1 = bitrateOutInterface1;
        }

        public override bool Equals(object other) {
            return Equals(other as R5DiagnosticStreamingData);
        }

        public bool Equals(R5DiagnosticStreamingData other) {
            if (other is null) {
                return false;
            }

            if (ReferenceEquals(other, this)) {
                return true;
            }

            return StreamIndex.Equals(other.StreamIndex) &&
                   MissingPacketMain.Equals(other.MissingPacketMain) &&
                   MissingPacketSec.Equals(other.MissingPacketSec) &&
                   FecCorErr.Equals(other.FecCorErr) &&
                   Replay.Equals(other.Replay) &&
                   Skip.Equals(other.Skip) &&
                   FrameErr.Equals(other.FrameErr) &&
                   FirstPacketToNextFrame.Equals(other.FirstPacketToNextFrame) &&
                   FirstPacketToLastPacket.Equals(other.FirstPacketToLastPacket) &&
                   FirstPacketVsRedundancy.Equals(other.FirstPacketVsRedundancy) &&
                   FirstPacketWdmaVsVout.Equals(other.FirstPacketWdmaVsVout) &&
                   IsFirstPacketOnPrimary.Equals(other.IsFirstPacketOnPrimary) &&
                   JitterValue.Equals(other.JitterValue) &&
                   IsMacPacketDetected.Equals(other.IsMacPacketDetected) &&
                   IsUdpPacketDetected.Equals(other.IsUdpPacketDetected) &&
                   IsPTypePacketDetected.Equals(other.IsPTypePacketDetected) &&
                   IgmpQueryCounter0.Equals(other.IgmpQueryCounter0) &&
                   IgmpQueryCounter1.Equals(other.IgmpQueryCounter1) &&
                   BitrateInInterface0.Equals(other.BitrateInInterface0) &&
                   BitrateInInterface1.Equals(other.BitrateInInterface1) &&
                   BitrateOutInterface0.Equals(other.BitrateOutInterface0) &&
                   BitrateOutInterface1.Equals(other.BitrateOutInterface1);
        }

        public override int GetHashCode() {
            return (MissingPacketMain, MissingPacketSec, FecCorErr, Replay, Skip, FirstPacketToNextFrame, FirstPacketToLastPacket, FirstPacketVsRedundancy, FirstPacketWdmaVsVout, IsFirstPacketOnPrimary, JitterValue, IsMacPacketDetected, IsUdpPacketDetected, IgmpQueryCounter0, IgmpQueryCounter1, BitrateInInterface0, BitrateInInterface1, BitrateOutInterface0, BitrateOutInterface1).GetHashCode();
        }

        public override string ToString()
        {
            return $"{{ {nameof(MissingPacketMain)} = {MissingPacketMain}, {nameof(MissingPacketSec)} = {MissingPacketSec}," +
                   $"{nameof(FecCorErr)} = {FecCorErr}, {nameof(Replay)} = {Replay}, {nameof(Skip)} = {Skip}, {nameof(FrameErr)} = {FrameErr}, {nameof(FirstPacketToNextFrame)} = {FirstPacketToNextFrame}" +
                   $", {nameof(FirstPacketToLastPacket)} = {FirstPacketToLastPacket}, {nameof(FirstPacketVsRedundancy)} = {FirstPacketVsRedundancy}, {nameof(FirstPacketWdmaVsVout)} = {FirstPacketWdmaVsVout}" +
                   $", {nameof(IsFirstPacketOnPrimary)} = {IsFirstPacketOnPrimary}, {nameof(JitterValue)} = {JitterValue}, {nameof(IsMacPacketDetected)} = {IsMacPacketDetected}" +
                   $", {nameof(IsUdpPacketDetected)} = {IsUdpPacketDetected}, {nameof(IgmpQueryCounter0)} = {IgmpQueryCounter0}, , {nameof(IgmpQueryCounter1)} = {IgmpQueryCounter1}" +
                   $", {nameof(BitrateInInterface0)} = {BitrateInInterface0}, {nameof(BitrateInInterface1)} = {BitrateInInterface1}, {nameof(BitrateOutInterface0)} = {BitrateOutInterface0}" +
                   $"{nameof(BitrateOutInterface1)} = {BitrateOutInterface1} }}";
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class R5DiagnosticControlSettings : System.IEquatable<R5DiagnosticControlSettings>
    {
        [System.Text.Json.Serialization.JsonPropertyName("diagStreamIndex")]
        [System.ComponentModel.DataAnnotations.Range(0, 16)]
        public int DiagStreamIndex { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("diagExpectedJitter")]
        [System.ComponentModel.DataAnnotations.Range(0, 581348)]
        public int DiagExpectedJitter { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("pushIgmpReports")]
        public bool PushIgmpReports { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("captureRejectedPackets")]
        public R5DiagnosticControlSettingsCaptureRejectedPackets CaptureRejectedPackets { get; init; }


        [System.Text.Json.Serialization.JsonConstructor]
        public R5DiagnosticControlSettings()
        {
        }

        public R5DiagnosticControlSettings(R5DiagnosticControlSettingsCaptureRejectedPackets captureRejectedPackets, int diagExpectedJitter, int diagStreamIndex, bool pushIgmpReports)
        {
            DiagStreamIndex = diagStreamIndex;
            DiagExpectedJitter = diagExpectedJitter;
            PushIgmpReports = pushIgmpReports;
            CaptureRejectedPackets = captureRejectedPackets;
        }
    
        public override bool Equals(object other) {
            return Equals(other as R5DiagnosticControlSettings);
        }

        public bool Equals(R5DiagnosticControlSettings other) {
            if (other is null) {
                return false;
            }

            if (ReferenceEquals(other, this)) {
                return true;
            }

            return other.DiagStreamIndex.Equals(DiagStreamIndex) &&
               other.DiagExpectedJitter.Equals(DiagExpectedJitter) &&
               other.PushIgmpReports.Equals(PushIgmpReports) &&
               other.CaptureRejectedPackets == CaptureRejectedPackets;
        }

        public override int GetHashCode() {
            return (DiagStreamIndex, DiagExpectedJitter, PushIgmpReports, CaptureRejectedPackets).GetHashCode();
        }

        public override string ToString()
        {
            return $"{{ {nameof(DiagStreamIndex)} = {DiagStreamIndex}, {nameof(DiagExpectedJitter)} = {DiagExpectedJitter}" +
                $",{nameof(PushIgmpReports)} = {PushIgmpReports}, {nameof(CaptureRejectedPackets)} = {CaptureRejectedPackets} }}";
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class OperationalModeValue
    {
        [System.Text.Json.Serialization.JsonPropertyName("mode")]
        public OperationalMode Mode { get; init; }

        [System.Text.Json.Serialization.JsonConstructor]
        public OperationalModeValue()
        {
        }

        public OperationalModeValue(OperationalMode mode)
        {
            Mode = mode;
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class CompleteIPv6Address
    {
        /// <example>2001:db8:3333:4444::5555</example>
        [System.Text.Json.Serialization.JsonPropertyName("address")]
        [System.ComponentModel.DataAnnotations.RegularExpression(@"^(([0-9A-Fa-f]{1,4}:){7}[0-9A-Fa-f]{1,4}|([0-9A-Fa-f]{1,4}:){1,6}:[0-9A-Fa-f]{1,4}|([0-9A-Fa-f]{1,4}:){1,5}(:[0-9A-Fa-f]{1,4}){1,2}|([0-9A-Fa-f]{1,4}:){1,4}(:[0-9A-Fa-f]{1,4}){1,3}|([0-9A-Fa-f]{1,4}:){1,3}(:[0-9A-Fa-f]{1,4}){1,4}|([0-9A-Fa-f]{1,4}:){1,2}(:[0-9A-Fa-f]{1,4}){1,5}|[0-9A-Fa-f]{1,4}:(:[0-9A-Fa-f]{1,4}){1,6}|:(:[0-9A-Fa-f]{1,4}){1,7})$")]
        public string Address { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("prefixLength")]
        [System.ComponentModel.DataAnnotations.Range(1, 128)]
        public System.Nullable<int> PrefixLength { get; init; }


        [System.Text.Json.Serialization.JsonConstructor]
        public CompleteIPv6Address()
        {
        }

        public CompleteIPv6Address(string address, System.Nullable<int> prefixLength)
        {
            Address = address;
            PrefixLength = prefixLength;
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class R5OtherSettings : System.IEquatable<R5OtherSettings>
    {
        private System.Collections.Generic.IDictionary<string, object> _additionalProperties;

        [System.Text.Json.Serialization.JsonPropertyName("isClientServerRole")]
        public bool IsClientServerRole { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("enableTestSignal")]
        public bool EnableTestSignal { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("testSignalMode")]
        public R5OtherSettingsTestSignalMode? TestSignalMode { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("enableWatchdog")]
        public bool EnableWatchdog { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("troubleshootingControl")]
        public double TroubleshootingControl { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("daisyChainingPosition")]
        public double DaisyChainingPosition { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("reserved")]
        public double? Reserved { get; init; }


        [System.Text.Json.Serialization.JsonConstructor]
        public R5OtherSettings()
        {
        }

        public R5OtherSettings(double daisyChainingPosition, bool enableTestSignal, bool enableWatchdog, bool isClientServerRole, double? reserved, R5OtherSettingsTestSignalMode? testSignalMode, double troubleshootingControl)
        {
            IsClientServerRole = isClientServerRole;
            EnableTestSignal = enableTestSignal;
            TestSignalMode = testSignalMode;
            EnableWatchdog = enableWatchdog;
            TroubleshootingControl = troubleshootingControl;
            DaisyChainingPosition = daisyChainingPosition;
            Reserved = reserved;
        }

        [System.Text.Json.Serialization.JsonExtensionData]
        public System.Collections.Generic.IDictionary<string, object> AdditionalProperties
        {
            get { return _additionalProperties ?? (_additionalProperties = new System.Collections.Generic.Dictionary<string, object>()); }
            set { _additionalProperties = value; }
        }

        public override bool Equals(object other) {
            return Equals(other as R5OtherSettings);
        }

        public bool Equals(R5OtherSettings other) {
            if (other is null) {
                return false;
            }

            if (ReferenceEquals(other, this)) {
                return true;
            }

            return IsClientServerRole.Equals(other.IsClientServerRole) &&
                   EnableTestSignal.Equals(other.EnableTestSignal) &&
                   TestSignalMode == other.TestSignalMode &&
                   EnableWatchdog.Equals(other.EnableWatchdog) &&
                   TroubleshootingControl == other.TroubleshootingControl &&
                   DaisyChainingPosition == other.DaisyChainingPosition &&
                   Reserved == other.Reserved;
        }

        public override int GetHashCode() {
            return (IsClientServerRole, EnableTestSignal, EnableWatchdog, TroubleshootingControl, DaisyChainingPosition, Reserved).GetHashCode();
        }

        public override string ToString()
        {
            return $"{{ {nameof(IsClientServerRole)} = {IsClientServerRole}, {nameof(EnableTestSignal)} = {EnableTestSignal}, {nameof(TestSignalMode)} = {TestSignalMode}" +
                $", {nameof(EnableWatchdog)} = {EnableWatchdog},{nameof(TroubleshootingControl)} = {TroubleshootingControl}" +
                $", {nameof(DaisyChainingPosition)} = {DaisyChainingPosition},{nameof(Reserved)} = {Reserved} }}";
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalR.Attributes.SignalRPublicName("settings.network.global")]
    public class NetworkSettings : System.IEquatable<NetworkSettings>
    {
        /// <example>localhost</example>
        [System.Text.Json.Serialization.JsonPropertyName("hostName")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string HostName { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("controlNetworkConnector")]
        public NetworkConnectorId ControlNetworkConnector { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("igmpControl")]
        public IgmpControl IgmpControl { get; init; }

        [System.Text.Json.Serialization.JsonConstructor]
        public NetworkSettings()
        {
        }

        public NetworkSettings(NetworkConnectorId controlNetworkConnector, string hostName, IgmpControl igmpControl)
        {
            HostName = hostName;
            ControlNetworkConnector = controlNetworkConnector;
            IgmpControl = igmpControl;
        }

        public override bool Equals(object other) {
            return Equals(other as NetworkSettings);
        }

        public bool Equals(NetworkSettings other) {
            if (other is null) {
                return false;
            }

            if (ReferenceEquals(other, this)) {
                return true;
            }

            return HostName == other.HostName &&
                   ControlNetworkConnector == other.ControlNetworkConnector &&
                   IgmpControl == other.IgmpControl;
        }

        public override int GetHashCode() {
            return (HostName, ControlNetworkConnector, IgmpControl).GetHashCode();
        }

        public override string ToString()
        {
            return $"{{ {nameof(HostName)} = {HostName ?? "(null)"}, {nameof(ControlNetworkConnector)} = {ControlNetworkConnector}, {nameof(IgmpControl)} = {IgmpControl} }}";
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class NetworkSettingsWithConnectorsAndInterfaceIds : System.IEquatable<NetworkSettingsWithConnectorsAndInterfaceIds>
    {
        [System.Text.Json.Serialization.JsonPropertyName("settings")]
        [System.ComponentModel.DataAnnotations.Required]
        public NetworkSettings Settings { get; init; } = new NetworkSettings();

        [System.Text.Json.Serialization.JsonPropertyName("connectors")]
        [System.ComponentModel.DataAnnotations.Required]
        public System.Collections.Generic.List<Connectors> Connectors { get; init; } = new System.Collections.Generic.List<Connectors>();


        [System.Text.Json.Serialization.JsonConstructor]
        public NetworkSettingsWithConnectorsAndInterfaceIds()
        {
        }

        public NetworkSettingsWithConnectorsAndInterfaceIds(System.Collections.Generic.List<Connectors> connectors, NetworkSettings settings)
        {
            Settings = settings;
            Connectors = connectors;
        }

        public override bool Equals(object other) {
            return Equals(other as NetworkSettingsWithConnectorsAndInterfaceIds);
        }

        public bool Equals(NetworkSettingsWithConnectorsAndInterfaceIds other) {
            if (other is null) {
                return false;
            }

            if (ReferenceEquals(other, this)) {
                return true;
            }

            return (Settings?.Equals(other.Settings) ?? other.Settings == null) &&
                   (Connectors != null && other.Connectors != null ? Connectors.ContentEqual(other.Connectors) : Connectors == other.Connectors);
        }

        public override int GetHashCode() {
            return Settings?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return $"{{ {nameof(Connectors)} = [{string.Join(',', Connectors)}], {nameof(Settings)} = {Settings} }}";
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalR.Attributes.SignalRPublicName("settings.network.interface")]
    public class NetworkInterfaceSettings : System.IEquatable<NetworkInterfaceSettings>
    {
        [System.Text.Json.Serialization.JsonPropertyName("name")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Name { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("connectorId")]
        public NetworkConnectorId ConnectorId { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("mtu")]
        [System.ComponentModel.DataAnnotations.Range(68, 2147483647)]
        public int? Mtu { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("searchDomains")]
        public System.Collections.Generic.List<string> SearchDomains { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("ipv4")]
        public IPv4Settings Ipv4 { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("ipv6")]
        public IPv6Settings Ipv6 { get; init; }


        [System.Text.Json.Serialization.JsonConstructor]
        public NetworkInterfaceSettings()
        {
        }

        public NetworkInterfaceSettings(NetworkConnectorId connectorId, IPv4Settings ipv4, IPv6Settings ipv6, int? mtu, string name, System.Collections.Generic.List<string> searchDomains)
        {
            Name = name;
            ConnectorId = connectorId;
            Mtu = mtu;
            SearchDomains = searchDomains;
            Ipv4 = ipv4;
            Ipv6 = ipv6;
        }

        public override bool Equals(object other) {
            return Equals(other as NetworkInterfaceSettings);
        }

        public bool Equals(NetworkInterfaceSettings other) {
            if (other is null) {
                return false;
            }

            if (ReferenceEquals(other, this)) {
                return true;
            }

            return Mtu.Equals(other.Mtu) &&
                   ConnectorId == other.ConnectorId &&
                   Name == other.Name &&
                   (Ipv4 is not null && other.Ipv4 is not null ? Ipv4.Equals(other.Ipv4) : Ipv4 == other.Ipv4) &&
                   (Ipv6 is not null && other.Ipv6 is not null ? Ipv6.Equals(other.Ipv6) : Ipv6 == other.Ipv6) &&
                   (SearchDomains != null && other.SearchDomains != null ? SearchDomains.ContentEqual(other.SearchDomains) : SearchDomains == other.SearchDomains);
        }

        public override int GetHashCode() {
            return (Mtu, ConnectorId, Name, Ipv4, Ipv6).GetHashCode();
        }

        public override string ToString()
        {
            return $"{{ {nameof(ConnectorId)} = {ConnectorId}, {nameof(Name)} = {Name}, {nameof(Mtu)} = {Mtu}, {nameof(Ipv4)} = {Ipv4}" +
                $", {nameof(Ipv6)} = {Ipv6}, {nameof(SearchDomains)} = [" +
                $"{string.Join(',', SearchDomains ?? Enumerable.Empty<string>())}] }}";
        }
    }
}  // namespace AppService.Controllers
