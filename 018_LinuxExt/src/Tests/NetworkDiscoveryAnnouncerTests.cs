/*
 * Checks how NetworkDiscoveryAnnouncerProvider rewrites the avahi-daemon and systemd LLMNR
 * configuration files when a discovery method is switched on or off or given a mode. Each test
 * seeds a dictionary of path to file text and wraps it in a substituted file-system provider from
 * BuildMockFileSystemOperationProvider. It then runs the provider and reads the same dictionary
 * back, because the substitute stores WriteAllLines calls into it. The logger and process-control
 * dependencies are bare substitutes, so any command the provider issues does nothing and is not
 * checked.
 */
using LinuxExt.FileOperation;
using LinuxExt.Interfaces;
using LinuxExt.Providers;
using LinuxExt.Types;
using Microsoft.Extensions.Logging;
using NSubstitute;
using NSubstitute.ReceivedExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static System.Net.Mime.MediaTypeNames;

namespace LinuxExt.Tests;

public class NetworkDiscoveryAnnouncerTests
{
    #region MDNS
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SetDiscoveryMdnsTest(bool active)
    {
        // The seed lists only eth1 in allow-interfaces, so the expected "eth0, eth1" can only come
        // from a rewrite. The use-ipv6=no line is expected to stay as it is.
        var filesContentByFilePath = new Dictionary<string, string>()
        {
            { "/etc/avahi/avahi-daemon.conf", "use-ipv4=no\nuse-ipv6=no\nallow-interfaces=eth1\ndisable-publishing=no" },
        };

        var fakeLogger = Substitute.For<ILogger<NetworkDiscoveryAnnouncerProvider>>();
        var linuxProcessControlProvider = Substitute.For<ILinuxProcessControlProvider>();
        var mockFileProvider = BuildMockFileSystemOperationProvider(filesContentByFilePath);
        var provider = new NetworkDiscoveryAnnouncerProvider(fakeLogger, linuxProcessControlProvider, mockFileProvider);

        Assert.True(
            provider.SetDiscoveryMethod(
                clientType: DeviceDiscoveryMethod.MDNS,
                active: active,
                affectedInterfaces: new List<string>() { "eth0","eth1" }));

        // Traced for active = true this expects use-ipv4=yes, allow-interfaces=eth0, eth1 and
        // disable-publishing=no; for false it expects use-ipv4=no and disable-publishing=yes. The
        // mock joins written lines with "\n", so the expected text uses "\n" with no trailing
        // newline.
        Assert.Equal(
            $"use-ipv4={(active ? "yes" : "no")}\nuse-ipv6=no\nallow-interfaces=eth0, eth1\ndisable-publishing={(active ? "no" : "yes")}",
            filesContentByFilePath["/etc/avahi/avahi-daemon.conf"]);
    }
    #endregion 

    #region LLMNR
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SetDiscoveryLlmnrTest(bool active)
    {
        // Only these three paths exist in the mock, and each per-interface path carries the
        // interface name twice. All three files must end up with the same LLMNR value.
        var filesContentByFilePath = new Dictionary<string, string>()
        {
            { "/etc/systemd/resolved.conf", "LLMNR=no" },
            { "/etc/systemd/network/10-netplan-eth0.network.d/eth0-override.conf", "LLMNR=no" },
            { "/etc/systemd/network/10-netplan-eth1.network.d/eth1-override.conf", "LLMNR=no" },
        };

        var fakeLogger = Substitute.For<ILogger<NetworkDiscoveryAnnouncerProvider>>();
        var linuxProcessControlProvider = Substitute.For<ILinuxProcessControlProvider>();
        var mockFileProvider = BuildMockFileSystemOperationProvider(filesContentByFilePath);
        var provider = new NetworkDiscoveryAnnouncerProvider(fakeLogger, linuxProcessControlProvider, mockFileProvider);

        Assert.True(
            provider.SetDiscoveryMethod(
                clientType: DeviceDiscoveryMethod.LLMNR,
                active: active,
                affectedInterfaces: new List<string>() { "eth0", "eth1" }));

        // With active = false the expected text equals the seed, so that case shows only that the
        // call succeeds and keeps the line intact.
        Assert.Equal(
            $"LLMNR={(active ? "yes" : "no")}",
            filesContentByFilePath["/etc/systemd/resolved.conf"]);

        Assert.Equal(
            $"LLMNR={(active ? "yes" : "no")}",
            filesContentByFilePath["/etc/systemd/network/10-netplan-eth0.network.d/eth0-override.conf"]);

        Assert.Equal(
            $"LLMNR={(active ? "yes" : "no")}",
            filesContentByFilePath["/etc/systemd/network/10-netplan-eth1.network.d/eth1-override.conf"]);
    }
    #endregion

