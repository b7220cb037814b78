/*
 * Publishes the management API versions straight from the MgmtApiVersion enum, with no injected
 * services or state.
 */
using AppClient;
using AuthClient;
using ServiceCommon;

#pragma warning disable NUD001

namespace MgmtService.Controllers
{
    [Microsoft.AspNetCore.Mvc.Consumes("application/json"), Microsoft.AspNetCore.Mvc.Produces("application/json")]
    public class MgmtApiVersionController : API_VersionControllerBase {
        public MgmtApiVersionController() {}

        [Microsoft.AspNetCore.Authorization.AllowAnonymous]
        public override Task<Microsoft.AspNetCore.Mvc.ActionResult<System.Collections.Generic.IList<MgmtApiVersion>>> GetMgmtApiVersions(CancellationToken cancellationToken = default) {
            // Every enum member is listed, so adding a member adds it to this response.
            MgmtApiVersion [] responseContent = Enum.GetValues<MgmtApiVersion>();
            return Task.FromResult<Microsoft.AspNetCore.Mvc.ActionResult<System.Collections.Generic.IList<MgmtApiVersion>>>(Ok(responseContent));
        }

        public override Task<Microsoft.AspNetCore.Mvc.ActionResult<CompleteMgmtApiVersion>> GetLatestMgmtApiVersion(CancellationToken cancellationToken = default)
        {
            // Max picks the member with the highest underlying value, and ToString gives its
            // member name as the major version; the detailed version is the fixed text 1.0.0
            // whichever member wins.
            MgmtApiVersion latestApiVersion = Enum.GetValues<MgmtApiVersion>().Max();
            CompleteMgmtApiVersion responseContent = new()
            {
                MajorVersion = latestApiVersion.ToString(),
                DetailedVersion = "1.0.0"
            };
            return Task.FromResult<Microsoft.AspNetCore.Mvc.ActionResult<CompleteMgmtApiVersion>>(Ok(responseContent));
        }
    }
}
