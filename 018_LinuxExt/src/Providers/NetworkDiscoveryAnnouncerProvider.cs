using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using LinuxExt.FileOperation;
using LinuxExt.Interfaces;
using LinuxExt.Types;

namespace LinuxExt.Providers;

/// <summary>
/// Provider for the management of the network configuration of the device for the discovery client.
/// </summary>
public class NetworkDiscoveryAnnouncerProvider : INetworkDiscoveryAnnouncerProvider
{
    private const string AvahiConfFilePath = "/etc/avahi/avahi-daemon.conf";
    private const string AvahiUseIpv4 = "use-ipv4";
    private const string AvahiUseIpv6 = "use-ipv6";
    private const string AvahiAllowInterfaces = "allow-interfaces";
    private const string AvahiDisablePublish = "disable-publishing";
    private const string SystemdResolvedConfFilePath = "/etc/systemd/resolved.conf";
    private const string LlmnrInterfacePathFormat = "/etc/systemd/network/10-netplan-{0}.network.d/{0}-override.conf";
    private const string LlmnrConfigurationName = "LLMNR";

    private readonly ILogger logger;
    private readonly ILinuxProcessControlProvider linuxProcess;
    private readonly IFileSystemOperationProvider fileSystemOperationProvider;

    /// <summary>
    /// Create the manager for network discovery announcer.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="linuxProcess">The linux process interface.</param>
    /// <param name="fileSystemOperationProvider">The file system operation provider.</param>
    public NetworkDiscoveryAnnouncerProvider(ILogger<NetworkDiscoveryAnnouncerProvider> logger, ILinuxProcessControlProvider linuxProcess, IFileSystemOperationProvider fileSystemOperationProvider)
    {
        this.logger = logger;
        this.linuxProcess = linuxProcess;
        this.fileSystemOperationProvider = fileSystemOperationProvider;
    }

    /// <summary>
    /// Set the device discovery of for the network
    /// </summary>
    /// <param name="clientType">The client type of the discovery.</param>
    /// <param name="active">Is the discovery active or not.</param>
    /// <param name="affectedInterfaces">The interface on which discovery must be available on. If blank, available on all of the interfaces.</param>
    /// <returns>If operation was successful.</returns>
    public bool SetDiscoveryMethod(DeviceDiscoveryMethod clientType, bool active, List<string> affectedInterfaces)
    {
        bool result = true;
        switch (clientType)
        {
            case DeviceDiscoveryMethod.MDNS:
                result &= ToggleMDNS(active, affectedInterfaces);
                // The restart is issued even when the file edit failed, so avahi reloads whatever
                // the file now holds; Launch does not wait, so the returned result reflects only
                // the file edit.
                linuxProcess.Execute("systemctl", "restart avahi-daemon", ProcessStartType.Launch);
                break;
            case DeviceDiscoveryMethod.LLMNR:
                // The global resolved.conf is edited first; its result and each interface result
                // are combined with &=, so one failure makes the whole call false while the
                // remaining files are still edited.
                result &= EditLLMNRFile(SystemdResolvedConfFilePath, active);

                // With an empty list only the global file changes; each interface needs an
                // existing override file that already holds an LLMNR line, otherwise it is
                // reported as a failure.
                foreach (string affectedInterface in affectedInterfaces)
                {
                    string interfaceConfPath = string.Format(LlmnrInterfacePathFormat, affectedInterface);
                    result &= EditLLMNRFile(interfaceConfPath, active);
                }

                // Fire and forget: netplan apply runs to completion on a worker thread before
                // systemd-resolved is restarted, but the caller returns before either finishes and
                // their outcomes are not observed.
                Task.Run(() =>
                {
                    return linuxProcess.Execute("netplan", "apply", ProcessStartType.Wait, null);
                }).ContinueWith(_ =>
                {
                    return Task.Run(() =>
                    {
                        return linuxProcess.Execute("systemctl", "restart systemd-resolved", ProcessStartType.Launch);
                    });
                });
                break;
        }

        return result;
    }

    /// <summary>
    /// Set the possible client type and interfaces and the configuration mode (announce ? discovery).
    /// </summary>
    /// <param name="clientType">The client type.</param>
    /// <param name="mode">The configuration mode.</param>
    /// <param name="affectedInterfaces">The list of affected interfaces.</param>
    /// <returns>Returns true if the clientType, configuration mode and interface are valid, false otherwise.</returns>
    public bool SetMode(DeviceDiscoveryMethod clientType, DiscoveryMode mode, List<string> affectedInterfaces)
    {
        if (clientType == DeviceDiscoveryMethod.Unknown)
        {
            logger.LogError("Discovery method is unknown.");
            return false;
        }

        // Any mode without the Announcer flag turns the method off, so a discovery-only mode
        // disables announcing.
        bool announce = mode.HasFlag(DiscoveryMode.Announcer);
        return SetDiscoveryMethod(clientType, announce, affectedInterfaces);
    }

