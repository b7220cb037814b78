/*
 * Exercises TransmitterConnectionManager's connect, heartbeat and disconnect paths against
 * NSubstitute substitutes, checking only the OperationOutcome each call reports. Every test builds
 * a fresh manager through CreateManager, whose four arguments pick the operational mode, whether
 * the ConvertIP stream setters succeed, what the keep-alive processor hands back on registration,
 * and whether the USB transmitter manager fails. A test then awaits InitializeManagerAsync before
 * any other call on the manager. The heartbeat and disconnect tests first make a working link
 * through CreateValidTestConnection and reuse its ConnectionToken, pairing it with a keep-alive
 * token that either matches or differs from the one the substitute issued.
 */
using System;
using System.Threading.Tasks;
using AppService.Managers;
using AppService.DeviceData;
using AppService.USB;
using AppService.Streaming;
using AutoMapper;
using FileStore;
using InternalTypes.Device;
using InternalTypes.Streaming;
using Microsoft.Extensions.Logging;
using NSubstitute;
using Xunit;
using ConvertIP;
using ConvertIP.Types;
using AudioStreamDetails = ConvertIP.Types.AudioStreamDetails;
using ColorSpace = ConvertIP.Types.ColorSpace;
using ColorTcs = ConvertIP.Types.ColorTcs;
using PixelFormat = ConvertIP.Types.PixelFormat;
using StreamPrivacyData = ConvertIP.Types.StreamPrivacyData;
using VideoCodec = ConvertIP.Types.VideoCodec;
using VideoStreamDetails = ConvertIP.Types.VideoStreamDetails;

namespace AppService.Connection.Tests
{
    public class TransmitterConnectionTests
    {
        /// <summary>
        /// Console-backed factory handed to every manager this class builds, so the manager's log
        /// output from a failing test shows on the test console.
        /// </summary>
        private readonly ILoggerFactory loggerFactory;

        public TransmitterConnectionTests()
        {
            // xUnit constructs the test class once per test method, so each test gets its own
            // factory and no logging state carries over between tests.
            loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
        }

        [Fact]
        public async void Connect_Valid()
        {
            // Baseline arguments: Tx mode, ConvertIP setters succeed, AddKeepAlive reports Success
            // with token "test_valid_token", and USB set-up succeeds. The failure tests change
            // exactly one of these.
            var manager = CreateManager(OperationalMode.Tx, true, (OperationOutcome.Success, "test_valid_token"), false);
            // Every test awaits initialization before any other call on the manager.
            await manager.InitializeManagerAsync();

            // Same request as the one in CreateValidTestConnection, with main links on port 5050
            // and redundancy links on port 5051.
            var connectRequest = new ConnectRequest
                {
                    UnicastDestinationAddress = "192.168.12.34",
                    UnicastRedundancyDestinationAddress = "192.168.12.35",
                    ReceiverUuid = "TEST1234",
                    ReceiverUsbAddress = "192.168.12.35",
                    UnicastVideoPort = 5050,
                    UnicastAudioPort = 5050,
                    UnicastRedundancyVideoPort = 5051,
                    UnicastRedundancyAudioPort = 5051,

                    EncryptionData = new UsbEncryptionData
                        {
                            PskId = 125,
                            InitializationVector = 1234567890,
                            KeyGen = new byte[] { 5, 6, 7, 8 },
                            KeyVersion = 1,
                        }
                };
            // Connect returns a tuple: Item1 is the outcome and the second item is the
            // ConnectResult that CreateValidTestConnection extracts.
            var result = await manager.Connect(connectRequest);
            Assert.Equal(OperationOutcome.Success, result.Item1);
        }

        [Fact]
        public async void Connect_InvalidOperationalMode()
        {
            // Everything succeeds except the mode, so WrongConfiguration can only come from the
            // manager refusing to connect outside Tx mode.
            var manager = CreateManager(OperationalMode.Rx, true, (OperationOutcome.Success, "test_valid_token"), false);
            await manager.InitializeManagerAsync();

            var connectRequest = new ConnectRequest
                {
                    UnicastDestinationAddress = "192.168.12.34",
                    UnicastRedundancyDestinationAddress = "192.168.12.35",
                    ReceiverUuid = "TEST1234",
                    ReceiverUsbAddress = "192.168.12.35",
                    UnicastVideoPort = 5050,
                    UnicastAudioPort = 5050,
                    UnicastRedundancyVideoPort = 5051,
                    UnicastRedundancyAudioPort = 5051,

                    EncryptionData = new UsbEncryptionData
                        {
                            PskId = 125,
                            InitializationVector = 1234567890,
                            KeyGen = new byte[] { 5, 6, 7, 8 },
                            KeyVersion = 1,
                        }
                };
            var result = await manager.Connect(connectRequest);
            Assert.Equal(OperationOutcome.WrongConfiguration, result.Item1);
        }

