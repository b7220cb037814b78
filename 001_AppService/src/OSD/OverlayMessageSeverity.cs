namespace AppService.OSD;

/// <summary>
///     Message Driven Overlay severity. It represents what kind of Overlay Message it is.
/// </summary>
public enum OverlayMessageSeverity
{
    /// <summary>
    ///     None, anti-pattern of an Overlay Message being present.
    /// </summary>
    None,

    /// <summary>
    ///     An Info.
    /// </summary>
    Info,

    /// <summary>
    ///     A Warning.
    /// </summary>
    Warning,

    /// <summary>
    ///     An Error
    /// </summary>
    Error,
}
