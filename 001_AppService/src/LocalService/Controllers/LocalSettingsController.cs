/*
 * Serves the OSD endpoints of the settings API by passing each request to the OSD adapter. Every
 * endpoint first checks the device's operational mode against Rx and returns the conflict result
 * that ControllerUtils supplies if the mode does not match. The read endpoints return adapter
 * properties in already-completed tasks. The write endpoints await an adapter call and then return
 * 204 NoContent on success. On failure, DescribeFailure and ErrorResult turn the outcome into an
 * error status and body. Only ShowOSD and HideOSD write audit log entries, for denial, success and
 * failure.
 */
using AppService.Controllers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using ServiceCommon.Extensions;
using ServiceCommon.Extensions.AuditLogging;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using OperationOutcome = InternalTypes.Device.OperationOutcome;
using OperationOutcomeExtensions = InternalTypes.Device.OperationOutcomeExtensions;

namespace LocalService.Controllers
{
	[Consumes("application/json")]
	[Produces("application/json")]
	public class LocalSettingsController : SettingsControllerBase
	{
		/// <summary>
		/// Named after the runtime type, and used only by the audit calls in ShowOSD and HideOSD.
		/// </summary>
		readonly ILogger logger;
		/// <summary>
		/// Used only to check the operational mode before any OSD access.
		/// </summary>
		readonly IDevicePublicDataAdapter deviceAdapter;
		/// <summary>
		/// Source of all OSD state that is read and target of all OSD changes.
		/// </summary>
		readonly IOSDDataAdapter osdAdapter;

		public LocalSettingsController(ILoggerFactory loggerFactory, IDevicePublicDataAdapter deviceAdapter, IOSDDataAdapter osdDataAdapter)
		{
			// GetType() rather than a fixed type, so a derived controller logs under its own
			// category.
			logger = loggerFactory.CreateLogger(GetType());
			this.deviceAdapter = deviceAdapter;
			osdAdapter = osdDataAdapter;
		}


		#region Endpoint: GET osd/visibility

		/// <summary>
		/// Nothing is awaited, so the property value is wrapped in a completed task.
		/// </summary>
		public override Task<ActionResult<bool>> IsOsdVisible(CancellationToken cancellationToken = default)
		{
			// The mode check runs before the adapter is read, so requests outside Rx mode never
			// touch OSD state.
			if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out var conflict))
				return Task.FromResult<ActionResult<bool>>(conflict);

