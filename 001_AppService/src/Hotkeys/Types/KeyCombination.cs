/*
 * Represents a hotkey as one active key plus a set of dead keys that modify it, with value
 * equality, hashing and two text forms. Every construction path copies the dead keys into a
 * SortedSet, so input order and duplicates don't change equality, hash or text. An active key of
 * Key.Unused marks the unassigned combination, which None holds and IsAssigned reports. The static
 * NotSupported and WindowsReserved lists give combinations for callers to compare against using
 * this exact-set equality.
 */
using System;
using System.Collections.Generic;
using System.Text;

using FrameworkExt;

using SignalR.Attributes;

namespace AppService.Hotkeys.Types;

/// <summary>
///   <para>
///     Defines a key combination which has a single 'active key' and 0 or more 'dead keys' where the active key can be modified
///     by the dead keys.
///   </para>
/// </summary>
/// <example>
///   Example: CTRL + TAB is two appKeys where TAB is the active key and CTRL is the dead key since CTRL does not produce
///   anything without TAB.
/// </example>
[SignalRPublicName("internal.settings.hotkeys")]
public class KeyCombination : IEquatable<KeyCombination>
{
	/// <summary>
	/// Chains to the single-key constructor with Key.Unused and no dead keys, giving the unassigned
	/// form that None holds and IsAssigned reports as false.
	/// </summary>
	public KeyCombination() : this(Key.Unused) { }

	/// <summary>
	/// The caller's collection is copied, so later changes to it don't reach this instance; a null
	/// deadKeys argument throws from the SortedSet constructor.
	/// </summary>
	public KeyCombination(Key activeKey, IEnumerable<Key> deadKeys)
	{
		ActiveKey = activeKey;
		// Sorting by Key value makes iteration order independent of input order, which
		// GetHashCode, ToString and ToFriendlyString rely on; duplicates collapse to one entry.
		this.deadKeys = new SortedSet<Key>(deadKeys);
	}

	// To represent keys like F1, that do not have a dead appKeys.
	public KeyCombination(Key activeKey)
	{
		// An empty set rather than null keeps the loops in GetHashCode, ToString and
		// ToFriendlyString valid.
		ActiveKey = activeKey;
		deadKeys = new SortedSet<Key>();
	}

	/// <summary>
	/// Static and settable, so one change alters the text every instance shows from
	/// ToFriendlyString when no active key is set.
	/// </summary>
	public static string NoneKeyCombinationText { get; set; } = "None";

	/// <summary>
	/// Key.Unused here means no combination is assigned.
	/// </summary>
	public Key ActiveKey { get; init; }

	/// <summary>
	/// The getter hands out the stored set itself, in sorted order.
	/// </summary>
	public IEnumerable<Key> DeadKeys
	{
		get => deadKeys;
		// Copies into a new sorted set, so an object initializer setting DeadKeys behaves like the
		// two-argument constructor; a null value throws.
		init => deadKeys = new SortedSet<Key>(value);
	}

	/// <summary>
	///   Defines all combinations of appKeys that are not supported.
	/// </summary>
	public static readonly IReadOnlyList<KeyCombination> NotSupported = new List<KeyCombination>
	{
		new KeyCombination(Key.B, new HashSet<Key>
		{
			Key.LeftAlt,
			Key.RightAlt
		}),
		new KeyCombination(Key.G, new HashSet<Key>
		{
			Key.LeftAlt,
			Key.RightAlt
		}),
		new KeyCombination(Key.H, new HashSet<Key>
		{
			Key.LeftAlt,
			Key.RightAlt
		}),
		new KeyCombination(Key.N, new HashSet<Key>
		{
			Key.LeftAlt,
			Key.RightAlt
		}),
	};

