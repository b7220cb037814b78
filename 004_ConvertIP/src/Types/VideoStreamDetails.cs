namespace ConvertIP.Types;

/// <summary>
/// Represents video stream details.
/// </summary>
public record VideoStreamDetails : BaseStreamDetails
{
    #region Public Properties

    /// <summary>
    /// Horizontal resolution.
    /// </summary>
    public required int Width { get; init; }

    /// <summary>
    /// Vertical resolution.
    /// </summary>
    public required int Height { get; init; }

    /// <summary>
    /// Refresh rate numerator.
    /// </summary>
    public required int RefreshRateNumerator { get; init; }

    /// <summary>
    /// Refresh rate denominator.
    /// </summary>
    public required int RefreshRateDenominator { get; init; }

    /// <summary>
    /// Pixel format.
    /// </summary>
    public required PixelFormat PixelFormat { get; init; }

    /// <summary>
    /// Colour space.
    /// </summary>
    public required ColorSpace ColorSpace { get; init; }

    /// <summary>
    /// Colour transfer characteristics.
    /// </summary>
    public required ColorTcs ColorTcs { get; init; }

    /// <summary>
    /// Video codec.
    /// </summary>
    public required VideoCodec VideoCodec { get; init; }

    #endregion
}
