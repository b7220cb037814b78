/*
 * Serves the two version endpoints declared by the generated base class. One lists every member of
 * the AuthApiVersion enum, and the other reports the highest member as the major version next to a
 * fixed detailed version string. Both read the enum on each request, so adding a member changes
 * both answers.
 */
using AuthLib = Org.OpenAPITools.AuthLibV100;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace AuthService.Controllers;

[Consumes( "application/json" )]
[Produces( "application/json" )]
public class AuthApiVersionController : AuthLib.API_VersionControllerBase
{
    public AuthApiVersionController()
        : base()
    { }
    
    [AllowAnonymous]
    public override async Task<ActionResult<IList<AuthLib.AuthApiVersion>>> GetAuthApiVersions( CancellationToken cancellationToken )
    {
        // Awaits an already finished task only so that the async method contains an await; no real
        // waiting happens.
        await Task.CompletedTask.ConfigureAwait( false );
        List<AuthLib.AuthApiVersion> apiVersions = Enum.GetValues( typeof( AuthLib.AuthApiVersion ) ).Cast<AuthLib.AuthApiVersion>().ToList();
        return Ok( apiVersions );
    }

    
    [AllowAnonymous]
    public override Task<ActionResult<AuthLib.CompleteAuthApiVersion>> GetLatestAuthApiVersion( CancellationToken cancellationToken = default )
    {
        // Max orders enum members by their underlying value. With the single member v1 = 0, it
        // returns v1, so MajorVersion becomes "v1". An enum with no members would make Max throw.
        AuthLib.AuthApiVersion apiVersions = Enum.GetValues( typeof( AuthLib.AuthApiVersion ) ).Cast<AuthLib.AuthApiVersion>().Max();

        Org.OpenAPITools.AuthLibV100.CompleteAuthApiVersion version = new()
        {
            MajorVersion = apiVersions.ToString(),
            DetailedVersion = "1.0.0"
        };

        // The type argument is spelled out because Task<T> is invariant, so a Task of
        // OkObjectResult would not convert to the declared return type.
        return Task.FromResult<ActionResult<AuthLib.CompleteAuthApiVersion>>( Ok( version ) );
    }

}
