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
	/// Each priority gets its own slot count: Confirmation has four slots, Default and
	/// FaderCalibration one each. A priority added to the enum but not listed here throws on
	/// construction, so it cannot go unconfigured.
	/// </summary>
	protected override void InitializeValueTypes()
	{
		foreach (var priority in Enum.GetValues<HotkeyPriority>())
		{
			_ = priority switch
			{
				HotkeyPriority.Confirmation => InitializePriorityLists(priority, confirmationSlots),
				HotkeyPriority.Default or
				HotkeyPriority.FaderCalibration => InitializePriorityLists(priority, singleSlot),
				_ => throw new NotImplementedException($"{priority} is not correctly initialized.")
			};
		}

		return;
	}

	/// <summary>
	/// Dequeueing runs under QueueLock so that taking an item from a priority slot cannot
	/// interleave with other queue work that takes the same lock.
	/// </summary>
	protected override ReactiveQueueEntry<ManagerEntry<OperationOutcome>> DequeueItem((HotkeyPriority priority, int slot) item)
	{
		lock (QueueLock)
		{
			return base.DequeueItem(item);
		}
	}

	private const int confirmationSlots = 4;
	private const int singleSlot = 1;
}
