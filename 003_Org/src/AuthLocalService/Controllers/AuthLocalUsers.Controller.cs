/*
 * Serves the GET auth_local/users/anyOsdUserConnected endpoint declared by the abstract base
 * class. It answers with the boolean from the injected adapter, wrapped in a 200 OK result.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using AuthService.Controllers;

using System.Threading.Tasks;


namespace AuthLocalService.Controllers
{
    [Consumes("application/json")]
    [Produces("application/json")]
    public class AuthLocalUsersController : UsersControllerBase
    {
        private readonly IUsersManagementAdapter _usersAdapter;

        public AuthLocalUsersController(IUsersManagementAdapter usersAdapter)
        {
            _usersAdapter = usersAdapter;
        }

        public override Task<ActionResult<bool>> AnyOsdUserConnected(
            System.Threading.CancellationToken cancellationToken = default)
        {
            // The adapter call is synchronous, so its result is wrapped in an already completed
            // task, and the cancellation token is not consulted.
            return Task.FromResult<ActionResult<bool>>(Ok(_usersAdapter.AnyOsdUserConnected()));
        }
    }
}
