using System.Threading.Tasks;
using InternalTypes.Device;

namespace AppService.OSD;

public interface IOSDManagerSetters
{
    /// <summary>
    ///     Sets OverlayLocalSetting info. Will only be applied if the message box is being shown.
    /// </summary>
    /// <param name="overlayMessageBoxSettings">info to set</param>
    /// <returns>the operation res</returns>
    Task<OperationOutcome> SetOverlayMessageBoxSettingsAsync(OverlayMessageBoxSettings overlayMessageBoxSettings);

    /// <summary>
    ///     Deletes the OverlayLocalSetting info from the persistence. Which means set back to the default value.
    ///     Also, if the message view is being shown with persistence data, it will be closed.
    /// </summary>
    /// <returns>the operation res</returns>
    Task<OperationOutcome> ClearOverlayMessageBoxSettingsAsync();

    /// <summary>
    ///     Sets OverlayMessage info via the event dispatcher.
    ///     This message is temporary and not persisted in SettingsPersistence.
    /// </summary>
    /// <param name="overlayMessage">info to set</param>
    /// <returns>the operation result</returns>
    Task<OperationOutcome> SetOverlayMessageAsync(OverlayMessage overlayMessage);

    /// <summary>
    ///     Clears the overlay message of the internal _messageBoxOverlayValues, if the message view is being shown with it,
    ///     will cause the message view closed. This is temporary and does not clear the persistence.
    /// </summary>
    /// <returns>the operation result</returns>
    Task<OperationOutcome> ClearOverlayMessageAsync();

    /// <summary>
    /// Show and Hide act directly, while the Request variants ask for the change.
    /// </summary>
    Task<OperationOutcome> ShowOSDAsync();

    Task<OperationOutcome> HideOSDAsync();

    Task<OperationOutcome> RequestShowOSDAsync();

    Task<OperationOutcome> RequestHideOSDAsync();
}
