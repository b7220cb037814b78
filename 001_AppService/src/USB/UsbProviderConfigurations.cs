namespace AppService.USB;

/// <summary>
/// Where a USB provider serves: the Ethernet interface whose IPv4 address the USB link uses, and
/// the USB server port.
/// </summary>
public record UsbProviderConfigurations
{
    public string? EthernetInterfaceName { get; init; }

    public uint ServerPort { get; init; }
}
