/*
 * Answers the paths endpoint by listing the route templates registered in the application that
 * begin with "auth/v1". The logger and the action descriptor provider are passed to the
 * constructor and kept in readonly fields. Each request reads the provider's current descriptors
 * rather than a cached list.
 */
using AuthLib = Org.OpenAPITools.AuthLibV100;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.Extensions.Logging;

namespace AuthService.Controllers;

[Consumes( "application/json" )]
[Produces( "application/json" )]
public class AuthDeviceInformationController : AuthLib.API_PathsControllerBase
{
    private readonly IActionDescriptorCollectionProvider descriptorCollectionProvider;
    private readonly Microsoft.Extensions.Logging.ILogger logger;


    public AuthDeviceInformationController( Microsoft.Extensions.Logging.ILogger<AuthDeviceInformationController> logger, 
                                            IActionDescriptorCollectionProvider descriptorCollectionProvider )
    { 

        this.logger = logger;
        this.descriptorCollectionProvider = descriptorCollectionProvider;
    }

    public override async Task<ActionResult<IList<string>>> GetAuthApiPaths( CancellationToken cancellationToken = default )
    {
        await Task.CompletedTask.ConfigureAwait( false );
        // Actions without an attribute route map to an empty string, which the prefix filter then
        // drops, and Distinct removes templates shared by several verbs. For example, "auth" and
        // "auth/apiversion" are dropped, while "auth/v1", "auth/v1/users" and
        // "auth/v1/users/local" are kept and sorted.
        IEnumerable<string> paths = descriptorCollectionProvider.ActionDescriptors.Items
                    .Select( x => x.AttributeRouteInfo?.Template ?? string.Empty )
                    .Distinct()
                    .Where( x => x.StartsWith( "auth/v1" ) )
                    .Order()
                    .ToList();
        // Passes the list as a structured log argument, and it is written only when trace level is
        // enabled.
        logger.LogTrace( "Returned current capabilities: {Capabilities}", paths );
        return Ok( paths );

    }

}
