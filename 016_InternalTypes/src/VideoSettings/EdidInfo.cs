namespace InternalTypes.VideoSettings;

using SignalR.Attributes;
using System.Diagnostics.CodeAnalysis;

[SignalRPublicName("internal.status.video.edid")]
public record EdidInfo
{
    public const uint MaxDisplayCount = 2;

    /// <summary>
    /// The first 8 bytes of a valid EDID that are always fixed.
    /// </summary>
    public static readonly byte[] FixedHeaderPattern = new byte[] { 0x00, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };

    public static readonly int MaxEdidBytes = 1024;

    /// <summary>
    /// Size of an EDID base block (EDID 1.x), the buffer used when there is no display.
    /// </summary>
    public static readonly int StandardEdidLength = 128;

    /// <summary>
    /// The strings start empty so GenerateFileName can call Replace on them. PreferredMode starts
    /// as the all-zero mode.
    /// </summary>
    public EdidInfo()
    {
        Manufacturer = string.Empty;
        Model = string.Empty;
        SerialNumber = string.Empty;
        PreferredMode = VideoMode.Default;
    }

    /// <summary>
    /// This lets with-expressions copy without setting Edid, Usage and DisplayConnectorId again.
    /// The Edid array is shared between the copies.
    /// </summary>
    [SetsRequiredMembers]
    protected EdidInfo(
        EdidInfo original)
    {
        Edid = original.Edid;
        Usage = original.Usage;
        DisplayConnectorId = original.DisplayConnectorId;
        Manufacturer = original.Manufacturer;
        Model = original.Model;
        SerialNumber = original.SerialNumber;
        PreferredMode = original.PreferredMode;
    }

    public required byte[] Edid { get; init; }

    public required EdidUsage Usage { get; init; }

    /// <summary>
    /// Device connector that is assigned to the <see cref="EdidInfo"/>.
    /// </summary>
    public required int DisplayConnectorId { get; init; }

    public string Manufacturer { get; init; }

    public string Model { get; init; }

    public string SerialNumber { get; init; }

    /// <summary>
    /// Preferred video mode.
    /// </summary>
    public VideoMode PreferredMode { get; init; }

    public string GenerateFileName()
    {
        // Only spaces become hyphens. For "Ab Cd", "X 1" and "" the result is "Ab-Cd_X-1_", and
        // empty fields leave empty segments.
        return $"{Manufacturer.Replace(' ', '-')}_{Model.Replace(' ', '-')}_{SerialNumber.Replace(' ', '-')}";
    }
}
