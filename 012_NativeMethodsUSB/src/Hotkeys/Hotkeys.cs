// Ignore Spelling: Accessor Mgr

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FrameworkExt;

namespace NativeMethods.USB.Hotkeys
{
    /// <summary>
    /// Holds a hotkey as one active key plus a set of modifier keys kept in deadKeys. Equality
    /// compares the active key and the contents of that set, so the order of the modifiers and any
    /// duplicates make no difference. The static lists below hold fixed combinations that other
    /// code can test a candidate against with Equals.
    /// </summary>
    public class KeyCombination : IEquatable<KeyCombination>
    {
        /// <summary>
        /// Because this is a sorted set, duplicate modifiers collapse and the keys are always
        /// enumerated in ascending enum order. For example, {LeftShift, LeftControl} and
        /// {LeftControl, LeftShift} enumerate identically, so GetHashCode and ToString give the
        /// same result for combinations that are equal.
        /// </summary>
        private SortedSet<Key> deadKeys;

        /// <summary>
        /// Produces the unassigned state: IsAssigned returns false and ToFriendlyString shows
        /// NoneKeyCombinationText. None is built with this constructor.
        /// </summary>
        public KeyCombination()
        {
            this.ActiveKey = Key.Unused;
            this.deadKeys = new SortedSet<Key>();
        }

        /// <summary>
        /// Copies the given keys into a new sorted set, so later changes to the caller's collection
        /// do not reach this instance. A null sequence makes the SortedSet constructor throw
        /// ArgumentNullException.
        /// </summary>
        public KeyCombination(Key activeKey, IEnumerable<Key> deadKeys)
        {
            this.ActiveKey = activeKey;
            this.deadKeys = new SortedSet<Key>(deadKeys);
        }

        public KeyCombination(Key activeKey)
        {
            this.ActiveKey = activeKey;
            this.deadKeys = new SortedSet<Key>();
        }

        public Key ActiveKey { get; init; }

        /// <summary>
        /// The getter hands out the backing set itself, typed as IEnumerable. The init accessor
        /// copies into a new sorted set, so an object initializer gets the same sorting and
        /// de-duplication as the constructor.
        /// </summary>
        public IEnumerable<Key> DeadKeys
        {
            get => this.deadKeys;
            init => this.deadKeys = new SortedSet<Key>(value);
        }

        /// <summary>
        /// The reference check comes first, so two null operands compare equal. Exactly one null
        /// gives false, and every other case goes to Equals.
        /// </summary>
        public static bool operator ==(KeyCombination left, KeyCombination right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if (left is null || right is null)
            {
                return false;
            }

            return left.Equals(right);
        }

        public static bool operator !=(KeyCombination left, KeyCombination right) => !(left == right);

        /// <summary>
        /// Each entry needs both Alt keys. Matching is by exact set equality, so LeftAlt + B alone
        /// does not match the B entry here.
        /// </summary>
        public static readonly IReadOnlyList<KeyCombination> NotSupported = new List<KeyCombination>
        {
            new(Key.B, new HashSet<Key> { Key.LeftAlt, Key.RightAlt }),
            new(Key.G, new HashSet<Key> { Key.LeftAlt, Key.RightAlt }),
            new(Key.H, new HashSet<Key> { Key.LeftAlt, Key.RightAlt }),
            new(Key.N, new HashSet<Key> { Key.LeftAlt, Key.RightAlt }),
        };