        [Fact]
        public async void Connect_InvalidConnectionAlreadyPresent()
        {
            // Built with the all-success arguments, so the only thing that can fail the second
            // Connect below is the connection already held by the manager.
            var manager = CreateManager(OperationalMode.Tx, true, (OperationOutcome.Success, "test_valid_token"), false);
            await manager.InitializeManagerAsync();

            // The first connection uses the same request as the second, so the rejection with
            // NotSharable is for a second link while one is active.
            await CreateValidTestConnection(manager);

            var connectRequest = new ConnectRequest
                {
                    UnicastDestinationAddress = "192.168.12.34",
                    UnicastRedundancyDestinationAddress = "192.168.12.35",
                    ReceiverUuid = "TEST1234",
                    ReceiverUsbAddress = "192.168.12.35",
                    UnicastVideoPort = 5050,
                    UnicastAudioPort = 5050,
                    UnicastRedundancyVideoPort = 5051,
                    UnicastRedundancyAudioPort = 5051,

                    EncryptionData = new UsbEncryptionData
                        {
                            PskId = 125,
                            InitializationVector = 1234567890,
                            KeyGen = new byte[] { 5, 6, 7, 8 },
                            KeyVersion = 1,
                        }
                };
            var result = await manager.Connect(connectRequest);
            Assert.Equal(OperationOutcome.NotSharable, result.Item1);
        }

        [Fact]
        public async void Connect_InvalidCannotConnectR5()
        {
            // Only canConnectToConvertIP differs from Connect_Valid, so SetStreamState and
            // SetStreamRoutingSettings both return false.
            var manager = CreateManager(OperationalMode.Tx, false, (OperationOutcome.Success, "test_valid_token"), false);
            await manager.InitializeManagerAsync();

            var connectRequest = new ConnectRequest
                {
                    UnicastDestinationAddress = "192.168.12.34",
                    UnicastRedundancyDestinationAddress = "192.168.12.35",
                    ReceiverUuid = "TEST1234",
                    ReceiverUsbAddress = "192.168.12.35",
                    UnicastVideoPort = 5050,
                    UnicastAudioPort = 5050,
                    UnicastRedundancyVideoPort = 5051,
                    UnicastRedundancyAudioPort = 5051,

                    EncryptionData = new UsbEncryptionData
                        {
                            PskId = 125,
                            InitializationVector = 1234567890,
                            KeyGen = new byte[] { 5, 6, 7, 8 },
                            KeyVersion = 1,
                        }
                };
            var result = await manager.Connect(connectRequest);
            Assert.Equal(OperationOutcome.VideoStreamFailure, result.Item1);
        }
        [Fact]
        public async void Connect_InvalidCannotConnectUsb()
        {
            // ConvertIP still succeeds here and only the USB flag is set, so SetupTxForRx is the
            // one step that fails.
            var manager = CreateManager(OperationalMode.Tx, true, (OperationOutcome.Success, "test_valid_token"), true);
            await manager.InitializeManagerAsync();

            var connectRequest = new ConnectRequest
                {
                    UnicastDestinationAddress = "192.168.12.34",
                    UnicastRedundancyDestinationAddress = "192.168.12.35",
                    ReceiverUuid = "TEST1234",
                    ReceiverUsbAddress = "192.168.12.35",
                    UnicastVideoPort = 5050,
                    UnicastAudioPort = 5050,
                    UnicastRedundancyVideoPort = 5051,
                    UnicastRedundancyAudioPort = 5051,

                    EncryptionData = new UsbEncryptionData
                        {
                            PskId = 125,
                            InitializationVector = 1234567890,
                            KeyGen = new byte[] { 5, 6, 7, 8 },
                            KeyVersion = 1,
                        }
                };
            var result = await manager.Connect(connectRequest);
            // The substitute answers FailureRm2TxManagerError, so a pass shows Connect translating
            // that code into UsbFailure rather than passing it through.
            Assert.Equal(OperationOutcome.UsbFailure, result.Item1);
        }

