/*
 * Keeps a locked cache of public streaming data mirrored from a streaming settings manager:
 * routing, video bandwidth, AV and USB stream status, stream types, the audio input source and the
 * redundancy flag. It re-publishes changes to that data as PublicDataChanged events. The
 * constructor subscribes to the manager's InternalDataChanged event and to the USB status event of
 * the connection manager that fits the device's operational mode, then seeds the cache once
 * through InitCache. Each incoming event passes through UpdatePublicData, which maps the internal
 * value to its public type and stores it; the handler then reads the stored copy back to raise the
 * event. Setters only map their arguments and forward them to the manager.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using AppService.Connection;
using AppService.DeviceData;
using AppService.Streaming;
using AutoMapper;
using FrameworkExt;
using InternalTypes.Device;
using InternalTypes.Streaming;
using SignalR.Events;

namespace AppService.Controllers;

public class StreamingAdapter : IStreamingAdapter, IPublicDataEventSource
{
    // => logging variables

    private readonly ILogger logger;

    // => general variables

    private readonly IMapper mapper;

    /// <summary>
    /// Guards the cache fields below. The getters, Try methods, InitCache and UpdatePublicData take
    /// it around each read or write.
    /// </summary>
    private readonly object adapterLock = new();

    private readonly IStreamingSettingsManager streamingManager;

    private readonly ITransmitterConnectionManager transmitterConnectionManager;

    private readonly IReceiverConnectionManager receiverConnectionManager;

    /// <summary>
    /// These keys are read from the manager once, in the constructor. InternalDataChangedHandler
    /// and UpdatePublicData compare incoming tuple keys against them to tell the audio input source
    /// and the stream redundancy flag apart from other keyed values.
    /// </summary>
    private readonly string audioStreamInputSourceKey;
    private readonly string streamRedundancyKey;

    private readonly IDeviceStatusGetters deviceStatus;

    /// <summary>
    /// Public routing settings, keyed by stream type and stream index, e.g. (Video, 0). InitCache
    /// fills it, and routing change events replace it one entry at a time.
    /// </summary>
    private readonly Dictionary<(StreamType, int), RoutingSettings> routingSettings = new();

    private readonly Dictionary<int, VideoBandwidthSettings> videoBandwidthSettingsByIndex = new();

    /// <summary>
    /// Video and audio statuses are declared as the base type, but InitCache and UpdatePublicData
    /// store the concrete VideoStreamStatus or AudioStreamStatus. The handler relies on this when
    /// it casts them back.
    /// </summary>
    private readonly Dictionary<int, AVStreamStatusBase> videoStreamStatusByIndex = new();

    private readonly Dictionary<int, AVStreamStatusBase> audioStreamStatusByIndex = new();

    private readonly Dictionary<int, UsbStreamStatus> usbStreamStatusByIndex = new();

    private readonly Dictionary<int, StreamSharingSettings> videoStreamSharingSettingsByIndex = new();

    private readonly Dictionary<int, StreamSharingSettings> audioStreamSharingSettingsByIndex = new();

    /// <summary>
    /// Starts as the stream types seen in the routing settings at start-up. It is replaced
    /// wholesale when the manager publishes a new list.
    /// </summary>
    private List<StreamType> streamTypes = [];
    private List<VideoBandwidthLevel> availableBandwidthLevels = [];
    private BitrateBounds bitrateBounds;
    private AudioStreamInputSourceSettings audioStreamSourceSettings = new();
    private EnableSetting streamRedundancyEnableSetting = new();

    public StreamingAdapter(
        ILogger<StreamingAdapter> logger,
        IMapper mapper,
        IDeviceStatusGetters deviceStatus,
        IStreamingSettingsManager streamingManager,
        ITransmitterConnectionManager transmitterConnectionManager,
        IReceiverConnectionManager receiverConnectionManager)
    {
        this.logger = logger;

        this.mapper = mapper;
        this.deviceStatus = deviceStatus;

        this.streamingManager = streamingManager;
        this.transmitterConnectionManager = transmitterConnectionManager;
        this.receiverConnectionManager = receiverConnectionManager;

        // Subscribed before InitCache runs. UpdatePublicData takes adapterLock too, so a manager
        // event raised while the cache is being seeded waits until InitCache releases the lock.
        this.streamingManager.InternalDataChanged += InternalDataChangedHandler;

        // Only one USB status source is wired up: the transmitter's connection manager in Tx mode,
        // and the receiver's in every other mode.
        if (deviceStatus.OperationalModeStatus == InternalTypes.Device.OperationalMode.Tx)
        {
            this.transmitterConnectionManager.UsbStreamStatusChanged += ConnectionManager_UsbStreamStatusChanged;
        }
        else
        {
            this.receiverConnectionManager.UsbStreamStatusChanged += ConnectionManager_UsbStreamStatusChanged;
        }

        audioStreamInputSourceKey = streamingManager.AudioStreamInputSourceKey;
        streamRedundancyKey = streamingManager.StreamRedundancyKey;
        InitCache();
        logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
    }

    public event System.EventHandler<EventArgs<(DataOperation, object)>>? PublicDataChanged;

    /// <summary>
    /// Returns a new dictionary built under the lock, so callers can iterate it while events keep
    /// changing the cache.
    /// </summary>
    public Dictionary<int, VideoBandwidthSettings> AllVideoStreamBandwidthSettings
    {
        get
        {
            lock (adapterLock)
            {
                return new(videoBandwidthSettingsByIndex);
            }
        }
    }

    public Dictionary<(StreamType, int), RoutingSettings> AllStreamRoutingSettings
    {
        get
        {
            lock (adapterLock)
            {
                return new(routingSettings);
            }
        }
    }
    public BitrateBounds BitrateBounds
    {
        get
        {
            lock (adapterLock)
            {
                return bitrateBounds;
            }
        }
    }

    public List<StreamType> AllStreamTypes
    {
        get
        {
            lock (adapterLock)
            {
                return new(streamTypes);
            }
        }
    }

    /// <summary>
    /// Returns the indices of the cached video statuses as a fresh array. It is empty until a
    /// status has been seeded or received.
    /// </summary>
    public int[] VideoStreamIds
    {
        get
        {
            lock (adapterLock)
            {
                return videoStreamStatusByIndex.Keys.ToArray();
            }
        }
    }

    public int[] AudioStreamIndices
    {
        get
        {
            lock (adapterLock)
            {
                return audioStreamStatusByIndex.Keys.ToArray();
            }
        }
    }

    public List<VideoBandwidthLevel> AvailableVideoBandwidthLevels
    {
        get
        {
            lock (adapterLock)
            {
                return availableBandwidthLevels;
            }
        }
    }

    public int[] UsbStreamIds
    {
        get
        {
            lock (adapterLock)
            {
                return usbStreamStatusByIndex.Keys.ToArray();
            }
        }
    }

    public AudioStreamInputSourceSettings AudioStreamInputSourceSettings
    {
        get
        {
            lock (adapterLock)
            {
                return audioStreamSourceSettings;
            }
        }
    }

    public Dictionary<(StreamType, int), StreamSharingSettings> AllStreamSharingSettings
    {
        get
        {
            lock (adapterLock)
            {
                return new();
            }
        }
    }

    public EnableSetting StreamRedundancyEnableSetting
    {
        get
        {
            lock (adapterLock)
            {
                return streamRedundancyEnableSetting;
            }
        }
    }

    private static string AdapterTag => "[Adapter/Settings/Streaming]";

    /// <summary>
    /// GetValueOrDefault yields null for a missing key, and the null test after the lock turns that
    /// into false.
    /// </summary>
    public bool TryGetRoutingSettings(StreamType type, int streamIndex, [NotNullWhen(true)] out RoutingSettings? routingSettings)
    {
        lock (adapterLock)
        {
            routingSettings = this.routingSettings.GetValueOrDefault((type, streamIndex));
        }

        return routingSettings is not null;
    }

    public bool TryGetVideoBandwidthSettings(int streamIndex, [NotNullWhen(true)] out VideoBandwidthSettings? videoBandwidthSettings)
    {
        lock (adapterLock)
        {
            return videoBandwidthSettingsByIndex.TryGetValue(streamIndex, out videoBandwidthSettings);
        }
    }

    /// <summary>
    /// Maps the public type and settings to the manager's types and forwards them. The cache is not
    /// written here, so reads show the change only after the manager raises InternalDataChanged
    /// with the complete routing settings.
    /// </summary>
    public Task<OperationOutcome> SetStreamRoutingSettingsAsync(StreamType type, int streamIndex, RoutingSettings newSettings)
    {
        return streamingManager.SetStreamRoutingSettingsAsync(
            mapper.Map<InternalTypes.Streaming.StreamType>(type),
            streamIndex,
            mapper.Map<InternalTypes.Streaming.StreamRoutingSettings>(newSettings));
    }

    /// <summary>
    /// The mapping goes through CompleteVideoBandwidthSettings and keeps only its BandwidthSettings
    /// part. The index is passed as its own argument.
    /// </summary>
    public Task<OperationOutcome> SetVideoStreamBandwidthSettingsAsync(int streamIndex, VideoBandwidthSettings videoBandwidthSettings)
    {
        return streamingManager.SetVideoStreamBandwidthSettingsAsync(
            streamIndex,
            mapper.Map<InternalTypes.Streaming.CompleteVideoBandwidthSettings>(videoBandwidthSettings).BandwidthSettings);
    }

    /// <summary>
    /// Maps the level and hands the bitrate lookup to the manager; both out values come straight
    /// from it.
    /// </summary>
    public void FindLevelTargetBitrate(VideoBandwidthLevel level, out int hdBitrate, out int uhdBitrate)
    {
        streamingManager.FindLevelTargetBitrate(mapper.Map<InternalTypes.Streaming.VideoBandwidthLevel>(level), out hdBitrate, out uhdBitrate);
    }

    /// <summary>
    /// Only Video and Audio have status caches. Any other type leaves streamStatus null and returns
    /// false.
    /// </summary>
    public bool TryGetAVStreamStatus(StreamType type, int streamIndex, [NotNullWhen(true)] out AVStreamStatusBase? streamStatus)
    {
        lock (adapterLock)
        {
            streamStatus = null;

            if (type == StreamType.Video)
            {
                _ = videoStreamStatusByIndex.TryGetValue(streamIndex, out streamStatus);
            }
            else if (type == StreamType.Audio)
            {
                _ = audioStreamStatusByIndex.TryGetValue(streamIndex, out streamStatus);
            }

            return streamStatus is not null;
        }
    }

    public bool TryGetUsbStreamStatus(int streamIndex, [NotNullWhen(true)] out UsbStreamStatus? streamStatus)
    {
        lock (adapterLock)
        {
            if (!usbStreamStatusByIndex.TryGetValue(streamIndex, out streamStatus))
            {
                streamStatus = null;
            }

            return streamStatus is not null;
        }
    }

    /// <summary>
    /// Returns an outcome instead of a bool: StreamSharingSettingsNotFound for a missing index,
    /// UnrecognizedStreamType for a type other than Video or Audio, and InvalidStreamComponents
    /// when the entry exists but holds null.
    /// </summary>
    public OperationOutcome TryGetStreamSharingSettings(StreamType type, int streamIndex, [NotNullWhen(true)] out StreamSharingSettings? streamSharingSettings)
    {
        lock (adapterLock)
        {
            streamSharingSettings = null;

            if (type == StreamType.Video)
            {
                if (!videoStreamSharingSettingsByIndex.TryGetValue(streamIndex, out streamSharingSettings))
                {
                    return OperationOutcome.StreamSharingSettingsNotFound;
                }
            }
            else if (type == StreamType.Audio)
            {
                if (!audioStreamSharingSettingsByIndex.TryGetValue(streamIndex, out streamSharingSettings))
                {
                    return OperationOutcome.StreamSharingSettingsNotFound;
                }
            }
            else
            {
                return OperationOutcome.UnrecognizedStreamType;
            }

            return streamSharingSettings is not null ? OperationOutcome.Success : OperationOutcome.InvalidStreamComponents;
        }
    }

    /// <summary>
    /// Only the sharing mode of newSettings is mapped and forwarded. The manager's outcome is
    /// returned unchanged.
    /// </summary>
    public async Task<OperationOutcome> SetStreamSharingSettingsAsync(StreamType type, int streamIndex, StreamSharingSettings newSettings)
    {
        OperationOutcome operationResult = await streamingManager.SetStreamSharingModeAsync(
            mapper.Map<InternalTypes.Streaming.StreamType>(type),
            streamIndex,
            mapper.Map<InternalTypes.Device.SharingMode>(newSettings.Mode));

        return operationResult;
    }
    /// <summary>
    /// Only the Selection is forwarded, mapped to the manager's audio source type.
    /// </summary>
    public Task<OperationOutcome> SetAudioStreamInputSource(
            AudioStreamInputSourceSettings audioStreamSource)
    {
        return streamingManager.SetAudioStreamInputSource(
            mapper.Map<InternalTypes.Streaming.AudioSource>(audioStreamSource.Selection));
    }

    public Task<OperationOutcome> SetStreamRedundancy(EnableSetting enableSetting)
    {
        return streamingManager.SetStreamRedundancyEnableAsync(enableSetting.Enable);
    }


    /// <summary>
    /// Seeds the caches from the manager's current state in one locked pass. It is called once from
    /// the constructor, after the change keys are stored.
    /// </summary>
    private void InitCache()
    {
        lock (adapterLock)
        {
            // => Routing settings

            foreach (KeyValuePair<(InternalTypes.Streaming.StreamType, int), InternalTypes.Streaming.StreamRoutingSettings> kvp in streamingManager.AllStreamRoutingSettings)
            {
                StreamType type = mapper.Map<StreamType>(kvp.Key.Item1);
                int index = kvp.Key.Item2;
                // The pair is wrapped in CompleteStreamRoutingSettings so the mapper sees the type
                // and index along with the settings. This is the same shape UpdatePublicData maps
                // on change events.
                RoutingSettings settings = mapper.Map<RoutingSettings>(new InternalTypes.Streaming.CompleteStreamRoutingSettings()
                {
                    Type = kvp.Key.Item1,
                    Index = index,
                    Settings = kvp.Value
                });

                routingSettings[(type, index)] = settings;

                // Collects each distinct type in first-seen order. For example, keys (Video,0),
                // (Video,1) and (Audio,0) give [Video, Audio].
                if (!streamTypes.Contains(type))
                {
                    streamTypes.Add(type);
                }
            }

            // => Video bandwidth settings

            foreach (KeyValuePair<int, InternalTypes.Streaming.VideoBandwidthSettings> kvp in streamingManager.AllVideoStreamQualitySettings)
            {
                int index = kvp.Key;
                VideoBandwidthLevel level = mapper.Map<VideoBandwidthLevel>(kvp.Value.Level);
                // Built directly from the level and the HD and UHD target bitrates, instead of
                // mapping the whole internal value.
                videoBandwidthSettingsByIndex[index] = new(index, level,
                    kvp.Value.TargetBitrateHDInMbps, kvp.Value.TargetBitrateUHDInMbps);
            }

            bitrateBounds = mapper.Map<BitrateBounds>(streamingManager.BitrateBounds);

            // Only one video, audio and USB status is seeded, each keyed by its own Index. Further
            // indices appear only through change events, as do the statuses the manager has not
            // received from the device yet.
            InternalTypes.Streaming.VideoStreamStatus videoStreamStatus = streamingManager.VideoStreamStatus;
            // A null status is skipped, which leaves that dictionary empty.
            if (videoStreamStatus != null)
            {
                videoStreamStatusByIndex[videoStreamStatus.Index] = mapper.Map<VideoStreamStatus>(videoStreamStatus);
            }

            InternalTypes.Streaming.AudioStreamStatus audioStreamStatus = streamingManager.AudioStreamStatus;
            if (audioStreamStatus != null)
            {
                audioStreamStatusByIndex[audioStreamStatus.Index] = mapper.Map<AudioStreamStatus>(audioStreamStatus);
            }

            InternalTypes.Streaming.UsbStreamStatus? usbStreamStatus = streamingManager.UsbStreamStatus;
            if (usbStreamStatus != null)
            {
                usbStreamStatusByIndex[usbStreamStatus.Index] = mapper.Map<UsbStreamStatus>(usbStreamStatus);
            }

            audioStreamSourceSettings = new()
            {
                Selection = mapper.Map<AudioStreamInputSource>(streamingManager.AudioStreamInputSource)
            };

            streamRedundancyEnableSetting = new()
            {
                Enable = streamingManager.IsStreamRedundancyEnabled
            };
          
            // Mapped into a new list here. No branch of UpdatePublicData changes it later.
            availableBandwidthLevels = streamingManager.AvailableBandwidthLevels
                    .Select(x => mapper.Map<VideoBandwidthLevel>(x))
                    .ToList();
          
        }
    }

    /// <summary>
    /// Maps one incoming internal value to its public form and stores it in the matching cache. The
    /// branch is chosen by the value's runtime type, except for the audio input source, which is
    /// recognised only by keyOverride. Values that match no branch are ignored. Callers read the
    /// stored entry afterwards to build their event.
    /// </summary>
    private void UpdatePublicData(object newValue, string keyOverride = "")
    {
        lock (adapterLock)
        {
            if (newValue is InternalTypes.Streaming.AVStreamStatusBase streamStatus)
            {
                // Mapped to the base type first only to read StreamType, then mapped again to the
                // concrete type, so the dictionaries hold VideoStreamStatus or AudioStreamStatus
                // instances. Other stream types are not stored.
                AVStreamStatusBase streamStatusDto = mapper.Map<AVStreamStatusBase>(streamStatus);

                if (streamStatusDto.StreamType == StreamType.Video)
                {
                    VideoStreamStatus videoStreamStatusDto = mapper.Map<VideoStreamStatus>(streamStatus as InternalTypes.Streaming.VideoStreamStatus);
                    videoStreamStatusByIndex[videoStreamStatusDto.Index] = videoStreamStatusDto;
                }
                else if (streamStatusDto.StreamType == StreamType.Audio)
                {
                    AudioStreamStatus audioStreamStatusDto = mapper.Map<AudioStreamStatus>(streamStatus as InternalTypes.Streaming.AudioStreamStatus);
                    audioStreamStatusByIndex[audioStreamStatusDto.Index] = audioStreamStatusDto;
                }
            }
            else if (newValue is InternalTypes.Streaming.UsbStreamStatus usbStreamStatus)
            {
                UsbStreamStatus usbStreamStatusDto = mapper.Map<UsbStreamStatus>(usbStreamStatus);
                usbStreamStatusByIndex[usbStreamStatusDto.Index] = usbStreamStatusDto;
            }
            else if (newValue is InternalTypes.Streaming.CompleteStreamRoutingSettings routingSettings)
            {
                RoutingSettings routingSettingsDto = mapper.Map<RoutingSettings>(routingSettings);
                this.routingSettings[(routingSettingsDto.Type, routingSettingsDto.Index)] = routingSettingsDto;
            }
            else if (newValue is InternalTypes.Streaming.CompleteVideoBandwidthSettings videoBandwidthSettings)
            {
                VideoBandwidthSettings videoBandwidthSettingsDto = mapper.Map<VideoBandwidthSettings>(videoBandwidthSettings);
                // Keyed by the internal value's Index, so a later lookup by the same index finds
                // this entry.
                videoBandwidthSettingsByIndex[videoBandwidthSettings.Index] = videoBandwidthSettingsDto;
            }
            else if ((newValue as List<InternalTypes.Streaming.StreamType>) is List<InternalTypes.Streaming.StreamType> streamTypesList)
            {
                // Replaces the whole list, so types missing from the new list disappear from
                // AllStreamTypes.
                streamTypes = streamTypesList
                    .Select(t => mapper.Map<StreamType>(t))
                    .ToList();
            }
            else if (keyOverride == audioStreamInputSourceKey)
            {
                audioStreamSourceSettings = new()
                {
                    Selection = mapper.Map<AudioStreamInputSource>((InternalTypes.Streaming.AudioSource)newValue)
                };
            }
            else if (newValue is bool)
            {
                // A bool under any key other than the redundancy key is dropped.
                bool isEnabled = (bool)newValue;

                if (keyOverride == streamRedundancyKey)
                {
                    streamRedundancyEnableSetting = new EnableSetting
                    {
                        Enable = isEnabled
                    };
                }

            }
        }
    }

    /// <summary>
    /// Handles USB status events from the connection manager chosen in the constructor. It stores
    /// the status, then publishes the cached public copy as an Update. A null argument is logged
    /// and otherwise ignored.
    /// </summary>
    private void ConnectionManager_UsbStreamStatusChanged(object? sender, InternalTypes.Streaming.StreamStatusBase e)
    {
        if (e is null)
        {
            logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
            return;
        }

        UpdatePublicData(e);

        // Looks the entry up by the event's Index, the same key UpdatePublicData used when storing
        // it.
        if (usbStreamStatusByIndex?.TryGetValue(e.Index, out UsbStreamStatus streamStatus) == true)
        {
            PublicDataChanged?.Invoke(this, new((DataOperation.Update, streamStatus)));
        }
        else
        {
            logger.LogWarning("{AdapterTag} Couldn't find public data: {StreamType} stream status #{Index} was not found.", AdapterTag, e.StreamType, e.Index);
        }
    }

    /// <summary>
    /// Handles two shapes of manager event. A (string key, object value) tuple carries a keyed
    /// value: it is stored through UpdatePublicData with its key, and an event is published only
    /// for the audio input source and stream redundancy keys. Any other payload is stored without a
    /// key, and the matching cached public value is published according to its runtime type.
    /// </summary>
    private void InternalDataChangedHandler(object? sender, EventArgs<(DataOperation, object)> args)
    {
        if ((args.Value.Item2 as ITuple) is ITuple tuple && tuple.Length == 2 && tuple[0] is string key && tuple[1] is object itemData)
        {
            if (itemData is null)
            {
                logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
                return;
            }

            var operation = args.Value.Item1;

            UpdatePublicData(itemData, key);

            // Drops the first nine characters, the length of the "internal." prefix, so a key such
            // as "internal.abc" is published as "abc".
            var keySuffix = key.Remove(0, "internal.".Length);

            // The public payload pairs the shortened key with the refreshed cached settings. The
            // audio source keeps the incoming operation, while redundancy is always sent as
            // Update.
            if (key == audioStreamInputSourceKey)
            {
                PublicDataChanged?.Invoke(this, new((operation, (keySuffix, audioStreamSourceSettings))));
                return;
            }
            else if (key == streamRedundancyKey)
            {
                PublicDataChanged?.Invoke(this, new((DataOperation.Update, (keySuffix, streamRedundancyEnableSetting))));
                return;
            }

            // Other keyed values are still stored but raise no event.
            return;
        }

        {
            // Untagged payloads: the stored public value is read back and published, or a warning
            // is logged when it cannot be found.
            object? data = args.Value.Item2;

            if (data is null)
            {
                logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
                return;
            }

            var operation = args.Value.Item1;

            UpdatePublicData(data);

            if (data is InternalTypes.Streaming.CompleteStreamRoutingSettings completeRoutingSettings)
            {
                StreamType type = mapper.Map<StreamType>(completeRoutingSettings.Type);

                // Looked up with the mapped public type and the internal index, which matches the
                // key UpdatePublicData wrote.
                if (routingSettings.TryGetValue((type, completeRoutingSettings.Index), out RoutingSettings? publicRoutingSettings))
                {
                    PublicDataChanged?.Invoke(this, new((operation, publicRoutingSettings)));
                }
                else
                {
                    logger.LogWarning("{AdapterTag} Couldn't find public data: routing settings {Type} #{Index} was not found.", AdapterTag, type, completeRoutingSettings.Index);
                }
            }
            else if (data is ConnectionStatus connectionStatus)
            {
                // A connection status is not stored itself. For each listed stream connection, the
                // cached AV status with that index is republished, checking video first, so an
                // index present in both caches yields only the video status.
                if (connectionStatus.AllStreamConnectionStatus is not null)
                {
                    foreach (InternalTypes.Streaming.StreamConnectionBase status in connectionStatus.AllStreamConnectionStatus)
                    {
                        if (TryGetAVStreamStatus(StreamType.Video, status.Index, out AVStreamStatusBase? streamStatus))
                        {
                            PublicDataChanged?.Invoke(this, new((operation, streamStatus)));
                        }
                        else if (TryGetAVStreamStatus(StreamType.Audio, status.Index, out streamStatus))
                        {
                            PublicDataChanged?.Invoke(this, new((operation, streamStatus)));
                        }
                        else
                        {
                            logger.LogWarning("{AdapterTag} Couldn't find public data: streaming settings {Type} #{Index} was not found.", AdapterTag, status.StreamType, status.Index);
                        }
                    }
                }
            }
            else if (data is InternalTypes.Streaming.CompleteVideoBandwidthSettings completeBwSettings)
            {
                if (videoBandwidthSettingsByIndex.TryGetValue(completeBwSettings.Index, out VideoBandwidthSettings? bandwidthSettings))
                {
                    PublicDataChanged?.Invoke(this, new((operation, bandwidthSettings)));
                }
                else
                {
                    logger.LogWarning("{AdapterTag} Couldn't find public data: video bandwidth #{Index} was not found.", AdapterTag, completeBwSettings.Index);
                }
            }
            else if (data is InternalTypes.Streaming.UsbStreamStatus usbStreamStatus)
            {
                if (usbStreamStatusByIndex?.TryGetValue(usbStreamStatus.Index, out UsbStreamStatus streamStatus) == true)
                {
                    PublicDataChanged?.Invoke(this, new((DataOperation.Update, streamStatus)));
                }
                else
                {
                    logger.LogWarning("{AdapterTag} Couldn't find public data: {StreamType} stream status #{Index} was not found.", AdapterTag, usbStreamStatus.StreamType, usbStreamStatus.Index);
                }
            }
            else if (data is List<InternalTypes.Streaming.StreamType> streamTypesList)
            {
                // Publishes the adapter's own list, just replaced by UpdatePublicData, rather than
                // the incoming one.
                PublicDataChanged?.Invoke(this, new((operation, streamTypes)));
            }
            else if (data is InternalTypes.Streaming.AVStreamStatusBase streamStatus)
            {
                // Chooses the cache by stream type. Any type other than Video or Audio gives null,
                // so the lookup fails and a warning is logged.
                Dictionary<int, AVStreamStatusBase>? dataByIndex =
                    streamStatus.StreamType == InternalTypes.Streaming.StreamType.Video ?
                    videoStreamStatusByIndex :
                    (streamStatus.StreamType == InternalTypes.Streaming.StreamType.Audio ?
                    audioStreamStatusByIndex :
                    null);

                if (dataByIndex?.TryGetValue(streamStatus.Index, out AVStreamStatusBase? publicData) == true)
                {
                    if (streamStatus.StreamType == InternalTypes.Streaming.StreamType.Video)
                    {
                        // Cast back to the concrete type stored by UpdatePublicData, so
                        // subscribers receive a VideoStreamStatus or AudioStreamStatus payload.
                        PublicDataChanged?.Invoke(this, new((operation, (publicData as VideoStreamStatus)!)));
                    }
                    else
                    {
                        PublicDataChanged?.Invoke(this, new((operation, (publicData as AudioStreamStatus)!)));
                    }
                }
                else
                {
                    logger.LogWarning("{AdapterTag} Couldn't find public data: {StreamType} stream status #{Index} was not found.", AdapterTag, streamStatus.StreamType, streamStatus.Index);
                }
            }
        }
    }
}
