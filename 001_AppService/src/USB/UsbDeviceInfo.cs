namespace AppService.USB;

/// <summary>
/// Identity of a USB device (AppService.Controllers.UsbDeviceInfo is its REST form, with the device id
/// as 8 hex digits).
/// </summary>
public record UsbDeviceInfo
{
    public string Id { get; init; } = string.Empty;

    public uint DeviceId { get; init; }

    public UsbFamilyId Family { get; init; }

    public UsbClassId Class { get; init; }

    public string? Manufacturer { get; init; }

    public string? Model { get; init; }

    public string? SerialNumber { get; init; }
}
