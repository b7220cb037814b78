/*
 * Drives firmware updates through the IFirmwareUpdate service. An Admin opens an upload session
 * and receives its ID, uploads the image in parts against that ID, then starts the update; the
 * session can also be deleted. Each per-session action checks the ID with TryGetSession and
 * answers 404 for an unknown one. Update status comes from the current session if there is one.
 * Otherwise it is derived from the updater's state file on disk.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using AppClient;
using AppMgmtShared;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using MgmtService.FirmwareUpdate;
using ServiceCommon.Extensions.AuditLogging;
using Microsoft.Extensions.DependencyInjection;

namespace MgmtService.Controllers;

[Consumes("application/json")]
[Produces("application/json")]
public class FirmwareController : FirmwareControllerBase
{
    private readonly IFirmwareUpdate firmwareUpdate;

    public FirmwareController(
        IServiceProvider serviceProvider)
    {
        // GetRequiredService throws if the service is not registered, so the controller cannot be
        // created without it.
        firmwareUpdate = serviceProvider.GetRequiredService<IFirmwareUpdate>();
    }

    [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
    public override async Task<ActionResult<string>> StartFirmwareUploadSession(
        NewFirmwareUploadSession body,
        CancellationToken cancellationToken
    )
    {
        await Task.CompletedTask.ConfigureAwait(false);

        // A null ID means another session already holds the slot, answered with 409.
        var sessionID = firmwareUpdate.GetFirmwareUploadSession(body);

        if (sessionID != null)
        {
            return Ok(sessionID);
        }

        var message = "A session ID was already allocated to another user.";
        return Conflict(message);
    }

    [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
    [Consumes("application/octet-stream")]
    public override async Task<IActionResult> UploadFirmwarePortion(
        string firmwareUploadSessionId,
        long startOffset,
        int partSize,
        bool? lastPart,
        IFormFile? body,
        CancellationToken cancellationToken = default)
    {
        // With no form file and a Content-Length header present, the raw octet-stream request body
        // is read; otherwise the form file's stream is used. The using statement disposes
        // whichever was chosen.
        long? contentLength = HttpContext.Request.ContentLength;
        using Stream? stream = body == null && HttpContext?.Request != null && contentLength.HasValue ?
            HttpContext.Request.Body : body?.OpenReadStream();

        // Content-Length must be present and positive in both cases, so a request without that
        // header is refused even if it carries data.
        if (stream == null || (contentLength ?? 0) <= 0)
        {
            return BadRequest("The part content is missing.");
        }

        if (!firmwareUpdate.TryGetSession(firmwareUploadSessionId, out var uploadSessionConfig))
        {
            var message = $"The session ID '{firmwareUploadSessionId}' is invalid or expired.";
            return NotFound(message);
        }

        try
        {
            // lastPart defaults to false. An HttpRequestException from the upload becomes a 400
            // with its message; other exceptions are not caught here.
            await uploadSessionConfig.UploadAsync(startOffset, partSize, lastPart ?? false, stream, cancellationToken).ConfigureAwait(false);
        }
        catch (HttpRequestException e)
        {
            return BadRequest(e.Message);
        }

        return NoContent();
    }

    /// <summary>
    /// Any bearer-authenticated user may read upload status, not only Admin.
    /// </summary>
    [Authorize(AuthenticationSchemes = "Bearer")]
    public override async Task<ActionResult<FirmwareUploadStatus>> GetFirmwareUploadStatus(
        string firmwareUploadSessionId,
        CancellationToken cancellationToken
    )
    {
        await Task.CompletedTask.ConfigureAwait(false);

        if (!firmwareUpdate.TryGetSession(firmwareUploadSessionId, out var uploadSessionConfig))
        {
            var message = $"The session ID '{firmwareUploadSessionId}' is invalid or expired.";
            return NotFound(message);
        }

        return Ok(uploadSessionConfig.FirmwareUploadStatus);
    }

    [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
    public override async Task<IActionResult> DeleteFirmwareSession(
        CancellationToken cancellationToken
    )
    {
        await Task.CompletedTask.ConfigureAwait(false);

        // No session ID is taken; 204 is returned once the call completes.
        firmwareUpdate.DeleteFirmwareUploadSession();

        return NoContent();
    }

    [Authorize(Roles = "Admin", AuthenticationSchemes = "Bearer")]
    public override async Task<IActionResult> UpdateFirmware(
        string firmwareUploadSessionId,
        bool? migrateData,
        CancellationToken cancellationToken
    )
    {
        await Task.CompletedTask.ConfigureAwait(false);

        if (!firmwareUpdate.TryGetSession(firmwareUploadSessionId, out var uploadSessionConfig))
        {
            var message = $"The session ID '{firmwareUploadSessionId}' is invalid or expired.";
            return NotFound(message);
        }

        // A repeated update request while one is running on this session gets 409.
        if (uploadSessionConfig.FirmwareUpdateStatus.CurrentState == FirmwareUpdateStatusCurrentState.UpdateInProgress)
        {
            var message = $"A firmware update has been launched.";
            return Conflict(message);
        }

        // migrateData defaults to true when omitted; 204 is returned once Update returns.
        uploadSessionConfig.Update(migrateData ?? true);

        return NoContent();
    }

    public override async Task<ActionResult<FirmwareUpdateStatus>> GetFirmwareUpdateStatus(
        CancellationToken cancellationToken
    )
    {
        await Task.CompletedTask.ConfigureAwait(false);

        FirmwareUpdateStatus firmwareUpdateStatus;

        // Unlike the other actions, the session lookup here passes a null ID.
        if (firmwareUpdate.TryGetSession(null, out var uploadSessionConfig))
        {
            firmwareUpdateStatus = uploadSessionConfig.FirmwareUpdateStatus;
        }
        else
        {
            var currentState = FirmwareUpdateStatusCurrentState.Ready;

            // Without a session, state comes from the updater's JSON file. "Error" sets
            // LastUpdateState to Error and any other value sets Ok. The value is stored on the
            // shared service, so later calls without the file still report it.
            if (System.IO.File.Exists("/data/updater/state.json"))
            {
                var filecontent = System.IO.File.ReadAllText("/data/updater/state.json");
                var updatingState = System.Text.Json.JsonSerializer.Deserialize<UpdateState>(filecontent);
                if (updatingState != null)
                {
                    firmwareUpdate.LastUpdateState = updatingState.State == "Error" ?
                        FirmwareUpdateStatusLastUpdateState.Error :
                        FirmwareUpdateStatusLastUpdateState.Ok;

                    // "In progress" is reported when the state is neither "Done", "Error" nor
                    // "Validate" (installed, as the upload session also counts it); otherwise it
                    // stays Ready.
                    if (updatingState.State != "Done" && updatingState.State != "Error" && updatingState.State != "Validate")
                    {
                        currentState = FirmwareUpdateStatusCurrentState.UpdateInProgress;
                    }
                }
            }

            // Progress is 0 and no version is offered because no upload session holds data.
            firmwareUpdateStatus = new FirmwareUpdateStatus()
            {
                CurrentState = currentState,
                LastUpdateState = firmwareUpdate.LastUpdateState,
                Progress = 0,
                VersionReadyToUpdate = string.Empty,
                FirmwareType = firmwareUpdate.FirmwareType
            };
        }

        return Ok(firmwareUpdateStatus);
    }
}