	/// <summary>
	///   System shortcuts that are handled by the operating system.
	/// </summary>
	public static readonly IReadOnlyList<KeyCombination> WindowsReserved = new List<KeyCombination>
	{
		// System Shortcut Keys
		new KeyCombination(Key.LeftArrow, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.LeftArrow, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.LeftArrow, new HashSet<Key>
		{
			Key.LeftAlt
		}),
		new KeyCombination(Key.LeftArrow, new HashSet<Key>
		{
			Key.RightAlt
		}),
		new KeyCombination(Key.LeftArrow, new HashSet<Key>
		{
			Key.LeftShift
		}),
		new KeyCombination(Key.LeftArrow, new HashSet<Key>
		{
			Key.RightShift
		}),
		new KeyCombination(Key.RightArrow, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.RightArrow, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.RightArrow, new HashSet<Key>
		{
			Key.LeftAlt
		}),
		new KeyCombination(Key.RightArrow, new HashSet<Key>
		{
			Key.RightAlt
		}),
		new KeyCombination(Key.RightArrow, new HashSet<Key>
		{
			Key.LeftShift
		}),
		new KeyCombination(Key.RightArrow, new HashSet<Key>
		{
			Key.RightShift
		}),
		new KeyCombination(Key.UpArrow, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.UpArrow, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.UpArrow, new HashSet<Key>
		{
			Key.LeftAlt
		}),
		new KeyCombination(Key.UpArrow, new HashSet<Key>
		{
			Key.RightAlt
		}),
		new KeyCombination(Key.UpArrow, new HashSet<Key>
		{
			Key.LeftShift
		}),
		new KeyCombination(Key.UpArrow, new HashSet<Key>
		{
			Key.RightShift
		}),
		new KeyCombination(Key.DownArrow, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.DownArrow, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.DownArrow, new HashSet<Key>
		{
			Key.LeftAlt
		}),
		new KeyCombination(Key.DownArrow, new HashSet<Key>
		{
			Key.RightAlt
		}),
		new KeyCombination(Key.DownArrow, new HashSet<Key>
		{
			Key.LeftShift
		}),
		new KeyCombination(Key.DownArrow, new HashSet<Key>
		{
			Key.RightShift
		}),
		new KeyCombination(Key.Insert, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.Insert, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.Insert, new HashSet<Key>
		{
			Key.LeftShift
		}),
		new KeyCombination(Key.Insert, new HashSet<Key>
		{
			Key.RightShift
		}),
		new KeyCombination(Key.Home, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.Home, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.End, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.End, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.Delete, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.Delete, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.Delete, new HashSet<Key>
		{
			Key.LeftShift
		}),
		new KeyCombination(Key.Delete, new HashSet<Key>
		{
			Key.RightShift
		}),
		new KeyCombination(Key.Delete, new HashSet<Key>
		{
			Key.LeftControl,
			Key.LeftAlt
		}),
		new KeyCombination(Key.Delete, new HashSet<Key>
		{
			Key.LeftControl,
			Key.RightAlt
		}),
		new KeyCombination(Key.Delete, new HashSet<Key>
		{
			Key.RightControl,
			Key.LeftAlt
		}),
		new KeyCombination(Key.Delete, new HashSet<Key>
		{
			Key.RightControl,
			Key.RightAlt
		}),
		new KeyCombination(Key.F1, new HashSet<Key>
		{
			Key.LeftShift
		}),
		new KeyCombination(Key.F1, new HashSet<Key>
		{
			Key.RightShift
		}),
		new KeyCombination(Key.F4, new HashSet<Key>
		{
			Key.LeftAlt
		}),
		new KeyCombination(Key.F4, new HashSet<Key>
		{
			Key.RightAlt
		}),
		new KeyCombination(Key.F6, new HashSet<Key>
		{
			Key.LeftAlt
		}),
		new KeyCombination(Key.F6, new HashSet<Key>
		{
			Key.RightAlt
		}),
		new KeyCombination(Key.F10, new HashSet<Key>
		{
			Key.LeftShift
		}),
		new KeyCombination(Key.F10, new HashSet<Key>
		{
			Key.RightShift
		}),
		new KeyCombination(Key.Minus, new HashSet<Key>
		{
			Key.LeftAlt
		}),
		new KeyCombination(Key.Minus, new HashSet<Key>
		{
			Key.RightAlt
		}),
		new KeyCombination(Key.KeypadMinus, new HashSet<Key>
		{
			Key.LeftAlt
		}),
		new KeyCombination(Key.KeypadMinus, new HashSet<Key>
		{
			Key.RightAlt
		}),
		new KeyCombination(Key.Escape, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.Escape, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.Escape, new HashSet<Key>
		{
			Key.LeftAlt
		}),
		new KeyCombination(Key.Escape, new HashSet<Key>
		{
			Key.RightAlt
		}),
		new KeyCombination(Key.Tab, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.Tab, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.Tab, new HashSet<Key>
		{
			Key.LeftAlt
		}),
		new KeyCombination(Key.Tab, new HashSet<Key>
		{
			Key.RightAlt
		}),
		new KeyCombination(Key.Tab, new HashSet<Key>
		{
			Key.LeftShift
		}),
		new KeyCombination(Key.Tab, new HashSet<Key>
		{
			Key.RightShift
		}),
		new KeyCombination(Key.Tab, new HashSet<Key>
		{
			Key.LeftControl,
			Key.LeftShift
		}),
		new KeyCombination(Key.Tab, new HashSet<Key>
		{
			Key.LeftControl,
			Key.RightShift
		}),
		new KeyCombination(Key.Tab, new HashSet<Key>
		{
			Key.RightControl,
			Key.LeftShift
		}),
		new KeyCombination(Key.Tab, new HashSet<Key>
		{
			Key.RightControl,
			Key.RightShift
		}),
		new KeyCombination(Key.KeypadTab, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.KeypadTab, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.KeypadTab, new HashSet<Key>
		{
			Key.LeftShift
		}),
		new KeyCombination(Key.KeypadTab, new HashSet<Key>
		{
			Key.RightShift
		}),
		new KeyCombination(Key.Enter, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.Enter, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.Enter, new HashSet<Key>
		{
			Key.LeftAlt
		}),
		new KeyCombination(Key.Enter, new HashSet<Key>
		{
			Key.RightAlt
		}),
		new KeyCombination(Key.KeypadEnter, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.KeypadEnter, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.KeypadEnter, new HashSet<Key>
		{
			Key.LeftAlt
		}),
		new KeyCombination(Key.KeypadEnter, new HashSet<Key>
		{
			Key.RightAlt
		}),
		new KeyCombination(Key.Return, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.Return, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.Backspace, new HashSet<Key>
		{
			Key.LeftAlt
		}),
		new KeyCombination(Key.Backspace, new HashSet<Key>
		{
			Key.RightAlt
		}),
		new KeyCombination(Key.KeypadBackspace, new HashSet<Key>
		{
			Key.LeftAlt
		}),
		new KeyCombination(Key.KeypadBackspace, new HashSet<Key>
		{
			Key.RightAlt
		}),
		new KeyCombination(Key.Spacebar, new HashSet<Key>
		{
			Key.LeftAlt
		}),
		new KeyCombination(Key.Spacebar, new HashSet<Key>
		{
			Key.RightAlt
		}),
		new KeyCombination(Key.KeypadSpacebar, new HashSet<Key>
		{
			Key.LeftAlt
		}),
		new KeyCombination(Key.KeypadSpacebar, new HashSet<Key>
		{
			Key.RightAlt
		}),
		new KeyCombination(Key.A, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.A, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.C, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.C, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.F, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.F, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.G, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.G, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.N, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.N, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.O, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.O, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.P, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.P, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.S, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.S, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.V, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.V, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.X, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.X, new HashSet<Key>
		{
			Key.RightControl
		}),
		new KeyCombination(Key.Z, new HashSet<Key>
		{
			Key.LeftControl
		}),
		new KeyCombination(Key.Z, new HashSet<Key>
		{
			Key.RightControl
		}),
	};

