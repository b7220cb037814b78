namespace AppService.USB;

/// <summary>
///    Enum representing the type of USB client change event that occured.
/// </summary>
public enum UsbClientChangedEventType
{
    /// <summary>
    /// Reports devices added to or removed from the client list.
    /// </summary>
    Added,
    Removed
}
