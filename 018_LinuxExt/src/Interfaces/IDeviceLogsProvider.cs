namespace LinuxExt.Interfaces;

/// <summary>
/// Packs the device logs for download.
/// </summary>
public interface IDeviceLogsProvider
{
    /// <summary>
    /// Zips the log folder that logScriptArgs names; filepath is the zip file.
    /// </summary>
    (bool Success, string? Error) ZipGenericLogFolder(string logScriptArgs, out string? filepath);

    /// <summary>
    /// Zips the audit folder that logScriptArgs names; filepath is the zip file.
    /// </summary>
    (bool Success, string? Error) ZipAuditsFolder(string logScriptArgs, out string? filepath);

    (bool Success, string? Error) DeleteDiagnosticLogsFolder();
}
