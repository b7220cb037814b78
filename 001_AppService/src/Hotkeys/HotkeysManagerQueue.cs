using System;

using AppService.Managers;

using InternalTypes.Device;

using Microsoft.Extensions.Logging;

namespace AppService.Hotkeys;

/// <summary>
///   Manages the queueing of hotkey related Device operations.
/// </summary>
internal sealed class HotkeysManagerQueue :
	ReactiveQueueBase<HotkeyPriority, ManagerEntry<OperationOutcome>>
{
	public HotkeysManagerQueue(ILoggerFactory loggerFactory) : base(loggerFactory)
	{
	}

	/// <summary>
	/// Each priority gets its own slot count: SettingsChanged has four slots, so no awaited
	/// settings change replaces another; OsdPressed and SourcesPressed one each, so a newer press
	/// replaces one still waiting. A priority added to the enum but not listed here throws on
	/// construction, so it cannot go unconfigured.
	/// </summary>
	protected override void InitializeValueTypes()
	{
		foreach (var priority in Enum.GetValues<HotkeyPriority>())
		{
			switch (priority)
			{
				case HotkeyPriority.SettingsChanged:
					InitializePriorityLists(priority, confirmationSlots);
					break;
				case HotkeyPriority.OsdPressed:
				case HotkeyPriority.SourcesPressed:
					InitializePriorityLists(priority, singleSlot);
					break;
				default:
					throw new NotImplementedException($"{priority} is not correctly initialized.");
			}
		}

		return;
	}

	/// <summary>
	/// Dequeueing runs under QueueLock so that taking an item from a priority slot cannot
	/// interleave with other queue work that takes the same lock.
	/// </summary>
	protected override ReactiveQueueEntry<ManagerEntry<OperationOutcome>> DequeueItem((HotkeyPriority Priority, int Index) item)
	{
		lock (QueueLock)
		{
			return base.DequeueItem(item);
		}
	}

	private const int confirmationSlots = 4;
	private const int singleSlot = 1;
}
