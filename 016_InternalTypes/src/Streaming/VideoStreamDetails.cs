/*
 * Adds required video format fields to the base stream details: size, refresh rate, pixel format,
 * colour space, ColorTcs and codec.
 */
namespace InternalTypes.Streaming;

public record VideoStreamDetails : StreamDetails
{
    public required int Width { get; init; }
    public required int Height { get; init; }
    /// <summary>
    /// The rate is numerator over denominator, so 60000/1001 gives about 59.94.
    /// </summary>
    public required int RefreshRateNumerator { get; init; }
    public required int RefreshRateDenominator { get; init; }
    public required PixelFormat PixelFormat { get; init; }
    public required ColorSpace ColorSpace { get; init; }
    public required ColorTcs ColorTcs { get; init; }
    public required VideoCodec VideoCodec { get; init; }
}
