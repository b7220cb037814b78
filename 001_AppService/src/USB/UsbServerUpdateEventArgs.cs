namespace AppService.USB;

/// <summary>
/// A change of a receiver's USB link on the transmitter side.
/// </summary>
public class UsbServerUpdateEventArgs : EventArgs
{
    public UsbServerUpdateEventType EventType { get; init; }

    public string ReceiverUuid { get; init; } = string.Empty;

    public string ReceiverIpAddress { get; init; } = string.Empty;
}
