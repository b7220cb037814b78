
/*
 * Serves the API version endpoints from the AppApiVersion enum. One call returns every defined
 * member; the other picks the highest member and pairs its name with a fixed detailed version
 * string.
 */
using Microsoft.AspNetCore.Mvc;

namespace AppService.Controllers;

[Consumes("application/json")]
[Produces("application/json")]
public class AppApiVersionController : API_VersionControllerBase
{
    public AppApiVersionController() : base()
    {
    }

    public override Task<ActionResult<IList<AppApiVersion>>> GetAppApiVersions(CancellationToken cancellationToken)
    {
        List<AppApiVersion> appApiVersions = Enum.GetValues(typeof(AppApiVersion)).Cast<AppApiVersion>().ToList();
        return Task.FromResult<ActionResult<IList<AppApiVersion>>>(Ok(appApiVersions));
    }

    public override Task<ActionResult<CompleteAppApiVersion>> GetLatestAppApiVersion(CancellationToken cancellationToken = default)
    {
        // Max compares the enum members' underlying numeric values, so the largest number wins
        // whatever the declaration order. An enum with no members would make Max throw.
        AppApiVersion appApiVersion = Enum.GetValues(typeof(AppApiVersion)).Cast<AppApiVersion>().Max();

        var completeAppApiVersion = new CompleteAppApiVersion()
        {
            MajorVersion = appApiVersion.ToString(),
            DetailedVersion = "1.0.0"
        };

        return Task.FromResult<ActionResult<CompleteAppApiVersion>>(Ok(completeAppApiVersion));
    }
}