        /// <summary>
        /// Left and right modifiers are listed as separate entries because a match needs the same
        /// dead-key set exactly. LeftControl + C matches an entry, but LeftControl + LeftShift + C
        /// does not. The two-modifier Delete and Tab entries spell out all four left/right pairings
        /// for the same reason.
        /// </summary>
        public static readonly IReadOnlyList<KeyCombination> WindowsReserved = new List<KeyCombination>
        {
            #region Arrows

            new(Key.LeftArrow, new HashSet<Key> { Key.LeftControl }),
            new(Key.LeftArrow, new HashSet<Key> { Key.RightControl }),
            new(Key.LeftArrow, new HashSet<Key> { Key.LeftAlt }),
            new(Key.LeftArrow, new HashSet<Key> { Key.RightAlt }),
            new(Key.LeftArrow, new HashSet<Key> { Key.LeftShift }),
            new(Key.LeftArrow, new HashSet<Key> { Key.RightShift }),

            new(Key.RightArrow, new HashSet<Key> { Key.LeftControl }),
            new(Key.RightArrow, new HashSet<Key> { Key.RightControl }),
            new(Key.RightArrow, new HashSet<Key> { Key.LeftAlt }),
            new(Key.RightArrow, new HashSet<Key> { Key.RightAlt }),
            new(Key.RightArrow, new HashSet<Key> { Key.LeftShift }),
            new(Key.RightArrow, new HashSet<Key> { Key.RightShift }),

            new(Key.UpArrow, new HashSet<Key> { Key.LeftControl }),
            new(Key.UpArrow, new HashSet<Key> { Key.RightControl }),
            new(Key.UpArrow, new HashSet<Key> { Key.LeftAlt }),
            new(Key.UpArrow, new HashSet<Key> { Key.RightAlt }),
            new(Key.UpArrow, new HashSet<Key> { Key.LeftShift }),
            new(Key.UpArrow, new HashSet<Key> { Key.RightShift }),

            new(Key.DownArrow, new HashSet<Key> { Key.LeftControl }),
            new(Key.DownArrow, new HashSet<Key> { Key.RightControl }),
            new(Key.DownArrow, new HashSet<Key> { Key.LeftAlt }),
            new(Key.DownArrow, new HashSet<Key> { Key.RightAlt }),
            new(Key.DownArrow, new HashSet<Key> { Key.LeftShift }),
            new(Key.DownArrow, new HashSet<Key> { Key.RightShift }),

            #endregion

            #region Insert/Delete/Home/End

            new(Key.Insert, new HashSet<Key> { Key.LeftControl }),
            new(Key.Insert, new HashSet<Key> { Key.RightControl }),
            new(Key.Insert, new HashSet<Key> { Key.LeftShift }),
            new(Key.Insert, new HashSet<Key> { Key.RightShift }),

            new(Key.Home, new HashSet<Key> { Key.LeftControl }),
            new(Key.Home, new HashSet<Key> { Key.RightControl }),
            new(Key.End, new HashSet<Key> { Key.LeftControl }),
            new(Key.End, new HashSet<Key> { Key.RightControl }),

            new(Key.Delete, new HashSet<Key> { Key.LeftControl }),
            new(Key.Delete, new HashSet<Key> { Key.RightControl }),
            new(Key.Delete, new HashSet<Key> { Key.LeftShift }),
            new(Key.Delete, new HashSet<Key> { Key.RightShift }),
            new(Key.Delete, new HashSet<Key> { Key.LeftControl, Key.LeftAlt }),
            new(Key.Delete, new HashSet<Key> { Key.LeftControl, Key.RightAlt }),
            new(Key.Delete, new HashSet<Key> { Key.RightControl, Key.LeftAlt }),
            new(Key.Delete, new HashSet<Key> { Key.RightControl, Key.RightAlt }),

            #endregion

            #region F1/F4/F6/F10

            new(Key.F1, new HashSet<Key> { Key.LeftShift }),
            new(Key.F1, new HashSet<Key> { Key.RightShift }),

            new(Key.F4, new HashSet<Key> { Key.LeftAlt }),
            new(Key.F4, new HashSet<Key> { Key.RightAlt }),

            new(Key.F6, new HashSet<Key> { Key.LeftAlt }),
            new(Key.F6, new HashSet<Key> { Key.RightAlt }),

            new(Key.F10, new HashSet<Key> { Key.LeftShift }),
            new(Key.F10, new HashSet<Key> { Key.RightShift }),

            #endregion

            #region Minus

            new(Key.Minus, new HashSet<Key> { Key.LeftAlt }),
            new(Key.Minus, new HashSet<Key> { Key.RightAlt }),

            new(Key.KeypadMinus, new HashSet<Key> { Key.LeftAlt }),
            new(Key.KeypadMinus, new HashSet<Key> { Key.RightAlt }),

            #endregion

            #region Escape

            new(Key.Escape, new HashSet<Key> { Key.LeftControl }),
            new(Key.Escape, new HashSet<Key> { Key.RightControl }),
            new(Key.Escape, new HashSet<Key> { Key.LeftAlt }),
            new(Key.Escape, new HashSet<Key> { Key.RightAlt }),

            #endregion

            #region Tab

            new(Key.Tab, new HashSet<Key> { Key.LeftControl }),
            new(Key.Tab, new HashSet<Key> { Key.RightControl }),
            new(Key.Tab, new HashSet<Key> { Key.LeftAlt }),
            new(Key.Tab, new HashSet<Key> { Key.RightAlt }),
            new(Key.Tab, new HashSet<Key> { Key.LeftShift }),
            new(Key.Tab, new HashSet<Key> { Key.RightShift }),
            new(Key.Tab, new HashSet<Key> { Key.LeftControl, Key.LeftShift }),
            new(Key.Tab, new HashSet<Key> { Key.LeftControl, Key.RightShift }),
            new(Key.Tab, new HashSet<Key> { Key.RightControl, Key.LeftShift }),
            new(Key.Tab, new HashSet<Key> { Key.RightControl, Key.RightShift }),

            new(Key.KeypadTab, new HashSet<Key> { Key.LeftControl }),
            new(Key.KeypadTab, new HashSet<Key> { Key.RightControl }),
            new(Key.KeypadTab, new HashSet<Key> { Key.LeftShift }),
            new(Key.KeypadTab, new HashSet<Key> { Key.RightShift }),

            #endregion

            #region Enter

            new(Key.Enter, new HashSet<Key> { Key.LeftControl }),
            new(Key.Enter, new HashSet<Key> { Key.RightControl }),
            new(Key.Enter, new HashSet<Key> { Key.LeftAlt }),
            new(Key.Enter, new HashSet<Key> { Key.RightAlt }),

            new(Key.KeypadEnter, new HashSet<Key> { Key.LeftControl }),
            new(Key.KeypadEnter, new HashSet<Key> { Key.RightControl }),
            new(Key.KeypadEnter, new HashSet<Key> { Key.LeftAlt }),
            new(Key.KeypadEnter, new HashSet<Key> { Key.RightAlt }),

            new(Key.Return, new HashSet<Key> { Key.LeftControl }),
            new(Key.Return, new HashSet<Key> { Key.RightControl }),

            #endregion

            #region Backspace

            new(Key.Backspace, new HashSet<Key> { Key.LeftAlt }),
            new(Key.Backspace, new HashSet<Key> { Key.RightAlt }),

            new(Key.KeypadBackspace, new HashSet<Key> { Key.LeftAlt }),
            new(Key.KeypadBackspace, new HashSet<Key> { Key.RightAlt }),

            #endregion

            #region Spacebar

            new(Key.Spacebar, new HashSet<Key> { Key.LeftAlt }),
            new(Key.Spacebar, new HashSet<Key> { Key.RightAlt }),

            new(Key.KeypadSpacebar, new HashSet<Key> { Key.LeftAlt }),
            new(Key.KeypadSpacebar, new HashSet<Key> { Key.RightAlt }),

            #endregion

            #region Ansi letters

            new(Key.A, new HashSet<Key> { Key.LeftControl }),
            new(Key.A, new HashSet<Key> { Key.RightControl }),

            new(Key.C, new HashSet<Key> { Key.LeftControl }),
            new(Key.C, new HashSet<Key> { Key.RightControl }),

            new(Key.F, new HashSet<Key> { Key.LeftControl }),
            new(Key.F, new HashSet<Key> { Key.RightControl }),

            new(Key.G, new HashSet<Key> { Key.LeftControl }),
            new(Key.G, new HashSet<Key> { Key.RightControl }),

            new(Key.N, new HashSet<Key> { Key.LeftControl }),
            new(Key.N, new HashSet<Key> { Key.RightControl }),

            new(Key.O, new HashSet<Key> { Key.LeftControl }),
            new(Key.O, new HashSet<Key> { Key.RightControl }),

            new(Key.P, new HashSet<Key> { Key.LeftControl }),
            new(Key.P, new HashSet<Key> { Key.RightControl }),

            new(Key.S, new HashSet<Key> { Key.LeftControl }),
            new(Key.S, new HashSet<Key> { Key.RightControl }),

            new(Key.V, new HashSet<Key> { Key.LeftControl }),
            new(Key.V, new HashSet<Key> { Key.RightControl }),

            new(Key.X, new HashSet<Key> { Key.LeftControl }),
            new(Key.X, new HashSet<Key> { Key.RightControl }),

            new(Key.Z, new HashSet<Key> { Key.LeftControl }),
            new(Key.Z, new HashSet<Key> { Key.RightControl }),

            #endregion
        };

