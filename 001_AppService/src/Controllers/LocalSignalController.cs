/*
 * Handles signals sent to this service by passing them on to local services, and answers 200 OK
 * right away. A license change refreshes the license list and then raises a reboot-needed signal
 * with the reason "License". A rebooting signal only notifies the reboot listener provider.
 */
using System.Threading;
using System.Threading.Tasks;
using AppService.Reboot;
using LocalService.Controllers;
using Microsoft.AspNetCore.Mvc;

namespace AppService.Controllers
{
    public class LocalSignalController : SignalControllerBase
    {
        private readonly ILicensesAdapter licensesAdapter;
        private readonly IRebootListenerProvider rebootListenerProvider;

        public LocalSignalController(ILicensesAdapter licensesAdapter, IRebootListenerProvider rebootListenerProvider)
        {
            this.licensesAdapter = licensesAdapter;
            this.rebootListenerProvider = rebootListenerProvider;
        }

        public override Task<IActionResult> ProcessLicenseChanged(CancellationToken cancellationToken = default)
        {
            // The list is refreshed first, so it is already up to date when the reboot-needed
            // signal goes out.
            this.licensesAdapter.UpdateLicensesList();
            this.rebootListenerProvider.SignalRebootNeeded("License", true);
            // Task.FromResult wraps the synchronous work, so the async override returns without
            // awaiting anything.
            return Task.FromResult((IActionResult)this.Ok());
        }

        public override Task<IActionResult> ProcessRebooting(CancellationToken cancellationToken = default)
        {
            // Nothing else is done here; the work is left to the reboot listener provider.
            this.rebootListenerProvider.SignalRebooting();
            return Task.FromResult((IActionResult)this.Ok());
        }
    }
}
