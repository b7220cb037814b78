namespace AppService.USB;

/// <summary>
///     Enum representing the type of USB device changed event that occurred.
/// </summary>
public enum UsbDeviceChangedEventType
{
    /// <summary>
    /// Reset is a separate event kind from Updated.
    /// </summary>
    Updated,
    Added,
    Removed,
    Reset
}