			return Task.FromResult<ActionResult<bool>>(Ok(osdAdapter.IsOSDVisible));
		}

		#endregion



		#region Endpoint: PUT osd/visibility

		public override async Task<IActionResult> ShowOSD(CancellationToken cancellationToken = default)
		{
			const string operation = "Show OSD";
			// User and host are captured before the mode check so that the denial entry can also
			// name the caller.
			string username = this.GetAuthenticatedUsername();
			string host = this.GetHostName();

			if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out var conflict))
			{
				logger.LogDenialAuditMessageForInvalidRequest(operation, username, host,
					$"OSD operations are only supported in {OperationalMode.Rx} operational mode");
				return conflict;
			}

			// ConfigureAwait(false): the rest of the method only builds results and logs, so it
			// does not need the captured context.
			var outcome = await osdAdapter.ShowOSDAsync().ConfigureAwait(false);
			if (OperationOutcomeExtensions.IsSuccess(outcome))
			{
				logger.LogOperationSuccessAuditMessage(operation, username, host);
				return NoContent();
			}

			// For example, Failure_OSD_Not_Available becomes 424 with "OSD manager is not
			// initialized."; any other outcome becomes 500 with "Failed to show OSD (<outcome>)."
			var (statusCode, message) = DescribeFailure(outcome, "show OSD");
			logger.LogOperationFailureAuditMessage(operation, string.Empty, username, host, message);
			return ErrorResult(statusCode, message);
		}

		#endregion



		#region Endpoint: DELETE osd/visibility

		/// <summary>
		/// Mirrors ShowOSD step for step, with the same audit entries and error mapping.
		/// </summary>
		public override async Task<IActionResult> HideOSD(CancellationToken cancellationToken = default)
		{
			const string operation = "Hide OSD";
			string username = this.GetAuthenticatedUsername();
			string host = this.GetHostName();

			if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out var conflict))
			{
				logger.LogDenialAuditMessageForInvalidRequest(operation, username, host,
					$"OSD operations are only supported in {OperationalMode.Rx} operational mode");
				return conflict;
			}

			var outcome = await osdAdapter.HideOSDAsync().ConfigureAwait(false);
			if (OperationOutcomeExtensions.IsSuccess(outcome))
			{
				logger.LogOperationSuccessAuditMessage(operation, username, host);
				return NoContent();
			}

			var (statusCode, message) = DescribeFailure(outcome, "hide OSD");
			logger.LogOperationFailureAuditMessage(operation, string.Empty, username, host, message);
			return ErrorResult(statusCode, message);
		}

		#endregion



		#region Endpoint: GET osd/settings/overlay/message/box

		public override Task<ActionResult<OverlayMessageBoxSettings>> GetOverlayMessageBoxSettings(CancellationToken cancellationToken = default)
		{
			if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out var conflict))
				return Task.FromResult<ActionResult<OverlayMessageBoxSettings>>(conflict);

			return Task.FromResult<ActionResult<OverlayMessageBoxSettings>>(Ok(osdAdapter.OverlayMessageBoxSettings));
		}

		#endregion



		#region Endpoint: PUT osd/settings/overlay/message/box

		/// <summary>
		/// Unlike ShowOSD and HideOSD, this endpoint writes no audit entries.
		/// </summary>
		public override async Task<IActionResult> SetOverlayMessageBoxSettings([FromBody] OverlayMessageBoxSettings body, CancellationToken cancellationToken = default)
		{
			// The mode check comes before the null check, so a missing body outside Rx mode gets
			// the conflict result, not 400.
			if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out var conflict))
				return conflict;

			// Body is null when it is absent or could not be bound from the request JSON.
			if (body == null)
				return BadRequest("The overlay message box settings are missing or badly formatted.");

			var outcome = await osdAdapter.SetOverlayMessageBoxSettingsAsync(body).ConfigureAwait(false);
			if (OperationOutcomeExtensions.IsSuccess(outcome))
				return NoContent();

			var (statusCode, message) = DescribeFailure(outcome, "set the overlay message box settings");
			return ErrorResult(statusCode, message);
		}

		#endregion



		#region Endpoint: DELETE osd/settings/overlay/message/box

		/// <summary>
		/// Needs no body, so only the mode check comes before the adapter call.
		/// </summary>
		public override async Task<IActionResult> ClearOverlayMessageBoxSettings(CancellationToken cancellationToken = default)
		{
			if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out var conflict))
				return conflict;

			var outcome = await osdAdapter.ClearOverlayMessageBoxSettingsAsync().ConfigureAwait(false);
			if (OperationOutcomeExtensions.IsSuccess(outcome))
				return NoContent();

			var (statusCode, message) = DescribeFailure(outcome, "clear the overlay message box settings");
			return ErrorResult(statusCode, message);
		}

		#endregion



		#region Endpoint: GET osd/message

		public override Task<ActionResult<OverlayMessage>> GetOverlayMessage(CancellationToken cancellationToken = default)
		{
			if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out var conflict))
				return Task.FromResult<ActionResult<OverlayMessage>>(conflict);

			return Task.FromResult<ActionResult<OverlayMessage>>(Ok(osdAdapter.OverlayMessage));
		}

		#endregion



		#region Endpoint: PUT osd/message

		/// <summary>
		/// Same sequence as SetOverlayMessageBoxSettings: mode check, then null body check, then
		/// the adapter call.
		/// </summary>
		public override async Task<IActionResult> SetOverlayMessage([FromBody] OverlayMessage body, CancellationToken cancellationToken = default)
		{
			if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out var conflict))
				return conflict;

			if (body == null)
				return BadRequest("The overlay message is missing or badly formatted.");

			var outcome = await osdAdapter.SetOverlayMessageAsync(body).ConfigureAwait(false);
			if (OperationOutcomeExtensions.IsSuccess(outcome))
				return NoContent();

			var (statusCode, message) = DescribeFailure(outcome, "set the overlay message");
			return ErrorResult(statusCode, message);
		}

		#endregion



		#region Endpoint: DELETE osd/message

		public override async Task<IActionResult> ClearOverlayMessage(CancellationToken cancellationToken = default)
		{
			if (ControllerUtils.CheckForConflictWithDeviceMode(deviceAdapter, OperationalMode.Rx, out var conflict))
				return conflict;

			var outcome = await osdAdapter.ClearOverlayMessageAsync().ConfigureAwait(false);
			if (OperationOutcomeExtensions.IsSuccess(outcome))
				return NoContent();

			var (statusCode, message) = DescribeFailure(outcome, "clear the overlay message");
			return ErrorResult(statusCode, message);
		}

		#endregion



		#region Local Members

		/// <summary>
		/// Only Failure_OSD_Not_Available maps to 424 FailedDependency. Every other outcome,
		/// including unexpected ones, maps to 500, and the message includes the action text and the
		/// outcome's name.
		/// </summary>
		static (HttpStatusCode StatusCode, string Message) DescribeFailure(OperationOutcome outcome, string action) =>
			outcome == OperationOutcome.Failure_OSD_Not_Available
				? (HttpStatusCode.FailedDependency, "OSD manager is not initialized.")
				: (HttpStatusCode.InternalServerError, $"Failed to {action} ({outcome}).");

		/// <summary>
		/// Code repeats the numeric status as a string; for example, 424 gives Code "424". This
		/// lets clients read the status from the body as well as from the response.
		/// </summary>
		IActionResult ErrorResult(HttpStatusCode statusCode, string message) =>
			StatusCode((int)statusCode, new ErrorResponseStatus
			{
				Code = ((int)statusCode).ToString(),
				Message = message,
			});

		#endregion
	}
}
