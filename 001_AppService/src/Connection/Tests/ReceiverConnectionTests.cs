/*
 * Tests ReceiverConnectionManager by building it from NSubstitute substitutes in CreateManager,
 * where the only input that varies is the operational mode the device-status substitute reports.
 * Each test awaits InitializeManagerAsync and checks the OperationOutcome it gets, and the connect
 * test then calls SetConnectionSettingsAsync on the initialized manager. The factory's stubs shape
 * what the manager sees: an empty stream routing table, a source-settings lookup that never finds
 * an id with a default that disallows sources, keep-alive calls that succeed, an empty stored
 * connection record and an empty set of effective PSK ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ConvertIP;
using ConvertIP.Types;
using AppService.Hotkeys;
using AuthLocalClient;
using AutoMapper;
using FileStore;
using InternalTypes.Device;
using InternalTypes.Streaming;
using LinuxExt.Info;
using Microsoft.Extensions.Logging;
using NSubstitute;
using Xunit;
using AppService.DeviceData;
using AppService.SourceMonitoring;
using AppService.Managers;
using AppService.Network;
using AppService.SourcesSettings;
using AppService.Streaming;
using Newtonsoft.Json;
using AppService.Encryption;
using LinuxExt.Interfaces;
using AppService.USB;

namespace AppService.Connection.Tests
{
    public class ReceiverConnectionTests
    {
        /// <summary>
        /// Built once per test class instance, and xUnit creates a new instance for each test, so
        /// every test gets its own console logger factory.
        /// </summary>
        private readonly ILoggerFactory loggerFactory;

        public ReceiverConnectionTests()
        {
            loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
        }

        /// <summary>
        /// The only difference from the Init test is the mode returned by OperationalModeStatus, so
        /// Transceiver alone makes initialization return ConnectionFailureAsNotReceiver.
        /// </summary>
        [Fact]
        public async void Init_FailedOnTx()
        {
            var manager = CreateManager(OperationalMode.Transceiver);
            var error = await manager.InitializeManagerAsync();

            Assert.Equal(OperationOutcome.ConnectionFailureAsNotReceiver, error);
        }

        /// <summary>
        /// Same setup as the Transceiver case but in Receiver mode, so initialization is expected
        /// to return Success.
        /// </summary>
        [Fact]
        public async void Init()
        {
            var manager = CreateManager(OperationalMode.Receiver);
            var error = await manager.InitializeManagerAsync();

            Assert.Equal(OperationOutcome.Success, error);
        }

        /// <summary>
        /// The device id matches no stored source settings, because the TryGetSourceSettings stub
        /// reports not found for every id.
        /// </summary>
        [Fact]
        public async void Connect_InvalidConnectionSourceNotAllowed()
        {
            var manager = CreateManager(OperationalMode.Receiver);

            await manager.InitializeManagerAsync();

            var connectSettings = new AutomaticConnectionSettings() { DeviceId = "TEST1234" };
            var error = await manager.SetConnectionSettingsAsync(connectSettings);
            Assert.Equal(OperationOutcome.OperationNotAllowed, error);
        }

        /// <summary>
        /// Every dependency is a fresh substitute per call, and only the members stubbed below
        /// return configured values, so no state is shared between tests.
        /// </summary>
        private ReceiverConnectionManager CreateManager(OperationalMode currentMode)
        {
            // Create mock IMapper
            IMapper mapperMock = Substitute.For<IMapper>();

            // Mock IFileStoreFactory
            IFileStoreFactory fileStoreFactoryMock = Substitute.For<IFileStoreFactory>();

            // Mock IConvertIP
            IConvertIP convertIpMock = Substitute.For<IConvertIP>();

            // Mock IR5StatusProvider
            IR5StatusProvider r5StatusProviderMock = Substitute.For<IR5StatusProvider>();

            // Mock IPortStore
            IPortStore portStoreMock = Substitute.For<IPortStore>();

            // Mock IRxKeepAliveProcessor
            IRxKeepAliveProcessor rxKeepAliveProcessorMock = Substitute.For<IRxKeepAliveProcessor>();

            // Mock IUsbReceiverManager
            IUsbReceiverManager usbReceiverManagerMock = Substitute.For<IUsbReceiverManager>();

            // Mock IStaticInfo
            IStaticInfo infoMock = Substitute.For<IStaticInfo>();

            // Mock IDeviceStatusGetters
            IDeviceStatusGetters deviceStatusGettersMock = Substitute.For<IDeviceStatusGetters>();

            // Mock ISourceInfoManagerGetters
            ISourceInfoManagerGetters sourceInfoManagerGettersMock = Substitute.For<ISourceInfoManagerGetters>();

            // Mock INetworkStatusManagerGetters
            INetworkStatusManagerGetters networkStatusManagerGettersMock = Substitute.For<INetworkStatusManagerGetters>();

            // Mock IStreamingSettingsManagerGetters
            IStreamingSettingsManagerGetters streamingSettingsManagerGettersMock = Substitute.For<IStreamingSettingsManagerGetters>();
            // The routing settings are an empty read-only map keyed by stream type and index, so
            // any code reading all routes sees none.
            streamingSettingsManagerGettersMock.AllStreamRoutingSettings.Returns(new ReadOnlyDictionary<(InternalTypes.Streaming.StreamType, int), StreamRoutingSettings>(new Dictionary<(InternalTypes.Streaming.StreamType, int), StreamRoutingSettings>()));

            // Mock ISourceSettingsManager
            ISourceSettingsManager sourceSettingsManagerMock = Substitute.For<ISourceSettingsManager>();
            // The default source settings mark sources as not allowed. The connect test relies on
            // this to get OperationNotAllowed.
            sourceSettingsManagerMock.DefaultSettings.Returns(new SourceSettings() { Uuid = "default", IsAllowed = false });
            // In the callback, x[1] is the out argument of the call, so every lookup writes null
            // into it and returns false.
            sourceSettingsManagerMock.TryGetSourceSettings(Arg.Any<string>(), out Arg.Any<SourceSettings>()).Returns(x =>
            {
                x[1] = null;
                return false;
            });

            // Mock IHotkeysManager
            IHotkeysManager hotkeysManagerMock = Substitute.For<IHotkeysManager>();

            // Mock IEncryptionManager
            IEncryptionManager encryptionManagerMock = Substitute.For<IEncryptionManager>();

            // Mock IAuthLocalRequestsProvider
            IAuthLocalRequestsProvider authLocalRequestsProviderMock = Substitute.For<IAuthLocalRequestsProvider>();

            // Mock IRxKeepAliveProcessor
            IRxKeepAliveProcessor.ConnectionLostHandler handler = Substitute.For<IRxKeepAliveProcessor.ConnectionLostHandler>();
            // The empty strings and the 30-second timeout are placeholders, because
            // ReturnsForAnyArgs makes any AddKeepAlive call return Success whatever ids, interval
            // or handler are passed.
            rxKeepAliveProcessorMock.AddKeepAlive(string.Empty, string.Empty, string.Empty, string.Empty, TimeSpan.FromSeconds(30), handler)
                .ReturnsForAnyArgs(OperationOutcome.Success);
            // As with adding, removing a keep-alive succeeds for any pair of arguments.
            rxKeepAliveProcessorMock.RemoveKeepAlive(string.Empty, string.Empty).ReturnsForAnyArgs(OperationOutcome.Success);

            // This is the one per-test input, and it decides whether initialization treats the
            // device as a receiver.
            deviceStatusGettersMock.OperationalModeStatus.Returns(currentMode);

            // Create mock FileStoreFactory
            IFileStore<ReceiverConnectionData> fileStoreConnMock = Substitute.For<IFileStore<ReceiverConnectionData>>();
            // Any file name and interval yield the same store substitute, and its Value is a new
            // ReceiverConnectionData, so the manager starts from an empty persisted record.
            fileStoreFactoryMock.Create<ReceiverConnectionData>(Arg.Any<string>(), Arg.Any<TimeSpan>()).ReturnsForAnyArgs(fileStoreConnMock);
            fileStoreConnMock.Value.Returns(new ReceiverConnectionData());

            // No PSK ids are effective, so an encryption lookup by id finds nothing.
            encryptionManagerMock.EffectivePskIds.Returns(new HashSet<ulong>());

            // The arguments are positional and must follow the constructor's parameter order.
            var manager = new ReceiverConnectionManager(
                loggerFactory,
                mapperMock,
                fileStoreFactoryMock,
                convertIpMock,
                r5StatusProviderMock,
                portStoreMock,
                rxKeepAliveProcessorMock,
                usbReceiverManagerMock,
                infoMock,
                deviceStatusGettersMock,
                sourceInfoManagerGettersMock,
                networkStatusManagerGettersMock,
                streamingSettingsManagerGettersMock,
                sourceSettingsManagerMock,
                hotkeysManagerMock,
                encryptionManagerMock,
                authLocalRequestsProviderMock
                );

            return manager;
        }
    }
}
