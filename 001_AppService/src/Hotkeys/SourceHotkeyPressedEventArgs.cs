/*
 * Event data for a source hotkey press; SourceId must be set when the instance is created.
 */
using System;

namespace AppService.Hotkeys;

public class SourceHotkeyPressedEventArgs : EventArgs
{
	public required string SourceId { get; init; }
}
