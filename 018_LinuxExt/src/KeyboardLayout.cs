namespace LinuxExt;

/// <summary>
/// A keyboard layout or variant read from the system's keyboard rules. Same shape as
/// InternalTypes.Locale.KeyboardLayout, which the services map to and from.
/// </summary>
public record KeyboardLayout
{
    public required string Name { get; init; }

    public required string Description { get; init; }

    public required string ShortDescription { get; init; }

    public required bool IsVariant { get; init; }

    public string? ParentLayoutCode { get; init; }
}
