/*
 * Lists the attribute-routed endpoint templates under the app/v1 prefix. It reads ASP.NET Core's
 * registered action descriptors through the injected provider, removes duplicate templates and
 * returns them in sorted order.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;

namespace AppService.Controllers;

[Consumes("application/json")]
[Produces("application/json")]
public class AppDeviceInformationController : API_PathsControllerBase
{
    private readonly IActionDescriptorCollectionProvider descriptorCollectionProvider;
    private readonly ILogger logger;

    public AppDeviceInformationController(ILoggerFactory factory, IActionDescriptorCollectionProvider descriptorCollectionProvider)
    {
        logger = factory.CreateLogger(GetType());
        this.descriptorCollectionProvider = descriptorCollectionProvider;
    }

    public override async Task<ActionResult<IList<string>>> GetAppApiPaths(CancellationToken cancellationToken = default)
    {
        // Awaiting an already completed task does no work; it only lets the method keep its async
        // signature.
        await System.Threading.Tasks.Task.CompletedTask.ConfigureAwait(false);

        // Actions without an attribute route map to an empty string, which the prefix filter then
        // drops. This StartsWith overload is case-sensitive and culture-sensitive.
        IEnumerable<string> capabilities = descriptorCollectionProvider.ActionDescriptors.Items
            .Select(static x => x.AttributeRouteInfo?.Template ?? string.Empty)
            .Distinct()
            .Where(static x => x.StartsWith("app/v1"))
            .Order()
            .ToList();

        logger.LogTrace("Returned current capabilities: {Capabilities}", capabilities);

        return Ok(capabilities);
    }
}
