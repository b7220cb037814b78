using System;

using System.Text.Json;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace AppService.Controllers
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class StreamConnectionBase : System.IEquatable<StreamConnectionBase>
    {

        [System.Text.Json.Serialization.JsonConstructor]
        public StreamConnectionBase()
        {
        }

        public StreamConnectionBase(int index, StreamConnectionStatus streamConnectionStatus, StreamType streamType)
        {
            StreamType = streamType;
            Index = index;
            StreamConnectionStatus = streamConnectionStatus;
        }

        [System.Text.Json.Serialization.JsonPropertyName("streamType")]
        public StreamType StreamType { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("index")]
        [System.ComponentModel.DataAnnotations.Range(0, 2)]
        public int Index { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("streamConnectionStatus")]
        public StreamConnectionStatus StreamConnectionStatus { get; init; }

        public override bool Equals(object other)
        {
            return Equals(other as StreamConnectionBase);
        }
        public bool Equals(StreamConnectionBase other)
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
                (StreamConnectionStatus == other.StreamConnectionStatus || StreamConnectionStatus.Equals(other.StreamConnectionStatus));

        }

        public override int GetHashCode()
        {
            return (StreamType, Index, StreamConnectionStatus).GetHashCode();
        }

        public override string ToString()
        {
            return "{ " + $"{nameof(StreamType)} = {StreamType}, {nameof(Index)} = {Index}, " +
                $" {nameof(StreamConnectionStatus)} = {StreamConnectionStatus}" + " }";
        }
    }
}
