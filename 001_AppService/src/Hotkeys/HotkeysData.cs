using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using AppService.Hotkeys.Types;

namespace AppService.Hotkeys;

/// <summary>
/// Both properties must be set at construction; record equality compares SourceIdByHotkeys by
/// reference, not by its entries.
/// </summary>
internal record HotkeysData
{
	/// <summary>
	///     The default OSD hotkeys combination: Scroll Lock.
	/// </summary>
	public static KeyCombination DefaultOsdHotkeysCombination =>
		new(
			Key.ScrollLock
		);

	/// <summary>
	///     The OSD hotkeys combination.
	/// </summary>
	public required KeyCombination OsdHotkeysCombination { get; init; }

	/// <summary>
	///     Gets the source id by hotkeys.
	/// </summary>
	public required ReadOnlyDictionary<KeyCombination, string> SourceIdByHotkeys { get; init; }
}
