/*
 * Keeps the device's streaming settings in one immutable record: per-stream routing targets, the
 * video bandwidth level and bitrates, the audio input source and the global redundancy flag. The
 * record is mirrored to a JSON file store and applied through the convertIP hardware interface.
 * Public setters only enqueue typed entries. ProcessConsumption hands each entry to a Process
 * method, which validates it, calls the hardware and, when the hardware reports success, replaces
 * BaseObject, stores it and signals the change. Stream status events from r5StatusProvider go
 * through the same queue; they refresh the cached video, audio and USB status and reconcile video
 * redundancy with the live resolution. InitializeManagerAsync has to run first: it loads the
 * stored record, computes the bitrate bounds, fills in hardware-derived defaults where settings
 * are missing or invalid, and applies everything to the device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using AppService.DeviceData;
using AppService.Managers;
using AutoMapper;
using ConvertIP;
using ConvertIP.Types;
using FileStore;
using FrameworkExt;
using InternalTypes.Device;
using InternalTypes.Streaming;
using InternalTypes.VideoSettings;
using Microsoft.Extensions.Logging;
using SignalR.Events;
using AudioSource = InternalTypes.Streaming.AudioSource;
using AVStreamStatusBase = ConvertIP.Types.AVStreamStatusBase;
using Codec = InternalTypes.VideoSettings.Codec;
using CommonAudioSource = InternalTypes.Streaming.AudioSource;
using CommonStreamType = InternalTypes.Streaming.StreamType;
using ConvertIPAudioSource = ConvertIP.Types.AudioSource;
using ConvertIPStreamType = ConvertIP.Types.StreamType;
using StreamStatusBase = ConvertIP.Types.StreamStatusBase;
using VideoCodec = InternalTypes.Streaming.VideoCodec;

namespace AppService.Streaming
{
    /// <summary>
    /// An <see cref="IStreamingSettingsManager"/>
    /// </summary>
    public class StreamingSettingsManager : ManagerBase<StreamingSettingsData, DeviceEventsPriority, ManagerEntry<OperationOutcome>, OperationOutcome>,
                                           IStreamingSettingsManager
    {
        /// <summary>
        /// Hardware interface for routing, stream state, quality, redundancy and audio source
        /// calls; its boolean results decide whether the stored record is changed.
        /// </summary>
        private readonly IConvertIP convertIP;
        /// <summary>
        /// Supplies the detected SFP speeds, the JPEG XS mode flag, live per-stream video status
        /// and the status-change event subscribed in the constructor.
        /// </summary>
        private readonly IR5StatusProvider r5StatusProvider;
        /// <summary>
        /// Read only for the operational mode: Rx skips stream initialization, and the audio-source
        /// and redundancy changes are accepted only in Tx.
        /// </summary>
        private readonly IDeviceStatusGetters deviceStatus;
        /// <summary>
        /// Holds the whole settings record; assigning Value hands a new record to the store after
        /// each successful change and after defaults are created.
        /// </summary>
        private readonly IFileStore<StreamingSettingsData> persistedSettings;
        /// <summary>
        /// Null until InitializeBitrateBounds runs during initialization; afterwards it holds the
        /// inclusive HD and UHD limits accepted for the Advanced level.
        /// </summary>
        private BitrateBounds bitrateBounds;
        /// <summary>
        /// Each cached status stays null until the first status event of its kind has been
        /// consumed, and is then replaced on every later event of that kind.
        /// </summary>
        private InternalTypes.Streaming.VideoStreamStatus videoStreamStatus;
        private InternalTypes.Streaming.AudioStreamStatus audioStreamStatus;
        private InternalTypes.Streaming.UsbStreamStatus usbStreamStatus;
        /// <summary>
        /// Converts stream types, audio sources and status objects between the internal types and
        /// the ConvertIP types in both directions.
        /// </summary>
        private readonly IMapper mapper;

        /// <summary>
        /// The base class receives a DeviceQueue that feeds ProcessConsumption; the file store is
        /// created for a fixed file name with a 1500 ms time span passed to the factory.
        /// </summary>
        public StreamingSettingsManager(ILoggerFactory loggerFactory,
                                        IFileStoreFactory fileStoreFactory,
                                        IDeviceStatusGetters deviceStatus,
                                        IConvertIP convertIP,
                                        IR5StatusProvider r5StatusProvider,
                                        IMapper mapper)
            : base(new DeviceQueue(loggerFactory), loggerFactory)
        {
            persistedSettings = fileStoreFactory.Create<StreamingSettingsData>("streaming-settings.json", TimeSpan.FromMilliseconds(1500));
            this.deviceStatus = deviceStatus;
            this.convertIP = convertIP;
            this.r5StatusProvider = r5StatusProvider;
            this.mapper = mapper;
            // Status changes are turned into queue entries, so they are handled by
            // ProcessConsumption in the same queue as the setter requests; the handler is attached
            // before initialization runs.
            r5StatusProvider.BaseStreamStatusChanged += R5StatusProvider_StreamStatusChanged;
        }

        /// <inheritdoc />
        public ReadOnlyDictionary<(CommonStreamType, int), StreamRoutingSettings> AllStreamRoutingSettings => BaseObject.StreamRoutingSettings;

        /// <inheritdoc />
        public ReadOnlyDictionary<int, VideoBandwidthSettings> AllVideoStreamQualitySettings => BaseObject.VideoBandwidthByIndex;

        /// <inheritdoc />
        public InternalTypes.Streaming.VideoStreamStatus VideoStreamStatus => videoStreamStatus;

        /// <summary>
        /// Null before initialization; afterwards it holds the minimum and maximum HD and UHD
        /// targets found among the preset levels.
        /// </summary>
        public BitrateBounds BitrateBounds => bitrateBounds;

        /// <inheritdoc />
        public InternalTypes.Streaming.AudioStreamStatus AudioStreamStatus => audioStreamStatus;

        /// <summary>
        /// Null until a status that is neither an audio nor a video AV status arrives and is mapped
        /// as a USB status.
        /// </summary>
        public InternalTypes.Streaming.UsbStreamStatus UsbStreamStatus => usbStreamStatus;

        /// <inheritdoc />
        public AudioSource AudioStreamInputSource => BaseObject.AudioStreamInputSource;

        /// <inheritdoc />
        public bool IsStreamRedundancyEnabled => BaseObject.IsStreamRedundancyEnabled;

        /// <inheritdoc />
        public IList<VideoBandwidthLevel> AvailableBandwidthLevels
        {
            get
            {
                // A reading of exactly 10000 at index 1 selects the 10 Gb table and any other
                // value, including 0, selects 1 Gb; the codec follows the JPEG XS mode flag and is
                // H265 otherwise. The hardware is read on every get, so the list can change
                // between calls, and the bandwidth setter checks against this live list.
                var sfpSpeed = r5StatusProvider.SfpHardwareDetectedSpeeds[1] == 10000
                                   ? SfpModuleSpeed.SFP_10GB
                                   : SfpModuleSpeed.SFP_1GB;
                var codec = r5StatusProvider.IsJpegXsMode ? Codec.JPEGXS : Codec.H265;

                return R5BitrateMapping.GetVideoBandwidthLevelsForConfiguration(sfpSpeed, codec);
            }
        }

        /// <inheritdoc />
        public string AudioStreamInputSourceKey => "internal.settings.streaming.audio.input";

        /// <inheritdoc />
        public string StreamRedundancyKey => "internal.settings.streaming.redundancy";

        /// <inheritdoc />
        protected override string ManagerTag => "[Settings/Streaming]";

        /// <summary>
        /// Determines the HD and UHD bitrates for the provided <see cref="VideoBandwidthLevel"/> based on the
        /// detected <see cref="Codec"/> and <see cref="SfpModuleSpeed"/> using the <see cref="R5BitrateMapping"/>.
        /// </summary>
        /// <param name="level">The level to lookup.</param>
        /// <param name="hdBitrate">The determined HD bitrate on success, 0 on failure.</param>
        /// <param name="uhdBitrate">The determined UHD bitrate on success, 0 on failure.</param>
        public void FindLevelTargetBitrate(VideoBandwidthLevel level, out int hdBitrate, out int uhdBitrate)
        {
            // The zero targets matter for Advanced, which returns the targets it is given
            // unchanged, so Advanced yields 0 and 0. Other levels are looked up in the mapping
            // table, falling back to Highest for the current configuration and then to Highest for
            // 1 Gb H265. The compression flag is discarded.
            var bandwidthSettings = new VideoBandwidthSettings()
            {
                Level = level,
                TargetBitrateHDInMbps = 0,
                TargetBitrateUHDInMbps = 0
            };

            ConvertBandwidthSettingsToBitrate(bandwidthSettings, out hdBitrate, out uhdBitrate, out _);
        }

        /// <inheritdoc />
        public bool TryGetStreamRoutingSettings(
            CommonStreamType type,
            int streamIndex,
            [NotNullWhen(true)] out StreamRoutingSettings? routingSettings)
        {
            // GetValueOrDefault yields null both for a (type, index) key that is absent and for a
            // key stored with a null value, so both cases report false.
            routingSettings = BaseObject.StreamRoutingSettings.GetValueOrDefault((type, streamIndex));

            return routingSettings is not null;
        }

        /// <inheritdoc />
        public bool TryGetVideoStreamBandwidthSettings(int streamIndex,
                                                       [NotNullWhen(true)] out VideoBandwidthSettings? videoQuality)
        {
            return BaseObject.VideoBandwidthByIndex.TryGetValue(streamIndex,
                                                                out videoQuality);
        }

        /// <inheritdoc />
        public bool TryGetStreamSharingMode(
            CommonStreamType type,
            int streamIndex,
            [NotNullWhen(true)] out SharingMode? sharingMode)
        {
            // Sharing mode not implemented
            sharingMode = null;
            // The matching setter also ends in NotSupported, so no sharing mode is ever reported.
            return false;
        }

        /// <inheritdoc />
        /// <remarks>This manager does not use event based initialization.</remarks>
        public override Task<OperationOutcome> InitializeManagerAsync()
        {
            // After the first call the method does nothing and returns NotNeeded.
            var result = OperationOutcome.NotNeeded;

            if (!InitDone)
            {
                // InitDone becomes true whatever InitStreamingSettings returns, so a failed
                // initialization is not repeated by later calls, and the observer event is fired
                // on failure too.
                result = InitStreamingSettings();

                // Always fire the initialization event for the event observers.
                FireFirstEventToInitializeObserver();

                // Assume initialization is minimally done once.
                InitDone = true;
            }

            return Task.FromResult(result);
        }

        /// <inheritdoc />
        public Task<OperationOutcome> SetStreamRoutingSettingsAsync(CommonStreamType type, int streamIndex,
                                                           StreamRoutingSettings newRoutingSettings)
        {
            // Each of the five setters queues an entry at DeviceChange priority and returns the
            // task from EnqueueItem; ProcessConsumption later handles the entry and sets the
            // outcome on its TaskCompletionSource.
            return EnqueueItem(new RoutingSettingsChangeEntry(type, streamIndex, newRoutingSettings),
                               DeviceEventsPriority.DeviceChange);
        }

        /// <inheritdoc />
        public Task<OperationOutcome> SetVideoStreamBandwidthSettingsAsync(int streamIndex,
                                                                           VideoBandwidthSettings
                                                                               videoBandwidthSettings)
        {
            // Index, level, availability and bitrate bounds are checked only when the entry is
            // consumed, in ProcessSetVideoStreamBandwidthSettings.
            return EnqueueItem(new VideoStreamBandwidthChangeEntry(streamIndex, videoBandwidthSettings),
                               DeviceEventsPriority.DeviceChange);
        }

        /// <inheritdoc />
        public Task<OperationOutcome> SetAudioStreamInputSource(CommonAudioSource audioSource)
        {
            // Whether the source is accepted depends on the operational mode at the moment the
            // entry is consumed, not when it is queued.
            return EnqueueItem(new AudioStreamInputSourceEntry(audioSource),
                               DeviceEventsPriority.DeviceChange);
        }

        /// <inheritdoc />
        public Task<OperationOutcome> SetStreamSharingModeAsync(CommonStreamType type, int streamIndex,
                                                                SharingMode newSharingMode)
        {
            // The entry is consumed straight to NotSupported without reading any settings.
            return EnqueueItem(new SharingEntry(type, streamIndex, newSharingMode),
                               DeviceEventsPriority.DeviceChange);
        }

        /// <inheritdoc />
        public Task<OperationOutcome> SetStreamRedundancyEnableAsync(bool enable)
        {
            // Enabling needs a redundancy address and port on every stored route; this is checked
            // when the entry is consumed.
            return EnqueueItem(new RedundancyEntry(enable),
                               DeviceEventsPriority.DeviceChange);
        }

        /// <inheritdoc />
        protected override StreamingSettingsData InitBaseObject()
        {
            // An empty record serves only until InitStreamingSettings replaces it with the stored
            // one.
            return new StreamingSettingsData();
        }

        /// <inheritdoc />
        protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<OperationOutcome>?> entry)
        {
            // Dispatch is by the runtime type of the queued value; every handled branch completes
            // the entry's TaskCompletionSource with the outcome of its Process method.
            if (entry?.Value is RoutingSettingsChangeEntry routingSettingsChangeEntry)
            {
                Logger.LogTrace("{ManagerTag} Routing settings changed event.", ManagerTag);

                var res = ProcessStreamRoutingSettingsChanged(routingSettingsChangeEntry.StreamType,
                                                              routingSettingsChangeEntry.StreamIndex,
                                                              routingSettingsChangeEntry.StreamRoutingSettings);

                routingSettingsChangeEntry.TaskCompletionSource.SetResult(res);
            }
            else if (entry?.Value is VideoStreamBandwidthChangeEntry
                     videoStreamBandwidthChangeEntry)
            {
                Logger.LogTrace("{ManagerTag} Video bandwidth settings changed event.", ManagerTag);

                var res = ProcessSetVideoStreamBandwidthSettings(videoStreamBandwidthChangeEntry.StreamIndex,
                                                                 videoStreamBandwidthChangeEntry
                                                                     .VideoBandwidthSettings);

                videoStreamBandwidthChangeEntry.TaskCompletionSource.SetResult(res);
            }
            else if (entry?.Value is StreamStatusChangeEntry streamStatusChangeEntry)
            {
                // Status entries are not traced, since one arrives for every stream status event.
                var res = ProcessStreamStatusUpdate(streamStatusChangeEntry.LatestStatus);

                streamStatusChangeEntry.TaskCompletionSource.SetResult(res);
            }
            else if (entry?.Value is AudioStreamInputSourceEntry audioStreamInputSourceEntry)
            {
                Logger.LogTrace("{ManagerTag} Audio stream input source changed event.", ManagerTag);

                var res = ProcessSetAudioStreamInputSource(audioStreamInputSourceEntry.AudioSource);

                audioStreamInputSourceEntry.TaskCompletionSource.SetResult(res);
            }
            else if (entry?.Value is RedundancyEntry redundancyEntry)
            {
                Logger.LogTrace("{ManagerTag} Stream redundancy changed event.", ManagerTag);

                var res = ProcessEnableStreamRedundancy(redundancyEntry.Enable);

                redundancyEntry.TaskCompletionSource.SetResult(res);
            }
            else if (entry?.Value is SharingEntry sharingEntry)
            {
                Logger.LogTrace("{ManagerTag} Stream sharing mode is not implemented.", ManagerTag);

                // Sharing requests are answered directly, with no state read or changed.
                sharingEntry.TaskCompletionSource.SetResult(OperationOutcome.NotSupported);
            }
            else
            {
                // A null entry, a null value or an entry type without a branch is only logged,
                // with "null" as the type name when nothing is there; no result is set for it.
                Logger.LogError("{ManagerTag} Unknown action request {QueueEntryType} - no processing done !",
                                ManagerTag,
                                entry?.Value?.GetType().Name ?? "null");
            }
        }

        // Ignoring reserved EXP, NLB and Local Link ranges for now.
        private static bool ValidateAddress(IPAddress address, bool isMulticast)
        {
            // Must be IPV4.
            return address != null &&
                   (!address.Equals(IPAddress.Any) && !address.Equals(IPAddress.None)) &&
                   (address.AddressFamily == AddressFamily.InterNetwork) &&

                   // Ranges for Multicast in IPV4 are: 224.x.x.x - 239.x.x.x
                   (!isMulticast || ((address.GetAddressBytes()[0] >> 4) == 0x0E));
        }

        /// <summary>
        /// A route passes only with a parsable, non-Any, non-None IPv4 address and a non-zero port,
        /// for the primary target and for a redundancy target when one is given (it is required only
        /// while redundancy is enabled). A null or unknown scheme returns false.
        /// </summary>
        private static bool ValidateStreamingSettings(StreamRoutingSettings streamRoutingSettings)
        {
            switch (streamRoutingSettings?.Scheme)
            {
                case RoutingScheme.Multicast:

                    return streamRoutingSettings != null &&
                           IPAddress.TryParse(streamRoutingSettings.Address, out var multicastAddress) &&
                           ValidateAddress(multicastAddress, true) &&
                           streamRoutingSettings.Port != 0 &&
                           (string.IsNullOrEmpty(streamRoutingSettings.RedundancyAddress) ||
                            IPAddress.TryParse(streamRoutingSettings.RedundancyAddress, out var
                                                   redundancyMulticastAddress) &&
                            ValidateAddress(redundancyMulticastAddress, true) &&
                            streamRoutingSettings.RedundancyPort != 0);

                case RoutingScheme.UnicastAuto:

                    return streamRoutingSettings != null &&
                           IPAddress.TryParse(streamRoutingSettings.Address, out var unicastAddress) &&
                           ValidateAddress(unicastAddress, false) &&
                           streamRoutingSettings.Port != 0 &&
                           (string.IsNullOrEmpty(streamRoutingSettings.RedundancyAddress) ||
                            IPAddress.TryParse(streamRoutingSettings.RedundancyAddress, out var redundancyUnicastAddress) &&
                            ValidateAddress(redundancyUnicastAddress, false) &&
                            streamRoutingSettings.RedundancyPort != 0);

                default:
                    return false;
            }
        }

        private bool ValidateBandwidthSettings(VideoBandwidthSettings videoBandwidthSettings)
        {
            // Used only during initialization, to decide whether the stored bandwidth settings are
            // replaced by defaults; level availability is checked separately by the caller.
            switch (videoBandwidthSettings?.Level)
            {
                case null:
                    return false;

                case VideoBandwidthLevel.Advanced_3Gbps_HevcJ2K10:
                    // The high-rate level is valid only while the 10 Gb SFP speed is detected at
                    // index 1.
                    return (r5StatusProvider.SfpHardwareDetectedSpeeds[1] == 10000);

                case VideoBandwidthLevel.Advanced:
                    // With bitrateBounds null, every lifted comparison is false and Advanced is
                    // rejected. The bounds are inclusive: with HD bounds of 10 to 200, targets of
                    // 10 and 200 pass and 201 fails, and both HD and UHD must be in range.
                    return (videoBandwidthSettings.TargetBitrateHDInMbps >= bitrateBounds?.MinHdBitrate &&
                            videoBandwidthSettings.TargetBitrateHDInMbps <= bitrateBounds?.MaxHdBitrate) &&
                           (videoBandwidthSettings.TargetBitrateUHDInMbps >= bitrateBounds?.MinUhdBitrate &&
                            videoBandwidthSettings.TargetBitrateUHDInMbps <= bitrateBounds?.MaxUhdBitrate);

                default:
                    // Every other level passes here, including numeric values that are not defined
                    // in the enum.
                    return true;
            }
        }

        private void R5StatusProvider_StreamStatusChanged(object? sender,
                                                          R5StatusChangedEventArgs<StreamStatusBase> e)
        {
            // Only queues the status pair at StreamStatusChange priority and discards the returned
            // task; the previous status is carried in the entry but not used when it is processed.
            EnqueueItem(new StreamStatusChangeEntry(e.PreviousStatus, e.Status),
                        DeviceEventsPriority.StreamStatusChange);
        }

        private void ConvertBandwidthSettingsToBitrate(VideoBandwidthSettings bandwidthSettings,
                                                       out int hdBitrate, out int uhdBitrate,
                                                       out bool isCompressionEnabled)
        {
            // The table row is chosen from the hardware readings at call time, with the same rule
            // as AvailableBandwidthLevels, so stored levels are always resolved against the
            // current configuration.
            var sfpSpeed = r5StatusProvider.SfpHardwareDetectedSpeeds[1] == 10000
                               ? SfpModuleSpeed.SFP_10GB
                               : SfpModuleSpeed.SFP_1GB;
            var codec = r5StatusProvider.IsJpegXsMode ? Codec.JPEGXS : Codec.H265;

            // First return the custom bandwidth values.
            if (bandwidthSettings.Level == VideoBandwidthLevel.Advanced)
            {
                // Advanced passes the caller's targets through with compression on and skips the
                // table.
                hdBitrate = bandwidthSettings.TargetBitrateHDInMbps;
                uhdBitrate = bandwidthSettings.TargetBitrateUHDInMbps;
                isCompressionEnabled = true;
                return;
            }

            // Second lookup the bandwidth settings from the configuration and the current codec + sfp speed.
            if (!TryFindBitrate(sfpSpeed, codec,
                                bandwidthSettings.Level, out (int, int, bool) bitrates) &&

                // Fall back to the highest level when lookup failed
                !TryFindBitrate(sfpSpeed, codec,
                                VideoBandwidthLevel.Highest, out bitrates))
            {
                // Absolute fall back to 1Gbps SFP and HEVC compression.
                TryFindBitrate(SfpModuleSpeed.SFP_1GB, Codec.H265,
                               VideoBandwidthLevel.Highest, out bitrates);
            }

            // The tuple order is HD, UHD, compression flag. If all three lookups miss, the out
            // value holds the default that the last TryGetValue left, which is 0, 0 and false.
            hdBitrate = bitrates.Item1;
            uhdBitrate = bitrates.Item2;
            isCompressionEnabled = bitrates.Item3;
        }

        private bool TryFindBitrate(SfpModuleSpeed sfpModuleSpeed, Codec codec, VideoBandwidthLevel level,
                                    out (int, int, bool) bitrates)
        {
            // The key is the (speed, codec, level) triple; each miss is logged as an error, so one
            // conversion through the whole fallback chain can log up to three errors.
            bool found = R5BitrateMapping.All.TryGetValue((sfpModuleSpeed, codec, level), out bitrates);

            if (!found)
            {
                Logger.LogError("No matching bitrates found for {SpeedInGB}Gb/s link, {Codec}, {Level}.",
                                sfpModuleSpeed, codec, level);
            }

            return found;
        }

        private OperationOutcome ProcessStreamRoutingSettingsChanged(
            CommonStreamType type, int streamIndex,
            StreamRoutingSettings newRoutingSettings)
        {
            // The stored dictionary defines which (type, index) pairs exist; a pair that is absent
            // is refused as NotSupported rather than added.
            if (!BaseObject.StreamRoutingSettings.TryGetValue((type, streamIndex), out var currentRoutingSettings))
            {
                // StreamRoutingSettings dictionary provides all possible stream configurations, so any not contained is not supported !
                Logger.LogError("{ManagerTag} Routing settings for {StreamType}.{Index} cannot be configured for this device.",
                                ManagerTag, type, streamIndex);
                return OperationOutcome.NotSupported;
            }

            if (currentRoutingSettings is null)
            {
                Logger.LogError("{ManagerTag} Routing settings for {StreamType}.{StreamIndex} is null.", ManagerTag,
                                type,
                                streamIndex);
                return OperationOutcome.NotSupported;
            }

            // Equal settings end as NotNeeded without any hardware call.
            if (currentRoutingSettings == newRoutingSettings)
            {
                Logger.LogInformation("{ManagerTag} Stream {StreamType}.{Index} already configured with the new routing settings.",
                                      ManagerTag, type, streamIndex);
                return OperationOutcome.NotNeeded;
            }

            // The flag stays false unless a branch below reports hardware success. A scheme pair
            // matched by neither branch, such as a UnicastAuto request while already UnicastAuto,
            // therefore reaches the HardwareFailure return.
            var streamingSettingsChangeSucceeded = false;

            if (newRoutingSettings.Scheme == RoutingScheme.Multicast)
            {
                // Both the stream and the redundancy settings must be validated.
                if (!ValidateStreamingSettings(newRoutingSettings))
                {
                    Logger.LogError("{ManagerTag} Stream {StreamType}.{StreamIndex} routing settings are invalid.",
                                    ManagerTag,
                                    type,
                                    streamIndex);
                    // A multicast request must pass the full check, including any redundancy
                    // target it carries, before the redundancy flag is consulted.
                    return OperationOutcome.BadConfiguration;
                }

                // Convert types and call the device.
                // If stream redundancy is disabled, ignore all redundancy settings to allow backward compatibility.
                if (BaseObject.IsStreamRedundancyEnabled)
                {
                    // Assert redundancy settings are determined.
                    if (!IPAddress.TryParse(newRoutingSettings.RedundancyAddress ?? string.Empty,
                                            out IPAddress? redundancyIpAddress) ||
                        !ValidateAddress(redundancyIpAddress, isMulticast: true) ||
                        newRoutingSettings.RedundancyPort is not > 0)
                    {
                        // While redundancy is enabled, a parsable multicast redundancy address and
                        // a positive port are mandatory; ValidateStreamingSettings alone lets an
                        // empty redundancy address through.
                        return OperationOutcome.RedundancyAddressMissing;
                    }
                }

                // Address, port and redundancy values are sent in one call even when redundancy is
                // disabled; the internal stream type is first mapped to the ConvertIP enum.
                streamingSettingsChangeSucceeded =
                    convertIP.SetStreamRoutingSettings(mapper.Map<ConvertIPStreamType>(type),
                                                       streamIndex, newRoutingSettings.Address, newRoutingSettings.Port,
                                                       newRoutingSettings.RedundancyAddress,
                                                       newRoutingSettings.RedundancyPort);

                // When switching from unicast to multicast, enable the stream, which will detect the correct stream type.
                if (streamingSettingsChangeSucceeded && currentRoutingSettings.Scheme == RoutingScheme.UnicastAuto)
                {
                    // The result of this call is not checked; the routing change already counts as
                    // succeeded.
                    convertIP.SetStreamState(mapper.Map<ConvertIPStreamType>(type), streamIndex, true);
                }
            }

            // Convert types and call the device.
            // Each stream set a valid dstip and port that the hardware will send out using the software default stream type.
            else if (newRoutingSettings.Scheme == RoutingScheme.UnicastAuto &&
                     currentRoutingSettings.Scheme == RoutingScheme.Multicast)
            {
                // Switching to UnicastAuto only turns the stream off; the new unicast address and
                // port are not sent in this branch, but they are stored below when the call
                // succeeds.
                streamingSettingsChangeSucceeded = convertIP.SetStreamState(mapper.Map<ConvertIPStreamType>(type),
                                                                            streamIndex, false);
            }

            // Save new settings.
            if (streamingSettingsChangeSucceeded)
            {
                // A mutable copy is needed because the record holds a ReadOnlyDictionary; the
                // previous dictionary is left unchanged.
                var updatedRoutingSettings = BaseObject.StreamRoutingSettings.ToDictionary();
                updatedRoutingSettings[(type, streamIndex)] = newRoutingSettings;

                // The signal carries the new settings itself and is raised before BaseObject is
                // replaced.
                SignalInternalDataChanged(this, DataOperation.Update,
                                          new CompleteStreamRoutingSettings
                                          {
                                              Type = type,
                                              Index = streamIndex,
                                              Settings = newRoutingSettings
                                          });

                // One chained assignment updates BaseObject and the store with the record built by
                // the with-expression.
                persistedSettings.Value = BaseObject = BaseObject with
                                                  {
                                                      StreamRoutingSettings =
                                                          new ReadOnlyDictionary<(CommonStreamType, int),
                                                                                 StreamRoutingSettings>(
                                                                                                        updatedRoutingSettings)
                                                  };
                return OperationOutcome.Success;
            }

            // Reached when no hardware path ran or the hardware call returned false; the stored
            // record is unchanged.
            Logger.LogError("{ManagerTag} Failed to configure routing settings for {StreamType}.{StreamIndex}.",
                            ManagerTag, type, streamIndex);

            return OperationOutcome.HardwareFailure;
        }

        private OperationOutcome ProcessSetVideoStreamBandwidthSettings(int streamIndex,
                                                                        VideoBandwidthSettings bandwidthSettings)
        {
            // Only stream 0 exists; any other index returns BadIndex before any other check.
            if (streamIndex != 0)
            {
                Logger.LogWarning("Stream index {Index} does not exist, only 0 is supported.", streamIndex);
                return OperationOutcome.BadIndex;
            }

            // This rejects numeric values cast into the enum that have no named member.
            if (!Enum.IsDefined(typeof(VideoBandwidthLevel), bandwidthSettings.Level))
            {
                Logger.LogWarning("Value of {VideoBandwidthLevel} is not a defined VideoBandwidthLevel",
                                  bandwidthSettings.Level);
                return OperationOutcome.SettingNotDefined;
            }

            // Availability follows the live SFP speed and codec, so a level that was accepted
            // before can be refused after the hardware readings change.
            if (!AvailableBandwidthLevels.Contains(bandwidthSettings.Level))
            {
                Logger.LogWarning(
                                  "Bandwidth level {VideoBandwidthLevel} cannot be set for this device configuration.",
                                  bandwidthSettings.Level);
                return OperationOutcome.SettingNotAvailableCurrentConfiguration;
            }

            // Stream 0 is present whenever the defaults from initialization are in place; this
            // branch covers a record without it.
            if (!BaseObject.VideoBandwidthByIndex.TryGetValue(streamIndex, out var currentBandwidthLevel))
            {
                Logger.LogCritical("Unable to find stream {Index} in settings data store.", streamIndex);
                // Should not happen as the device should always know the configured streams. 
                return OperationOutcome.NotSupported;
            }

            // The bounds check is skipped while bitrateBounds is null. Out-of-range targets return
            // BadIndex; for example, with a UHD maximum of 400 a target of 401 is refused.
            if (bandwidthSettings.Level == VideoBandwidthLevel.Advanced &&
                bitrateBounds is not null)
            {
                if (bandwidthSettings.TargetBitrateHDInMbps < bitrateBounds.MinHdBitrate ||
                    bandwidthSettings.TargetBitrateHDInMbps > bitrateBounds.MaxHdBitrate)
                {
                    Logger.LogWarning("HD target bitrate {TargetBitrateHD} must be in the range [{Minimum}, {Maximum}].",
                                      bandwidthSettings.TargetBitrateHDInMbps,
                                      bitrateBounds.MinHdBitrate,
                                      bitrateBounds.MaxHdBitrate);
                    return OperationOutcome.BadIndex;
                }

                if (bandwidthSettings.TargetBitrateUHDInMbps < bitrateBounds.MinUhdBitrate ||
                    bandwidthSettings.TargetBitrateUHDInMbps > bitrateBounds.MaxUhdBitrate)
                {
                    Logger.LogWarning("UHD target bitrate {TargetBitrateUHD} must be in the range [{Minimum}, {Maximum}].",
                                      bandwidthSettings.TargetBitrateUHDInMbps,
                                      bitrateBounds.MinUhdBitrate,
                                      bitrateBounds.MaxUhdBitrate);
                    return OperationOutcome.BadIndex;
                }
            }

            // Validation runs before this equality test, so an invalid request is refused even
            // when it equals the stored setting.
            if (bandwidthSettings == currentBandwidthLevel)
            {
                Logger.LogInformation(
                                      "Stream {Index} already configured in {VideoBandwidthLevel}.",
                                      streamIndex, bandwidthSettings.Level);
                return OperationOutcome.NotNeeded;
            }

            // Preset levels ignore the request's target fields and use the table values; only
            // Advanced sends its own targets.
            ConvertBandwidthSettingsToBitrate(bandwidthSettings, out int hdBitrate, out int uhdBitrate,
                                              out bool isCompressionEnabled);

            // The JPEG XS mode is read again for the hardware call, separately from the read
            // inside the conversion.
            bool bandwidthLevelChanged =
                convertIP.SetVideoStreamQuality(streamIndex, isCompressionEnabled, hdBitrate,
                                                uhdBitrate,
                                                r5StatusProvider.IsJpegXsMode);

            if (bandwidthLevelChanged)
            {
                // Redundancy is recomputed because the high-rate level can keep it on while the
                // global flag is off; a failure to apply it is only logged, and the change still
                // ends as Success.
                bool effectiveRedundancy = DetermineEffectiveVideoRedundancy(streamIndex, bandwidthSettings.Level,
                                                                             BaseObject.IsStreamRedundancyEnabled);
                if (!convertIP.SetStreamRedundancy(ConvertIPStreamType.Video,
                                                   streamIndex, effectiveRedundancy))
                {
                    Logger.LogError(
                                    "{ManagerTag} Failed to set the stream redundancy to {StreamRedundancy}.",
                                    ManagerTag,
                                    effectiveRedundancy);
                }

                var updatedStreamVideoQualitySettings = BaseObject.VideoBandwidthByIndex.ToDictionary();
                // The stored and signalled setting carries the resolved bitrates rather than the
                // request's targets, and later equality checks compare against these values.
                updatedStreamVideoQualitySettings[streamIndex] = bandwidthSettings = bandwidthSettings with
                                                                     {
                                                                         TargetBitrateHDInMbps = hdBitrate,
                                                                         TargetBitrateUHDInMbps = uhdBitrate
                                                                     };
                // Index 0 is replaced in a copy, and the record and store are updated before the
                // signal, unlike the routing change.
                persistedSettings.Value = BaseObject = BaseObject with
                                                  {
                                                      VideoBandwidthByIndex =
                                                          updatedStreamVideoQualitySettings.AsReadOnly()
                                                  };

                SignalInternalDataChanged(this, DataOperation.Update,
                                          new CompleteVideoBandwidthSettings
                                          {
                                              Index = streamIndex,
                                              BandwidthSettings = bandwidthSettings
                                          });

                return OperationOutcome.Success;
            }

            // On failure nothing is stored and redundancy is left as it was.
            Logger.LogWarning("Failed to configure the stream {Index} with video quality {VideoQuality}.",
                              streamIndex, bandwidthSettings);
            return OperationOutcome.HardwareFailure;
        }

        private OperationOutcome InitStreamingSettings()
        {
            // Whatever the store returns becomes the record; the steps below fill in defaults only
            // for parts that are missing or invalid.
            BaseObject = persistedSettings.Value;

            // Must be done before initialize streams to make sure SFP Module type is detected.
            InitializeBitrateBounds();

            // The audio step runs even when the stream step fails, because they are separate
            // statements; the outcome combines both results.
            bool streamsInitialized = InitializeStreamSettings();
            bool audioSourcedInitialized = InitializeAudioStreamInputSource();
            bool initSucceeded = (streamsInitialized && audioSourcedInitialized);
            if (!initSucceeded)
            {
                Logger.LogWarning("{ControllerTag} Initialization failed.", ManagerTag);
            }

            return initSucceeded
                       ? OperationOutcome.Success
                       : OperationOutcome.InitializationFailure;
        }

        private bool InitializeStreamSettings()
        {
            // When in Rx mode, do nothing.
            if (deviceStatus.OperationalModeStatus == OperationalMode.Rx)
            {
                return true;
            }

            bool success = true;
            var defaultSettingsPersisted = false;

            // If settings cannot be found, create a set of default and store for later use.
            if (!BaseObject.StreamRoutingSettings.Any() ||
                !BaseObject.StreamRoutingSettings.All(i => ValidateStreamingSettings(i.Value)))
            {
                var defaultR5StreamRoutingSettings = GetDefaultR5StreamRoutingSettings();
                BaseObject = BaseObject with
                                 {
                                     StreamRoutingSettings = defaultR5StreamRoutingSettings.AsReadOnly()
                                 };

                defaultSettingsPersisted = true;
            }

            // If settings cannot be found, set the default bandwidth level and target bitrates for the video stream.
            if (!BaseObject.VideoBandwidthByIndex.Any() ||
                !BaseObject.VideoBandwidthByIndex.All(i => ValidateBandwidthSettings(i.Value) && AvailableBandwidthLevels.Contains(i.Value.Level)))
            {
                Logger.LogInformation("{ControllerTag} Video bandwidth settings not specified or invalid, setting default values.", ManagerTag);
                var sfpSpeed = r5StatusProvider.SfpHardwareDetectedSpeeds[1] == 10000
                                   ? SfpModuleSpeed.SFP_10GB
                                   : SfpModuleSpeed.SFP_1GB;
                var codec = r5StatusProvider.IsJpegXsMode ? Codec.JPEGXS : Codec.H265;

                // A missing table entry leaves both targets at 0, and the Highest level is stored
                // anyway.
                R5BitrateMapping.All.TryGetValue((sfpSpeed, codec, VideoBandwidthLevel.Highest), out var bitrates);
                (int tgtHd, int tgtUhd, _) = bitrates;

                var videoBandwidthSetting = new VideoBandwidthSettings
                                                {
                                                    Level = VideoBandwidthLevel.Highest,
                                                    TargetBitrateHDInMbps = tgtHd,
                                                    TargetBitrateUHDInMbps = tgtUhd
                                                };

                // Only stream 0 receives a default bandwidth setting.
                var defaultBandwidthSettings = new Dictionary<int, VideoBandwidthSettings>
                                   {
                                       { 0, videoBandwidthSetting }
                                   };

                BaseObject = BaseObject with
                                 {
                                     VideoBandwidthByIndex = defaultBandwidthSettings.AsReadOnly()
                                 };

                defaultSettingsPersisted = true;
            }

            // The store is written once, covering both default groups, and only when at least one
            // of them was created.
            if (defaultSettingsPersisted)
            {
                // Persist them for later power cycle.
                persistedSettings.Value = BaseObject;
            }

            // Retrieve and apply settings.
            foreach (KeyValuePair<(CommonStreamType, int), StreamRoutingSettings> kvp in BaseObject.StreamRoutingSettings)
            {
                // Set route.
                if (convertIP.SetStreamRoutingSettings(mapper.Map<ConvertIPStreamType>(kvp.Key.Item1),
                                                       kvp.Key.Item2, kvp.Value.Address,
                                                       kvp.Value.Port,
                                                       kvp.Value.RedundancyAddress,
                                                       kvp.Value.RedundancyPort))
                {
                    // Each stream starts from the global flag; video streams with a stored
                    // bandwidth setting adjust it by level.
                    bool effectiveRedundancy = BaseObject.IsStreamRedundancyEnabled;
                    if (kvp.Key.Item1 == CommonStreamType.Video)
                    {
                        // Set bandwidth level = bitrate for HD and UHD.
                        if (BaseObject.VideoBandwidthByIndex.TryGetValue(kvp.Key.Item2,
                                                                         out VideoBandwidthSettings?
                                                                             bandwidthSettings))
                        {
                            // The stored level is resolved with the same fallbacks as at runtime,
                            // so a level missing from the current table is applied as Highest.
                            ConvertBandwidthSettingsToBitrate(bandwidthSettings, out int hdBitrate,
                                                              out int uhdBitrate, out bool isCompressionEnabled);

                            effectiveRedundancy =
                                DetermineEffectiveVideoRedundancy(kvp.Key.Item2, bandwidthSettings.Level,
                                                                  effectiveRedundancy);

                            // A failed quality call marks the whole initialization as failed but
                            // does not stop redundancy from being set for this stream.
                            if (!convertIP.SetVideoStreamQuality(kvp.Key.Item2,
                                                                 isCompressionEnabled, hdBitrate, uhdBitrate,
                                                                 r5StatusProvider.IsJpegXsMode))
                            {
                                success = false;
                                Logger.LogWarning("{ControllerTag} Failed to initialize video bandwidth level {StreamIndex} with compression = {CompressionEnabled} {BitrateHd} {BitrateUhd}.",
                                                  ManagerTag,
                                                  kvp.Key.Item2,
                                                  isCompressionEnabled, hdBitrate, uhdBitrate);
                            }
                        }
                        else
                        {
                            // A video route without a matching bandwidth entry also counts as
                            // failure; the log shows zero bitrates because nothing was resolved.
                            success = false;
                            Logger.LogWarning("{ControllerTag} Failed to initialize video bandwidth level {StreamIndex} with compression = {CompressionEnabled} {BitrateHd} {BitrateUhd}.",
                                              ManagerTag,
                                              kvp.Key.Item2,
                                              false, 0, 0);
                        }
                    }

                    // Set Redundancy.
                    if (!convertIP.SetStreamRedundancy(mapper.Map<ConvertIPStreamType>(kvp.Key.Item1),
                                                       kvp.Key.Item2, effectiveRedundancy))
                    {
                        // A redundancy failure is only logged and does not clear success; the log
                        // shows the global flag rather than the effective value.
                        Logger.LogWarning("{ControllerTag} Failed to initialize stream redundancy for {StreamType} {StreamIndex} {StreamRedundancy}.",
                                          ManagerTag,
                                          kvp.Key.Item1,
                                          kvp.Key.Item2,
                                          BaseObject.IsStreamRedundancyEnabled);
                    }
                }
                else
                {
                    // A failed route marks failure and skips both the quality and the redundancy
                    // calls for that stream.
                    success = false;
                    Logger.LogWarning("{ControllerTag} Failed to initialize routing for {StreamType} {StreamIndex} with {StreamAddress}:{StreamPort}.",
                                      ManagerTag,
                                      kvp.Key.Item1,
                                      kvp.Key.Item2,
                                      kvp.Value.Address,
                                      kvp.Value.Port);

                    Logger.LogInformation(
                                          "{ControllerTag} Ignoring initialize of stream redundancy for {StreamType} {StreamIndex}.",
                                          ManagerTag,
                                          kvp.Key.Item1,
                                          kvp.Key.Item2);
                }
            }

            // True only when every route call and every video quality call succeeded; an empty
            // routing dictionary also yields true.
            return success;
        }

        private bool InitializeAudioStreamInputSource()
        {
            bool defaultSettingsPersisted = false;

            // Only an Unknown stored source is replaced: the hardware's current source is adopted,
            // and Digital is used when the hardware also reports Unknown.
            if (BaseObject.AudioStreamInputSource == CommonAudioSource.Unknown)
            {
                ConvertIPAudioSource currentAudioSource = convertIP.GetAudioSource();

                // If not defined, set and persist using default NDI source.
                if (currentAudioSource == ConvertIPAudioSource.Unknown)
                {
                    currentAudioSource = ConvertIPAudioSource.Digital;
                }

                BaseObject = BaseObject with { AudioStreamInputSource = mapper.Map<CommonAudioSource>(currentAudioSource) };
                defaultSettingsPersisted = true;
            }

            if (defaultSettingsPersisted)
            {
                // Persist them for later power cycle.
                persistedSettings.Value = BaseObject;
            }

            // The source is pushed to hardware on every initialization, even when it did not
            // change, and that call's result is the method's result.
            return convertIP.SetAudioSource(mapper.Map<ConvertIPAudioSource>(BaseObject.AudioStreamInputSource));
        }

        private Dictionary<(CommonStreamType, int), StreamRoutingSettings> GetDefaultR5StreamRoutingSettings()
        {
            // Trace of the loop: each failed pass sleeps 2 s, sets retry to retryCount > 0 and
            // then decrements, so counts 20 down to 1 continue and the pass at 0 stops. That gives
            // at most 21 queries and about 42 s of sleep on the calling thread.
            const int RETRY_COUNT = 20;

            var defaultRoutingSettings =
                new Dictionary<(CommonStreamType, int), StreamRoutingSettings>();

            // Retrieve the default audio routing settings from the hardware.
            (string audioAddress, int audioPort, string redundancyAudioAddress, int redundancyAudioPort)? audioRoutingSettings;
            bool retry;
            int retryCount = RETRY_COUNT;
            do
            {
                // A null result becomes a default tuple with a null address and port 0, which the
                // checks treat as missing; audio index 1 is queried, and the result is stored
                // under (Audio, 0) below.
                audioRoutingSettings = convertIP.GetStreamRoutingSettings(ConvertIPStreamType.Audio, 1).GetValueOrDefault();

                Logger.LogError("Retry to get validation audio routing values {Address}:{Port} count {RetryCount}", audioRoutingSettings?.audioAddress, audioRoutingSettings?.audioPort, retryCount);

                // May happen during early boot.
                if (string.IsNullOrWhiteSpace(audioRoutingSettings?.audioAddress) ||
                    audioRoutingSettings?.audioPort == 0)
                {
                    // The getter may fail randomly, retry as required.
                    Thread.Sleep(2000);
                    retry = retryCount > 0;

                    retryCount--;
                    continue;
                }

                // The first pass with a non-blank address and a non-zero port leaves the loop at
                // once.
                break;
            } while (retry);

            // Retrieve default video settings.
            (string videoAddress, int videoPort, string redundancyVideoAddress, int redundancyVideoPort)? videoRoutingSettings =
                convertIP.GetStreamRoutingSettings(ConvertIPStreamType.Video, 0).GetValueOrDefault();

            // May happen during early boot.
            if (!string.IsNullOrWhiteSpace(audioRoutingSettings?.audioAddress) &&
                audioRoutingSettings?.audioPort != 0)
            {
                // The scheme comes from the address itself, Multicast for a multicast address and
                // UnicastAuto otherwise; redundancy values are copied as read.
                StreamRoutingSettings audioStreamSettings = StreamingUtils.IsMulticastAddress(audioRoutingSettings.Value.audioAddress)
                                                                ? new StreamRoutingSettings(RoutingScheme.Multicast, audioRoutingSettings.Value.audioAddress, audioRoutingSettings.Value.audioPort,
                                                                                            audioRoutingSettings.Value.redundancyAudioAddress, audioRoutingSettings.Value.redundancyAudioPort)
                                                                : new StreamRoutingSettings(RoutingScheme.UnicastAuto, audioRoutingSettings.Value.audioAddress, audioRoutingSettings.Value.audioPort,
                                                                                            audioRoutingSettings.Value.redundancyAudioAddress, audioRoutingSettings.Value.redundancyAudioPort);

                defaultRoutingSettings.Add((CommonStreamType.Audio, 0), audioStreamSettings);

            }

            // May happen during early boot.
            if (!string.IsNullOrWhiteSpace(videoRoutingSettings?.videoAddress) &&
                videoRoutingSettings?.videoPort != 0)
            {
                // Video is read once with no retry, so a failed early read leaves out the video
                // entry.
                StreamRoutingSettings videoStreamSettings = StreamingUtils.IsMulticastAddress(videoRoutingSettings.Value.videoAddress)
                                                                ? new StreamRoutingSettings(RoutingScheme.Multicast, videoRoutingSettings.Value.videoAddress, videoRoutingSettings.Value.videoPort,
                                                                                            videoRoutingSettings.Value.redundancyVideoAddress, videoRoutingSettings.Value.redundancyVideoPort)
                                                                : new StreamRoutingSettings(RoutingScheme.UnicastAuto, videoRoutingSettings.Value.videoAddress, videoRoutingSettings.Value.videoPort,
                                                                                            videoRoutingSettings.Value.redundancyVideoAddress, videoRoutingSettings.Value.redundancyVideoPort);

                defaultRoutingSettings.Add((CommonStreamType.Video, 0), videoStreamSettings);
            }

            // The result can be empty or hold a single entry; an empty result leaves no routes to
            // apply, and the next initialization creates defaults again because the dictionary is
            // empty.
            return defaultRoutingSettings;
        }

        private void InitializeBitrateBounds()
        {
            // The 1 Gb table is always included and 10 Gb is added only when detected, so on 10 Gb
            // hardware the bounds span both tables.
            List<SfpModuleSpeed> sfpSpeeds = new List<SfpModuleSpeed> { SfpModuleSpeed.SFP_1GB };

            if (r5StatusProvider.SfpHardwareDetectedSpeeds[1] == 10000)
            {
                sfpSpeeds.Add(SfpModuleSpeed.SFP_10GB);
            }

            var codec = r5StatusProvider.IsJpegXsMode ? Codec.JPEGXS : Codec.H265;

            // The counters start at the opposite extremes so that the first entry sets both. If no
            // preset levels remain, min stays int.MaxValue and max stays int.MinValue, and no
            // Advanced target can fall within the bounds.
            int minHdTarget = int.MaxValue;
            int maxHdTarget = int.MinValue;
            
            int minUhdTarget = int.MaxValue;
            int maxUhdTarget = int.MinValue;

            // Iterate the {speed, bandwidthlevel} values, and find the max and min for the specified codec
            foreach (var speed in sfpSpeeds)
            {
                var bandwidthLevels = R5BitrateMapping.GetVideoBandwidthLevelsForConfiguration(speed, codec);

                // Exclude custom, since this is within the global bounds
                foreach (var bandwidthLevel in bandwidthLevels)
                {
                    // The high-rate level is left out of the bounds as well, so its bitrates never
                    // widen the Advanced range.
                    if (bandwidthLevel == VideoBandwidthLevel.Advanced || // This is the custom level we're computing here.
                        bandwidthLevel == VideoBandwidthLevel.Advanced_3Gbps_HevcJ2K10) // Adds nothing to the HD clamp (also it's the hws max bitrate for HEVC J2K 10-bit hw).
                        continue;

                    // A missing entry leaves both bitrates at 0 and pulls the minima down to 0.
                    // With presets of HD 20, 50 and 100, the HD bounds come out as 20 to 100.
                    R5BitrateMapping.All.TryGetValue((speed, codec, bandwidthLevel), out var bitrates);

                    minHdTarget = Math.Min(minHdTarget, bitrates.Item1);
                    maxHdTarget = Math.Max(maxHdTarget, bitrates.Item1);
                    minUhdTarget = Math.Min(minUhdTarget, bitrates.Item2);
                    maxUhdTarget = Math.Max(maxUhdTarget, bitrates.Item2);
                }
            }

            // Bounds are computed once, during initialization, and are not recomputed when the SFP
            // speed or codec changes later.
            bitrateBounds = new BitrateBounds(minHdTarget, maxHdTarget,
                                              minUhdTarget, maxUhdTarget);
        }

        private OperationOutcome ProcessStreamStatusUpdate(StreamStatusBase? latestStatus)
        {
            // Set only in the video case; both the local function and the reconciliation at the
            // end read it, and they run only once it is non-null.
            InternalTypes.Streaming.VideoStreamStatus? newVideoStreamStatus = null;

            // Reads the hardware's current redundancy; when it cannot be read, the opposite of the
            // target is assumed, which forces a write. The result is Success after a write,
            // HardwareFailure when the write fails, and NotNeeded when the hardware already
            // matches.
            OperationOutcome ApplyEffectiveRedundancy(bool effectiveRedundancy)
            {
                if (!convertIP.TryGetStreamRedundancy(mapper.Map<ConvertIPStreamType>(newVideoStreamStatus.StreamType),
                                                           newVideoStreamStatus.Index,
                                                           out var currentRedundancy))
                {
                    Logger.LogWarning("{ControllerTag} Failed to retrieve current stream redundancy. Assuming opposite of the one needed, assuming currently {StreamType} {StreamIndex} {NotEffectiveRedundancy}.",
                                      ManagerTag,
                                      newVideoStreamStatus.StreamType,
                                      newVideoStreamStatus.Index,
                                      !effectiveRedundancy);
                    currentRedundancy = !effectiveRedundancy;
                }

                if (currentRedundancy != effectiveRedundancy)
                {
                    if (convertIP.SetStreamRedundancy(mapper.Map<ConvertIPStreamType>(newVideoStreamStatus.StreamType),
                                                           newVideoStreamStatus.Index,
                                                           effectiveRedundancy))
                    {
                        Logger.LogInformation("{ControllerTag} Updated stream redundancy after stream update for {StreamType} {StreamIndex} IsRedundancyEnabled=(Requested: {StreamRedundancy}, Effective: {Effective}).",
                                              ManagerTag,
                                              newVideoStreamStatus.StreamType, newVideoStreamStatus.Index,
                                              BaseObject.IsStreamRedundancyEnabled,
                                              effectiveRedundancy);
                        return OperationOutcome.Success;
                    }

                    Logger.LogWarning("{ControllerTag} Failed to update stream redundancy after stream update for {StreamType} {StreamIndex} IsRedundancyEnabled=(Requested: {StreamRedundancy}, Effective: {Effective}).",
                                      ManagerTag,
                                      newVideoStreamStatus.StreamType, newVideoStreamStatus.Index,
                                      BaseObject.IsStreamRedundancyEnabled,
                                      currentRedundancy);
                    return OperationOutcome.HardwareFailure;
                }

                return OperationOutcome.NotNeeded;
            }

            // Case order matters: the video and audio patterns come before the general
            // AVStreamStatusBase case, which ignores other AV types, and null is ignored too. Any
            // other non-null status type is mapped as USB.
            switch (latestStatus)
            {
                case AVStreamStatusBase { StreamType: ConvertIPStreamType.Video }:

                    newVideoStreamStatus = mapper.Map<InternalTypes.Streaming.VideoStreamStatus>(latestStatus as ConvertIP.Types.VideoStreamStatus);

                    // For JPEG XS the reported bitrate is doubled when the high-rate rule would
                    // keep redundancy on, meaning UHD above 31 Hz or no live status for the index;
                    // for example, 8000 kbit/s becomes 16000.
                    if (newVideoStreamStatus.Codec == VideoCodec.JpegXS &&
                        DetermineEffectiveVideoRedundancy(newVideoStreamStatus.Index, VideoBandwidthLevel.Advanced_3Gbps_HevcJ2K10, redundancySetting: false))
                    {
                        newVideoStreamStatus = newVideoStreamStatus with {BitrateKbits = newVideoStreamStatus.BitrateKbits * 2};
                    }

                    // The cache is replaced before the signal, so observers reading
                    // VideoStreamStatus during the signal see the new value.
                    videoStreamStatus = newVideoStreamStatus;

                    SignalInternalDataChanged(this, DataOperation.Update, videoStreamStatus);

                    break;

                case AVStreamStatusBase { StreamType: ConvertIPStreamType.Audio }:

                    // Audio and USB updates only refresh their cache and signal; redundancy is not
                    // touched for them.
                    audioStreamStatus = mapper.Map<InternalTypes.Streaming.AudioStreamStatus>(latestStatus as ConvertIP.Types.AudioStreamStatus);

                    SignalInternalDataChanged(this, DataOperation.Update, audioStreamStatus);

                    break;

                case AVStreamStatusBase:
                case null:

                    break;

                default:

                    usbStreamStatus =
                        mapper.Map<InternalTypes.Streaming.UsbStreamStatus>(latestStatus as
                                                                                ConvertIP.Types.UsbStreamStatus);

                    SignalInternalDataChanged(this, DataOperation.Update, usbStreamStatus);

                    break;
            }

            // Redundancy reconciliation follows only video updates, using the resolution that the
            // new status reports through r5StatusProvider.
            if (newVideoStreamStatus is not null)
            {
                // When changing settings, wait until the changes are applied for the one specified by the stream
                // information before setting the effective redundancy, which may depend on the bitrate and resolution.
                if (BaseObject.VideoBandwidthByIndex.TryGetValue(newVideoStreamStatus.Index,
                                                                 out VideoBandwidthSettings? settings))
                {
                    // With stored bandwidth settings, the stored level and the global flag decide
                    // the target, and the result of the hardware comparison is returned.
                    bool shallEnableRedundancy =
                        DetermineEffectiveVideoRedundancy(newVideoStreamStatus.Index, settings.Level,
                                                          BaseObject.IsStreamRedundancyEnabled);
                    return ApplyEffectiveRedundancy(shallEnableRedundancy);
                }

                // Without stored bandwidth settings, use the current stream information and the default initial bandwidth level.
                if (deviceStatus.OperationalModeStatus == OperationalMode.Rx)
                {
                    // In Rx without stored settings the level is guessed from the codec. With a
                    // false setting, Advanced always yields false and the high-rate level can
                    // yield true, so this path can only turn redundancy on, never off.
                    VideoBandwidthLevel defaultInitialBandwidthLevel = newVideoStreamStatus.Codec == VideoCodec.JpegXS
                                                                           ? VideoBandwidthLevel.Advanced_3Gbps_HevcJ2K10
                                                                           : VideoBandwidthLevel.Advanced;

                    bool shallEnableRedundancy =
                        DetermineEffectiveVideoRedundancy(newVideoStreamStatus.Index, defaultInitialBandwidthLevel,
                                                          redundancySetting: false);

                    if (shallEnableRedundancy)
                    {
                        return ApplyEffectiveRedundancy(shallEnableRedundancy);
                    }
                }
            }

            return OperationOutcome.NotNeeded;
        }

        private OperationOutcome ProcessSetAudioStreamInputSource(CommonAudioSource audioStreamInputSource)
        {
            // Audio input source selection is only available on the Tx.
            if (deviceStatus.OperationalModeStatus != OperationalMode.Tx)
            {
                // Outside Tx the request is refused before the value is even checked.
                Logger.LogInformation("{ManagerTag} Audio stream source input selection is only for the Tx.",
                                      ManagerTag);

                return OperationOutcome.SettingNotAvailableCurrentConfiguration;
            }

            // The generic Enum.IsDefined rejects numeric values with no named member, which end as
            // SettingNotDefined.
            if (Enum.IsDefined(audioStreamInputSource))
            {
                // It cannot be set.
                if (audioStreamInputSource == CommonAudioSource.Unknown)
                {
                    // Unknown is a valid enum member but is only used as the "not set" marker in
                    // the stored record, so it cannot be chosen.
                    return OperationOutcome.BadInputDevice;
                }

                if (audioStreamInputSource == BaseObject.AudioStreamInputSource)
                {
                    Logger.LogInformation("{ManagerTag} Audio streamniput source is already configured to {AudioStreamInputSource}.",
                                          ManagerTag, audioStreamInputSource);

                    return OperationOutcome.NotNeeded;
                }

                // Hardware is changed first; on failure the record and store stay unchanged.
                if (!convertIP.SetAudioSource(mapper.Map<ConvertIPAudioSource>(audioStreamInputSource)))
                {
                    Logger.LogError("{ManagerTag} Failed to set the selected audio source.", ManagerTag);
                    return OperationOutcome.HardwareFailure;
                }

                // The previous source is kept so the signal can carry both the old and the new
                // value.
                var currentAudioStreamInputSource = BaseObject.AudioStreamInputSource;
                BaseObject = BaseObject with { AudioStreamInputSource = audioStreamInputSource };

                // Persist settings
                persistedSettings.Value = BaseObject;

                // The signal carries the new value, the old value and AudioStreamInputSourceKey.
                SignalInternalDataChanged(this, DataOperation.Update, audioStreamInputSource,
                                          currentAudioStreamInputSource, AudioStreamInputSourceKey);
            }
            else
            {
                Logger.LogError("{ManagerTag} {AudioSource} is not defined.", ManagerTag, audioStreamInputSource);
                return OperationOutcome.SettingNotDefined;
            }

            return OperationOutcome.Success;
        }

        private OperationOutcome ProcessEnableStreamRedundancy(bool enable)
        {
            // Stream redundancy is only available on the Tx.
            if (deviceStatus.OperationalModeStatus != OperationalMode.Tx)
            {
                Logger.LogInformation("{ManagerTag} Audio stream source input selection is only for the Tx.",
                                      ManagerTag);
                return OperationOutcome.SettingNotAvailableCurrentConfiguration;
            }

            // The check compares against the stored global flag, not against the per-stream
            // effective values in hardware.
            if (BaseObject.IsStreamRedundancyEnabled == enable)
            {
                Logger.LogTrace(
                                "{ManagerTag} Stream redundancy is already configured to {StreamRedundancy}.",
                                ManagerTag,
                                enable);
                return OperationOutcome.NotNeeded;
            }


            // Without redundancy addresses, redundancy cannot be enabled
            if (enable)
            {
                // Enabling checks every route of every type; the first one without a redundancy
                // address or with a null port stops the change before any hardware call. A port of
                // 0 is not treated as missing here.
                foreach ((CommonStreamType type, int index) in BaseObject.StreamRoutingSettings.Keys)
                {
                    if (!BaseObject.StreamRoutingSettings.TryGetValue((type, index), out StreamRoutingSettings
                                                                              ? routingSettings) ||
                        string.IsNullOrEmpty(routingSettings.RedundancyAddress) ||
                        routingSettings.RedundancyPort is null)
                    {
                        Logger.LogWarning("{ManagerTag} Redundancy configuration is missing for {StreamType}.{StreamIndex}.",
                                          ManagerTag, type, index);
                        return OperationOutcome.RedundancyAddressMissing;
                    }
                }
            }

            // Apply the new redundancy setting to every configured stream.
            bool failedToSetRedundancy = false;
            // Streams are updated one by one, and the loop stops at the first hardware failure,
            // leaving later streams untouched.
            foreach ((CommonStreamType type, int index) in BaseObject.StreamRoutingSettings.Keys)
            {
                // For the high bandwidth level, the video redundancy may stay enabled when disabled globally.
                bool effectiveRedundancy = enable;
                if (type == CommonStreamType.Video)
                {
                    // Video streams use their stored level, so a high-rate UHD stream can stay
                    // redundant while the global flag goes off; the index is read from
                    // VideoBandwidthByIndex directly.
                    effectiveRedundancy = DetermineEffectiveVideoRedundancy(index,
                                                                            BaseObject.VideoBandwidthByIndex[
                                                                                index].Level,
                                                                            redundancySetting: enable);
                }

                if (!convertIP.SetStreamRedundancy(mapper.Map<ConvertIPStreamType>(type), index,
                                                   effectiveRedundancy))
                {
                    failedToSetRedundancy = true;
                    Logger.LogError(
                                    "{ManagerTag} Failed to set the stream redundancy to {StreamRedundancy}.",
                                    ManagerTag,
                                    enable);
                    break;
                }
            }

            if (failedToSetRedundancy)
            {
                // Revert hardware back since at least one does not work.
                foreach ((CommonStreamType type, int index) in BaseObject.StreamRoutingSettings.Keys)
                {
                    // The revert writes the stored global flag to every route, including ones
                    // never changed, without the video level adjustment.
                    if (!convertIP.SetStreamRedundancy(mapper.Map<ConvertIPStreamType>(type), index,
                                                       BaseObject.IsStreamRedundancyEnabled))
                    {
                        Logger.LogWarning("{ManagerTag} Failed to revert stream redundancy to {StreamRedundancy} for {StreamType}.{StreamIndex}.",
                                          ManagerTag, BaseObject.IsStreamRedundancyEnabled, type, index);
                    }
                }

                // The record, store and signal are left untouched when any stream failed.
                return OperationOutcome.HardwareFailure;
            }

            // All settings successfully set in hardware level, update current settings.
            var previousRedundancy = BaseObject.IsStreamRedundancyEnabled;

            // Save new redundancy settings
            persistedSettings.Value = BaseObject = BaseObject with { IsStreamRedundancyEnabled = enable };

            // The signal carries the new flag, the previous flag and StreamRedundancyKey.
            SignalInternalDataChanged(this, DataOperation.Update, enable, previousRedundancy, StreamRedundancyKey);

            return OperationOutcome.Success;
        }

        private bool DetermineEffectiveVideoRedundancy(int streamIndex, VideoBandwidthLevel bandwidthLevel,
                                                       bool redundancySetting)
        {
            // Only the high bandwidth level may keep the redundancy enabled when it is disabled.
            bool isSourceHighRateStream = bandwidthLevel ==
                                          VideoBandwidthLevel.Advanced_3Gbps_HevcJ2K10;
            // Any level other than the high-rate one, and any true setting, returns the setting
            // unchanged; only "high-rate level with redundancy off" looks at the live stream.
            if (!isSourceHighRateStream || redundancySetting)
            {
                return redundancySetting;
            }

            // Live status comes from r5StatusProvider at call time, not from the cached
            // videoStreamStatus field.
            var currentStats = r5StatusProvider.CurrentVideoStreamStatus;

            if (!currentStats.TryGetValue(streamIndex, out var videoStatus) || videoStatus is null)
            {
                // Without live status the redundancy stays on. Otherwise it stays on for width of
                // at least 3840 or height of at least 2160 together with a refresh rate above 31:
                // 3840x2160 at 50 gives true, 3840x2160 at 30 gives false and 1920x1080 at 60
                // gives false.
                return true;
            }

            // UHD streams above 31Hz keep the redundancy enabled.
            return (videoStatus.VideoInfo.VideoMode.Width >= 3840 ||
                    videoStatus.VideoInfo.VideoMode.Height >= 2160) &&
                   videoStatus.VideoInfo.VideoMode.RefreshRate > 31.0f;
        }

        /// <summary>
        /// Carries a new operational mode as a queue entry whose outcome is an OperationOutcome.
        /// </summary>
        protected class OperationalModeChangedEntry : ManagerEntry<OperationOutcome>
        {
            public OperationalModeChangedEntry(OperationalMode newMode)
            {
                OperationalMode = newMode;
            }

            public OperationalMode OperationalMode { get; init; }
        }

        /// <summary>
        /// Carries the (type, index) key and the requested routing; ProcessConsumption passes them
        /// to ProcessStreamRoutingSettingsChanged.
        /// </summary>
        protected class RoutingSettingsChangeEntry : ManagerEntry<OperationOutcome>
        {
            public RoutingSettingsChangeEntry(CommonStreamType streamType, int streamIndex,
                                              InternalTypes.Streaming.StreamRoutingSettings newSettings)
            {
                StreamType = streamType;
                StreamIndex = streamIndex;
                StreamRoutingSettings = newSettings;
            }

            public CommonStreamType StreamType { get; init; }
            public int StreamIndex { get; init; }
            public InternalTypes.Streaming.StreamRoutingSettings StreamRoutingSettings { get; init; }
        }

        /// <summary>
        /// Carries a device identity as a queue entry.
        /// </summary>
        protected class DeviceIdentityChangeEntry : ManagerEntry<OperationOutcome>
        {
            public DeviceIdentityChangeEntry(DeviceIdentity newIdentity)
            {
                Identity = newIdentity;
            }

            public DeviceIdentity Identity { get; init; }
        }

        /// <summary>
        /// Carries a time span as a queue entry.
        /// </summary>
        protected class RebootEntry : ManagerEntry<OperationOutcome>
        {
            public RebootEntry(TimeSpan span)
            {
                TimeSpan = span;
            }

            public TimeSpan TimeSpan { get; init; }
        }

        // A stream bandwidth setting change.
        protected class VideoStreamBandwidthChangeEntry : ManagerEntry<OperationOutcome>
        {
            /// <summary>
            /// ProcessConsumption passes the index and settings to
            /// ProcessSetVideoStreamBandwidthSettings unchanged.
            /// </summary>
            public VideoStreamBandwidthChangeEntry(int streamIndex,
                                                   VideoBandwidthSettings videoBandwidthSettings)
            {
                StreamIndex = streamIndex;
                VideoBandwidthSettings = videoBandwidthSettings;
            }

            public int StreamIndex { get; init; }
            public VideoBandwidthSettings VideoBandwidthSettings { get; init; }
        }

        // A change of stream status, matched by stream type and index.
        private class StreamStatusChangeEntry : ManagerEntry<OperationOutcome>, IMatchIntProperty
        {
            /// <summary>
            /// Built from the provider's event arguments; only LatestStatus is read during
            /// processing.
            /// </summary>
            public StreamStatusChangeEntry(StreamStatusBase? previousStatus, StreamStatusBase? latestStatus)
            {
                PreviousStatus = previousStatus;
                LatestStatus = latestStatus;
            }

            public StreamStatusBase? PreviousStatus { get; init; }
            public StreamStatusBase? LatestStatus { get; init; }
            /// <summary>
            /// Packs the stream type above bit 8 and the index into the low 8 bits; a type value of
            /// 1 with index 2 gives 258. Indexes from 256 upward overlap the type bits, and
            /// LatestStatus must be non-null when this is read.
            /// </summary>
            public int IntValue => ((int)LatestStatus?.StreamType! << 8) | LatestStatus!.Index;
        }

        private class AudioStreamInputSourceEntry : ManagerEntry<OperationOutcome>
        {
            /// <summary>
            /// Carries the requested internal audio source; it is mapped to the ConvertIP type only
            /// after the checks pass.
            /// </summary>
            public AudioStreamInputSourceEntry(AudioSource audioSource)
            {
                AudioSource = audioSource;
            }

            public AudioSource AudioSource { get; init; }
        }

        // Sharing mode entry for matching
        private class SharingEntry : ManagerEntry<OperationOutcome>, IMatchIntProperty
        {
            /// <summary>
            /// Its IntValue packs type and index the same way as the status entry, type above bit 8
            /// and index below it.
            /// </summary>
            public SharingEntry(CommonStreamType streamType, int streamIndex, SharingMode newSharingMode)
            {
                StreamType = streamType;
                StreamIndex = streamIndex;
                SharingMode = newSharingMode;
            }

            public CommonStreamType StreamType { get; init; }
            public int StreamIndex { get; init; }
            public SharingMode SharingMode { get; init; }

            /// <inheritdoc />
            public int IntValue => ((int)StreamType << 8) | StreamIndex;
        }

        private class RedundancyEntry : ManagerEntry<OperationOutcome>
        {
            /// <summary>
            /// Carries the requested global redundancy flag; per-stream effective values are
            /// derived from it when consumed.
            /// </summary>
            public RedundancyEntry(bool enable)
            {
                Enable = enable;
            }

            public bool Enable { get; init; }
        }
    }
}
