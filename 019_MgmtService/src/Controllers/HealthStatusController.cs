/*
 * Reports whether the two downstream services answer by asking each one for its version through
 * the injected request providers, and treats any exception as unhealthy. Both actions run the same
 * two probes in turn, app first and then auth, and each probe forwards the incoming request and
 * cancellation token. GetHealthStatus returns the results as a per-module breakdown, while
 * GetIsHealthy returns only the combined flag.
 */
using ServiceCommon;

#pragma warning disable NUD001

namespace MgmtService.Controllers
{
    [Microsoft.AspNetCore.Mvc.Consumes("application/json"), Microsoft.AspNetCore.Mvc.Produces("application/json")]
    public class HealthStatusController : Health_StatusControllerBase {
        private readonly AppClient.IAppRequestsProvider appRequestsProvider;
        private readonly AuthClient.IAuthRequestsProvider authRequestsProvider;
        public HealthStatusController(AppClient.IAppRequestsProvider appRequestsProvider, AuthClient.IAuthRequestsProvider authRequestsProvider) {
            this.appRequestsProvider = appRequestsProvider;
            this.authRequestsProvider = authRequestsProvider;            
        }

        [Microsoft.AspNetCore.Authorization.AllowAnonymous]
        public override async Task<Microsoft.AspNetCore.Mvc.ActionResult<GlobalHealthStatus>> GetHealthStatus([Microsoft.AspNetCore.Mvc.FromQuery]bool? critical, CancellationToken cancellationToken = default) {

            // Stays false unless the version call completes; any thrown exception, including one
            // from cancellation, leaves it false because the empty catch discards it.
            bool appServiceHealth = false;
            try
            {
                await appRequestsProvider.GetAppServiceVersion(this.Request, cancellationToken);
                appServiceHealth = true;
            }
            catch (Exception)
            {

            }

            bool authServiceHealth = false;
            try
            {
                await authRequestsProvider.GetAuthServiceVersion(this.Request, cancellationToken);
                authServiceHealth = true;
            }
            catch (Exception)
            {

            }


            // The Mgmt entry is fixed as healthy because this code is already running to answer.
            // The top-level flag ignores that entry and combines only the two probes: with app
            // reachable and auth throwing, App is true, Auth is false and IsHealthy is false.
            GlobalHealthStatus globalHealthStatus = new()
            {
                HealthStatusCollection = new()
                {
                    new()
                    {
                        ModuleName = "Mgmt",
                        IsHealthy = true,
                        Messages = new List<string>()
                    },
                    new()
                    {
                        ModuleName = "Auth",
                        IsHealthy = authServiceHealth,
                        Messages = new List<string>()
                    },
                    new()
                    {
                        ModuleName = "App",
                        IsHealthy = appServiceHealth,
                        Messages = new List<string>()
                    }
                },
                IsHealthy = appServiceHealth && authServiceHealth
            };


            // Answers 200 whatever the probes found, so health is carried in the body and not in
            // the status code.
            return Ok(globalHealthStatus);
        }



        [Microsoft.AspNetCore.Authorization.AllowAnonymous]
        public override async Task<Microsoft.AspNetCore.Mvc.ActionResult<bool>> GetIsHealthy(CancellationToken cancellationToken = default) {

            bool appServiceHealth = false;
            try
            {
                await appRequestsProvider.GetAppServiceVersion(this.Request, cancellationToken);
                appServiceHealth = true;
            }
            catch (Exception)
            {

            }

            bool authServiceHealth = false;
            try
            {
                await authRequestsProvider.GetAuthServiceVersion(this.Request, cancellationToken);
                authServiceHealth = true;
            }
            catch (Exception)
            {

            }


            // True only when both probes completed without throwing; the response is 200 either
            // way.
            bool isHealthy = appServiceHealth && authServiceHealth;

            return Ok(isHealthy);
        }
    }
}
