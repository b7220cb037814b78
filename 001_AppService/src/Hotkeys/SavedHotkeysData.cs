/*
 * Holds saved hotkey settings: one combination for the OSD hotkeys and a list pairing key
 * combinations with source id strings.
 */
using System.Collections.Generic;
using System.Linq;
using AppService.Hotkeys.Types;

namespace AppService.Hotkeys
{
    public record SavedHotkeysData
    {
        public KeyCombination OsdHotkeysCombination { get; init; } = new();

        /// <summary>
        /// A list of pairs, unlike a dictionary, keeps order and allows repeated combinations.
        /// </summary>
        public IReadOnlyList<KeyValuePair<KeyCombination, string>> SourceIdByHotkeys { get; init; } = Enumerable.Empty<KeyValuePair<KeyCombination, string>>().ToList();

        public bool IsInitialized()
        {
            return OsdHotkeysCombination != KeyCombination.None;
        }
    }
}
