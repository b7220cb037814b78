using FrameworkExt;

namespace AppService.OSD;

public interface IOSDManagerGetters
{
    /// <summary>
    /// The argument carries the new visibility state.
    /// </summary>
    event EventHandler<EventArgs<bool>> OsdVisibilityChanged;

    event EventHandler<EventArgs<OverlayMessageBoxSettings>> OverlayMessageBoxSettingsChanged;

    /// <summary>
    /// Raised when the temporary, unpersisted overlay message changes.
    /// </summary>
    event EventHandler<EventArgs<OverlayMessage>> OverlayMessageChanged;

    /// <summary>
    ///     Gets the current visibility state of the OSD.
    /// </summary>
    bool IsOSDVisible { get; }

    /// <summary>
    ///     Gets the current <see cref="OverlayMessageBoxSettings" />
    /// </summary>
    OverlayMessageBoxSettings OverlayMessageBoxSettings { get; }

    /// <summary>
    ///     Gets the current <see cref="OverlayMessage" />
    /// </summary>
    OverlayMessage OverlayMessage { get; }
}
