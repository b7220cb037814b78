namespace AppService.Managers
{
    using System;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Queue responsible for time-based processing.
    /// </summary>
    internal sealed class TimeQueue : ReactiveQueueBase<TimePriority, ManagerEntry<InternalTypes.Device.OperationOutcome>>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimeQueue"/> class.
        /// Constructor for the class.
        /// </summary>
        public TimeQueue(ILoggerFactory loggerFactory)
            : base(loggerFactory)
        {
        }

        /// <inheritdoc />
        protected override void InitializeValueTypes()
        {
            // Each TimePriority member must appear in the switch, otherwise initialization throws.
            foreach (TimePriority typeValue in Enum.GetValues(typeof(TimePriority)))
            {
                switch (typeValue)
                {
                    case TimePriority.PtpStatus:
                    case TimePriority.SettingsChange:
                        // PTP status and settings changes each get a single-entry list.
                        this.InitializePriorityLists(typeValue, 1);
                        break;

                    default:
                        throw new NotImplementedException($"{typeValue} is not correctly initialized.");
                }
            }
        }
    }
}
