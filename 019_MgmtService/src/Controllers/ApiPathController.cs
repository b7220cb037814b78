/*
 * Lists this service's attribute-route templates that begin with "mgmt/v1", sorted, so a client
 * can discover the management paths. The templates are read from MVC's action descriptor
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;

namespace MgmtService.Controllers;

[Consumes("application/json")]
[Produces("application/json")]
public class ApiPathController : API_PathsControllerBase
{
    private readonly IActionDescriptorCollectionProvider descriptorCollectionProvider;

    public ApiPathController(IActionDescriptorCollectionProvider descriptorCollectionProvider)
    {
        this.descriptorCollectionProvider = descriptorCollectionProvider;
    }

    public override async Task<ActionResult<IList<string>>> GetMgmtApiPaths(CancellationToken cancellationToken = default)
    {
        await Task.CompletedTask.ConfigureAwait(false);

        // Actions without attribute routing map to an empty string, which the prefix filter drops.
        // Distinct collapses a template shared by several actions, such as GET and PUT on one
        // path, into one entry.
        var availableRoutesTemplates = descriptorCollectionProvider.ActionDescriptors.Items
            .Select(x => x.AttributeRouteInfo?.Template ?? string.Empty)
            .Distinct()
            .Where(x => x.StartsWith("mgmt/v1"))
            .Order()
            .ToList();

        return Ok(availableRoutesTemplates);
    }
}
