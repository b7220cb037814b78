namespace AppService.USB;

/// <summary>
/// A USB device seen on the receiver: the buses it sits on and the rule and destination in effect.
/// </summary>
public record UsbDeviceStatus
{
    public UsbDeviceInfo Info { get; init; } = new();

    public List<string> BusIds { get; init; } = new();

    public UsbRule EffectiveRule { get; init; }

    public string? EffectiveDestination { get; init; }
}
