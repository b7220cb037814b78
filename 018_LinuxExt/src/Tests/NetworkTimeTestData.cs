namespace LinuxExt.Tests;

/// <summary>
/// timesyncd.conf contents for the NTP tests, in the layout of the file systemd installs.
/// </summary>
internal static class NetworkTimeTestData
{
    public static string DefaultTimeSyncdContent { get; } = GetContentWithServerListString("#NTP=", "#FallbackNTP=0.debian.pool.ntp.org 1.debian.pool.ntp.org");

    /// <summary>
    /// The file with the given NTP= and FallbackNTP= lines.
    /// </summary>
    public static string GetContentWithServerListString(string ntpLine, string fallbackLine) =>
        $"#  See timesyncd.conf(5) for details.\n\n[Time]\n{ntpLine}\n{fallbackLine}\n#RootDistanceMaxSec=5\n#PollIntervalMinSec=32\n#PollIntervalMaxSec=2048\n";
}
