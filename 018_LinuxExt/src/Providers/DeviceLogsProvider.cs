using System.IO.Compression;
using LinuxExt.Interfaces;
using Microsoft.Extensions.Logging;

namespace LinuxExt.Providers;

/// <summary>
/// Stand-in for the device's log script, which is not part of the sources: packs the folder
/// /data/&lt;logScriptArgs&gt; ("logs" for the diagnostic logs, "audits" for the audit logs) into a
/// zip file in the temporary folder. The caller deletes the zip once it is sent.
/// </summary>
public class DeviceLogsProvider : IDeviceLogsProvider
{
    private const string LogsRootPath = "/data";
    private const string DiagnosticLogsFolderName = "logs";
    private readonly ILogger logger;

    public DeviceLogsProvider(ILogger<DeviceLogsProvider> logger)
    {
        this.logger = logger;
    }

    /// <inheritdoc/>
    public (bool Success, string? Error) ZipGenericLogFolder(string logScriptArgs, out string? filepath) => ZipFolder(logScriptArgs, out filepath);

    /// <inheritdoc/>
    public (bool Success, string? Error) ZipAuditsFolder(string logScriptArgs, out string? filepath) => ZipFolder(logScriptArgs, out filepath);

    /// <inheritdoc/>
    public (bool Success, string? Error) DeleteDiagnosticLogsFolder()
    {
        var folder = Path.Combine(LogsRootPath, DiagnosticLogsFolderName);
        try
        {
            // The folder itself stays, so that the loggers can go on writing into it.
            foreach (var entry in new DirectoryInfo(folder).EnumerateFileSystemInfos())
            {
                if (entry is DirectoryInfo directory)
                {
                    directory.Delete(true);
                }
                else
                {
                    entry.Delete();
                }
            }

            return (true, null);
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            logger.LogError(e, "Failed to delete the diagnostic logs in {Folder}.", folder);
            return (false, $"Failed to delete the diagnostic logs: {e.Message}");
        }
    }

    private (bool Success, string? Error) ZipFolder(string folderName, out string? filepath)
    {
        filepath = null;
        var folder = Path.Combine(LogsRootPath, folderName);
        if (!Directory.Exists(folder))
        {
            logger.LogError("Log folder {Folder} does not exist.", folder);
            return (false, $"Log folder {folder} does not exist.");
        }

        try
        {
            var zipPath = Path.Combine(Path.GetTempPath(), $"{folderName}-{DateTime.UtcNow:yyyyMMdd-HHmmss}.zip");
            File.Delete(zipPath);
            ZipFile.CreateFromDirectory(folder, zipPath);
            filepath = zipPath;
            return (true, null);
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            logger.LogError(e, "Failed to zip the log folder {Folder}.", folder);
            return (false, $"Failed to zip the log folder: {e.Message}");
        }
    }
}
