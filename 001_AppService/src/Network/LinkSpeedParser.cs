using LinuxExt.Interfaces;

namespace AppService.Network;

/// <summary>
/// Keeps a logger named after this class and the Linux process provider it was given.
/// </summary>
public class LinkSpeedParser : ILinkSpeedParser
{
    private readonly ILogger logger;

    private readonly ILinuxProcessControlProvider linuxProcessProvider;

    public LinkSpeedParser(ILoggerFactory loggerFactory, ILinuxProcessControlProvider linuxProcessProvider)
    {
        this.logger = loggerFactory.CreateLogger<LinkSpeedParser>();

        this.linuxProcessProvider = linuxProcessProvider;
    }
}