        #region Overrides of Object

        /// <summary>
        /// Looks only at the active key. A combination that has modifiers but an active key of
        /// Unused still counts as unassigned.
        /// </summary>
        public bool IsAssigned() => this.ActiveKey != Key.Unused;

        /// <summary>
        /// The as cast yields null for any object that is not a KeyCombination, and the typed
        /// overload turns null into false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as KeyCombination);
        }

        /// <summary>
        /// The checks run from cheapest to most specific: null, same reference, runtime type,
        /// active key, and finally the contents of the dead-key sets.
        /// </summary>
        public bool Equals(KeyCombination other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Comparing runtime types means an instance of a derived type never equals a base
            // instance holding the same keys. This keeps a.Equals(b) and b.Equals(a) in agreement.
            if (this.GetType() != other.GetType())
            {
                return false;
            }

            if (this.ActiveKey != other.ActiveKey)
            {
                return false;
            }

            if ((this.deadKeys == null) != (other.deadKeys == null))
            {
                return false;
            }

            // SetEquals compares membership only, so the order and count of the modifiers that
            // were supplied do not matter.
            return this.deadKeys == null || this.deadKeys.SetEquals(other.deadKeys);
        }

        /// <summary>
        /// Folds the active key and then each dead key into one value: rotate left by two bits,
        /// then add the key's hash. The dead keys come out of the sorted set in a fixed order, so
        /// equal combinations hash the same, as Equals requires. For example, if the active key
        /// hashes to 5 and one dead key hashes to 3, the steps are 0, then 0 + 5 = 5, then 20 + 3 =
        /// 23.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 0;

