using System;

using System.Text.Json;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace AppService.Controllers
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalR.Attributes.SignalRPublicNameAttribute("status.stream.audio")]
    public class AudioStreamStatus : AVStreamStatusBase, System.IEquatable<AudioStreamStatus>
    {

        [System.Text.Json.Serialization.JsonPropertyName("audioMode")]
        [System.ComponentModel.DataAnnotations.Required]
        public AudioMode AudioMode { get; init; } = new AudioMode();

        [System.Text.Json.Serialization.JsonConstructor]
        public AudioStreamStatus()
        {
        }

        public AudioStreamStatus(AudioDataType audioDataType, AudioMode audioMode, int bitrateKbits, int index, bool? isEncrypted, bool isPresent, string sdpUrl, StreamSignalState state, StreamConnectionStatus? streamConnectionStatus, string streamLabel, StreamType streamType, int trackingClock) : base(bitrateKbits, index, isEncrypted, isPresent, sdpUrl, state, streamConnectionStatus, streamLabel, streamType)
        {
            AudioDataType = audioDataType;
            AudioMode = audioMode;
            TrackingClock = trackingClock;
        }

        [System.Text.Json.Serialization.JsonPropertyName("audioDataType")]
        public AudioDataType AudioDataType { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("trackingClock")]
        public int TrackingClock { get; init; }

        public override bool Equals(object other)
        {
            return Equals(other as AudioStreamStatus);
        }
        public bool Equals(AudioStreamStatus other)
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
                (AudioDataType == other.AudioDataType || AudioDataType.Equals(other.AudioDataType))
                    &&
                object.Equals(AudioMode, other.AudioMode)
                    &&
                (TrackingClock == other.TrackingClock || TrackingClock.Equals(other.TrackingClock))
                    &&
                (SdpUrl == other.SdpUrl);

        }

        public override int GetHashCode()
        {
            return (StreamType, Index, AudioMode, AudioDataType, TrackingClock).GetHashCode();
        }

        public override string ToString()
        {
            return "{ " + $"{nameof(StreamType)} = {StreamType}, {nameof(Index)} = {Index}, {nameof(AudioMode)} = {AudioMode}" +
                $", {nameof(AudioDataType)} = {AudioDataType}, {nameof(TrackingClock)} = {TrackingClock}" + " }";
        }
    }
}
