/*
 * Converts hotkey assignments between two forms and swaps key and value in each direction. The
 * internal form is keyed by key combination with a source id as the value, and the transfer form
 * is keyed by source id. Single keys convert by plain enum casts.
 */
using System.Collections.Generic;
using System.Linq;
using AppService.Hotkeys.Types;
using FrameworkExt;

namespace AppService.Controllers.Extensions;

public static class HotkeysCombinationExtensions
{
    public static HotkeysCombinations ToDTOSource(this IDictionary<KeyCombination, string> allSourcesIdByHotkeys)
    {
        var sources = new HotkeysCombinations();

        // Each entry flips so the source id becomes the key and the combination becomes the value.
        sources.AddRange(allSourcesIdByHotkeys.Select(
            i => new KeyValuePair<string, HotkeysCombination>(i.Value, i.Key.ToDTO())));

        return sources;
    }

    public static IDictionary<KeyCombination, string> ToInternal(this HotkeysCombinations hotkeysCombinations)
    {
        var keyCombindations = new Dictionary<KeyCombination, string>();

        keyCombindations.AddRange(hotkeysCombinations.Select(
            i => new KeyValuePair<KeyCombination, string>(i.Value.ToInternal(), i.Key)));

        return keyCombindations;
    }

    public static HotkeysCombination ToDTO(this KeyCombination keyCombination)
    {
        return new HotkeysCombination(keyCombination.ActiveKey.ToActiveKeyDTO(),
            keyCombination.DeadKeys.ToDeadKeysDTO());
    }

    public static KeyCombination ToInternal(this HotkeysCombination hotkeysCombination)
    {
        // A null dead-key list becomes an empty sequence, so a combination with only an active key
        // converts without error.
        return new KeyCombination(hotkeysCombination.ActiveKey.ToInternal(),
            hotkeysCombination.DeadKeys?.ToInternal() ?? Enumerable.Empty<Key>());
    }

    private static ActiveKey ToActiveKeyDTO(this Key keyCombination)
    {
        // The cast keeps the numeric value; C# does not check that it names a defined member of
        // the target enum.
        return (ActiveKey) keyCombination;
    }

    private static Key ToInternal(this ActiveKey activeKey)
    {
        return (Key) activeKey;
    }

    private static DeadKey ToDeadKeyDTO(this Key keyCombination)
    {
        return (DeadKey) keyCombination;
    }

    private static Key ToInternal(this DeadKey deadKey)
    {
        return (Key) deadKey;
    }

    private static List<DeadKey> ToDeadKeysDTO(this IEnumerable<Key> keyCombinations)
    {
        return keyCombinations.Select(i => i.ToDeadKeyDTO())
            .ToList();
    }

    private static IEnumerable<Key> ToInternal(this List<DeadKey> deadKeys)
    {
        // Deferred Select: the casts run only when the returned sequence is enumerated.
        return deadKeys.Select(i => i.ToInternal());
    }
}
