using System;

using System.Text.Json;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace AppService.Controllers
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalR.Attributes.SignalRPublicNameAttribute("status.stream.video")]
    public class VideoStreamStatus : AVStreamStatusBase, System.IEquatable<VideoStreamStatus>
    {

        [System.Text.Json.Serialization.JsonPropertyName("videoInfo")]
        [System.ComponentModel.DataAnnotations.Required]
        public VideoInfo VideoInfo { get; init; } = new VideoInfo();

        [System.Text.Json.Serialization.JsonConstructor]
        public VideoStreamStatus()
        {
        }

        public VideoStreamStatus(int bitrateKbits, VideoCodec codec, int index, bool? isEncrypted, bool isHdcp, bool isPresent, bool scaling, string sdpUrl, StreamSignalState state, StreamConnectionStatus? streamConnectionStatus, string streamLabel, StreamType streamType, VideoInfo videoInfo) : base(bitrateKbits, index, isEncrypted, isPresent, sdpUrl, state, streamConnectionStatus, streamLabel, streamType)
        {
            VideoInfo = videoInfo;
            Scaling = scaling;
            IsHdcp = isHdcp;
            Codec = codec;
        }

        [System.Text.Json.Serialization.JsonPropertyName("scaling")]
        public bool Scaling { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("isHdcp")]
        public bool IsHdcp { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("codec")]
        public VideoCodec Codec { get; init; }

        public override bool Equals(object other)
        {
            return Equals(other as VideoStreamStatus);
        }
        public bool Equals(VideoStreamStatus other)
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
                object.Equals(VideoInfo, other.VideoInfo)
                    &&
                (Codec == other.Codec || Codec.Equals(other.Codec))
                    &&
                (Scaling == other.Scaling || Scaling.Equals(other.Scaling))
                    &&
                (IsHdcp == other.IsHdcp || IsHdcp.Equals(other.IsHdcp))
                    &&
                (SdpUrl == other.SdpUrl);

        }

        public override int GetHashCode()
        {
            return (StreamType, Index, VideoInfo, Codec, Scaling, IsHdcp).GetHashCode();
        }

        public override string ToString()
        {
            return "{ " + $"{nameof(StreamType)} = {StreamType}, {nameof(Index)} = {Index}, {nameof(VideoInfo)} = {VideoInfo}" +
                $", {nameof(Codec)} = {Codec}, {nameof(IsHdcp)} = {IsHdcp} {nameof(Scaling)} = {Scaling}" + " }";
        }
    }
}
