using System;

using System.Text.Json;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace AppService.Controllers
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalR.Attributes.SignalRPublicNameAttribute("status.base.stream")]
    public class StreamStatusBase : System.IEquatable<StreamStatusBase>
    {

        [System.Text.Json.Serialization.JsonConstructor]
        public StreamStatusBase()
        {
        }

        public StreamStatusBase(int index, bool? isEncrypted, string sdpUrl, StreamConnectionStatus? streamConnectionStatus, string streamLabel, StreamType streamType)
        {
            StreamType = streamType;
            Index = index;
            StreamLabel = streamLabel;
            SdpUrl = sdpUrl;
            IsEncrypted = isEncrypted;
            StreamConnectionStatus = streamConnectionStatus;
        }

        [System.Text.Json.Serialization.JsonPropertyName("streamType")]
        public StreamType StreamType { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("index")]
        [System.ComponentModel.DataAnnotations.Range(0, 2)]
        public int Index { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("streamLabel")]
        public string StreamLabel { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("sdpUrl")]
        public string SdpUrl { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("isEncrypted")]
        public bool? IsEncrypted { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("streamConnectionStatus")]
        public StreamConnectionStatus? StreamConnectionStatus { get; init; }

        public override bool Equals(object other)
        {
            return Equals(other as StreamStatusBase);
        }
        public bool Equals(StreamStatusBase other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(other, this))
                return true;

            return
                (StreamType == other.StreamType || StreamType.Equals(other.StreamType))
                    &&
                (Index == other.Index || Index.Equals(other.Index))
                    &&
                (StreamLabel == other.StreamLabel)
                    &&
                (SdpUrl == other.SdpUrl)
                    &&
                (IsEncrypted == other.IsEncrypted)
                    &&
                (StreamConnectionStatus == other.StreamConnectionStatus);

        }

        public override int GetHashCode()
        {
            return (StreamType, Index, StreamLabel, SdpUrl, IsEncrypted, StreamConnectionStatus).GetHashCode();
        }

        public override string ToString()
        {
            return "{ " + $"{nameof(StreamType)} = {StreamType}, {nameof(Index)} = {Index}, {nameof(StreamLabel)} = {StreamLabel}" +
                $"{nameof(SdpUrl)} = {SdpUrl}, {nameof(IsEncrypted)} = {IsEncrypted}, {nameof(StreamConnectionStatus)} = {StreamConnectionStatus}" + " }";
        }
    }
}
