namespace LinuxExt.Interfaces;

/// <summary>
/// The keyboard layouts of the host and the one in use.
/// </summary>
public interface IKeyboardLayoutProvider
{
    List<KeyboardLayout> AvailableLayouts { get; }

    bool TrySetKeyboardLayout(KeyboardLayout layout, bool logAudits);

    bool TryOverwriteXSessionKeyboardMapping();
}
