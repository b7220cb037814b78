/*
 * Tests StreamingSettingsManager by building it over NSubstitute fakes for the file store, device
 * status, ConvertIP, R5 status and mapper. Each test initialises the manager, calls one setter,
 * and checks either the returned OperationOutcome or the value read back through the matching
 * TryGet method. The convertIPCanBeReached flag decides what the faked ConvertIP setters return,
 * and a false result is expected to surface as HardwareFailure.
 */
using AppService.DeviceData;

using AutoMapper;

using ConvertIP;

using FileStore;

using InternalTypes.Device;
using InternalTypes.Streaming;

using Microsoft.Extensions.Logging;

using NSubstitute;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xunit;

namespace AppService.Streaming.Tests {
    public class StreamingManagerTests {
        /// <summary>
        /// xUnit creates a new test-class instance for each test, so each test gets its own logger
        /// factory from the constructor.
        /// </summary>
        private readonly ILoggerFactory loggerFactory;

        public StreamingManagerTests()  {
            // Console logging only, so manager log output shows in the test run.
            this.loggerFactory = LoggerFactory.Create(builder => {
                _ = builder.AddConsole();
            });
        }

        [Fact]
        public async void SetStreamRoutingSettings_Valid() {
            StreamingSettingsManager manager = CreateManager(convertIPCanBeReached: true, OperationalMode.Transmitter);
            // Each test calls InitializeManagerAsync before any setter, so the setters act on an
            // initialised manager.
            await manager.InitializeManagerAsync();

            StreamRoutingSettings expectedRoutingSettings = new() {
                Address = "239.1.23.45",
                Port = 5050,
                RedundancyAddress = "239.1.23.51",
                RedundancyPort = 5051,
                Scheme = RoutingScheme.Multicast
            };

            // The outcome is ignored here; the test checks only what was stored.
            _ = await manager.SetStreamRoutingSettingsAsync(StreamType.Audio, 0, expectedRoutingSettings);

            _ = manager.TryGetStreamRoutingSettings(StreamType.Audio, 0, out StreamRoutingSettings? actualSettings);
            // Assert.Equal uses the type's equality, so the stored settings must equal the input
            // by that comparison, including redundancy and scheme.
            Assert.Equal(expectedRoutingSettings, actualSettings);
        }

        [Fact]
        public async Task SetStreamRoutingSettings_WithoutRedundancyWhileRedundancyIsDisabled() {
            StreamingSettingsManager manager = CreateManager(convertIPCanBeReached: true, OperationalMode.Transmitter);
            await manager.InitializeManagerAsync();

            // Redundancy starts disabled, so a multicast route without a redundancy target is taken.
            OperationOutcome result = await manager.SetStreamRoutingSettingsAsync(StreamType.Audio, 0, new StreamRoutingSettings(RoutingScheme.Multicast, "239.1.23.60", 5060));
            // Uses the three-argument constructor (scheme, address, port), so no redundancy
            // address or port is given.
            Assert.Equal(OperationOutcome.Success, result);
        }

        [Fact]
        public async void SetStreamRoutingSettings_SettingsOutOfRange() {
            StreamingSettingsManager manager = CreateManager(convertIPCanBeReached: true, OperationalMode.Transmitter);
            await manager.InitializeManagerAsync();

            StreamRoutingSettings expectedRoutingSettings = new() {
                Address = "239.1.23.45",
                Port = 5050,
                RedundancyAddress = "239.1.23.51",
                RedundancyPort = 5051,
                Scheme = RoutingScheme.Multicast
            };

            // Index 1234 is refused, and the expected outcome is NotSupported (no such stream) rather
            // than a stream-index error.
            OperationOutcome result = await manager.SetStreamRoutingSettingsAsync(StreamType.Audio, 1234, expectedRoutingSettings);
            Assert.Equal(OperationOutcome.NotSupported, result);
        }

        [Fact]
        public async void SetStreamRoutingSettings_R5OperationFailed() {
            // With false, the faked ConvertIP SetStreamRoutingSettings returns false for any
            // arguments.
            StreamingSettingsManager manager = CreateManager(convertIPCanBeReached: false, OperationalMode.Transmitter);
            await manager.InitializeManagerAsync();

            StreamRoutingSettings expectedRoutingSettings = new() {
                Address = "239.1.23.50",
                Port = 5050,
                RedundancyAddress = "239.1.23.51",
                RedundancyPort = 5051,
                Scheme = RoutingScheme.Multicast
            };

            OperationOutcome result = await manager.SetStreamRoutingSettingsAsync(StreamType.Audio, 0, expectedRoutingSettings);
            Assert.Equal(OperationOutcome.HardwareFailure, result);
        }

        [Fact]
        public async void SetVideoQuality_Valid() {
            StreamingSettingsManager manager = CreateManager(convertIPCanBeReached: true, OperationalMode.Transmitter);
            await manager.InitializeManagerAsync();

            VideoBandwidthSettings expectedQualitySettings = new() {
                Level = VideoBandwidthLevel.Level_5,
                TargetBitrateHDInMbps = 1550,
                TargetBitrateUHDInMbps = 6440,
            };

            _ = await manager.SetVideoStreamBandwidthSettingsAsync(0, expectedQualitySettings);

            _ = manager.TryGetVideoStreamBandwidthSettings(0, out VideoBandwidthSettings? actualSettings);
            // Reading back at index 0 must give settings equal to the Level_5 input with both
            // bitrates.
            Assert.Equal(expectedQualitySettings, actualSettings);
        }

