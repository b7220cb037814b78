/*
 * Read side of the hotkey manager: events for OSD and source hotkey presses, the default and
 * current OSD hotkeys, and the lookup from key combinations to source ids.
 */
using AppService.Hotkeys.Types;

namespace AppService.Hotkeys;

public interface IHotkeysManagerGetters
{
    event EventHandler<OsdHotkeyPressedEventArgs> OsdHotkeyPressed;
    event EventHandler<SourceHotkeyPressedEventArgs> SourceHotkeyPressed;

    KeyCombination DefaultOsdHotkey { get; }

    KeyCombination OsdHotkey { get; }

    /// <summary>
    /// Keyed by combination, so each combination maps to at most one source id, while one source id
    /// may appear under several combinations.
    /// </summary>
    IReadOnlyDictionary<KeyCombination, string> AllSourceIdHotkeys { get; }

    /// <summary>
    /// Searches by source id, the dictionary's value, and returns the matching combination through
    /// the out parameter.
    /// </summary>
    bool TryGetSourceIdHotkey(string sourceId, out KeyCombination hotkey);
}
