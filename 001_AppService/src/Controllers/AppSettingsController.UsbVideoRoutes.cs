/*
 * Serves HTTP endpoints on the partial settings controller that read and change the device's USB
 * and video settings: USB override rules, the USB HID host enable setting, video connector info
 * and status, EDID blobs, and per-connector video pass-through. Most handlers work in the same
 * order: an optional operational-mode check through ControllerUtils, then parameter checks, then
 * one call to usbReceiverAdapter, usbTransmitterAdapter or videoSettingsAdapter. The
 * OperationOutcome from that call picks the HTTP status. Handlers that change state write denial,
 * success or failure audit messages tagged with the authenticated user name and host name. Error
 * bodies carry the outcome cast numerically to ErrorCause.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net.Mime;
using System.Threading;
using System.Threading.Tasks;
using FrameworkExt;
using InternalTypes;
using InternalTypes.Device;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using ServiceCommon.Extensions;
using ServiceCommon.Extensions.AuditLogging;

namespace AppService.Controllers;

public partial class AppSettingsController : SettingsControllerBase
{
    /// <summary>
    /// Admin-only and tied to receiver mode: the rule is removed only when ControllerUtils reports
    /// no conflict with OperationalMode.Rx.
    /// </summary>
    [Authorize(AuthenticationSchemes = "Bearer", Roles = UserRoles.Admin)]
    public override Task<IActionResult> DeleteUsbOverrideRule(string? usbId, 
                                                              CancellationToken cancellationToken = new CancellationToken())
    {
        // The user and host are read before any check so that every denial or failure audit below
        // can name who asked and from where.
        var actor = this.GetAuthenticatedUsername();
        var hostName = this.GetHostName();
        
        // The mode check runs before the ID check, so an empty ID sent to a device in the wrong
        // mode gets the conflict result, not 400.
        if (ControllerUtils.CheckForConflictWithDeviceMode(
                deviceAdapter,
                OperationalMode.Rx,
                out ConflictObjectResult? conflict))
        {
            // The reason text records the device's current OperationalModeSettings, which shows in
            // the audit log why the request was refused.
            logger.LogOperationDenialAuditMessage("delete",
                "Usb device Id",
                actor, hostName,
                $"Deletion of Usb Override Rule in {deviceAdapter.OperationalModeSettings} operational mode");
            
            // The ConflictObjectResult produced by ControllerUtils is returned unchanged, so its
            // status and body come from that helper.
            return Task.FromResult<IActionResult>(conflict);
        }
        
        // Null, empty and whitespace-only IDs such as "  " all stop here with 400 ParameterEmpty,
        // so the adapter only ever receives an ID with visible characters.
        if (string.IsNullOrWhiteSpace(usbId))
        {
            // This denial is audited without a reason text, unlike the mode denial above.
            logger.LogOperationDenialAuditMessage("delete",
                "Usb device Id",
                actor, hostName);
            
            return Task.FromResult<IActionResult>(BadRequest(new LocalErrorResponseStatus
            {
                ErrorCause = ErrorCause.ParameterEmpty,
                Message = "The passed-in USB ID is missing or consists of white spaces.",
            }));
        }
        
        // The adapter call is synchronous, so the handler wraps each result in Task.FromResult
        // instead of awaiting.
        var result = usbReceiverAdapter.DeleteUsbOverrideRule(usbId);
        // Only two outcomes have their own branch. Every other value, including unexpected ones,
        // ends in the 500 branch.
        switch (result)
        {
            // A successful delete answers 204 with no body, and the audit info names the device
            // ID.
            case OperationOutcome.Success:
                logger.LogOperationSuccessAuditMessage("delete",
                    settingsName: "Usb device Id",
                    username: actor,
                    origin: hostName,
                    $"for device {usbId}");
            
                return Task.FromResult<IActionResult>(NoContent());

            // UsbSettingNotFound means the device had no rule. The answer is 404, and the outcome
            // value itself is cast into the ErrorCause of the body.
            case OperationOutcome.UsbSettingNotFound:
                logger.LogOperationFailureAuditMessage("delete",
                    settingsName: "Usb device Id",
                    username: actor,
                    origin: hostName,
                    info: $"The usb device {usbId} has no override rule to delete.");
                return Task.FromResult<IActionResult>(NotFound(new LocalErrorResponseStatus
                {
                    ErrorCause = (ErrorCause)result,
                    Message = "The passed-in USB ID currently has no override rule.",
                }));

            // Any other outcome is treated as an internal failure: 500 with the raw outcome cast
            // to ErrorCause, so clients can tell failures apart by that number.
            default:
                logger.LogOperationFailureAuditMessage("delete",
                    settingsName: "Usb device Id",
                    username: actor,
                    origin: hostName,
                    info: $"Unable to process the request to delete {usbId}.");
                return Task.FromResult<IActionResult>(StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus
                {
                    ErrorCause = (ErrorCause)result,
                    Message = "Unable to process the request.",
                }));
        }
    }

    /// <summary>
    /// This read is admin-only but not audited. It requires transmitter mode and returns the
    /// transmitter adapter's current HostHidEnableSettings with 200.
    /// </summary>
    [Authorize(AuthenticationSchemes = "Bearer", Roles = UserRoles.Admin)]
    public override Task<ActionResult<EnableSetting>> GetUsbHostSettings(CancellationToken cancellationToken = new CancellationToken())
    {
        if (ControllerUtils.CheckForConflictWithDeviceMode(
                deviceAdapter,
                OperationalMode.Tx,
                out ConflictObjectResult? conflict))
        {
            // In the wrong mode the conflict result is returned and the adapter is never read.
            return Task.FromResult<ActionResult<EnableSetting>>(conflict);
        } 
        return Task.FromResult<ActionResult<EnableSetting>>(Ok(usbTransmitterAdapter.HostHidEnableSettings));
    }

    /// <summary>
    /// Checks run in the order mode, body, then the pass-through precondition. Only when all pass
    /// does the transmitter adapter change the setting.
    /// </summary>
    [Authorize(AuthenticationSchemes = "Bearer", Roles = UserRoles.Admin)]
    public override Task<IActionResult> SetUsbHostSettings([FromBody] EnableSetting? body, CancellationToken cancellationToken = new CancellationToken())
    {
        string actor = this.GetAuthenticatedUsername();
        string hostname = this.GetHostName();
        
        // Same Tx-mode requirement as the getter, so reading and writing this setting are refused
        // in the same modes.
        if (ControllerUtils.CheckForConflictWithDeviceMode(
                deviceAdapter,
                OperationalMode.Tx,
                out ConflictObjectResult? conflict))
        {
            logger.LogOperationDenialAuditMessage("set",
                "UsbHost",
                actor, hostname,
                $"Set of USB HID host setting {deviceAdapter.OperationalModeSettings} operational mode");
            
            return Task.FromResult<IActionResult>(conflict);

        }
        
        // A null body means nothing could be bound from the request. It is audited through the
        // invalid-request helper and answered with 400 MalformedBody.
        if (body is null)
        {
            logger.LogDenialAuditMessageForInvalidRequest("UsbHost",
                actor, hostname);
            return Task.FromResult<IActionResult>(BadRequest(new LocalErrorResponseStatus 
                                                             {ErrorCause = ErrorCause.MalformedBody, 
                                                              Message = "The passed-in USB device settings are missing."}));
        }
        // Enabling USB HID host needs video pass-through to be on already, while disabling is
        // never blocked here. For example, IsPassThroughEnabled false with Enable true gives 400
        // InvalidOperation, and Enable false goes on to the adapter. This rejection writes no
        // audit message.
        if (!videoSettingsAdapter.IsPassThroughEnabled && body.Enable)
        {
            return Task.FromResult<IActionResult>(BadRequest(new LocalErrorResponseStatus 
                                                             {ErrorCause = ErrorCause.InvalidOperation,
                                                              Message = "A video pass through must be enable first."}));

        }

        // The adapter returns an OperationOutcome. Only Success and NothingToDo are mapped to 204
        // below.
        var setResult = usbTransmitterAdapter.SetHostHidEnableSettings(body);
        // NothingToDo counts as success. Re-sending the current value returns 204 and is audited as a
        // success, so clients can resend settings without checking them first.
        if (setResult is OperationOutcome.Success or OperationOutcome.NothingToDo)
        {
            // The body's ToString text is the setting detail stored in the audit log.
            logger.LogSuccessAuditMessage("UsbHost",
                actor, hostname,
                body.ToString());
            return Task.FromResult<IActionResult>(NoContent());
        }

        // The outcome's enum name is put in the message, which is used both in the audit entry and
        // in the 500 response body.
        string message = $"Internal error: {setResult} when processing the request.";
        logger.LogFailureAuditMessage("UsbHost",
            actor, hostname,
            body.ToString(), message);
        return Task.FromResult<IActionResult>(StatusCode(StatusCodes.Status500InternalServerError,
            new LocalErrorResponseStatus { ErrorCause = (ErrorCause)setResult, Message = message}));
    }

    /// <summary>
    /// Static, so one value is shared by every controller instance. Only this class can set it.
    /// </summary>
    public static bool EnablePassThrough { get; private set; } = false;

    #region A/V connector configuration

    /// <summary>
    /// Any bearer-authenticated caller may list connectors, with no role needed. The IDs are the
    /// keys of ConnectorInfos, copied into a new list by ToList.
    /// </summary>
    [Authorize(AuthenticationSchemes = "Bearer")]
    public override Task<ActionResult<IList<int>>> GetAvailableVideoConnectors(CancellationToken cancellationToken = new CancellationToken())
    {
        return Task.FromResult<ActionResult<IList<int>>>(Ok(videoSettingsAdapter.ConnectorInfos.Keys.ToList()));
    }

    /// <summary>
    /// Returns every VideoConnectorInfo value from ConnectorInfos as a list. It does no filtering
    /// and no mode check.
    /// </summary>
    [Authorize(AuthenticationSchemes = "Bearer")]
    public override Task<ActionResult<IList<VideoConnectorInfo>>> GetAllVideoConnectorsInfo(CancellationToken cancellationToken = new CancellationToken())
    {
        return Task.FromResult<ActionResult<IList<VideoConnectorInfo>>>(Ok(videoSettingsAdapter.ConnectorInfos.Values.ToList())); 
    }

    /// <summary>
    /// Two failure cases are kept apart: an ID the adapter does not define gives 400
    /// ParameterInvalid, and a defined ID with no static info gives 404 NotFound.
    /// </summary>
    [Authorize(AuthenticationSchemes = "Bearer")]
    public override Task<ActionResult<VideoConnectorInfo>> GetVideoConnectorInfo(int videoConnectorId, CancellationToken cancellationToken = new CancellationToken())
    {
        if (!videoSettingsAdapter.ConnectorIdIsValid(videoConnectorId))
        {
            return Task.FromResult<ActionResult<VideoConnectorInfo>>(BadRequest(new LocalErrorResponseStatus 
            {ErrorCause = ErrorCause.ParameterInvalid, 
                Message = $"The video connector id {videoConnectorId} is not defined."}));
        }

        // TryGetVideoConnectorInfo fills info only when it returns true. That is the only path
        // that answers 200.
        if (videoSettingsAdapter.TryGetVideoConnectorInfo(videoConnectorId, out VideoConnectorInfo? info))
        {
            return Task.FromResult<ActionResult<VideoConnectorInfo>>(Ok(info));
        }
        return Task.FromResult<ActionResult<VideoConnectorInfo>>(
            StatusCode(StatusCodes.Status404NotFound, new LocalErrorResponseStatus 
                                                       {ErrorCause = ErrorCause.NotFound,
                                                           Message = $"No static information found for video connector id :{videoConnectorId}."}));
    }

    /// <summary>
    /// Returns every VideoConnectorStatus value held by the adapter, with no ID or mode check.
    /// </summary>
    [Authorize(AuthenticationSchemes = "Bearer")]
    public override Task<ActionResult<IList<VideoConnectorStatus>>> GetAllVideoConnectorsStatus(CancellationToken cancellationToken = new CancellationToken())
    {
        return Task.FromResult<ActionResult<IList<VideoConnectorStatus>>>(Ok(videoSettingsAdapter.ConnectorStatus.Values.ToList()));
    }

    /// <summary>
    /// Mirrors GetVideoConnectorInfo: 400 for an undefined ID, 404 when a defined ID has no status,
    /// 200 otherwise.
    /// </summary>
    [Authorize(AuthenticationSchemes = "Bearer")]
    public override Task<ActionResult<VideoConnectorStatus>> GetVideoConnectorStatus(int videoConnectorId, CancellationToken cancellationToken = new CancellationToken())
    {
        if (!videoSettingsAdapter.ConnectorIdIsValid(videoConnectorId))
        {
            return Task.FromResult<ActionResult<VideoConnectorStatus>>(BadRequest(new LocalErrorResponseStatus 
            {ErrorCause = ErrorCause.ParameterInvalid, 
                Message = $"The video connector id {videoConnectorId} is not defined."}));
        }

        if (videoSettingsAdapter.TryGetVideoConnectorStatus(videoConnectorId, out VideoConnectorStatus? status))
        {
            return Task.FromResult<ActionResult<VideoConnectorStatus>>(Ok(status));
        }
        return Task.FromResult<ActionResult<VideoConnectorStatus>>(
            StatusCode(StatusCodes.Status404NotFound, new LocalErrorResponseStatus 
                                                      {ErrorCause = ErrorCause.NotFound,
                                                          Message = $"No status found for video connector id :{videoConnectorId}."}));
    }
    /// <summary>
    /// Both media types are declared because success returns raw bytes while errors return a JSON
    /// LocalErrorResponseStatus.
    /// </summary>
    [Produces(MediaTypeNames.Application.Octet, MediaTypeNames.Application.Json)]
    [Authorize(AuthenticationSchemes = "Bearer", Roles = UserRoles.Admin)]
    public override Task<IActionResult> GetDefaultEdid(int videoConnectorId, 
        CancellationToken cancellationToken = new CancellationToken())
    {
        // The ID check comes first, so an undefined connector gets 400 before any EDID lookup.
        if (!videoSettingsAdapter.ConnectorIdIsValid(videoConnectorId))
        {
            return Task.FromResult<IActionResult>(BadRequest(new LocalErrorResponseStatus 
            {ErrorCause = ErrorCause.ParameterInvalid, 
                Message = $"The video connector id {videoConnectorId} is not defined."}));
        }
        // The out value is a nullable tuple. It is read through edid.Value only inside this
        // branch, where the call returned true.
        if (videoSettingsAdapter.TryGetEdidDefault(videoConnectorId, out ( string fileName, byte[] payload)? edid))
        {
            // FileDownloadName makes the response an attachment named after the adapter's file
            // name.
            var fileResult = new FileContentResult(edid.Value.payload, MediaTypeNames.Application.Octet) { FileDownloadName = edid.Value.fileName };
            
            // An empty payload gives 204 instead of a zero-byte file. The FileContentResult built
            // above is then discarded.
            return Task.FromResult<IActionResult>(edid.Value.payload.Any() ? fileResult : NoContent());
        }
        // Reached when the adapter has no default EDID entry for a defined connector.
        return Task.FromResult<IActionResult>(
            StatusCode(StatusCodes.Status404NotFound, new LocalErrorResponseStatus 
                                                      {ErrorCause = ErrorCause.NotFound,
                                                          Message = $"No EDID override found for video connector id :{videoConnectorId}."}));
    }

    /// <summary>
    /// Same flow as GetDefaultEdid, but it reads the override through TryGetEdidOverride: 400 for
    /// an undefined ID, 204 for an empty payload, the file otherwise, and 404 when there is none.
    /// </summary>
    [Produces(MediaTypeNames.Application.Octet, MediaTypeNames.Application.Json)]
    [Authorize(AuthenticationSchemes = "Bearer", Roles = UserRoles.Admin)]
    public override Task<IActionResult> GetEdidOverride(int videoConnectorId, 
        CancellationToken cancellationToken = new CancellationToken())
    {
        if (!videoSettingsAdapter.ConnectorIdIsValid(videoConnectorId))
        {
            return Task.FromResult<IActionResult>(BadRequest(new LocalErrorResponseStatus 
            {ErrorCause = ErrorCause.ParameterInvalid, 
                Message = $"The video connector id {videoConnectorId} is not defined."}));
        }
        if (videoSettingsAdapter.TryGetEdidOverride(videoConnectorId, out ( string fileName, byte[] payload)? edid))
        {
            var fileResult = new FileContentResult(edid.Value.payload, MediaTypeNames.Application.Octet) { FileDownloadName = edid.Value.fileName };
            
            return Task.FromResult<IActionResult>(edid.Value.payload.Any() ? fileResult : NoContent());
        }
        return Task.FromResult<IActionResult>(
            StatusCode(StatusCodes.Status404NotFound, new LocalErrorResponseStatus 
                                                      {ErrorCause = ErrorCause.NotFound,
                                                          Message = $"No EDID override found for video connector id :{videoConnectorId}."}));
    }

    /// <summary>
    /// Accepts the EDID as multipart form data or raw octets. Checks run in the order connector ID,
    /// file presence, length, then the adapter write.
    /// </summary>
    [Consumes("multipart/form-data", MediaTypeNames.Application.Octet)]
    [Authorize(AuthenticationSchemes = "Bearer", Roles = UserRoles.Admin)]
    public override async Task<IActionResult> OverrideEdid(IFormFile? body, int videoConnectorId, CancellationToken cancellationToken = new CancellationToken())
    {
        string actor = this.GetAuthenticatedUsername();
        string hostName = this.GetHostName();
        // Each rejection below is audited as a denial under the same setting name, so log entries
        // for one connector can be grouped.
        if (!videoSettingsAdapter.ConnectorIdIsValid(videoConnectorId))
        {
            logger.LogOperationDenialAuditMessage("set",
                $"Video connector {videoConnectorId} EDID",
                actor, hostName);

            return BadRequest(new LocalErrorResponseStatus
                {ErrorCause = ErrorCause.ParameterInvalid, Message = $"Video connector {videoConnectorId} is not defined."});
        }
        // A null IFormFile means no file part was bound. The message covers both an unsupported
        // connector and a missing EDID.
        if (body is null)
        {
            logger.LogOperationDenialAuditMessage("set",
                $"Video connector {videoConnectorId} EDID",
                actor, hostName);
            
            return BadRequest(new LocalErrorResponseStatus
                {ErrorCause = ErrorCause.MalformedBody, Message = $"Video connector {videoConnectorId} EDID management is not supported or EDID is missing."});
        }

        // The payload must be exactly InternalTypes.VideoSettings.EdidInfo.MaxEdidBytes bytes long. The stream is read in chunks
        // into one buffer that is kept for the adapter.
        int totalBytes = 0;
        // Collects the upload. Its contents are handed to the adapter as a new array from ToArray.
        using var edid = new MemoryStream();
        // The upload stream is disposed asynchronously when the method returns, on every return
        // path, including the early 400s inside the loop.
        await using var stream = body.OpenReadStream();
        // The read buffer is exactly one EDID in size, so a single read can fill it completely.
        var localBuffer = new byte[InternalTypes.VideoSettings.EdidInfo.MaxEdidBytes];
        int bytesRead;
        // ReadAsync returns 0 at end of stream, which ends the loop. The request's
        // cancellationToken can abort a slow upload.
        while ((bytesRead = await stream.ReadAsync(localBuffer, cancellationToken)) > 0)
        {
            // The size is checked before the chunk is written. With limit M, once M bytes have
            // been read, any further read of one or more bytes makes the total exceed M and gives
            // 400, and those bytes are never copied.
            if (totalBytes + bytesRead > InternalTypes.VideoSettings.EdidInfo.MaxEdidBytes)
            {
                logger.LogOperationDenialAuditMessage("set",
                    $"Video connector {videoConnectorId} EDID",
                    actor, hostName, "invalid size");
                return BadRequest(new LocalErrorResponseStatus
                    {ErrorCause = ErrorCause.MalformedBody, Message = $"Video connector {videoConnectorId} EDID payload is invalid because it is more than the required {InternalTypes.VideoSettings.EdidInfo.MaxEdidBytes} bytes."});
            }
            // The total is updated only after the overflow check passes, so it never exceeds the
            // limit.
            totalBytes += bytesRead;
            edid.Write(localBuffer, 0, bytesRead);
        }
        
        // Catches short uploads, including an empty file where totalBytes stays 0. After both
        // checks the length equals the limit exactly.
        if (totalBytes < InternalTypes.VideoSettings.EdidInfo.MaxEdidBytes)
        {
            logger.LogOperationDenialAuditMessage("set",
                $"Video connector {videoConnectorId} EDID",
                actor, hostName, "invalid size");
            return BadRequest(new LocalErrorResponseStatus
                {ErrorCause = ErrorCause.MalformedBody, Message = $"Video connector {videoConnectorId} EDID payload is invalid because it is less than the required {InternalTypes.VideoSettings.EdidInfo.MaxEdidBytes} bytes."});
        }

        // Only the length was checked here. The adapter receives the connector ID and the EDID bytes.
        var tableResult = await videoSettingsAdapter.SetEdidOverride(videoConnectorId, edid.ToArray());
        // Success and NoChange both answer 204. They differ only in the "No change" note in the
        // success audit.
        switch (tableResult)
        {
            case OperationOutcome.Success:
                logger.LogOperationSuccessAuditMessage("set",
                    $"Video connector {videoConnectorId} EDID",
                    actor, hostName);
                return NoContent();

            case OperationOutcome.NoChange:
                logger.LogOperationSuccessAuditMessage("set",
                    $"Video connector {videoConnectorId} EDID",
                    actor, hostName, "No change");
                return NoContent();
            
            // Any other outcome is audited as a failure and answered with 500, carrying the
            // outcome cast to ErrorCause.
            default:
                logger.LogOperationFailureAuditMessage("set",
                    $"Video connector {videoConnectorId} EDID",
                    actor, hostName,
                    info: "Unable to set EDID override");
                return StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus
                {
                    ErrorCause = (ErrorCause)tableResult,
                    Message = "Unable to set table.",
                }); 
        }     
    }

    /// <summary>
    /// Admin-only with no operational-mode check. An undefined connector is audited as a failure
    /// here, while OverrideEdid audits it as a denial.
    /// </summary>
    [Authorize(AuthenticationSchemes = "Bearer", Roles = UserRoles.Admin)]
    public override async Task<IActionResult> RemoveEdidOverride(int videoConnectorId, CancellationToken cancellationToken = new CancellationToken())
    {
        string actor = this.GetAuthenticatedUsername();
        string hostName = this.GetHostName();

        if (!videoSettingsAdapter.ConnectorIdIsValid(videoConnectorId))
        {
            logger.LogOperationFailureAuditMessage("remove",
                $"Video connector {videoConnectorId} EDID",
                actor, hostName, info: $"VideoId:= {videoConnectorId}");
            return BadRequest(new LocalErrorResponseStatus
            {ErrorCause = ErrorCause.ParameterInvalid, Message = $"The video connector id {videoConnectorId} is not defined."});
        }

        // Deletion is awaited. Its outcome picks among 204, 404 and 500.
        var outcome = await videoSettingsAdapter.DeleteEdidOverride(videoConnectorId);
        switch (outcome)
        {
            // A removed override answers 204 with no body.
            case OperationOutcome.Success:
                logger.LogOperationSuccessAuditMessage("remove",
                    $"Video connector {videoConnectorId} EDID",
                    actor, hostName);
                return NoContent();
            
            // For removal, Unchanged means there was no override to remove. It is answered with 404
            // and audited as a failure, unlike the set paths, where NoChange is a success.
            case OperationOutcome.Unchanged:
                logger.LogOperationFailureAuditMessage("remove",
                    $"Video connector {videoConnectorId} EDID",
                    actor, hostName,
                    $"No EDID override to remove for video connector id :{videoConnectorId}.");
                return StatusCode(StatusCodes.Status404NotFound, new LocalErrorResponseStatus 
                {ErrorCause = ErrorCause.NotFound,
                    Message = $"No EDID override found for video connector id :{videoConnectorId}."});
            
            // Unexpected outcomes give 500, with the outcome value cast into ErrorCause.
            default:
                logger.LogOperationFailureAuditMessage("remove",
                    $"Video connector {videoConnectorId} EDID",
                    actor, hostName);
                return StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus
                {
                    ErrorCause = (ErrorCause)outcome,
                    Message = "Unable to remove EDID."
                });
        }
    }
    #endregion

    #region Video pass through configuration
    
    /// <summary>
    /// Checks are layered: Tx mode, a defined ID, an entry in ConnectorInfos, output direction, and
    /// finally a stored setting. Each check has its own response.
    /// </summary>
    [Authorize(AuthenticationSchemes = "Bearer", Roles = UserRoles.Admin)]
    public override Task<ActionResult<EnableSetting>> GetVideoPassThroughSettings(int videoConnectorId, CancellationToken cancellationToken = new CancellationToken())
    {
        if (ControllerUtils.CheckForConflictWithDeviceMode(
                deviceAdapter,
                OperationalMode.Tx,
                out ConflictObjectResult? conflict))
        {
            return Task.FromResult<ActionResult<EnableSetting>>(conflict);
        }
        
        // An ID the adapter does not define gives 400 before any lookup.
        if (!videoSettingsAdapter.ConnectorIdIsValid(videoConnectorId))
        {
            return Task.FromResult<ActionResult<EnableSetting>>(BadRequest(new LocalErrorResponseStatus 
            {ErrorCause = ErrorCause.ParameterInvalid, Message = $"The video connector id {videoConnectorId} is not defined."}));
        }

        // A defined ID missing from ConnectorInfos gives a plain 404 with no error body, unlike
        // the other 404s in this file.
        if (!videoSettingsAdapter.ConnectorInfos.TryGetValue(videoConnectorId, out var connectorInfo))
        {
            return Task.FromResult<ActionResult<EnableSetting>>(NotFound());
        }

        // Pass-through is read only for output connectors. Input connectors give 400
        // ParameterInvalid even though the ID is valid.
        if (connectorInfo.Direction != IoConnectorDirection.Output)
        {
            return Task.FromResult<ActionResult<EnableSetting>>(BadRequest(new LocalErrorResponseStatus 
            {ErrorCause = ErrorCause.ParameterInvalid, Message = $"The video connector id {videoConnectorId} is not an output connector."}));
        }

        // Only a true return gives 200 with the setting. A false return gives 404 NotFound.
        if (videoSettingsAdapter.TryGetVideoPassThroughSettings(videoConnectorId, out EnableSetting? enableSetting))
        {
            return Task.FromResult<ActionResult<EnableSetting>>(Ok(enableSetting));
        }
        return Task.FromResult<ActionResult<EnableSetting>>(
            StatusCode(StatusCodes.Status404NotFound, new LocalErrorResponseStatus 
            {ErrorCause = ErrorCause.NotFound,
                Message = $"No pass through enable setting for video connector id :{videoConnectorId}."}));
    }

    /// <summary>
    /// Checks run in the order Tx mode, defined ID, body, then the awaited adapter write. An
    /// undefined ID is audited as a failure, while a missing body goes through the invalid-request
    /// denial helper.
    /// </summary>
    [Authorize(AuthenticationSchemes= "Bearer", Roles= UserRoles.Admin)]
    public override async Task<IActionResult> SetVideoPassThroughSettings([FromBody] EnableSetting? body, int videoConnectorId, CancellationToken cancellationToken = new CancellationToken())
    {
        string actor = this.GetAuthenticatedUsername();
        string hostName = this.GetHostName();

        // The same mode rule as the getter, so pass-through can only be changed when
        // ControllerUtils reports no conflict with Tx.
        if (ControllerUtils.CheckForConflictWithDeviceMode(
                deviceAdapter,
                OperationalMode.Tx,
                out ConflictObjectResult? conflict))
        {
            logger.LogOperationDenialAuditMessage("set",
                $"Video connector {videoConnectorId} pass through setting",
                actor, hostName,
                $"Set video pass through settings operational mode {deviceAdapter.OperationalModeSettings}");
            
            // The method is async, so the conflict result is returned directly, without
            // Task.FromResult.
            return conflict;
        }
        
        if (!videoSettingsAdapter.ConnectorIdIsValid(videoConnectorId))
        {
            logger.LogOperationFailureAuditMessage("set",
                $"Video connector {videoConnectorId} pass through setting",
                actor, hostName,
                $"Invalid video connector id:{videoConnectorId}.");
            return BadRequest(new LocalErrorResponseStatus 
            {ErrorCause = ErrorCause.ParameterInvalid, Message = $"The video connector id {videoConnectorId} is not defined."});
        }

        // A null body is rejected only after the ID check, so an undefined connector with no body
        // gets the ID error.
        if (body is null)
        {
            logger.LogDenialAuditMessageForInvalidRequest($"Video connector {videoConnectorId} pass through setting",
                actor, hostName);
            return BadRequest(new LocalErrorResponseStatus
            {ErrorCause = ErrorCause.MalformedBody, Message = "The passed-in connector enable setting is missing."});
        }

        // The adapter receives the connector ID and the whole EnableSetting. Its outcome picks the
        // response below.
        var outcome = await videoSettingsAdapter.SetVideoPassThroughSettings(videoConnectorId, body);
        switch (outcome)
        {
            // Success returns 200 with no body, while Unchanged returns 204. Clients that expect
            // one fixed success code must accept both.
            case OperationOutcome.Success:
                logger.LogOperationSuccessAuditMessage("set",
                    $"Video connector {videoConnectorId} pass through setting",
                    actor, hostName, $"to {body}");
                return Ok();
            
            // Unlike the USB host setter, Unchanged is audited here as a failure with the reason
            // "no new setting to change".
            case OperationOutcome.Unchanged:
                logger.LogOperationFailureAuditMessage("set",
                    $"Video connector {videoConnectorId} pass through setting",
                    actor, hostName,
                    "no new setting to change");
                return NoContent();
            
            // Any other outcome gives 500. The body includes the connector ID and the outcome cast
            // to ErrorCause.
            default:
                logger.LogOperationFailureAuditMessage("set",
                    $"Video connector {videoConnectorId} pass through setting",
                    actor, hostName,
                    info: $"Unable to set the new setting {body} on video connector id {videoConnectorId}");
                return StatusCode(StatusCodes.Status500InternalServerError, new LocalErrorResponseStatus
                {
                    ErrorCause = (ErrorCause)outcome,
                    Message = $"Unable to set new video pass through settings on video connector id {videoConnectorId}"
                }); ;
        }
    }
    #endregion
    
}