        [Fact]
        public async void SetVideoQuality_SettingsOutOfRange() {
            StreamingSettingsManager manager = CreateManager(convertIPCanBeReached: true, OperationalMode.Transmitter);
            await manager.InitializeManagerAsync();

            VideoBandwidthSettings expectedQualitySettings = new() {
                Level = VideoBandwidthLevel.Level_3,
                TargetBitrateHDInMbps = 1000,
                TargetBitrateUHDInMbps = 1000,
            };

            OperationOutcome result = await manager.SetVideoStreamBandwidthSettingsAsync(1234, expectedQualitySettings);
            // Video bandwidth at index 1234 is expected to give BadIndex, unlike the audio routing
            // call at the same index, which gives NotSupported.
            Assert.Equal(OperationOutcome.BadIndex, result);
        }

        [Fact]
        public async void SetVideoQuality_R5OperationFailed() {
            // Makes the faked SetVideoStreamQuality return false for any arguments, which is
            // expected to map to HardwareFailure.
            StreamingSettingsManager manager = CreateManager(convertIPCanBeReached: false, OperationalMode.Transmitter);
            await manager.InitializeManagerAsync();

            VideoBandwidthSettings expectedQualitySettings = new() {
                Level = VideoBandwidthLevel.Level_3,
                TargetBitrateHDInMbps = 1000,
                TargetBitrateUHDInMbps = 1000,
            };

            OperationOutcome result = await manager.SetVideoStreamBandwidthSettingsAsync(0, expectedQualitySettings);
            Assert.Equal(OperationOutcome.HardwareFailure, result);
        }

        [Fact]
        public async void SetStreamSharingMode_NotSupported() {
            StreamingSettingsManager manager = CreateManager(convertIPCanBeReached: true, OperationalMode.Transmitter);
            await manager.InitializeManagerAsync();

            // Sharing mode is not implemented, but the call still completes with an outcome.
            OperationOutcome result = await manager.SetStreamSharingModeAsync(StreamType.Video, 0, SharingMode.Shared).WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(OperationOutcome.NotSupported, result);
        }

        /// <summary>
        /// Builds a manager whose collaborators are all substitutes; only operationalMode and
        /// convertIPCanBeReached vary between tests.
        /// </summary>
        private StreamingSettingsManager CreateManager(bool convertIPCanBeReached, OperationalMode operationalMode) {
            IFileStoreFactory fileStoreFactory = Substitute.For<IFileStoreFactory>();
            // The settings file is faked, so the manager reads a fresh, default
            // StreamingSettingsData and touches no disk.
            IFileStore<StreamingSettingsData>? mockSettingsFile = Substitute.For<IFileStore<StreamingSettingsData>>();

            // The default! arguments only serve the configuration call; ReturnsForAnyArgs makes
            // any Create call return the fake store.
            _ = fileStoreFactory.Create<StreamingSettingsData>(default!, default!).ReturnsForAnyArgs(mockSettingsFile);
            _ = mockSettingsFile.Value.Returns(new StreamingSettingsData());

            IDeviceStatusGetters mockDeviceOperationalMode = Substitute.For<IDeviceStatusGetters>();
            // Every test here passes Transmitter.
            _ = mockDeviceOperationalMode.OperationalModeStatus.Returns(operationalMode);

            IConvertIP mockConvertIP = Substitute.For<IConvertIP>();

            // Only Audio index 1 and Video index 0 have routing tuples; other type and index pairs
            // get the substitute's default return value.
            _ = mockConvertIP.GetStreamRoutingSettings(ConvertIP.Types.StreamType.Audio, 1).Returns( ("239.1.23.45", 5050, "239.1.23.46", 5051) );
            _ = mockConvertIP.GetStreamRoutingSettings(ConvertIP.Types.StreamType.Video, 0).Returns( ("239.1.23.48", 5050, "239.1.23.49", 5051) );

            // Arg.Any matchers tie the result of these three setters to convertIPCanBeReached,
            // whatever arguments the manager passes.
            _ = mockConvertIP.SetIgmpControl(Arg.Any<ConvertIP.Types.IgmpControl>()).Returns(convertIPCanBeReached);
            _ = mockConvertIP.SetStreamRoutingSettings(Arg.Any<ConvertIP.Types.StreamType>(), Arg.Any<int>(), Arg.Any<string>(), Arg.Any<int>(), Arg.Any<string>(), Arg.Any<int?>()).Returns(convertIPCanBeReached);
            _ = mockConvertIP.SetVideoStreamQuality(Arg.Any<int>(), Arg.Any<bool>(), Arg.Any<int>(), Arg.Any<int>(), Arg.Any<bool>()).Returns(convertIPCanBeReached);

            // Set up later for any arguments, so in NSubstitute it takes precedence over the
            // earlier SetIgmpControl setup: IGMP control returns true even when
            // convertIPCanBeReached is false.
            _ = mockConvertIP.SetIgmpControl(default).ReturnsForAnyArgs(true);

            IR5StatusProvider mockR5StatusProvider = Substitute.For<IR5StatusProvider>();
            // The manager reads detected SFP speeds from a fixed map with three entries, keys 0 to
            // 2.
            _ = mockR5StatusProvider.SfpHardwareDetectedSpeeds.Returns( new Dictionary<int, int> { { 0, 1000 }, { 1, 10000 }, { 2, 10000 } } );

            // The mapper has no setups, so any Map call returns the substitute's default.
            IMapper mockMapper = Substitute.For<IMapper>();

            // The manager receives the shared logger factory plus the five substitutes, in this
            // constructor order.
            return new StreamingSettingsManager(loggerFactory, fileStoreFactory, mockDeviceOperationalMode, mockConvertIP, mockR5StatusProvider, mockMapper);
        }
    }
}