	/// <summary>
	/// Shared instance of the unassigned combination; because equality is by value, any other
	/// instance with Key.Unused and no dead keys also equals it.
	/// </summary>
	public static KeyCombination None { get; } = new();

	/// <summary>
	/// Set by every constructor and by the DeadKeys init accessor, and never null once construction
	/// succeeds.
	/// </summary>
	private SortedSet<Key> deadKeys;

	/// <summary>
	/// Handles nulls before delegating to Equals: two nulls compare equal, while exactly one null
	/// compares unequal.
	/// </summary>
	public static bool operator ==(KeyCombination left, KeyCombination right)
	{
		if (ReferenceEquals(left, right))
			return true;

		if (left is null || right is null)
			return false;

		return left.Equals(right);
	}

	public static bool operator !=(KeyCombination left, KeyCombination right) =>
		!(left == right);

	/// <summary>
	/// Returns true of there is a key assigned. False if this object represents none key combination, <see cref="None"/>.
	/// </summary>
	/// <returns>False if this object represents <see cref="None"/>, otherwise True.</returns>
	public bool IsAssigned()
	{
		// Only the active key is checked, so a combination with dead keys but an ActiveKey of
		// Key.Unused still counts as unassigned.
		return ActiveKey is not Key.Unused;
	}

	/// <summary>
	/// Casting with as turns any argument that isn't a KeyCombination into null, which the typed
	/// overload rejects.
	/// </summary>
	public override bool Equals(object? obj) =>
		Equals(obj as KeyCombination);

