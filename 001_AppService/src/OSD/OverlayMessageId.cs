namespace AppService.OSD;

/// <summary>
///     Messages that are shown as overlays.
/// </summary>
public enum OverlayMessageId
{
    /// <summary>
    ///     No message-driven overlay to display is "None", anti-pattern of an Overlay Message being present.
    /// </summary>
    None,

    /// <summary>
    ///     ConnectingTo, because that is the default message-driven overlay.
    /// </summary>
    ConnectingTo
}
