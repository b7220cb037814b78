/*
 * Event data for an OSD hotkey press; it carries no values beyond EventArgs.
 */
using System;

namespace AppService.Hotkeys;

public class OsdHotkeyPressedEventArgs : EventArgs
{

}
