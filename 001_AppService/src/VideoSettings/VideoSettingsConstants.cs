/*
 * Fixed EDID locations, the connector count and the default connector indices for video settings,
 * plus a helper that builds per-connector EDID file paths.
 */
using System.IO;

namespace AppService.VideoSettings;

internal static class VideoSettingsConstants
{
    public static string EdidRootPath { get; } = "/rw/edid";
    public static string DefaultInputEdidPath { get; } = "/run/media/mmcblk0p1/SYSTEM/EDID.BIN";
    public static int VideoConnectorCount { get; } = 2;
    public static int DefaultStreamConnectorIndex { get; } = 0;
    public static int DefaultDisplayConnectorIndex { get; } = 1;
}

internal static class VideoSettingsPath
{
    /// <summary>
    /// For example, connectorId 1 gives "/rw/edid/video-1.bin". Any integer is accepted.
    /// </summary>
    public static string GetEdidFilePath(int connectorId) => Path.Combine(VideoSettingsConstants.EdidRootPath, $"video-{connectorId}.bin");
}
