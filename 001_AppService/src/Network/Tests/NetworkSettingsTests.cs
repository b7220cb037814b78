/*
 * Tests the network settings manager by building it entirely from NSubstitute substitutes, then
 * checking that ethernet settings survive a save and reload and that a hostname change reports
 * failure. The serializer substitute keeps the last configuration passed to Serialize in a
 * captured variable and returns it from every Deserialize call, so writes made through the manager
 * appear on later reads without a real file. Each test gets its manager from CreateManager,
 * initializes it with a substitute file watcher, and then calls the setters. Results are read back
 * through the testable subclass and compared field by field with EthernetConfigComparer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using AppService.DeviceData;
using AppService.Network;
using AppService.Network.Tests;
using AppService.Reboot;
using AutoMapper;
using ConvertIP;
using FrameworkExt;
using InternalTypes.Device;
using LinuxExt;
using LinuxExt.FileOperation;
using LinuxExt.Interfaces;
using Microsoft.Extensions.Logging;
using NSubstitute;
using Xunit;

namespace AppService.Network.Tests;

public class NetworkSettingsTests
{
    private readonly ILoggerFactory _loggerFactory;
    private NetworkSettingsManagerTestable? _managerInstance;

    public NetworkSettingsTests()
    {
        // Console logging lets the manager's log output appear in the test run.
        _loggerFactory = LoggerFactory.Create(builder =>
        {
            builder.AddConsole();
        });
    }

    [Fact]
    public async void SetNetworkSettings_CorrectlySavesAndLoad()
    {

        var manager = CreateManager();
        await manager.InitializeManagerAsync(Substitute.For<NetworkSettingsManager.IFileSystemWatcherWrapper>());

        // Test data is converted with ToInternal before being passed in, and each interface is set
        // by name, so both end up in the same stored configuration.
        await manager.SetNetworkInterfaceSettingsAsync(NetworkSettingsTestData.Eth1NetworkSettings.ToInternal(), "eth1");
        await manager.SetNetworkInterfaceSettingsAsync(NetworkSettingsTestData.Eth2NetworkSettings.ToInternal(), "eth2");

        var eth1Config = manager.GetConfiguration().Ethernets["eth1"];
        var eth2Config = manager.GetConfiguration().Ethernets["eth2"];

        // A missing entry is replaced by an empty config, so the assertion reports a field
        // mismatch instead of a null.
        Assert.Equal(NetworkSettingsTestData.Eth1Config, eth1Config ?? new EthernetInterfaceConfig(), new EthernetConfigComparer());
        Assert.Equal(NetworkSettingsTestData.Eth2Config, eth2Config ?? new EthernetInterfaceConfig(), new EthernetConfigComparer());

    }

    [Fact]
    public async void SetHostname_FailsWhenR5RefusesIt()
    {
        var manager = CreateManager();
        await manager.InitializeManagerAsync(Substitute.For<NetworkSettingsManager.IFileSystemWatcherWrapper>());

        // The R5 substitute's WriteHostname returns false, so the hostname is not changed anywhere.
        Assert.True((await manager.SetHostnameAsync("desk-2")).IsFailure());
    }


    /// <summary>
    /// The manager is built once per test-class instance and cached, so netplanConfiguration and
    /// currentMode only take effect on the first call; later calls return the same manager whatever
    /// arguments they pass.
    /// </summary>
    private NetworkSettingsManagerTestable CreateManager(
        NetplanConfiguration? netplanConfiguration = null,
        OperationalMode currentMode = OperationalMode.OutputB)
    {
        if (_managerInstance == null)
        {
            var networkStatusProvider = Substitute.For<INetworkStatusManager>();
            // Keys are the status names, so two data sets with the same Name would make the
            // initializer's Add throw.
            var dictionary = new Dictionary<string, InternalTypes.Network.EthernetInterfaceStatus>
            {
                { NetworkStatusTestData.DataSet1.ExpectedStatus.Name, NetworkStatusTestData.DataSet1.ExpectedStatus },
                { NetworkStatusTestData.DataSet2.ExpectedStatus.Name, NetworkStatusTestData.DataSet2.ExpectedStatus },
                { NetworkStatusTestData.DataSet3.ExpectedStatus.Name, NetworkStatusTestData.DataSet3.ExpectedStatus },
                { NetworkStatusTestData.DataSet4.ExpectedStatus.Name, NetworkStatusTestData.DataSet4.ExpectedStatus },
                { NetworkStatusTestData.DataSet5.ExpectedStatus.Name, NetworkStatusTestData.DataSet5.ExpectedStatus },
            };
            var readOnlyDictionary = new ReadOnlyDictionary<string, InternalTypes.Network.EthernetInterfaceStatus>(dictionary);
            networkStatusProvider.AllInterfaceStatuses.ReturnsForAnyArgs(readOnlyDictionary);

            var linuxProcessProvider = Substitute.For<ILinuxProcessControlProvider>();
            // Every process execution returns 0, whatever command or arguments are passed.
            linuxProcessProvider.Execute(Arg.Any<string>(), Arg.Any<string>(), Arg.Any<ProcessStartType>(), Arg.Any<string>()).ReturnsForAnyArgs(0);

            var cipNetworkProvider = Substitute.For<ConvertIP.ICipNetworkProvider>();

            var serializer = Substitute.For<INetworkConfigurationSerializerProvider>();
            // With no configuration supplied, the first load yields an empty network section with
            // no ethernets.
            var currentNetplanConfig = netplanConfiguration ?? new NetplanConfiguration
            {
                Network = new NetworkConfiguration()
            };

            // The lambda reads the captured variable on each call, so it returns the most recently
            // serialized configuration rather than the initial one.
            serializer.Deserialize(Arg.Any<string>()).ReturnsForAnyArgs(_ => currentNetplanConfig);
            serializer.Serialize(Arg.Any<NetplanConfiguration>()).Returns(x =>
            {
                if (x[0] is NetplanConfiguration config)
                {
                    // Storing the argument here is what links Serialize to the following
                    // Deserialize; a non-configuration argument leaves the stored value unchanged.
                    currentNetplanConfig = config;
                }
                return string.Empty;
            });

            var fileProvider = Substitute.For<IFileSystemOperationProvider>();
            // This path is only handed to the manager as its configuration file path.
            var tempFile = "/test/netplan.tmp";

            var rebootListener = Substitute.For<IRebootListenerProvider>();

            var hostnameProvider = Substitute.For<ILinuxHostnameProvider>();
            hostnameProvider.SetHostname(Arg.Any<string>()).ReturnsForAnyArgs(true);

            var convertIp = Substitute.For<IConvertIP>();
            convertIp.SetHostname(Arg.Any<string>()).ReturnsForAnyArgs(true);

            var deviceStatus = Substitute.For<IDeviceStatusGetters>();
            // The operational mode reported to the manager is fixed at creation, defaulting to
            // OutputB.
            deviceStatus.OperationalModeStatus.Returns(currentMode);

            var mapper = Substitute.For<IMapper>();

            // The testable constructor takes the reboot listener before the file provider, but it
            // passes them to the base in the opposite order.
            _managerInstance = new(_loggerFactory, linuxProcessProvider, mapper, networkStatusProvider, cipNetworkProvider, serializer,
                rebootListener, fileProvider, hostnameProvider, convertIp, deviceStatus, tempFile);
        }

        return _managerInstance;
    }

    /// <summary>
    /// Wraps a real FileSystemWatcher so that only EnableRaisingEvents reaches it, while Changed is
    /// raised by hand through FireEvent.
    /// </summary>
    private class TestableFileSystemWatcher : NetworkSettingsManager.IFileSystemWatcherWrapper
    {
        private readonly FileSystemWatcher _watcher;

        public TestableFileSystemWatcher(FileSystemWatcher watcher)
        {
            _watcher = watcher;
        }

        public event FileSystemEventHandler? Changed;

        public bool EnableRaisingEvents
        {
            get => _watcher.EnableRaisingEvents;
            set => _watcher.EnableRaisingEvents = value;
        }

        public void FireEvent()
        {
            // The event args are null, so handlers must not rely on them.
            Changed?.Invoke(this, null);
        }
    }

    private class NetworkSettingsManagerTestable : NetworkSettingsManager
    {
        public NetworkSettingsManagerTestable(ILoggerFactory loggerFactory,
            ILinuxProcessControlProvider linuxProcess, IMapper mapper, INetworkStatusManagerGetters statusInfo,
            ConvertIP.ICipNetworkProvider cipNetworkProvider, INetworkConfigurationSerializerProvider networkConfigurationSerializer,
            IRebootListenerProvider rebootListener, IFileSystemOperationProvider fileSystemOperationProvider,
            ILinuxHostnameProvider linuxHostnameProvider, IConvertIP convertIP, IDeviceStatusGetters deviceStatus, string configFilePath) :
            base(loggerFactory, linuxProcess, mapper, statusInfo, cipNetworkProvider, networkConfigurationSerializer, fileSystemOperationProvider, rebootListener,
                linuxHostnameProvider, convertIP, deviceStatus, configFilePath)
        {
        }

        /// <summary>
        /// Exposes the base's stored A53Configuration so tests can inspect the result without going
        /// through serialization.
        /// </summary>
        public NetworkConfiguration GetConfiguration() => BaseObject.A53Configuration;
    }


    private class EthernetConfigComparer : IEqualityComparer<EthernetInterfaceConfig>
    {
        public bool Equals(EthernetInterfaceConfig? x, EthernetInterfaceConfig? y)
        {
            if (x == null && y == null)
            {
                return true;
            }

            // Two configs with one null are unequal. Address lists are compared by content when
            // both exist, and otherwise count as equal only when both are null. The nameserver
            // comparison also needs both the addresses and the search lists to match by content.
            return x != null && y != null && x.Dhcp4.Equals(y.Dhcp4) && x.Dhcp6.Equals(y.Dhcp6)
                   && (x.Addresses != null && y.Addresses != null ? x.Addresses.ContentEqual(y.Addresses) : x.Addresses == y.Addresses)
                   && x.Dhcp4Overrides == y.Dhcp4Overrides && x.Dhcp6Overrides == y.Dhcp6Overrides
                   //If one is null the other must be null too.
                   && (x.Nameservers != null && y.Nameservers != null ? x.Nameservers.Addresses.ContentEqual(y.Nameservers.Addresses) && x.Nameservers.Search.ContentEqual(y.Nameservers.Search) : x.Nameservers == y.Nameservers)
                   && x.Mtu == y.Mtu;
        }

        public int GetHashCode([DisallowNull] EthernetInterfaceConfig obj)
        {
            return obj.GetHashCode();
        }
    }
}
