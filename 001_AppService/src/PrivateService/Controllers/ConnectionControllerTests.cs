using System;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace PrivateService.Controllers
{
    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ConnectionContract : IEquatable<ConnectionContract>
    {
        public override bool Equals(object other) => Equals(other as ConnectionContract);

        public bool Equals(ConnectionContract other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
            return KeepAliveToken == other.KeepAliveToken;
        }

        public override int GetHashCode() => KeepAliveToken.GetHashCode();

        public override string ToString() => $"{{ {nameof(KeepAliveToken)} = {KeepAliveToken} }}";

        [JsonConstructor]
        public ConnectionContract()
        {
        }

        public ConnectionContract(string keepAliveToken)
        {
            KeepAliveToken = keepAliveToken;
        }

        [JsonPropertyName("keepAliveToken")]
        [Required(AllowEmptyStrings = true)]
        public string KeepAliveToken { get; init; }
    }


    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ConnectionGrant : IEquatable<ConnectionGrant>
    {
        public override bool Equals(object other) => Equals(other as ConnectionGrant);

        public bool Equals(ConnectionGrant other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
            return ConnectionToken == other.ConnectionToken
                && KeepAliveToken == other.KeepAliveToken
                && HeartbeatInterval == other.HeartbeatInterval
                && ExpectUnicastAudioStream == other.ExpectUnicastAudioStream
                && ExpectUnicastVideoStream == other.ExpectUnicastVideoStream
                && Equals(VideoStreamDetails, other.VideoStreamDetails)
                && Equals(AllAudioStreamDetails, other.AllAudioStreamDetails)
                && IsUsbAllowed == other.IsUsbAllowed;
        }

        public override int GetHashCode() =>
            (ConnectionToken, KeepAliveToken, HeartbeatInterval, ExpectUnicastAudioStream, ExpectUnicastVideoStream,
                VideoStreamDetails, AllAudioStreamDetails, IsUsbAllowed).GetHashCode();

        public override string ToString() =>
            $"{{ {nameof(ConnectionToken)} = {ConnectionToken}," +
            $" {nameof(KeepAliveToken)} = {KeepAliveToken}," +
            $" {nameof(HeartbeatInterval)} = {HeartbeatInterval}," +
            $" {nameof(ExpectUnicastAudioStream)} = {ExpectUnicastAudioStream}," +
            $" {nameof(ExpectUnicastVideoStream)} = {ExpectUnicastVideoStream}," +
            $" {nameof(VideoStreamDetails)} = {VideoStreamDetails}," +
            $" {nameof(AllAudioStreamDetails)} = {AllAudioStreamDetails}," +
            $" {nameof(IsUsbAllowed)} = {IsUsbAllowed}," +
            " }";

        [JsonPropertyName("videoStreamDetails")]
        [Required]
        public VideoStreamDetails VideoStreamDetails { get; init; } = new VideoStreamDetails();

        [JsonPropertyName("allAudioStreamDetails")]
        [Required]
        public AllAudioStreamDetails AllAudioStreamDetails { get; init; } = new AllAudioStreamDetails();

        [JsonConstructor]
        public ConnectionGrant()
        {
        }

        public ConnectionGrant(AllAudioStreamDetails allAudioStreamDetails, string connectionToken, bool expectUnicastAudioStream,
            bool expectUnicastVideoStream, int heartbeatInterval, bool isUsbAllowed, string keepAliveToken, VideoStreamDetails videoStreamDetails)
        {
            ConnectionToken = connectionToken;
            KeepAliveToken = keepAliveToken;
            HeartbeatInterval = heartbeatInterval;
            ExpectUnicastAudioStream = expectUnicastAudioStream;
            ExpectUnicastVideoStream = expectUnicastVideoStream;
            VideoStreamDetails = videoStreamDetails;
            AllAudioStreamDetails = allAudioStreamDetails;
            IsUsbAllowed = isUsbAllowed;
        }

        [JsonPropertyName("connectionToken")]
        [Required(AllowEmptyStrings = true)]
        public string ConnectionToken { get; init; }

        [JsonPropertyName("keepAliveToken")]
        [Required(AllowEmptyStrings = true)]
        public string KeepAliveToken { get; init; }

        [JsonPropertyName("heartbeatInterval")]
        [Range(1, 30)]
        public int HeartbeatInterval { get; init; }

        [JsonPropertyName("expectUnicastAudioStream")]
        public bool ExpectUnicastAudioStream { get; init; }

        [JsonPropertyName("expectUnicastVideoStream")]
        public bool ExpectUnicastVideoStream { get; init; }

        [JsonPropertyName("isUsbAllowed")]
        public bool IsUsbAllowed { get; init; }
    }


    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ConnectionKeepAliveStatus : IEquatable<ConnectionKeepAliveStatus>
    {
        public override bool Equals(object other) => Equals(other as ConnectionKeepAliveStatus);

        public bool Equals(ConnectionKeepAliveStatus other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
            return IsAlive == other.IsAlive;
        }

        public override int GetHashCode() => IsAlive.GetHashCode();

        public override string ToString() => $"{{ {nameof(IsAlive)} = {IsAlive} }}";

        [JsonConstructor]
        public ConnectionKeepAliveStatus()
        {
        }

        public ConnectionKeepAliveStatus(bool isAlive)
        {
            IsAlive = isAlive;
        }

        [JsonPropertyName("isAlive")]
        public bool IsAlive { get; init; }
    }


    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ConnectionRequest : IEquatable<ConnectionRequest>
    {
        public override bool Equals(object other) => Equals(other as ConnectionRequest);

        public bool Equals(ConnectionRequest other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
            return UnicastDestinationAddress == other.UnicastDestinationAddress
                && UnicastDestinationVideoPort == other.UnicastDestinationVideoPort
                && UnicastDestinationAudioPort == other.UnicastDestinationAudioPort
                && UnicastRedundancyDestinationAddress == other.UnicastRedundancyDestinationAddress
                && UnicastRedundancyDestinationVideoPort == other.UnicastRedundancyDestinationVideoPort
                && UnicastRedundancyDestinationAudioPort == other.UnicastRedundancyDestinationAudioPort
                && Equals(UsbConnectionData, other.UsbConnectionData);
        }

        public override int GetHashCode() =>
            (UnicastDestinationAddress, UnicastDestinationVideoPort, UnicastDestinationAudioPort, UsbConnectionData).GetHashCode();

        public override string ToString() =>
            $"{{ {nameof(UnicastDestinationAddress)} = {UnicastDestinationAddress}, " +
            $"{nameof(UnicastDestinationAudioPort)} = {UnicastDestinationAudioPort}, " +
            $"{nameof(UnicastDestinationVideoPort)} = {UnicastDestinationVideoPort}, " +
            $"{nameof(UsbConnectionData)} = {UsbConnectionData} }}";

        [JsonPropertyName("usbConnectionData")]
        [Required]
        public UsbConnectionData UsbConnectionData { get; init; } = new UsbConnectionData();

        [JsonConstructor]
        public ConnectionRequest()
        {
        }

        public ConnectionRequest(string unicastDestinationAddress, int unicastDestinationAudioPort, int unicastDestinationVideoPort,
            string unicastRedundancyDestinationAddress, int unicastRedundancyDestinationAudioPort, int unicastRedundancyDestinationVideoPort,
            UsbConnectionData usbConnectionData)
        {
            UnicastDestinationAddress = unicastDestinationAddress;
            UnicastDestinationVideoPort = unicastDestinationVideoPort;
            UnicastDestinationAudioPort = unicastDestinationAudioPort;
            UnicastRedundancyDestinationAddress = unicastRedundancyDestinationAddress;
            UnicastRedundancyDestinationVideoPort = unicastRedundancyDestinationVideoPort;
            UnicastRedundancyDestinationAudioPort = unicastRedundancyDestinationAudioPort;
            UsbConnectionData = usbConnectionData;
        }

        [JsonPropertyName("unicastDestinationAddress")]
        [Required(AllowEmptyStrings = true)]
        public string UnicastDestinationAddress { get; init; }

        [JsonPropertyName("unicastDestinationVideoPort")]
        [Range(0, 65535)]
        public int UnicastDestinationVideoPort { get; init; }

        [JsonPropertyName("unicastDestinationAudioPort")]
        [Range(0, 65535)]
        public int UnicastDestinationAudioPort { get; init; }

        [JsonPropertyName("unicastRedundancyDestinationAddress")]
        [Required(AllowEmptyStrings = true)]
        public string UnicastRedundancyDestinationAddress { get; init; }

        [JsonPropertyName("unicastRedundancyDestinationVideoPort")]
        [Range(0, 65535)]
        public int UnicastRedundancyDestinationVideoPort { get; init; }

        [JsonPropertyName("unicastRedundancyDestinationAudioPort")]
        [Range(0, 65535)]
        public int UnicastRedundancyDestinationAudioPort { get; init; }
    }


    [GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class UsbConnectionData : IEquatable<UsbConnectionData>
    {
        public override bool Equals(object other) => Equals(other as UsbConnectionData);

        public bool Equals(UsbConnectionData other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(other, this))
                return true;
            return ReceiverId == other.ReceiverId
                && ReceiverUsbAddress == other.ReceiverUsbAddress
                && Equals(EncryptionData, other.EncryptionData);
        }

        public override int GetHashCode() => (ReceiverId, ReceiverUsbAddress).GetHashCode();

        public override string ToString() =>
            $"{{ {nameof(ReceiverId)} = {ReceiverId}, {nameof(ReceiverUsbAddress)} = {ReceiverUsbAddress} }}";

        [JsonPropertyName("encryptionData")]
        [Required]
        public UsbEncryptionData EncryptionData { get; init; } = new UsbEncryptionData();

        [JsonConstructor]
        public UsbConnectionData()
        {
        }

        public UsbConnectionData(UsbEncryptionData encryptionData, string receiverId, string receiverUsbAddress)
        {
            ReceiverId = receiverId;
            ReceiverUsbAddress = receiverUsbAddress;
            EncryptionData = encryptionData;
        }

        [JsonPropertyName("receiverId")]
        [Required(AllowEmptyStrings = true)]
        public string ReceiverId { get; init; }

        [JsonPropertyName("receiverUsbAddress")]
        [Required(AllowEmptyStrings = true)]
        public string ReceiverUsbAddress { get; init; }
    }
}
