/*
 * Keeps a dictionary of audio signal info that is filled once from the status provider's current
 * snapshot at initialization and then from its change events. Each change event is wrapped in an
 * entry and put on the base class's priority queue. ProcessConsumption later takes each entry,
 * applies the update and completes the entry's task with the outcome. Both paths go through
 * ProcessAudioSignalInfoUpdate, which remaps the provider index, maps the info through AutoMapper,
 * stores it and signals a data change.
 */
using AppService.Managers;
using AutoMapper;
using ConvertIP;
using ConvertIP.Types;
using InternalTypes.Device;
using Microsoft.Extensions.Logging;
using SignalR.Events;

namespace AppService.Audio;

public class AudioManager : ManagerBase<object, DeviceEventsPriority, ManagerEntry<OperationOutcome>, OperationOutcome>, IAudioManager, IAudioManagerGetters
{
    private readonly IMapper mapper;
    /// <summary>
    /// Keyed by the AudioIndex of the mapped value, so a later update for the same index overwrites
    /// the earlier one.
    /// </summary>
    private readonly Dictionary<int, InternalTypes.Signal.AudioSignalInfo> audioSignalInfoList = [];
    private readonly IR5StatusProvider r5StatusProvider;

    /// <summary>
    /// Initializes a new instance of the <see cref="AudioManager"/> class.
    /// </summary>
    /// <param name="loggerFactory">Factory to create loggers.</param>
    public AudioManager(ILoggerFactory loggerFactory, IR5StatusProvider r5StatusProvider, IMapper mapper)
        : base(new DeviceQueue(loggerFactory), loggerFactory)
    {
        this.r5StatusProvider = r5StatusProvider;
        this.mapper = mapper;

        // Subscribing here means provider changes are queued from construction on, independent of
        // when InitializeManagerAsync runs.
        r5StatusProvider.AudioSignalInfoChanged += R5StatusProvider_AudioSignalInfoChanged;
    }

    // DATA
    // ==========
    public Dictionary<int, InternalTypes.Signal.AudioSignalInfo> AudioSignalInfoList => audioSignalInfoList;

    // AUXILIARY
    // ==========
    protected override string ManagerTag => "[Settings/IO/Audio]";

    public override Task<OperationOutcome> InitializeManagerAsync()
    {
        // InitDone makes the snapshot replay happen once; later calls return Idle and leave the
        // dictionary alone.
        if (!InitDone)
        {
            FireFirstEventToInitializeObserver();

            // Replays the snapshot through the same update path as queued events, so observers get
            // the same notifications; per-item outcomes are ignored.
            foreach (var item in r5StatusProvider.CurrentAudioSignalInfo)
            {
                ProcessAudioSignalInfoUpdate(item.Key, item.Value);
            }

            InitDone = true;
            return Task.FromResult(OperationOutcome.Success);
        }
        else
        {
            return Task.FromResult(OperationOutcome.Idle);
        }
    }

    // DEVICE MANAGEMENT
    // ==========

    /// <summary>
    /// Initializes the base object of the manager.
    /// </summary>
    /// <returns>Initializated base object.</returns>
    protected override object InitBaseObject()
    {
        return new object();
    }

    // DEVICE COMMUNICATION
    // ==========
    /// <summary>
    /// Processes the requests in the requestQueue check for any requests.
    /// </summary>
    protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<OperationOutcome>> entry)
    {
        // Only AudioSignalInfoChangeEntry is handled; any other entry, or a null one, is just
        // logged.
        if (entry?.Value is AudioSignalInfoChangeEntry audioSignalInfoChangeEntry)
        {
            // Only the latest status is applied; PreviousAudioSignalInfo is carried by the entry
            // but not read here.
            var result = ProcessAudioSignalInfoUpdate(audioSignalInfoChangeEntry.LatestAudioSignalInfo.Item1, audioSignalInfoChangeEntry.LatestAudioSignalInfo.Item2);
            // Completes the enqueued entry's task with Success, or Idle when the info was null.
            audioSignalInfoChangeEntry.TaskCompletionSource.SetResult(result);
        }
        else
        {
            Logger.LogError("{ManagerTag} Unknown action request {QueueEntryType} - no processing done !", ManagerTag, entry?.Value?.GetType().Name ?? "null");
        }
    }

    private async void R5StatusProvider_AudioSignalInfoChanged(object? sender, R5StatusChangedEventArgs<(int, AudioInfo)> e)
    {
        // Enqueued at StreamStatusChange priority and processed later in ProcessConsumption.
        await EnqueueItem(new AudioSignalInfoChangeEntry(e.PreviousStatus, e.Status), DeviceEventsPriority.StreamStatusChange);
    }

    // AUDIO STREAM MANAGEMENT
    // ==========
    private OperationOutcome ProcessAudioSignalInfoUpdate(int index, AudioInfo latestAudioSignalInfo)
    {
        // A null info returns Idle without touching the dictionary or signalling observers.
        if (latestAudioSignalInfo != null)
        {
            int mappedIndex;
            // Reorders provider indices: 0→2, 1→0, 2→3, 3→1, so an update for provider index 2
            // lands under key 3. Any other index is logged but still stored, under -1, so all such
            // updates share that key.
            switch (index)
            {
                case 0:
                    mappedIndex = 2;
                    break;
                case 1:
                    mappedIndex = 0;
                    break;
                case 2:
                    mappedIndex = 3;
                    break;
                case 3:
                    mappedIndex = 1;
                    break;
                default:
                    Logger.LogError("{ManagerTag} Invalid signal index: {AudioIndex}.", ManagerTag, index);
                    mappedIndex = -1;
                    break;
            }

            // Copies only AudioDataType and AudioMode into a fresh object together with the
            // remapped index.
            var newInfo = new AudioSignalInfo { AudioIndex = mappedIndex, AudioInfo = new AudioInfo { AudioDataType = latestAudioSignalInfo.AudioDataType, AudioMode = latestAudioSignalInfo.AudioMode } };

            var dto = mapper.Map<InternalTypes.Signal.AudioSignalInfo>(newInfo);

            audioSignalInfoList[dto.AudioIndex] = dto;

            // Passes the stored entry to observers after the dictionary is updated.
            SignalInternalDataChanged(this, DataOperation.Update, audioSignalInfoList[dto.AudioIndex], null);

            return OperationOutcome.Success;
        }

        return OperationOutcome.Idle;
    }

    /// <summary>
    /// Queue entry holding the before and after (index, info) pairs of one provider change.
    /// </summary>
    protected class AudioSignalInfoChangeEntry(
        (int audioIndex, AudioInfo info) previousAudioSignalInfo,
        (int audioIndex, AudioInfo info) latestAudioSignalInfo) : ManagerEntry<OperationOutcome>
    {
        public (int audioIndex, AudioInfo info) PreviousAudioSignalInfo { get; init; } = previousAudioSignalInfo;
        public (int audioIndex, AudioInfo info) LatestAudioSignalInfo { get; init; } = latestAudioSignalInfo;
    }
}
