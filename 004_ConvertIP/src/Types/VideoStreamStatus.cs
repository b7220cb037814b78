using System.Diagnostics.CodeAnalysis;

namespace ConvertIP.Types;

/// <summary>
/// Video stream status.
/// </summary>
public record VideoStreamStatus : AVStreamStatusBase
{
    #region Construction

    /// <summary>
    /// Construction.
    /// </summary>
    [SetsRequiredMembers]
    public VideoStreamStatus()
    {
        // [SetsRequiredMembers] lets callers write new VideoStreamStatus() without setting
        // required members, so each one must be assigned here; the compiler will not flag one left
        // out.
        Index = 0;
        StreamType = StreamType.Video;
        State = SignalState.Disabled;
        IsPresent = false;
        BitrateKbits = 0;
        StreamConnectionStatus = StreamConnectionStatus.Unused;
        // A fresh VideoInfo per instance keeps this default non-null.
        VideoInfo = new VideoInfo();
        Scaling = false;
        Codec = VideoCodec.Unknown;
        IsHdcp = false;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the video info.
    /// </summary>
    public VideoInfo VideoInfo { get; init; }

    /// <summary>
    /// Gets a value indicating whether the video is scaling.
    /// </summary>
    public bool Scaling { get; init; }

    /// <summary>
    /// Gets the media codec.
    /// </summary>
    public VideoCodec Codec { get; init; }

    /// <summary>
    /// Gets a value indicating whether the video stream is being protected with HDCP.
    /// </summary>
    public bool IsHdcp { get; init; }

    #endregion
}
