namespace AppService.USB;

/// <summary>
/// Rule that overrides the family rule for one USB device.
/// </summary>
public record UsbDeviceSettings
{
    public UsbDeviceInfo Info { get; init; } = new();

    public UsbRule Rule { get; init; }
}