            static int RotateLeft(int value, int offset) => (value << offset) | (value >> (32 - offset));

            // The seed is zero and rotating zero stays zero, so this first step just gives the
            // active key's hash.
            hashCode = RotateLeft(hashCode, 2) + this.ActiveKey.GetHashCode();
            foreach (var deadKey in this.deadKeys)
            {
                hashCode = RotateLeft(hashCode, 2) + deadKey.GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        /// Builds a diagnostic form such as "Active key: 'C' Dead keys: LeftControl ". Each dead
        /// key is followed by a space, so the text ends with a trailing space whenever modifiers
        /// are present.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Active key: '");
            sb.Append(this.ActiveKey.ToString());
            sb.Append("' Dead keys: ");

            foreach (var deadKey in deadKeys)
            {
                sb.Append(deadKey.ToString());
                sb.Append(' ');
            }

            return sb.ToString();
        }

        /// <summary>
        /// This is static and settable, so assigning it changes the text ToFriendlyString shows for
        /// every unassigned combination.
        /// </summary>
        public static string NoneKeyCombinationText { get; set; } = "None";

        /// <summary>
        /// Lists the modifiers in sorted order, joined with " + ", followed by the active key's
        /// enum name. Each modifier name keeps its first character as is. The rest of the name goes
        /// through SplitOnCamelCase and is then lowercased.
        /// </summary>
        public string ToFriendlyString()
        {
            StringBuilder sb = new StringBuilder();
            // Skipping an empty set avoids a leading " + " when there are no modifiers.
            if (!this.deadKeys.IsNullOrEmpty())
            {
                var deadKeys = new List<string>(this.deadKeys.Count);
                foreach (var deadKey in this.deadKeys)
                {
                    string str = deadKey.ToString();
                    deadKeys.Add(str[0] + str[1..].SplitOnCamelCase().ToLower());
                }

                sb.Append(string.Join(" + ", deadKeys));
                sb.Append(" + ");
            }

            // A combination with modifiers but no active key still shows the modifiers, followed
            // by NoneKeyCombinationText.
            if (this.ActiveKey != Key.Unused)
            {
                sb.Append(this.ActiveKey);
            }
            else
            {
                sb.Append(NoneKeyCombinationText);
            }

            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// This is one shared instance. It equals any other default-constructed combination,
        /// because Equals compares keys rather than references.
        /// </summary>
        public static KeyCombination None { get; } = new KeyCombination();
    }
}