	public bool Equals(KeyCombination? other)
	{
		if (other is null)
			return false;

		if (ReferenceEquals(this, other))
			return true;

		// Requires an exact runtime type match, so an instance of a derived class never equals a
		// plain KeyCombination, even with the same keys.
		if (GetType() != other.GetType())
			return false;

		if (ActiveKey != other.ActiveKey)
			return false;

		// Both sets must be present, or both absent, before their contents are compared.
		if ((deadKeys is null) != (other.deadKeys is null))
			return false;

		// SetEquals ignores order, so {LeftControl, LeftShift} matches {LeftShift, LeftControl};
		// for lists such as WindowsReserved this means the dead keys must match exactly, not as a
		// subset.
		return deadKeys is null || deadKeys.SetEquals(other.deadKeys);
	}

	/// <summary>
	/// Built from the same members that Equals compares, so equal combinations hash alike;
	/// iterating the sorted set keeps the result independent of the order in which keys were given.
	/// </summary>
	public override int GetHashCode()
	{
		var hash = 0;
		// Each step shifts the running value left two bits, ORs in its top bits shifted right by
		// 30, then adds the next key's hash. With hypothetical hashes of 5 for the active key and
		// 3 for one dead key, the first step gives 0 + 5 = 5 and the next gives (20 | 0) + 3 = 23.
		hash = (hash << 2 | hash >> 30) + ActiveKey.GetHashCode();
		foreach (var key in deadKeys)
			hash = (hash << 2 | hash >> 30) + key.GetHashCode();

		return hash;
	}

	/// <summary>
	/// Diagnostic text such as "Active key: 'Tab' Dead keys: LeftControl ", using raw enum names
	/// with dead keys in sorted order and each followed by a space, so the output ends in a space
	/// and an empty set leaves nothing after "Dead keys: ".
	/// </summary>
	public override string ToString()
	{
		var builder = new StringBuilder();
		builder.Append("Active key: '");
		builder.Append(ActiveKey);
		builder.Append("' Dead keys: ");
		foreach (var key in deadKeys)
		{
			builder.Append(key);
			builder.Append(' ');
		}

		return builder.ToString();
	}

	/// <summary>
	/// User-facing text: the dead keys joined by " + ", then the active key's enum name, or
	/// NoneKeyCombinationText when the active key is Key.Unused.
	/// </summary>
	public string ToFriendlyString()
	{
		var builder = new StringBuilder();
		// With no dead keys, the result is just the active key text, with no leading separator.
		if (!deadKeys.IsNullOrEmpty())
		{
			var deadKeyList = new List<string>(deadKeys.Count);

			foreach (var key in deadKeys)
			{
				var keyText = key.ToString();
				// Keeps the first character of the enum name as it is and passes the rest through
				// SplitOnCamelCase before lowercasing, so only the first character keeps its case;
				// the active key below is not reformatted this way.
				deadKeyList.Add($"{keyText[0]}{keyText[1..].SplitOnCamelCase().ToLower()}");
			}

			builder.Append(string.Join(" + ", deadKeyList));
			// The trailing separator joins the dead keys to the active key text that follows; if
			// the active key is Key.Unused, the result ends in " + " followed by the none text.
			builder.Append(" + ");
		}

		if (ActiveKey is not Key.Unused)
			builder.Append(ActiveKey);
		else
			builder.Append(NoneKeyCombinationText);

		return builder.ToString();
	}
}
