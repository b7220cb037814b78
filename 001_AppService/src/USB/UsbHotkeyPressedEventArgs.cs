using AppService.Hotkeys.Types;

namespace AppService.USB;

/// <summary>
/// A hotkey registered with the USB receiver was pressed.
/// </summary>
public class UsbHotkeyPressedEventArgs : EventArgs
{
    public UsbHotkeyPressedEventArgs(KeyCombination hotkey) => Hotkey = hotkey;

    public KeyCombination Hotkey { get; }
}
