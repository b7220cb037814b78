using System.Diagnostics.CodeAnalysis;

namespace ConvertIP.Types;

/// <summary>
/// <para>Descriptor for a video signal.</para>
/// Shape of InternalTypes.Signal.VideoInfo; AppService maps between the two by name.
/// </summary>
public record VideoInfo
{
    [SetsRequiredMembers]
    public VideoInfo()
    {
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
