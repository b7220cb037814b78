namespace AppService.OSD;

/// <summary>
/// State held by the OSD manager.
/// </summary>
public record OSDManagerData
{
    public bool IsOSDVisible { get; init; }

    public OverlayMessageBoxSettings OverlayMessageBoxSettings { get; init; }

    public OverlayMessage OverlayMessage { get; init; }
}
