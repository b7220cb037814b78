/*
 * Starts the Avahi network services once the app service answers, or after giving up on it. Init
 * launches InitAsync in the background. InitAsync polls the app's version endpoint up to 15 times,
 * waiting 5 seconds after each failure, under a 300-second timeout. That timeout is linked to a
 * cancellation source owned by this object. Success, exhausted attempts and timeout all lead to
 * starting avahi-daemon and avahi-dnsconfd and restarting systemd-resolved via systemctl. Only a
 * cancellation from Dispose stops the services from being started.
 */
using AppClient;
using LinuxExt.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MgmtService.CriticalServices
{
    public class CriticalServicesStartProvider : ICriticalServicesStartProvider, IDisposable
    {
        private const string SystemCtl = "systemctl";
        private const string StartArg = "start";
        private const string RestartArg = "restart";
        private const string AvahiDaemonService = "avahi-daemon";
        private const string AvahiDnsService = "avahi-dnsconfd";
        private const string ResolvedService = "systemd-resolved";

        /// <summary>
        /// Worked example: 15 failures with a 5-second wait after each spend 75 seconds waiting
        /// plus the request times; the 300-second timeout ends polling only if requests themselves
        /// take long.
        /// </summary>
        private const int MaxAttempts = 15;

        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(300);
        private static readonly TimeSpan WaitTimeBetweenAttempts = TimeSpan.FromSeconds(5);

        private readonly ILogger logger;
        private readonly ILinuxProcessControlProvider linuxProcess;
        private readonly IAppRequestsProvider appRequestProvider;

        private CancellationTokenSource? contactAppTaskCancellationTokenSource;

        public CriticalServicesStartProvider(ILogger<ConfigResetProvider> logger, ILinuxProcessControlProvider processProvider, IAppRequestsProvider appRequestProvider)
        {
            this.logger = logger;
            linuxProcess = processProvider;
            this.appRequestProvider = appRequestProvider;
        }

        public void Init()
        {
            // Init returns at once while polling runs in the background; the returned task is
            // discarded.
            InitAsync();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Cancelling before disposing lets InitAsync see the cancellation and skip
                // starting Avahi; clearing the field makes InitAsync's own cleanup do nothing
                // further.
                contactAppTaskCancellationTokenSource?.Cancel();
                contactAppTaskCancellationTokenSource?.Dispose();
                contactAppTaskCancellationTokenSource = null;
            }
        }

        private async Task InitAsync()
        {
            contactAppTaskCancellationTokenSource = new CancellationTokenSource();
            CancellationToken contactAppToken = contactAppTaskCancellationTokenSource.Token;

            CancellationTokenSource timeoutCts = new CancellationTokenSource(Timeout);
            // The linked token fires on either Dispose or timeout; the two sources are checked
            // separately afterwards to tell which one fired.
            CancellationTokenSource linkedCts = CancellationTokenSource.CreateLinkedTokenSource(contactAppToken, timeoutCts.Token);

            await TryToContactAppAsync(linkedCts.Token).ConfigureAwait(false);

            // Only a Dispose cancellation suppresses the start; success, exhausted attempts and
            // timeout all continue.
            if (!contactAppToken.IsCancellationRequested)
            {
                // Set only if 300 seconds have passed, in which case the start is logged as
                // forced.
                if (timeoutCts.IsCancellationRequested)
                {
                    logger.LogError("[Critical Services] Timeout of {Timeout}s elapsed without reaching app service - starting Avahi anyway.", (int)Timeout.TotalSeconds);
                }

                StartAvahi();

                logger.LogInformation("[Critical Services] Started avahi.");
            }

            linkedCts.Cancel();
            linkedCts.Dispose();

            timeoutCts.Cancel();
            timeoutCts.Dispose();

            contactAppTaskCancellationTokenSource?.Cancel();
            contactAppTaskCancellationTokenSource?.Dispose();
            contactAppTaskCancellationTokenSource = null;
        }

        private async Task TryToContactAppAsync(CancellationToken cancellationToken)
        {
            // A fresh DefaultHttpContext supplies an empty request, since no incoming request
            // exists at startup.
            var httpContext = new DefaultHttpContext();

            for (var i = 0; i < MaxAttempts; i++)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                try
                {
                    try
                    {
                        // The result is discarded; any successful response counts as the app being
                        // reachable.
                        _ = await appRequestProvider.GetAppServiceVersion(httpContext.Request, cancellationToken).ConfigureAwait(false);
                        logger.LogInformation("[Critical Services] Successfully got shared data from app.");
                        return;
                    }
                    catch (Exception)
                    {
                        logger.LogError("[Critical Services] Failed to get shared data from app. Retrying in {WaitTimeBetweenAttempts}.", WaitTimeBetweenAttempts);
                    }

                    // On cancellation, the inner catch logs the failed call. This delay then
                    // throws TaskCanceledException, which the outer catch absorbs, and the next
                    // iteration sees the token and breaks.
                    await Task.Delay(WaitTimeBetweenAttempts, cancellationToken).ConfigureAwait(false);
                }
                catch (TaskCanceledException)
                {
                }
            }

            // Nothing is logged here when polling stopped by cancellation, whether from Dispose or
            // the timeout.
            if (!cancellationToken.IsCancellationRequested)
            {
                logger.LogError("[Critical Services] Failed to get shared data from app after {MaxAttempts} attempts.", MaxAttempts);
            }
        }

        private void StartAvahi()
        {
            // Each command's error output is checked on its own, so a failure is logged and the
            // next command still runs.
            linuxProcess.Execute(SystemCtl, $"{StartArg} {AvahiDaemonService}", LinuxExt.ProcessStartType.OsShell, out var _, true, out var error);
            if (!string.IsNullOrEmpty(error))
            {
                logger.LogError($"[Critical Services] Error occured when starting {AvahiDaemonService}: {{Error}}.", error);
            }

            linuxProcess.Execute(SystemCtl, $"{StartArg} {AvahiDnsService}", LinuxExt.ProcessStartType.OsShell, out var _, true, out var avahiDnsConfdError);
            if (!string.IsNullOrEmpty(avahiDnsConfdError))
            {
                logger.LogError($"[Critical Services] Error occured when starting {AvahiDnsService}: {{Error}}.", avahiDnsConfdError);
            }

            // systemd-resolved is restarted rather than started, unlike the two Avahi services.
            linuxProcess.Execute(SystemCtl, $"{RestartArg} {ResolvedService}", LinuxExt.ProcessStartType.OsShell, out var _, true, out var resolvedError);
            if (!string.IsNullOrEmpty(resolvedError))
            {
                logger.LogError($"[Critical Services] Error occured when restarting {ResolvedService}: {{Error}}.", resolvedError);
            }
        }
    }
}
