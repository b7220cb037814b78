/*
 * Device commands. Reboot is Admin-only and is scheduled through the reboot manager after a
 * one-second delay. Configuration reset is anonymous at the routing level and decides access
 * itself. It allows the call for an Admin bearer token or when a test-mode marker file exists, and
 * keeps keys in test mode.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LinuxExt.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authentication;
using MgmtService.Reboot;
using System.IO;

namespace MgmtService.Controllers;

[Consumes("application/json")]
[Produces("application/json")]
public class CommandController : CommandControllerBase
{
    /// <summary>
    /// The delay is passed to the reboot manager and its whole seconds, 1 here, are also returned
    /// as the response body.
    /// </summary>
    private static readonly TimeSpan RebootDelayInSeconds = TimeSpan.FromSeconds(1d);

    private readonly ILogger logger;
    private readonly IRebootManager rebootManager;
    private readonly IConfigResetProvider resetProvider;
    private readonly string testModeFilePath = "/rw/config/test-mode-enabled";

    public CommandController(ILoggerFactory loggerFactory, IRebootManager rebootManager, IConfigResetProvider resetProvider)
    {
        logger = loggerFactory.CreateLogger(GetType());

        this.resetProvider = resetProvider;
        this.rebootManager = rebootManager;
    }

    [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
    public override Task<ActionResult<int>> RebootDevice(CancellationToken cancellationToken = default)
    {
        logger.LogInformation("Reboot request received. Rebooting in 1 second.");

        // The response is returned right after scheduling, without waiting for the reboot.
        rebootManager.RebootIn(RebootDelayInSeconds);

        return Task.FromResult<ActionResult<int>>(Ok((int)RebootDelayInSeconds.TotalSeconds));
    }

    [AllowAnonymous]
    public override async Task<IActionResult> ResetConfiguration(CancellationToken cancellationToken = default)
    {
        // Because of AllowAnonymous the Bearer scheme is run here by hand, so a missing or invalid
        // token only leaves isAdmin false instead of producing a 401.
        var authResult = await HttpContext.AuthenticateAsync("Bearer");

        var isAdmin = authResult.Failure == null && authResult.Principal != null && authResult.Principal.IsInRole("Admin");
        var isInTestMode = System.IO.File.Exists(testModeFilePath);

        if (isAdmin || isInTestMode)
        {
            // clearKeys is true only when the marker file is absent, so in test mode keys are kept
            // even for an Admin caller; a failed reset returns 500 with the provider's message.
            var (isSuccess, errorMessage) = resetProvider.ResetCompleteConfiguration(clearKeys: !isInTestMode);
            return isSuccess ? Ok() : StatusCode(500, errorMessage);
        }
        return StatusCode(403, "This operation is not allowed");
    }
}