namespace NativeMethods.USB.Hotkeys.Extensions
{
    /// <summary>
    /// Converts between KeyCombination and a packed uint. The active key sits in the low byte, and
    /// bits 8 to 15 carry one flag per left or right Control, Shift, Alt or Meta key.
    /// </summary>
    public static class KeyCombinationExtensions
    {
        /// <summary>
        /// Splits the packed value with two masks. For example, 0x0543 gives an active key value of
        /// 0x43 and the flag bits 0x0500, which are then tested against DeadKey. Bits 16 and above
        /// are discarded, and the active key value is cast to Key without any range check.
        /// </summary>
        public static KeyCombination ToManaged(this uint other)
        {
            DeadKey fullDeadKey = (DeadKey)(other & 0xFF00u);
            uint activeKey = other & 0xFFu;
            // A HashSet is enough here because the KeyCombination constructor copies it into a
            // sorted set.
            HashSet<Key> deadKeys = new HashSet<Key>();
            if (fullDeadKey.HasFlag(DeadKey.LeftControl))
            {
                deadKeys.Add(Key.LeftControl);
            }
            if (fullDeadKey.HasFlag(DeadKey.LeftShift))
            {
                deadKeys.Add(Key.LeftShift);
            }
            if (fullDeadKey.HasFlag(DeadKey.LeftAlt))
            {
                deadKeys.Add(Key.LeftAlt);
            }
            if (fullDeadKey.HasFlag(DeadKey.LeftMeta))
            {
                deadKeys.Add(Key.LeftMeta);
            }
            if (fullDeadKey.HasFlag(DeadKey.RightControl))
            {
                deadKeys.Add(Key.RightControl);
            }
            if (fullDeadKey.HasFlag(DeadKey.RightShift))
            {
                deadKeys.Add(Key.RightShift);
            }
            if (fullDeadKey.HasFlag(DeadKey.RightAlt))
            {
                deadKeys.Add(Key.RightAlt);
            }
            if (fullDeadKey.HasFlag(DeadKey.RightMeta))
            {
                deadKeys.Add(Key.RightMeta);
            }

            // Each of the eight flags tested above adds at most one modifier. Any other bits
            // inside 0xFF00 produce no modifier at all.
            return new KeyCombination((Key)activeKey, deadKeys);
        }

        /// <summary>
        /// Starts from the active key's numeric value and ORs in one bit for each recognised
        /// modifier. Dead keys outside the eight cases leave the value unchanged. The packing
        /// relies on the active key fitting in the low byte, which is the only part ToManaged reads
        /// back.
        /// </summary>
        public static uint ToNative(this KeyCombination other)
        {
            uint value = (uint)other.ActiveKey;

            // OR does not depend on order, so the sorted enumeration does not affect the result.
            // For example, an active key value of 0x04 with LeftControl and RightShift gives 0x04
            // | 0x0100 | 0x2000 = 0x2104.
            foreach (var deadKey in other.DeadKeys)
            {
                switch (deadKey)
                {
                    case Key.LeftControl:
                    {
                        value |= 0x0100u;
                        break;
                    }
                    case Key.LeftShift:
                    {
                        value |= 0x0200u;
                        break;
                    }
                    case Key.LeftAlt:
                    {
                        value |= 0x0400u;
                        break;
                    }
                    case Key.LeftMeta:
                    {
                        value |= 0x0800u;
                        break;
                    }
                    case Key.RightControl:
                    {
                        value |= 0x1000u;
                        break;
                    }
                    case Key.RightShift:
                    {
                        value |= 0x2000u;
                        break;
                    }
                    case Key.RightAlt:
                    {
                        value |= 0x4000u;
                        break;
                    }
                    case Key.RightMeta:
                    {
                        value |= 0x8000u;
                        break;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Keeps the elements in their original order, one uint per combination. The result fits
        /// the uint[] parameter of RxMgr_SetHotkeys, which also takes the count. A null element
        /// throws NullReferenceException when ToNative reads ActiveKey.
        /// </summary>
        public static uint[] ToNative(this KeyCombination[] other)
        {
            uint[] result = new uint[other.Length];
            for (var i = 0; i < other.Length; i++)
            {
                result[i] = other[i].ToNative();
            }

            return result;
        }
    }
}