        [Fact]
        public async void HandleHeartbeat_Valid()
        {
            // The manager is configured to succeed, so the connection made below is expected to
            // carry a valid ConnectionToken.
            var manager = CreateManager(OperationalMode.Tx, true, (OperationOutcome.Success, "test_valid_token"), false);
            await manager.InitializeManagerAsync();
            var connectionResult = await CreateValidTestConnection(manager);

            // "test_valid_token" is the same string AddKeepAlive returned when the connection was
            // registered, so the manager's token check passes. The second tuple item is not
            // checked.
            var (errorResult, _) = await manager.HandleHeartbeat(connectionResult.ConnectionToken, "test_valid_token");
            Assert.Equal(OperationOutcome.Success, errorResult);
        }

        [Fact]
        public async void HandleHeartbeat_InvalidKeepalive()
        {
            var manager = CreateManager(OperationalMode.Tx, true, (OperationOutcome.Success, "test_valid_token"), false);
            await manager.InitializeManagerAsync();
            var connectionResult = await CreateValidTestConnection(manager);

            // The connection token is genuine but the keep-alive token differs from
            // "test_valid_token". Because OnHeartbeatReceived is stubbed to Success, the
            // UnknownConnection outcome must come from the mismatch.
            var (errorResult, _) = await manager.HandleHeartbeat(connectionResult.ConnectionToken, "test_invalid_token");
            Assert.Equal(OperationOutcome.UnknownConnection, errorResult);
        }

        [Fact]
        public async void Disconnect_Valid()
        {
            var manager = CreateManager(OperationalMode.Tx, true, (OperationOutcome.Success, "test_valid_token"), false);
            await manager.InitializeManagerAsync();
            var connectionResult = await CreateValidTestConnection(manager);

            // Unlike Connect and HandleHeartbeat, Disconnect returns a bare OperationOutcome
            // rather than a tuple. With the USB flag false, TeardownTxForRx answers Success.
            var error = await manager.Disconnect(connectionResult.ConnectionToken, "test_valid_token");
            Assert.Equal(OperationOutcome.Success, error);
        }

        [Fact]
        public async void Disconnect_InvalidKeepAlive()
        {
            var manager = CreateManager(OperationalMode.Tx, true, (OperationOutcome.Success, "test_valid_token"), false);
            await manager.InitializeManagerAsync();
            var connectionResult = await CreateValidTestConnection(manager);

            // Disconnect applies the same keep-alive token check as heartbeats and rejects a
            // mismatch with UnknownConnection.
            var error = await manager.Disconnect(connectionResult.ConnectionToken, "test_invalid_token");
            Assert.Equal(OperationOutcome.UnknownConnection, error);
        }

        /// <summary>
        /// Opens a connection with the standard request and returns only its ConnectResult,
        /// discarding the outcome. The null-forgiving operator only silences the nullable warning.
        /// If Connect yielded no result, callers would hit a NullReferenceException when reading
        /// ConnectionToken, so they build the manager with succeeding substitutes.
        /// </summary>
        private static async Task<ConnectResult> CreateValidTestConnection(TransmitterConnectionManager manager)
        {
            var connectRequest = new ConnectRequest
                {
                    UnicastDestinationAddress = "192.168.12.34",
                    UnicastRedundancyDestinationAddress = "192.168.12.35",
                    ReceiverUuid = "TEST1234",
                    ReceiverUsbAddress = "192.168.12.35",
                    UnicastVideoPort = 5050,
                    UnicastAudioPort = 5050,
                    UnicastRedundancyVideoPort = 5051,
                    UnicastRedundancyAudioPort = 5051,

                    EncryptionData = new UsbEncryptionData
                        {
                            PskId = 125,
                            InitializationVector = 1234567890,
                            KeyGen = new byte[] { 5, 6, 7, 8 },
                            KeyVersion = 1,
                        }
                };
            var (_, connectionResult) = await manager.Connect(connectRequest);
            return connectionResult!;
        }

