/*
 * Reads an interface's link speed in Mb/s by running ethtool for that interface through the
 * injected process provider and taking the number from its Speed line with a generated regex.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using LinuxExt;
using LinuxExt.Interfaces;

namespace AppService.Network;

public partial class LinkSpeedParser : ILinkSpeedParser
{
    private const string EthToolCommand = "ethtool";

    private readonly ILogger logger;

    private readonly ILinuxProcessControlProvider linuxProcessProvider;

    public LinkSpeedParser(ILoggerFactory loggerFactory, ILinuxProcessControlProvider linuxProcessProvider)
    {
        this.logger = loggerFactory.CreateLogger<LinkSpeedParser>();

        this.linuxProcessProvider = linuxProcessProvider;
    }

    /// <inheritdoc/>
    public bool TryGetLinkSpeedFromEthTool(string interfaceName, [NotNullWhen(true)] out int? speed)
    {
        speed = null;

        var exitCode = this.linuxProcessProvider.Execute(EthToolCommand, interfaceName, ProcessStartType.Wait, out var output, false, out _);
        // A null output is matched as an empty string, so it ends in the false branch and does not
        // throw.
        var match = EthToolSpeedRegex().Match(output ?? string.Empty);

        if (exitCode != 0 || !match.Success)
        {
            this.logger.LogDebug("No link speed from {Command} for {Interface} (exit code {ExitCode}).", EthToolCommand, interfaceName, exitCode);
            return false;
        }

        // The captured group holds only digits, so "Speed: 2500Mb/s" yields 2500.
        speed = int.Parse(match.Groups[1].Value);
        return true;
    }

    /// <summary>
    /// ethtool's line "Speed: 1000Mb/s"; "Speed: Unknown!" has no match.
    /// </summary>
    [GeneratedRegex(@"Speed:\s*(\d+)\s*Mb/s")]
    private static partial Regex EthToolSpeedRegex();
}
