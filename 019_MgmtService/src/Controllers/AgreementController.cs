/*
 * Exposes the license-agreement flag over HTTP through the injected agreement manager. Anyone can
 * read whether the agreement is accepted. Only an Admin bearer caller can set it. Each set attempt
 * is written to the audit log with the caller's username and host name. The flag can only move to
 * accepted: a request carrying false is refused with 400.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Mvc;
using MgmtService.Agreement;
using ServiceCommon.Extensions;
using ServiceCommon.Extensions.AuditLogging;

namespace MgmtService.Controllers;

[Consumes("application/json")]
[Produces("application/json")]
public class AgreementController : AgreementControllerBase
{
    private readonly ILogger logger;
    private readonly IAgreementManager manager;

    public AgreementController(ILoggerFactory loggerFactory, IAgreementManager agreementManager)
    {
        logger = loggerFactory.CreateLogger<AgreementController>();
        manager = agreementManager;
    }

    [AllowAnonymous]
    public override Task<ActionResult<LicenseAccepted>> GetAgreementStatus(CancellationToken cancellationToken = default)
    {
        return Task.FromResult((ActionResult<LicenseAccepted>)new LicenseAccepted()
        {
            IsAccepted = manager.IsUserAgreementAccepted
        });
    }

    [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
    public override async Task<IActionResult> SetAgreementStatus(LicenseAccepted userHasAgreed, CancellationToken cancellationToken = default)
    {
        // Awaiting the already-completed task lets the method be async without ever yielding.
        await Task.CompletedTask.ConfigureAwait(false);

        var authenticatedUser = this.GetAuthenticatedUsername();
        var hostname = this.GetHostName();

        // Only a true value is acted on; false goes straight to the 400 path below.
        if (userHasAgreed.IsAccepted)
        {
            // A false result from the manager is treated as a failure to persist the acceptance
            // and answered with 500.
            if (manager.MarkLicenseAgreementAsAccepted())
            {
                logger.LogOperationSuccessAuditMessage("Mark software license agreement as accepted", "Mark license as accepted", authenticatedUser, hostname);

                return Ok();
            }

            logger.LogDenialAuditMessageForInvalidRequest("Mark license as accepted", authenticatedUser, hostname, "Failed to persist user agreement acceptation.");

            return StatusCode(500, "Failed to set that user has agreed to license.");
        }

        logger.LogDenialAuditMessageForInvalidRequest("Mark license as accepted", authenticatedUser, hostname, $"Invalid parameter indicating license acceptance state passed: {userHasAgreed.IsAccepted}.");

        return StatusCode(400, "Failed to mark the license as accepted due to invalid parameter.");
    }
}
