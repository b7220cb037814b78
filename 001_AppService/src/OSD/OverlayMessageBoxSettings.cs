namespace AppService.OSD;

/// <summary>
/// Persisted settings of the overlay message box (LocalService.Controllers.OverlayMessageBoxSettings
/// is its REST form).
/// </summary>
public readonly record struct OverlayMessageBoxSettings
{
    /// <summary>
    /// Message box disabled.
    /// </summary>
    public static OverlayMessageBoxSettings Default { get; } = new() { Enable = false };

    public bool Enable { get; init; }

    public uint Width { get; init; }

    public uint Height { get; init; }
}