        /// <summary>
        /// canConnectToConvertIP drives both ConvertIP setters, addKeepAliveResult is returned
        /// verbatim by AddKeepAlive, and usbTxManagerIsFailing switches both USB set-up and
        /// teardown to failure codes.
        /// </summary>
        private TransmitterConnectionManager CreateManager(OperationalMode operationalMode, bool canConnectToConvertIP,
            (OperationOutcome, string) addKeepAliveResult, bool usbTxManagerIsFailing)
        {
            // No calls are configured on the mapper, so any mapping the manager performs gets
            // NSubstitute's default return values.
            var mapper = Substitute.For<IMapper>();

            var convertIpGetters = Substitute.For<IConvertIP>();

            // out Arg.Any matches any out argument. Inside the callback, x[0] writes the value the
            // caller receives through that out parameter, since it is the method's only parameter.
            convertIpGetters.GetVideoStreamDetails(out Arg.Any<VideoStreamDetails>()).Returns(x =>
            {
                x[0] = new VideoStreamDetails
                {
                    ColorSpace = ColorSpace.YUV_2020,
                    SdpUrl = "http://localhost:8080",
                    Source = "192.168.1.23",
                    Height = 1080,
                    Width = 1920,
                    ColorTcs = ColorTcs.SDR,
                    Destination = "192.168.3.21",
                    RedundancySource = "test2",
                    DestinationPort = 5050,
                    IsIpmxMode = false,
                    IsRedundancyEnabled = false,
                    LinkOffset = 0,
                    PrivacyData = new StreamPrivacyData
                        {
                            IsActive = true,
                            Protocol = "test",
                            Mode = "test",
                            InitVector = new byte[] { 1, 2, 3, 4 },
                            KeyGenerator = new byte[] { 5, 6, 7, 8 },
                            KeyVersion = 1,
                            KeyId = 1234567890,
                            PepFullRefreshId = 1,
                            PepShortRefreshId = 2
                        },
                    PixelFormat = PixelFormat.YUV_10_444,
                    RedundancyDestination = "192.168.3.22",
                    RedundancyDestinationPort = 5050,
                    RefreshRateNumerator = 60,
                    RefreshRateDenominator = 1,
                    VideoCodec = VideoCodec.Colibri,
                    RtpPayloadType = 112
                };
                // Returning true reports that details were found, so the manager proceeds with the
                // VideoStreamDetails written above.
                return true;
            });

            // The stream index comes first, so the out parameter is argument 1 and the callback
            // writes x[1]. Any index gets the same details.
            convertIpGetters.GetAudioStreamDetails(Arg.Any<int>(), out Arg.Any<AudioStreamDetails>()).Returns(x =>
            {
                x[1] = new AudioStreamDetails
                {
                    SdpUrl = "http://localhost:8080",
                    Source = "192.168.1.23",
                    Destination = "192.168.3.21",
                    RedundancySource = "test2",
                    DestinationPort = 5051,
                    IsIpmxMode = false,
                    IsRedundancyEnabled = false,
                    LinkOffset = 0,
                    PrivacyData = new StreamPrivacyData
                        {
                            IsActive = true,
                            Protocol = "test",
                            Mode = "test",
                            InitVector = new byte[] { 5, 6, 7, 8 },
                            KeyGenerator = new byte[] { 9, 7,7, 8 },
                            KeyVersion = 1,
                            KeyId = 1234567891,
                            PepFullRefreshId = 1,
                            PepShortRefreshId = 2
                        },
                    RedundancyDestination = "192.168.3.22",
                    RedundancyDestinationPort = 5051,
                    RtpPayloadType = 97,
                    AudioFormat = NmosAudioFormat.NMOS_AUDIO_FMT_L16,
                    AudioMode = new AudioMode
                        {
                            BitDepth = 0x2D,
                            SampleRate = 0xbb80,
                            ChannelNumber = 0x02,
                            MeasuredSampleRate = 0x30
                        },
                    PacketTime = 0
                };
                // Returning true reports that audio details are available for whatever index was
                // asked.
                return true;
            });

            // Both ConvertIP setters return the same flag, so with false the manager meets a
            // stream-routing failure, which Connect_InvalidCannotConnectR5 expects to surface as
            // VideoStreamFailure.
            convertIpGetters
                .SetStreamState(Arg.Any<ConvertIP.Types.StreamType>(), Arg.Any<int>(), Arg.Any<bool>())
                .ReturnsForAnyArgs(_ => canConnectToConvertIP);

            // The lambda reads canConnectToConvertIP on each call, and ReturnsForAnyArgs applies
            // the value whatever stream type, index, addresses or ports are passed, including null
            // ports.
            convertIpGetters
                .SetStreamRoutingSettings(Arg.Any<ConvertIP.Types.StreamType>(), Arg.Any<int>(), Arg.Any<string>(), Arg.Any<int?>(),
                    Arg.Any<string>(), Arg.Any<int?>()).ReturnsForAnyArgs(_ => canConnectToConvertIP);


            // Stands in for keep-alive tracking. It holds no connections itself, so registration
            // and heartbeats succeed or fail only as configured here.
            var keepAliveProcessor = Substitute.For<ITxKeepAliveProcessor>();
            // The string in addKeepAliveResult is the keep-alive token the heartbeat and
            // disconnect tests pass back, and the expiry handler argument is accepted but never
            // invoked.
            keepAliveProcessor.AddKeepAlive(Arg.Any<string>(), Arg.Any<ITxKeepAliveProcessor.ConnectionExpiredHandler>())
                .ReturnsForAnyArgs(_ => addKeepAliveResult);

            // OnHeartbeatReceived always reports Success, so an UnknownConnection in
            // the heartbeat tests must come from the manager's own token check, not from this
            // substitute.
            keepAliveProcessor.OnHeartbeatReceived(Arg.Any<string>(), Arg.Any<string>()).ReturnsForAnyArgs(_ => OperationOutcome.Success);

            var usbTransmitterManager = Substitute.For<IUsbTransmitterManager>();

            // A failing USB manager returns FailureRm2TxManagerError from set-up.
            // Connect_InvalidCannotConnectUsb expects Connect to report that as UsbFailure.
            usbTransmitterManager.SetupTxForRx(Arg.Any<string>(), Arg.Any<string>(), Arg.Any<UsbEncryptionData>()).ReturnsForAnyArgs(_ => usbTxManagerIsFailing
                ? OperationOutcome.FailureRm2TxManagerError
                : OperationOutcome.Success);

            // Teardown fails with FailureCommunication under the same flag, while set-up fails
            // with FailureRm2TxManagerError. The two calls therefore report different failure
            // codes.
            usbTransmitterManager.TeardownTxForRx(Arg.Any<string>(), Arg.Any<string>()).ReturnsForAnyArgs(_ => usbTxManagerIsFailing
                ? OperationOutcome.FailureCommunication
                : OperationOutcome.Success);


            // Only OperationalModeStatus is configured on this substitute.
            var deviceStatusGetters = Substitute.For<IDeviceStatusGetters>();
            // The lambda returns the mode chosen by the test on every read, which is how
            // Connect_InvalidOperationalMode puts the manager in Rx.
            deviceStatusGetters.OperationalModeStatus.Returns(_ => operationalMode);

            // Only stream index 0 is configured below, so a lookup for any other index returns
            // false with a default out value.
            var streamingSettingsManagerGetters = Substitute.For<IStreamingSettingsManagerGetters>();
            // The out parameter is the third argument, so the callback writes x[2]. Unlike the
            // ConvertIP stubs, this one matches only the exact stream type and index 0.
            streamingSettingsManagerGetters.TryGetStreamRoutingSettings(InternalTypes.Streaming.StreamType.Video, 0, out Arg.Any<StreamRoutingSettings>()).Returns(x =>
            {
                x[2] = new StreamRoutingSettings
                {
                    Address = "192.168.154.1.23",
                    Port = 5050,
                    Scheme = RoutingScheme.UnicastAuto
                };
                // Reporting true tells the manager routing settings exist for video stream 0.
                return true;
            });
            // Same setup for the audio stream, with its own address and the same port and scheme.
            streamingSettingsManagerGetters.TryGetStreamRoutingSettings(InternalTypes.Streaming.StreamType.Audio, 0, out Arg.Any<StreamRoutingSettings>()).Returns(x =>
            {
                x[2] = new StreamRoutingSettings
                {
                    Address = "192.168.154.3.21",
                    Port = 5050,
                    Scheme = RoutingScheme.UnicastAuto
                };
                // Reporting true tells the manager routing settings exist for audio stream 0.
                return true;
            });

            // Persistence substitute. The manager gets it through the factory rather than
            // directly, so configuring the factory below is what connects the two.
            var mockFileStore = Substitute.For<IFileStore<TransmitterConnectionData>>();
            var fileStoreFactory = Substitute.For<IFileStoreFactory>();
            // Any store name and period yield the same substitute, so the manager sees one shared
            // store whatever it asks for.
            fileStoreFactory
                .Create<TransmitterConnectionData>(Arg.Any<string>(), Arg.Any<TimeSpan>())
                .ReturnsForAnyArgs(_ => mockFileStore);
            
            // Each read of Value builds a new TransmitterConnectionData. Changes made to one
            // instance are not seen on the next read.
            mockFileStore.Value.Returns(_ => new TransmitterConnectionData());

            // Arguments are positional in the constructor's order: logging, mapping, persistence,
            // ConvertIP, keep-alive, USB, device status, then streaming settings.
            return new TransmitterConnectionManager(loggerFactory, mapper, fileStoreFactory, convertIpGetters, keepAliveProcessor, usbTransmitterManager,
                deviceStatusGetters, streamingSettingsManagerGetters);
        }
    }
}
