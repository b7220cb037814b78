/*
 * Runs both USB managers over the real providers and the native low-level USB classes, with
 * NSubstitute objects for encryption, file stores, device, R5 and network status. The transmitter
 * test starts the native transmitter-side manager, sets up and tears down a link to one receiver,
 * then stops that manager; the receiver test starts the receiver-side server, selects a
 * transmitter and reads back the key material. Both tests are in one class so xUnit runs them one
 * after the other, never at the same time, and each frees its native manager at its end.
 */
using AppService.DeviceData;
using AppService.Encryption;
using AppService.Network;
using AppService.Nmos;
using ConvertIP;
using ConvertIP.Types;
using FileStore;
using InternalTypes.Device;
using InternalTypes.Network;
using LinuxExt.Info;
using Microsoft.Extensions.Logging.Abstractions;
using NativeMethods.USB;
using NSubstitute;
using Xunit;

namespace AppService.USB.Tests
{
    /// <summary>
    /// The USB managers over the real providers and the native USB libraries (the stand-ins
    /// here); one class, so the two native managers each start once, in turn.
    /// </summary>
    public class UsbProvidersTests
    {
        /// <summary>
        /// One key id shared by both tests: the transmitter's encryption provider knows a key under
        /// it, and the receiver's provider reports it as its default USB key id.
        /// </summary>
        private const ulong PskId = 0x1234;

        [Fact]
        public async Task Transmitter_SetupAndTeardownForReceiver_CompleteOnTheServerEvents()
        {
            var encryption = Substitute.For<IEncryptionProvider>();
            // The out argument is index 1 of the call, so this fills it with 16 bytes and returns
            // true for PskId only; any other id gets NSubstitute's default of false, which
            // SetupForTransmission turns into UsbInvalidEncryption.
            encryption.TryGetPsk(PskId, out Arg.Any<byte[]?>()).Returns(x => { x[1] = new byte[16]; return true; });
            var provider = new UsbTransmitterProvider(NullLoggerFactory.Instance, new UsbLowLevelTransmitter(), new UsbProviderConfigurationsSingletonBuilder(), StaticInfo(), encryption);
            var manager = new UsbTransmitterManager(NullLoggerFactory.Instance, FileStoreFactory(new UsbTransmitterData()), provider, DeviceStatus(OperationalMode.Transmitter),
                Substitute.For<IConvertIP>(), R5Status(), NetworkStatus(), Substitute.For<INmosSettingsGetters>());
            // InitializeManagerAsync must succeed before the setup calls, since it is what starts
            // the native manager.
            Assert.True((await manager.InitializeManagerAsync()).IsSuccess());

            var keyMaterial = new UsbEncryptionData { PskId = PskId, InitializationVector = 7, KeyGen = new byte[16], KeyVersion = 1 };
            Assert.Equal(OperationOutcome.Success, manager.SetupTxForRx("rx-uuid", "127.0.0.1", keyMaterial));
            // The same receiver and address a second time are expected to give NothingToDo rather
            // than a second setup.
            Assert.Equal(OperationOutcome.NothingToDo, manager.SetupTxForRx("rx-uuid", "127.0.0.1", keyMaterial));
            Assert.Equal(OperationOutcome.Success, manager.TeardownTxForRx("rx-uuid", "127.0.0.1"));
            new UsbLowLevelTransmitter().TxMgr_StopReceiver(); // the native manager is one per process: free it for the App tests
        }

        [Fact]
        public async Task Receiver_ConnectTx_SelectsTheTransmitterAndHandsOutKeysUnderTheUsbPsk()
        {
            var encryption = Substitute.For<IEncryptionProvider>();
            // TryGetPsk is not set up on this provider, so it returns false and Init starts the
            // server with a fresh ByteArray16; the test relies only on the id.
            encryption.DefaultUsbPskId.Returns(PskId);
            var provider = new UsbReceiverProvider(NullLoggerFactory.Instance, new UsbLowLevelReceiver(), new UsbProviderConfigurationsSingletonBuilder(), StaticInfo(), encryption);
            var manager = new UsbReceiverManager(NullLoggerFactory.Instance, FileStoreFactory(new UsbReceiverSavedSettingsData()), provider, DeviceStatus(OperationalMode.Receiver),
                R5Status(), Substitute.For<IConvertIP>(), NetworkStatus(), Substitute.For<INmosSettingsGetters>());
            Assert.True((await manager.InitializeManagerAsync()).IsSuccess());

            // ConnectTx only succeeds when the native server selects "tx-serial", and only then
            // does the provider record it, which is what GetTxUuid reads back.
            Assert.Equal(OperationOutcome.Success, manager.ConnectTx("tx-serial"));
            Assert.True(manager.GetTxUuid(out var txUuid).IsSuccess());
            Assert.Equal("tx-serial", txUuid);
            Assert.True(manager.GetEncryptionKey(out var first).IsSuccess());
            // PskId comes from DefaultUsbPskId as read in Init, not from the native manager, so it
            // shows that Init ran before the key was taken.
            Assert.Equal(PskId, first!.PskId);
            // KeyGen is copied from a ByteArray16, so its length is 16 whatever the native manager
            // wrote.
            Assert.Equal(16, first.KeyGen.Length);
            new UsbLowLevelReceiver().RxMgr_StopServer();
        }

        /// <summary>
        /// Builds a factory whose Create returns a store holding the given value for any file name
        /// and interval, so each manager loads these settings as its saved state.
        /// </summary>
        private static IFileStoreFactory FileStoreFactory<T>(T value) where T : class, new()
        {
            var store = Substitute.For<IFileStore<T>>();
            store.Value.Returns(value);
            var factory = Substitute.For<IFileStoreFactory>();
            factory.Create<T>(Arg.Any<string>(), Arg.Any<TimeSpan>()).Returns(store);
            return factory;
        }

        private static IStaticInfo StaticInfo()
        {
            var staticInfo = Substitute.For<IStaticInfo>();
            // This serial number is what both providers pass to the native manager as their own
            // identity when it starts.
            staticInfo.SerialNumber.Returns("serial");
            return staticInfo;
        }

        /// <summary>
        /// Each manager is given the operational mode that matches its side of the USB link.
        /// </summary>
        private static IDeviceStatusGetters DeviceStatus(OperationalMode mode)
        {
            var deviceStatus = Substitute.For<IDeviceStatusGetters>();
            deviceStatus.OperationalModeStatus.Returns(mode);
            return deviceStatus;
        }

        private static IR5StatusProvider R5Status()
        {
            var r5Status = Substitute.For<IR5StatusProvider>();
            // An empty CIP USB status, so the managers read a status object rather than null.
            r5Status.CurrentUsbStatus.Returns(new CipUsbStatus());
            return r5Status;
        }

        private static INetworkStatusManagerGetters NetworkStatus()
        {
            var networkStatus = Substitute.For<INetworkStatusManagerGetters>();
            networkStatus.TryGetInterfaceStatus(Arg.Any<string>(), out Arg.Any<EthernetInterfaceStatus?>()).Returns(x =>
            {
                x[1] = new EthernetInterfaceStatus { IPv4Address = new IPv4Address { Address = "127.0.0.1", NetMask = "255.0.0.0" } };
                return true;
            });
            return networkStatus;
        }
    }
}
