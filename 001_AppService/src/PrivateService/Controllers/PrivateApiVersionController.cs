using Microsoft.AspNetCore.Mvc;

namespace PrivateService.Controllers;

[Consumes("application/json")]
[Produces("application/json")]
public class PrivateApiVersionController : API_VersionControllerBase
{
    public override Task<ActionResult<IList<PrivateApiVersion>>> GetPrivateApiVersions(CancellationToken cancellationToken = default)
    {
        // Every defined PrivateApiVersion value is listed, as the app API does for its versions.
        List<PrivateApiVersion> privateApiVersions = Enum.GetValues<PrivateApiVersion>().ToList();
        return Task.FromResult<ActionResult<IList<PrivateApiVersion>>>(Ok(privateApiVersions));
    }
}
