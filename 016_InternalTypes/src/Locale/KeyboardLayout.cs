/*
 * Immutable keyboard layout record with a SignalR public name; every layout must set its name,
 * descriptions and variant flag.
 */
using SignalR.Attributes;

namespace InternalTypes.Locale;

[SignalRPublicName("internal.locale.keyboard")]
public record KeyboardLayout
{
    /// <summary>
    /// One shared instance with fixed values, used when no other layout is given.
    /// </summary>
    public static KeyboardLayout DefaultLayout { get; } = new()
    {
        Name             = "us",
        ShortDescription = "en",
        Description      = "English (US)",
        IsVariant        = false
    };
    
    public required string Name { get; init; }
    
    public required string Description { get; init; }
    
    public required string ShortDescription { get; init; }
    
    public required bool IsVariant { get; init; }
    
    /// <summary>
    /// Optional, so it may be null.
    /// </summary>
    public string? ParentLayoutCode { get; init; }
}
