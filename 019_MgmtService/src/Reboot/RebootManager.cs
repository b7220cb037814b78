/*
 * Relays reboot notifications: scheduling passes straight to the reboot provider, and when the
 * provider raises Rebooting this class raises its own Rebooting event and signals the main app
 * through its request provider. The two notifications run as separate fire-and-forget tasks, so
 * neither waits for the other or holds up the provider's event, and their failures are only
 * logged.
 */
using System;
using System.Threading.Tasks;
using AppClient;
using LinuxExt.Providers;
using Microsoft.Extensions.Logging;
using LinuxExt.Interfaces;

namespace MgmtService.Reboot
{
    public class RebootManager : IRebootManager
    {
        private readonly ILogger logger;

        private readonly IRebootProvider rebootProvider;
        private readonly IAppRequestsProvider unixDomainSocketRequestProvider;

        public RebootManager(ILoggerFactory loggerFactory, IRebootProvider rebootProvider, IAppRequestsProvider appRequestsProvider)
        {
            logger = loggerFactory.CreateLogger(GetType());

            this.rebootProvider = rebootProvider;
            this.unixDomainSocketRequestProvider = appRequestsProvider;
            
            this.rebootProvider.Rebooting += RebootProvider_Rebooting;
        }

        public event EventHandler Rebooting;

        public void RebootIn(TimeSpan timeSpan)
        {
            rebootProvider.RebootIn(timeSpan);
        }
        
        private void RebootProvider_Rebooting(object sender, EventArgs e)
        {
            // Subscriber exceptions are caught inside this task, so a failing handler produces
            // only an error log and does not prevent the signal to the main app.
            _ = Task.Run(() =>
            {
                try
                {
                    Rebooting?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception exception)
                {
                    logger.LogError(exception, "An error was encountered when signaling an imminent reboot.");
                }
            });

            _ = Task.Run(async () =>
            {
                // Forward without concern of health checks
                try
                {
                    await unixDomainSocketRequestProvider.SignalRebooting().ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    logger.LogError(exception, "An error was encountered when attempting to signal the reboot to the main app.");
                }
            });
        }
    }
}
