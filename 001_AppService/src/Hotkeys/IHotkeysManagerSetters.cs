/*
 * Write side of the hotkey manager: async operations that set the OSD hotkey and replace, clear,
 * update or remove the source hotkeys.
 */
using AppService.Hotkeys.Types;
using InternalTypes.Device;

namespace AppService.Hotkeys;

public interface IHotkeysManagerSetters
{
    Task<OperationOutcome> SetOsdHotkeyAsync(KeyCombination osdHotkey);

    /// <summary>
    /// Takes the whole mapping at once, keyed by combination like AllSourceIdHotkeys.
    /// </summary>
    Task<OperationOutcome> SetAllSourcesHotkeysAsync(IDictionary<KeyCombination, string> sourceIdPerHotkeys);

    Task<OperationOutcome> ClearAllSourcesHotkeysAsync();

    Task<OperationOutcome> UpdateSourceHotkeyAsync(string sourceId, KeyCombination hotkey);

    Task<OperationOutcome> RemoveSourceHotkeyAsync(string sourceId);
}
