/*
 * Tests DeviceSettingsManager.SetOperationModeAsync over a table of requested mode, current mode
 * and whether a boot-mode change succeeds. CreateManager stubs stream connect and disconnect to
 * succeed, returns fixed stream routing, and makes every boot-mode change return the row's
 * canChangeSku value. Each row initializes the manager, requests the mode, then compares
 * OperationalModeSettings with the current mode reported by the status substitute to decide
 * whether a change happened.
 */
using AppService.DeviceData;
using AppService.USB;
using AutoMapper;
using FileStore;
using InternalTypes.Device;
using LinuxExt;
using LinuxExt.Info;
using LinuxExt.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using NSubstitute;
using NSubstitute.Extensions;
using ConvertIP;
using ConvertIP.Types;
using System;
using Xunit;

namespace AppService.DeviceData.Tests
{
    public class DeviceSettingsTests
    {
        private readonly ILoggerFactory loggerFactory;
        /// <summary>
        /// It is only passed when stubbing ConnectVideoStreamToSender, and ReturnsForAnyArgs there
        /// means it does not limit which source ids match.
        /// </summary>
        private readonly string sourceId = "default";

        public DeviceSettingsTests()
        {
            loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
        }

        /// <summary>
        /// Traced rows: Receiver requested while Receiver gives no change; Transmitter requested
        /// while Receiver with a successful boot-mode change must change; Transmitter while
        /// Transmitter gives no change; Receiver requested while Transmitter with a failing
        /// boot-mode change must stay unchanged.
        /// </summary>
        [Theory]
        [InlineData(OperationalMode.Receiver, OperationalMode.Receiver, true, false)] // Stream connect OK, CanChangeSku not needed
        [InlineData(OperationalMode.Transmitter, OperationalMode.Receiver, true, true)] // Can change SKU
        [InlineData(OperationalMode.Transmitter, OperationalMode.Transmitter, false, false)]
        [InlineData(OperationalMode.Receiver, OperationalMode.Transmitter, false, false)] // Cannot change SKU
        public async void SetOperationalMode(
            OperationalMode expectedNewMode,
            OperationalMode currentMode,
            bool canChangeSku,
            bool expectedToChange
            )
        {
            var manager = CreateManager(
                true, // canConnectStream
                true, // canDisconnectStream
                canChangeSku,
                currentMode
                );
            await manager.InitializeManagerAsync();
            await manager.SetOperationModeAsync(expectedNewMode);
            OperationalMode actualNewMode = manager.OperationalModeSettings;
            // The baseline is the mode the status substitute reports, not a value read from the
            // manager before the call, so a row counts as changed only when the settings end up
            // different from that status.
            bool hasChanged = currentMode != actualNewMode;
            Assert.Equal(expectedToChange, hasChanged);
        }

        private DeviceSettingsManager CreateManager(
            bool canConnectStream,
            bool canDisconnectStream,
            bool canChangeSku,
            OperationalMode currentMode
            )
        {
            // Create mock FileStoreFactory
            IFileStoreFactory fileStoreFactoryMock = Substitute.For<IFileStoreFactory>();
            IFileStore<DeviceSettingsData> fileStoreDeviceMock = Substitute.For<IFileStore<DeviceSettingsData>>();
            fileStoreFactoryMock.Create<DeviceSettingsData>(Arg.Any<string>(), Arg.Any<TimeSpan>()).ReturnsForAnyArgs(fileStoreDeviceMock);
            fileStoreDeviceMock.Value.Returns(new DeviceSettingsData());

            // Mock IDeviceStatusManager
            IDeviceStatusManager deviceStatusManagerMock = Substitute.For<IDeviceStatusManager>();
            // Every read of the status mode returns the row's current mode.
            deviceStatusManagerMock.OperationalModeStatus.ReturnsForAnyArgs(currentMode);

            // Mock IConvertIP
            IConvertIP convertIPMock = Substitute.For<IConvertIP>();
            // Because of ReturnsForAnyArgs, the source id, stream type, index and state are
            // placeholders and every call returns the configured flag.
            convertIPMock.ConnectVideoStreamToSender(sourceId).ReturnsForAnyArgs(canConnectStream);
            convertIPMock.SetStreamState(StreamType.Video, 0, false).ReturnsForAnyArgs(canDisconnectStream);
            // The same pair of address and port endpoints is returned for every stream type and
            // index.
            convertIPMock.GetStreamRoutingSettings(StreamType.Video, 0)
                .ReturnsForAnyArgs(("10.0.0.1", 5050, "10.0.0.2", 5051));

            // Mock IR5BootModeProvider
            IR5BootModeProvider r5ProviderMock = Substitute.For<IR5BootModeProvider>();
            // Default arguments are placeholders, and any boot-mode change returns canChangeSku,
            // which decides the second and fourth rows.
            r5ProviderMock.ChangeBootMode(default, default, default).ReturnsForAnyArgs(canChangeSku);
            r5ProviderMock.ChangeBootMode(default, default, default).ReturnsForAnyArgs(canChangeSku);

            // Mock IDnsSdAnnouncementProvider
            IDnsSdAnnouncementProvider dnsSdAnnouncementProviderMock = Substitute.For<IDnsSdAnnouncementProvider>();

            // Mock IStaticInfo
            IStaticInfo staticInfoMock = Substitute.For<IStaticInfo>();

            // Mock IRebootListenerProvider
            Reboot.IRebootListenerProvider rebootListenerProviderMock = Substitute.For<Reboot.IRebootListenerProvider>();

            // The DNS-SD, static info and reboot listener substitutes have no stubs.
            var manager = new DeviceSettingsManager(
                loggerFactory,
                deviceStatusManagerMock,
                fileStoreFactoryMock,
                convertIPMock,
                staticInfoMock,
                r5ProviderMock,
                dnsSdAnnouncementProviderMock,
                rebootListenerProviderMock
                );

            return manager;
        }
    }
}
