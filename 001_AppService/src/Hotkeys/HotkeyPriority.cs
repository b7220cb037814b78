/*
 * Assigns numeric priorities zero to two to settings changes, OSD presses and sources presses.
 */
namespace AppService.Hotkeys;

internal enum HotkeyPriority
{
    SettingsChanged = 0,
    OsdPressed = 1,
    SourcesPressed = 2
}
