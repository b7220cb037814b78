/*
 * Adds video info, scaling, codec and HDCP fields to AVStreamStatusBase, with a copy constructor
 * and a defaults constructor.
 */
using System.Diagnostics.CodeAnalysis;
using InternalTypes.Signal;

namespace InternalTypes.Streaming;

public record VideoStreamStatus : AVStreamStatusBase
{
    public VideoInfo VideoInfo { get; init; }
    public bool Scaling { get; init; }
    public VideoCodec Codec { get; init; }
    public bool IsHdcp { get; init; }

    /// <summary>
    /// This is the record copy constructor behind with-expressions; the attribute lets it stand in
    /// for the inherited required members.
    /// </summary>
    [SetsRequiredMembers]
    protected VideoStreamStatus(VideoStreamStatus original) : base(original)
    {
        this.VideoInfo = original.VideoInfo;
        this.Scaling = original.Scaling;
        this.Codec = original.Codec;
        this.IsHdcp = original.IsHdcp;
    }

    /// <summary>
    /// The defaults describe a disabled, absent, unused video stream at index 0, so callers can
    /// skip the required members.
    /// </summary>
    [SetsRequiredMembers]
    public VideoStreamStatus()
    {
        this.Index = 0;
        this.StreamType = StreamType.Video;
        this.State = SignalState.Disabled;
        this.IsPresent = false;
        this.BitrateKbits = 0;
        this.StreamConnectionStatus = StreamConnectionStatus.Unused;
        this.VideoInfo = new VideoInfo();
        this.Scaling = false;
        this.Codec = VideoCodec.Unknown;
        this.IsHdcp = false;
    }
}
