using System;

using System.Text.Json;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace AppService.Controllers
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalR.Attributes.SignalRPublicNameAttribute("status.stream")]
    public class AVStreamStatusBase : StreamStatusBase, System.IEquatable<AVStreamStatusBase>
    {

        [System.Text.Json.Serialization.JsonConstructor]
        public AVStreamStatusBase()
        {
        }

        public AVStreamStatusBase(int bitrateKbits, int index, bool? isEncrypted, bool isPresent, string sdpUrl, StreamSignalState state, StreamConnectionStatus? streamConnectionStatus, string streamLabel, StreamType streamType) : base(index, isEncrypted, sdpUrl, streamConnectionStatus, streamLabel, streamType)
        {
            IsPresent = isPresent;
            State = state;
            BitrateKbits = bitrateKbits;
        }

        [System.Text.Json.Serialization.JsonPropertyName("isPresent")]
        public bool IsPresent { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("state")]
        public StreamSignalState State { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("bitrateKbits")]
        public int BitrateKbits { get; init; }

        public override bool Equals(object other)
        {
            return Equals(other as AVStreamStatusBase);
        }
        public bool Equals(AVStreamStatusBase other)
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
                (State == other.State || State.Equals(other.State))
                    &&
                (BitrateKbits == other.BitrateKbits || BitrateKbits.Equals(other.BitrateKbits));

        }

        public override int GetHashCode()
        {
            return (StreamType, Index, State, BitrateKbits).GetHashCode();
        }

        public override string ToString()
        {
            return "{ " + $"{nameof(StreamType)} = {StreamType}, {nameof(Index)} = {Index}, {nameof(State)} = {State}" +
                $", {nameof(BitrateKbits)} = {BitrateKbits}" + " }";
        }
    }
}
