namespace AppService.Streaming;

/// <summary>
/// Lowest and highest target bitrates over the available bandwidth levels, for HD and UHD content
/// (AppService.Controllers.BitrateBounds is the REST form).
/// </summary>
public record BitrateBounds(int MinHdBitrate, int MaxHdBitrate, int MinUhdBitrate, int MaxUhdBitrate);
