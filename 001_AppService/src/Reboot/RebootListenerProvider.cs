/*
 * Keeps a set of named reboot causes and reports whether any remain, and relays an imminent-reboot
 * signal to subscribers on a thread-pool task, logging any handler exception.
 */
using FrameworkExt;

using Microsoft.Extensions.Logging;

namespace AppService.Reboot
{
    public class RebootListenerProvider : IRebootListenerProvider
    {
        private readonly ILogger logger;
        private HashSet<string> rebootCauses = new();
        private bool rebootNeeded;

        public RebootListenerProvider(ILoggerFactory loggerFactory)
        {
            logger = loggerFactory.CreateLogger(GetType());
        }

        public event EventHandler? Rebooting;

        public event EventHandler<EventArgs<bool>>? RebootNeeded;

        public bool IsRebootNeeded => rebootNeeded;

        /// <summary>
        /// Causes form a set, so adding "update" twice and then removing it once leaves it cleared.
        /// Removing an absent cause does nothing. RebootNeeded fires on every call, even when the
        /// answer has not changed.
        /// </summary>
        public void SignalRebootNeeded(string cause, bool isNeeded)
        {
            if (isNeeded)
            {
                rebootCauses.Add(cause);
            }
            else
            {
                rebootCauses.Remove(cause);
            }

            var isNowRebootNeeded = rebootCauses.Count > 0;

            rebootNeeded = isNowRebootNeeded;

            RebootNeeded?.Invoke(this, new EventArgs<bool>(isNowRebootNeeded));
        }

        public void SignalRebooting()
        {
            logger.LogDebug("Received a signal that a reboot is imminent.");

            // Handlers run off the caller's thread, so this returns at once. A handler exception
            // is caught and logged here because nothing awaits the task.
            Task.Run(() =>
            {
                try
                {
                    Rebooting?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "An error was encountered when signaling an imminent reboot.");
                }
            });
        }
    }
}
