/*
 * Serves the device's diagnostic and audit logs as zip downloads and deletes the diagnostic log
 * folder, all through an injected IDeviceLogsProvider. Both downloads pass a provider zip method
 * and a fixed argument string to GetFileStream. The provider reports success, an error text and
 * the zip path, and a failure becomes a 500 carrying that error text, or an empty message when
 * there is none.
 */
using LinuxExt.Interfaces;
using Microsoft.AspNetCore.Mvc;
using ServiceCommon;

#pragma warning disable NUD001

namespace MgmtService.Controllers
{
    [Consumes("application/json"), Produces("application/json")]
    public class LogsController : LogsControllerBase {
        private readonly IDeviceLogsProvider provider;
        /// <summary>
        /// Fixed argument strings handed to the provider's zip methods, one for audits and one for
        /// diagnostics.
        /// </summary>
        private readonly string auditLogsArgs = "audits";
        private readonly string diagnosticLogsArgs = "logs";

        public LogsController(IDeviceLogsProvider provider)
        {
            this.provider = provider;
        }

        [Microsoft.AspNetCore.Authorization.Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override async Task<IActionResult> GetDiagnosticLogs(CancellationToken cancellationToken = default)
        {
            return GetFileStream(provider.ZipGenericLogFolder, diagnosticLogsArgs, out string? error) is SelfDeletingFileStream fileStream ? await Task.FromResult<IActionResult>(fileStream) : StatusCode(500, new ErrorResponseStatus { Message = error ?? string.Empty });
        }

        [Microsoft.AspNetCore.Authorization.Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override async Task<IActionResult> DeleteDiagnosticLogs(CancellationToken cancellationToken = default) {
            // Keeps the async signature while the provider call below runs synchronously.
            await Task.CompletedTask.ConfigureAwait(false);
            (bool Success, string? Error) result = this.provider.DeleteDiagnosticLogsFolder();
            return result.Success ? NoContent() : StatusCode(500, new ErrorResponseStatus { Message = result.Error ?? string.Empty });
        }
        
        [Microsoft.AspNetCore.Authorization.Authorize(AuthenticationSchemes = "Bearer", Roles = "Admin")]
        public override async Task<IActionResult> GetAuditLogs([FromQuery] string password, CancellationToken cancellationToken = default) {
            return GetFileStream(provider.ZipAuditsFolder, auditLogsArgs, out string? error) is SelfDeletingFileStream fileStream ? await Task.FromResult<IActionResult>(fileStream) : StatusCode(500, new ErrorResponseStatus { Message = error ?? string.Empty });
        }

        [Microsoft.AspNetCore.Authorization.Authorize(AuthenticationSchemes = "Bearer")]
        public override async Task<IActionResult> DownloadFirmwareUpdateLogs(CancellationToken cancellationToken = default) {
            await Task.CompletedTask.ConfigureAwait(false);
            // Always answers 403 without consulting the provider, for any caller that passes
            // Bearer authentication, since no role is required here.
            return StatusCode(403);
        }

        #region Helper methods ==================================================================================================

        /// <summary>
        /// Runs the given zip method and copies its error out whatever the outcome. Only when it
        /// succeeds with a non-null path does it open the file for reading and wrap the path and
        /// stream in a SelfDeletingFileStream with a zip content type. Otherwise it returns null,
        /// which the callers turn into a 500.
        /// </summary>
        private static SelfDeletingFileStream? GetFileStream(PrepareGenericLogZipDelegate prepareLog, string logScriptArgs, out string? outError)
        {
            (bool success, string? error) = prepareLog(logScriptArgs, out string? filepath);
            outError = error;
            if (success && filepath != null)
            {
                string fileName = Path.GetFileName(filepath) ?? "logs.zip";
                FileStream fileStream = System.IO.File.OpenRead(filepath);
                SelfDeletingFileStream fileResult = new (filepath, fileStream, "application/zip", fileName);
                return fileResult;
            }
            else
            {
                return default;
            }
        }

        /// <summary>
        /// The shape that both provider zip methods match, so GetFileStream can take either one as
        /// a method group.
        /// </summary>
        private delegate (bool, string?) PrepareGenericLogZipDelegate(string logScriptArgs, out string? filepath);

        #endregion
    }
}
