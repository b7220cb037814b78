/*
 * Video mode as a value-type record; EdidInfo starts PreferredMode with the all-zero Default.
 */
namespace InternalTypes.VideoSettings;
public record struct VideoMode
{
    public static readonly VideoMode Default = new() { RefreshRate = 0.0f, Width = 0, Height = 0 };

    public int Height { get; init; }
    public int Width { get; init; }
    public float RefreshRate { get; init; }
}
