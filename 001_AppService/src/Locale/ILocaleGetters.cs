/*
 * Exposes the active keyboard layout and the list of available layouts.
 */
using System.Collections.Generic;
using InternalTypes.Locale;

namespace AppService.Locale;

public interface ILocaleGetters
{
    KeyboardLayout CurrentKeyboardLayout { get; }
    List<KeyboardLayout> AvailableLayouts { get; }
}
