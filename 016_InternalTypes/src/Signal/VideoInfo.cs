using System.Diagnostics.CodeAnalysis;
using InternalTypes.Streaming;
using InternalTypes.VideoSettings;

namespace InternalTypes.Signal;

/// <summary>
/// <para>Descriptor for a video signal.</para>
/// </summary>
public record VideoInfo
{
    [SetsRequiredMembers]
    public VideoInfo()
    {
        // Defaults are VideoMode.Default and an undefined pixel format. Scan is set to
        // progressive, so a default instance cannot be told apart from real progressive video by
        // scan alone.
        VideoMode = VideoMode.Default;
        PixelFormat = PixelFormat.Undefined;
        ResolutionScan = ResolutionScan.SCAN_PROGRESSIVE;
    }

    /// <summary>
    /// The video mode of video in the signal.
    /// </summary>
    public required VideoMode VideoMode { get; init; }

    /// <summary>
    /// The pixel format of video in the signal.
    /// </summary>
    public required PixelFormat PixelFormat { get; init; }

    /// <summary>
    /// The resolution progressive or interlaced scan of the signal.
    /// </summary>
    public required ResolutionScan ResolutionScan { get; init; }
}