    /// <summary>
    /// Check if the discovery method is available on which of the linux interface, and if so, the interfaces it is available on.
    /// </summary>
    /// <returns>The list of interface the discovery method is available on, empty if none or if no interface are supported</returns>
    public (bool success, List<string> interfaces) GetInternalLinkLocalData(List<string> affectedInterfaces)
    {
        // The flag is true only when at least one listed interface file holds "LLMNR=yes"; missing
        // or unreadable files are logged and skipped, never failing the call.
        bool hasLLMNR = false;
        List<string> interfaces = new();
        foreach (string affectedInterface in affectedInterfaces)
        {
            string interfaceConfPath = string.Format(LlmnrInterfacePathFormat, affectedInterface);
            if (fileSystemOperationProvider.File.Exists(interfaceConfPath))
            {
                try
                {
                    string content = fileSystemOperationProvider.File.ReadAllText(interfaceConfPath);
                    // A plain substring test, so "LLMNR=yes" inside a commented line also counts,
                    // while spacing such as "LLMNR = yes" does not.
                    if (content.Contains("LLMNR=yes"))
                    {
                        interfaces.Add(affectedInterface);
                        hasLLMNR = true;
                    }
                }
                catch (Exception exception)
                {
                    logger.LogError(exception, "An unexpected error occured while doing operation with file {Filename}.", interfaceConfPath);
                }
            }
            else
            {
                logger.LogError("File {Filename} does not exist.", interfaceConfPath);
            }
        }

        return (hasLLMNR, interfaces);
    }

    private bool EditLLMNRFile(string filename, bool active)
    {
        if (fileSystemOperationProvider.File.Exists(filename))
        {
            try
            {
                List<string> lines = fileSystemOperationProvider.File.ReadAllLines(filename).ToList();
                // Only the first line containing "LLMNR" is rewritten, and the whole line is
                // replaced, so any comment or indentation on it is lost.
                int llmnrLineIndex = lines.FindIndex(x => x.Contains(LlmnrConfigurationName));
                if (llmnrLineIndex != -1)
                {
                    lines[llmnrLineIndex] = "LLMNR=" + (active ? "yes" : "no");
                    fileSystemOperationProvider.File.WriteAllLines(filename, lines.ToArray());
                    logger.LogInformation("Configuration modified in file {Filename} : {LLMNRValue}.", filename, lines[llmnrLineIndex]);
                    return true;
                }
                else
                {
                    logger.LogError("Configuration for {LLMNRConfig} does not exist in file {Filename}.", LlmnrConfigurationName, filename);
                    return false;
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "An unexpected error occured while doing operation with file {Filename}.", filename);
                return false;
            }
        }
        else
        {
            logger.LogError("File {Filename} does not exist.", filename);
            return false;
        }
    }

    /// <summary>
    /// Toggle MDNS publication & discovery.
    /// </summary>
    /// <param name="enable">If true, MDNS will be set to be enable, otherwise it will remain disable.</param>
    /// <param name="affectedInterfaces">The affected interfaces where MDNS discovery will be enable.</param>
    /// <returns>True if operation was a success, false otherwise.</returns>
    private bool ToggleMDNS(bool enable, List<string> affectedInterfaces)
    {
        if (fileSystemOperationProvider.File.Exists(AvahiConfFilePath))
        {
            try
            {
                var lines = fileSystemOperationProvider.File.ReadAllLines(AvahiConfFilePath).ToList();
                int use_ipv4LineIndex = lines.FindIndex(l => l.Contains(AvahiUseIpv4));
                int use_ipv6LineIndex = lines.FindIndex(l => l.Contains(AvahiUseIpv6));
                int allow_interfacesLineIndex = lines.FindIndex(l => l.Contains(AvahiAllowInterfaces));
                int disable_publishLineIndex = lines.FindIndex(l => l.Contains(AvahiDisablePublish));
                // All four keys must already be present; the file is left unchanged if any one is
                // missing, because only existing lines are replaced and none are appended.
                if (use_ipv4LineIndex != -1 && use_ipv6LineIndex != -1 && allow_interfacesLineIndex != -1 && disable_publishLineIndex != -1)
                {
                    lines[use_ipv4LineIndex] = "use-ipv4=" + (enable ? "yes" : "no");
                    lines[use_ipv6LineIndex] = "use-ipv6=no"; // IPv6 is NOT supported.
                    // An empty list writes "allow-interfaces=" with no value; the names are joined
                    // with ", ", e.g. eth0 and eth1 give "allow-interfaces=eth0, eth1".
                    lines[allow_interfacesLineIndex] = "allow-interfaces=" + string.Join(", ", affectedInterfaces);
                    // Publishing is the inverse of enable: enable=true writes
                    // "disable-publishing=no".
                    lines[disable_publishLineIndex] = "disable-publishing=" + (!enable ? "yes" : "no");
                    fileSystemOperationProvider.File.WriteAllLines(AvahiConfFilePath, lines.ToArray());
                    logger.LogInformation("Configuration modified in file {Filename} : {IPv4Value}, {IPv6Value}, {AvahiAllowInterfacesValue} and {DisablePublish}.", AvahiConfFilePath, lines[use_ipv4LineIndex], lines[use_ipv6LineIndex], lines[allow_interfacesLineIndex], lines[disable_publishLineIndex]);
                    return true;
                }
                else
                {
                    logger.LogError("Configuration for {IPv4Config}, {IPv6Config}, {AllowInterfacesConfig} and/or {DisablePublishingConfig} does not exist in file {Filename}.", AvahiUseIpv4, AvahiUseIpv6, AvahiAllowInterfaces, AvahiDisablePublish, AvahiConfFilePath);
                    return false;
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "An unexpected error occured while doing operation with file {Filename}.", AvahiConfFilePath);
                return false;
            }
        }
        else
        {
            logger.LogError("File {Filename} does not exist.", AvahiConfFilePath);
            return false;
        }
    }
}
