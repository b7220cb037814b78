namespace ConvertIP.Types;

/// <summary>
/// Shape of InternalTypes.VideoSettings.VideoMode; AppService maps between the two by name.
/// </summary>
public record struct VideoMode
{
    /// <summary>
    /// All-zero mode.
    /// </summary>
    public static readonly VideoMode Default = new() { RefreshRate = 0.0f, Width = 0, Height = 0 };

    public int Height { get; init; }
    public int Width { get; init; }
    public float RefreshRate { get; init; }
}