    #region MDNS LLMNR
    /// <summary>
    /// Uses the same seed and interface list as the MDNS method test. A mode without the Announcer
    /// flag expects the same file as SetDiscoveryMethod with active = false.
    /// </summary>
    [Theory]
    [InlineData(DiscoveryMode.None)]
    [InlineData(DiscoveryMode.Announcer)]
    [InlineData(DiscoveryMode.Resolver)]
    [InlineData(DiscoveryMode.Both)]
    public void SetModeMdnsTest(DiscoveryMode mode)
    {
        var filesContentByFilePath = new Dictionary<string, string>()
        {
            { "/etc/avahi/avahi-daemon.conf", "use-ipv4=no\nuse-ipv6=no\nallow-interfaces=eth1\ndisable-publishing=no" },
        };

        var fakeLogger = Substitute.For<ILogger<NetworkDiscoveryAnnouncerProvider>>();
        var linuxProcessControlProvider = Substitute.For<ILinuxProcessControlProvider>();
        var mockFileProvider = BuildMockFileSystemOperationProvider(filesContentByFilePath);
        var provider = new NetworkDiscoveryAnnouncerProvider(fakeLogger, linuxProcessControlProvider, mockFileProvider);

        Assert.True(
            provider.SetMode(
                clientType: DeviceDiscoveryMethod.MDNS,
                mode: mode,
                affectedInterfaces: new List<string>() { "eth0", "eth1" }));

        // HasFlag(Announcer) takes the place of active in SetDiscoveryMdnsTest: true gives
        // use-ipv4=yes and disable-publishing=no, false gives no and yes.
        Assert.Equal(
            $"use-ipv4={(mode.HasFlag(DiscoveryMode.Announcer) ? "yes" : "no")}\nuse-ipv6=no\nallow-interfaces=eth0, eth1\ndisable-publishing={(mode.HasFlag(DiscoveryMode.Announcer) ? "no" : "yes")}",
            filesContentByFilePath["/etc/avahi/avahi-daemon.conf"]);
    }

    [Theory]
    [InlineData(DiscoveryMode.None)]
    [InlineData(DiscoveryMode.Announcer)]
    [InlineData(DiscoveryMode.Resolver)]
    [InlineData(DiscoveryMode.Both)]
    public void SetModeLlmnrTest(DiscoveryMode mode)
    {
        var filesContentByFilePath = new Dictionary<string, string>()
        {
            { "/etc/systemd/resolved.conf", "LLMNR=no" },
            { "/etc/systemd/network/10-netplan-eth0.network.d/eth0-override.conf", "LLMNR=no" },
            { "/etc/systemd/network/10-netplan-eth1.network.d/eth1-override.conf", "LLMNR=no" },
        };

        var fakeLogger = Substitute.For<ILogger<NetworkDiscoveryAnnouncerProvider>>();
        var linuxProcessControlProvider = Substitute.For<ILinuxProcessControlProvider>();
        var mockFileProvider = BuildMockFileSystemOperationProvider(filesContentByFilePath);
        var provider = new NetworkDiscoveryAnnouncerProvider(fakeLogger, linuxProcessControlProvider, mockFileProvider);

        Assert.True(
            provider.SetMode(
                clientType: DeviceDiscoveryMethod.LLMNR,
                mode: mode,
                affectedInterfaces: new List<string>() { "eth0", "eth1" }));

        // This is also keyed only on the Announcer flag, so no other flag in the mode changes the
        // expected LLMNR line in any of the three files.
        Assert.Equal(
            $"LLMNR={(mode.HasFlag(DiscoveryMode.Announcer) ? "yes" : "no")}",
            filesContentByFilePath["/etc/systemd/resolved.conf"]);

        Assert.Equal(
            $"LLMNR={(mode.HasFlag(DiscoveryMode.Announcer) ? "yes" : "no")}",
            filesContentByFilePath["/etc/systemd/network/10-netplan-eth0.network.d/eth0-override.conf"]);

        Assert.Equal(
            $"LLMNR={(mode.HasFlag(DiscoveryMode.Announcer) ? "yes" : "no")}",
            filesContentByFilePath["/etc/systemd/network/10-netplan-eth1.network.d/eth1-override.conf"]);
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// The dictionary is the substitute's only state and is shared with the caller, so writes made
    /// by the provider show up in it. With null, no file member is configured at all.
    /// </summary>
    private static IFileSystemOperationProvider BuildMockFileSystemOperationProvider(Dictionary<string, string>? filesContentByFilePath = null)
    {
        var fileProvider = Substitute.For<IFileSystemOperationProvider>();

        if (filesContentByFilePath != null)
        {
            // Exists
            _ = fileProvider.File.Exists(Arg.Any<string>()).Returns(args =>
            {
                var filePath = args[0].ToString() ?? string.Empty;
                // Only seeded paths exist, so an unseeded path reports false. The read callbacks
                // below index the dictionary directly and throw KeyNotFoundException for such a
                // path.
                return filesContentByFilePath.ContainsKey(filePath);
            });

            // ReadAllLines
            _ = fileProvider.File.ReadAllLines(Arg.Any<string>()).Returns(args =>
            {
                var filePath = args[0].ToString() ?? string.Empty;
                var fileContent = filesContentByFilePath[filePath];
                // Because "\r\n" comes first in the array, Split treats it as one break rather
                // than "\r" then "\n": "a\r\nb" gives ["a", "b"], not ["a", "", "b"].
                // StringSplitOptions.None keeps empty lines, so "a\n" gives ["a", ""], which joins
                // back to "a\n".
                return fileContent.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
            });

            // ReadAllText
            _ = fileProvider.File.ReadAllText(Arg.Any<string>()).Returns(args =>
            {
                var filePath = args[0]?.ToString() ?? string.Empty;
                return filesContentByFilePath[filePath];
            });

            // Only WriteAllLines is captured; it replaces the stored text with the lines joined by
            // "\n". A write through any other member is not recorded, so the assertions pass only
            // if the provider saves through WriteAllLines.
            fileProvider.File.When(fsp => fsp.WriteAllLines(Arg.Any<string>(), Arg.Any<string[]>()))
                .Do(args =>
                {
                    // A null path or line array would throw ArgumentNullException, from the
                    // dictionary indexer or from string.Join.
                    var filePath = args[0] as string;
                    var lines = args[1] as string[];
                    filesContentByFilePath[filePath!] = string.Join("\n", lines!);
                });
        }

        return fileProvider;
    }
    #endregion
}
