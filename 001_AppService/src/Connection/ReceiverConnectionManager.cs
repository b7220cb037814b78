/*
 * Keeps a receiver device connected to the transmitters its connection settings name, and funnels
 * most changes through one queue consumed by ProcessConsumption. Settings changes and deletions,
 * lost keep-alives, debounced source-authorization changes and a 5-second periodic tick are all
 * enqueued as entries. ApplyConnection asks each transmitter for a grant over its private HTTPS
 * API, checks key ids and codec, connects USB, video and audio through the USB manager and
 * convertIP, and records each grant in establishedConnectionStateByUuids. The token pairs kept for
 * the USB, video and audio outputs tell CleanUpConnection which outputs a given transmitter owns,
 * and DisconnectTransmitters then releases ports and keep-alives. Status and settings changes are
 * persisted or published through events and SignalInternalDataChanged.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using AppService.DeviceData;
using ConvertIP;
using ConvertIP.Types;
using Discovery.Types;
using FileStore;
using FrameworkExt;
using InternalTypes.Device;
using InternalTypes.Network;
using LinuxExt.Info;
using Microsoft.Extensions.Logging;
using PrivateService.Clients;
using SignalR.Events;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using AuthLocalClient;
using AutoMapper;
using ClientAudioFormat = PrivateService.Controllers.NmosAudioFormat;
using ErrorResponseStatus = PrivateService.Controllers.ErrorResponseStatus;
using InternalTypes.Signal;
using InternalTypes.Streaming;
using Network = AppService.Network;
using AudioStreamDetails = InternalTypes.Streaming.AudioStreamDetails;
using VideoCodec = InternalTypes.Streaming.VideoCodec;
using PixelFormat = InternalTypes.Streaming.PixelFormat;
using ColorSpace = InternalTypes.Streaming.ColorSpace;
using ColorTcs = InternalTypes.Streaming.ColorTcs;
using AudioMode = InternalTypes.Signal.AudioMode;
using UsbStreamStatus = InternalTypes.Streaming.UsbStreamStatus;
using VideoStreamDetails = InternalTypes.Streaming.VideoStreamDetails;
using StreamType = InternalTypes.Streaming.StreamType;
using StreamPrivacyData = InternalTypes.Streaming.StreamPrivacyData;
using OperationOutcome = InternalTypes.Device.OperationOutcome;
using StreamConnectionStatus = InternalTypes.Streaming.StreamConnectionStatus;
using StreamStatusBase = InternalTypes.Streaming.StreamStatusBase;
using AppService.Controllers.Extensions;
using AppService.Encryption;
using AppService.Hotkeys;
using AppService.Managers;
using AppService.SourceMonitoring;
using AppService.SourcesSettings;
using AppService.Streaming;
using AppService.USB;
using UsbEncryptionData = AppService.USB.UsbEncryptionData;

namespace AppService.Connection
{
    public partial class ReceiverConnectionManager : ManagerBase<ReceiverConnectionData, RxConnectionEventsPriority, ManagerEntry<OperationOutcome>, OperationOutcome>, IReceiverConnectionManager
    {
        /// <summary>
        /// Period of the timer started in InitializeManagerAsync. Every 5 s a
        /// PeriodicProcessingEntry is queued, so ConformToConnectionSettings re-applies the stored
        /// settings or cleans up leftovers.
        /// </summary>
        public static readonly TimeSpan PeriodicInterval = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Debounce delay for source-settings changes. Each change restarts a one-shot 1 s timer,
        /// so changes arriving 0.3 s apart produce a single SourceAuthUpdateEntry 1 s after the
        /// last of them.
        /// </summary>
        public static readonly TimeSpan SourceAuthInactivityDelay = TimeSpan.FromSeconds(1);

        private readonly IMapper mapper;
        /// <summary>
        /// Disk copy of BaseObject. Every assignment of BaseObject in this class is followed by a
        /// write here, so the stored settings track the in-memory ones.
        /// </summary>
        private readonly IFileStore<ReceiverConnectionData> persistedSettings;
        private readonly IConvertIP convertIP;
        private readonly IR5StatusProvider statusProvider;
        private readonly IPortStore portStore;
        private readonly IUsbReceiverManager usbReceiverManager;
        private readonly IStaticInfo staticInfo;
        private readonly IRxKeepAliveProcessor rxKeepAliveProcessor;
        private readonly IDeviceStatusGetters deviceStatusInfos;
        private readonly ISourceInfoManagerGetters sourceInfos;
        private readonly Network.INetworkStatusManagerGetters networkInfos;
        private readonly IStreamingSettingsManagerGetters streamingInfos;
        private readonly ISourceSettingsManager sourceSettingsManager;
        private readonly IHotkeysManager hotkeysManager;
        private readonly IAuthLocalRequestsProvider authLocalRequestsProvider;
        private readonly IEncryptionManager encryptionManager;

        /// <summary>
        /// Guards sourceAuthUpdateTimer, which is created, rearmed and disposed from the event
        /// handler, the timer callback and Dispose, possibly on different threads.
        /// </summary>
        private readonly object sourceAuthUpdateSyncLock = new();

        /// <summary>
        /// Token pair of the transmitter connection that currently feeds the USB link; null when
        /// USB is not connected. It is compared with EstablishedConnectionState tokens to find
        /// which transmitter owns USB.
        /// </summary>
        private (string ConnectionToken, string KeepAliveToken)? usbConnectionToken;
        /// <summary>
        /// Token pair of the transmitter whose video stream is connected in convertIP.
        /// ApplyConnection skips a stream whose state matches it, and CleanUpConnection clears it
        /// after stopping video.
        /// </summary>
        private (string ConnectionToken, string KeepAliveToken)? videoStreamConnectionToken;
        /// <summary>
        /// Same role as videoStreamConnectionToken, but for the primary audio stream.
        /// </summary>
        private (string ConnectionToken, string KeepAliveToken)? audioStreamConnectionToken;
        /// <summary>
        /// Current per-stream status snapshot. It is always replaced as a whole through
        /// with-expressions, and the previous instance is passed as the old value to
        /// SignalInternalDataChanged.
        /// </summary>
        private ConnectionStatus connectionStatus = new();
        /// <summary>
        /// Rebuilt from the keys of establishedConnectionStateByUuids after a pass that connected a
        /// stream and after each transmitter removal. It is reassigned, never mutated.
        /// </summary>
        private List<ConnectedDevice> allConnectedDevices = [];
        private Timer? periodicTimer;
        private Timer? sourceAuthUpdateTimer;

        /// <summary>
        /// One entry per transmitter that granted a connection, keyed by UUID, holding its tokens,
        /// reserved ports and stream details. Entries are added only in ConnectToTransmitters and
        /// removed only in DisconnectTransmitters.
        /// </summary>
        private readonly Dictionary<string, EstablishedConnectionState> establishedConnectionStateByUuids = new(1);
        /// <summary>
        /// Replaced by a new read-only copy on each change and never mutated in place, so callers
        /// holding DeviceConnectionInfos keep a consistent snapshot.
        /// </summary>
        private ReadOnlyDictionary<string, DeviceConnectionInfo> deviceConnectionInfos = new(new Dictionary<string, DeviceConnectionInfo>());

        public ReceiverConnectionManager(
            ILoggerFactory loggerFactory,
            IMapper mapper,
            IFileStoreFactory fileStoreFactory,
            IConvertIP convertIP,
            IR5StatusProvider statusProvider,
            IPortStore portStore,
            IRxKeepAliveProcessor rxKeepAliveProcessor,
            IUsbReceiverManager usbReceiverManager,
            IStaticInfo staticInfo,
            IDeviceStatusGetters statusInfos,
            ISourceInfoManagerGetters sourceInfos,
            Network.INetworkStatusManagerGetters networkInfos,
            IStreamingSettingsManagerGetters streamingInfos,
            ISourceSettingsManager sourceSettingsManager,
            IHotkeysManager hotkeysManager,
            IEncryptionManager encryptionManager,
            IAuthLocalRequestsProvider authLocalRequestsProvider
        ) : base(new RxConnectionQueue(loggerFactory), loggerFactory)
        {
            this.mapper = mapper;
            // File-backed store for the settings, created with a 1.5 s timespan argument.
            // Initialization overwrites its content with null settings.
            persistedSettings = fileStoreFactory.Create<ReceiverConnectionData>("receiver-connection-settings.json", TimeSpan.FromMilliseconds(1500));
            this.convertIP = convertIP;
            this.statusProvider = statusProvider;
            this.portStore = portStore;
            this.rxKeepAliveProcessor = rxKeepAliveProcessor;
            this.usbReceiverManager = usbReceiverManager;
            this.sourceSettingsManager = sourceSettingsManager;
            this.staticInfo = staticInfo;
            deviceStatusInfos = statusInfos;
            this.sourceInfos = sourceInfos;
            this.streamingInfos = streamingInfos;
            this.networkInfos = networkInfos;
            this.hotkeysManager = hotkeysManager;
            this.encryptionManager = encryptionManager;
            this.authLocalRequestsProvider = authLocalRequestsProvider;
        }

        /// <summary>
        /// Raised from UpdateStreamStatus each time the primary USB entry's status is rewritten.
        /// </summary>
        public event EventHandler<StreamStatusBase>? UsbStreamStatusChanged;
        /// <summary>
        /// Carries Connecting, Connected or ConnectionError from settings changes, and
        /// Disconnecting or Disconnected from clean-up.
        /// </summary>
        public event EventHandler<ConnectionStateChangedEventArgs>? ConnectionStateChanged;
        /// <summary>
        /// Raised with the whole new snapshot after each stream status change.
        /// </summary>
        public event EventHandler<ConnectionStatus>? ConnectionStatusChanged;

        /// <summary>
        /// Returns the current list reference. A new list is assigned on each change, so a list
        /// obtained earlier is never modified afterwards.
        /// </summary>
        public List<ConnectedDevice> AllConnectedDevices => allConnectedDevices;

        public ConnectionSettings? ConnectionSettings => BaseObject.ConnectionSettings;

        public ReadOnlyDictionary<string, DeviceConnectionInfo> DeviceConnectionInfos => deviceConnectionInfos;

        /// <summary>
        /// Returns false with a null out value when the UUID has no entry. A transmitter appears
        /// here only between a successful grant in ConnectToTransmitters and its removal in
        /// DisconnectTransmitters.
        /// </summary>
        public bool TryGetDeviceConnectionInfo(string uuid, [NotNullWhen(true)] out DeviceConnectionInfo? infos)
        {
            if (!deviceConnectionInfos.TryGetValue(uuid, out infos))
            {
                infos = null;
            }
            return infos != null;
        }

        /// <summary>
        /// True whenever settings are stored, even when no transmitter connection is currently
        /// established.
        /// </summary>
        public bool IsConnected => ConnectionSettings is not null;

        protected override string ManagerTag => "[Connection/Receiver]";

        /// <summary>
        /// Queued rather than applied at once, so it runs on the consumer in turn with keep-alive
        /// and periodic work. The task completes when ProcessConsumption sets the entry's result.
        /// </summary>
        public Task<OperationOutcome> SetConnectionSettingsAsync(ConnectionSettings newSettings)
        {
            return EnqueueItem(new ConnectionSettingsChangeEntry(newSettings), RxConnectionEventsPriority.ConnectionAction);
        }

        public Task<OperationOutcome> DeleteConnectionSettingsAsync()
        {
            // The consumer routes a null-settings entry to ProcessConnectionSettingsDeleteRequest.
            return EnqueueItem(new ConnectionSettingsChangeEntry(null), RxConnectionEventsPriority.ConnectionAction);
        }

        public override Task<OperationOutcome> InitializeManagerAsync()
        {
            // Runs only once. Later calls return PreviouslyDone without subscribing again or
            // creating another timer.
            if (!InitDone)
            {
                // On a non-receiver device InitDone stays false, so a later call can initialize.
                if (deviceStatusInfos.OperationalModeStatus != OperationalMode.Receiver)
                {
                    Logger.LogWarning("{Manager} Connection settings can be configured only on a Receiver device.", ManagerTag);
                    return Task.FromResult(OperationOutcome.ConnectionFailureAsNotReceiver);
                }

                // Clears any stored settings, so the receiver starts without a connection each
                // time the manager initializes.
                var initConOk = InitializeConnectionSettings();
                var initConStatusOk = InitConnectionStatus();

                var result = initConOk && initConStatusOk;
                if (!result)
                {
                    Logger.LogWarning("{ManagerTag} Initialization failed.", ManagerTag);
                }

                FireFirstEventToInitializeObserver();

                // Both subscriptions are removed again in Dispose.
                sourceSettingsManager.InternalDataChanged += SourceSettingsChanged;
                hotkeysManager.SourceHotkeyPressed += SourceHotkeyPressed;

                // The first tick comes after 5 s and then every 5 s. The callback only enqueues,
                // so the processing itself stays on the queue consumer.
                periodicTimer = new Timer(EnqueuePeriodicProcessingAction, null, PeriodicInterval, PeriodicInterval);

                // Set even when initialization failed, so later calls return PreviouslyDone
                // instead of retrying.
                InitDone = true;
                return Task.FromResult(result ? OperationOutcome.Success : OperationOutcome.ComponentInternalError);
            }
            else
            {
                return Task.FromResult(OperationOutcome.PreviouslyDone);
            }
        }

        /// <summary>
        /// Dispatches each queued entry by its runtime type and completes that entry's task with
        /// the outcome. An entry of an unknown type, or a null entry, is only logged.
        /// </summary>
        protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<OperationOutcome>>? entry)
        {
            if (entry?.Value is ConnectionSettingsChangeEntry connectSettingEntry)
            {
                Logger.LogTrace("{Manager} Processing connection settings changed event. ConnectionSettings.DeviceId={DeviceId}.",
                    ManagerTag, connectSettingEntry.ConnectionSettings?.GenerateId());
                // A null ConnectionSettings is the form DeleteConnectionSettingsAsync produces, so
                // it means deletion.
                var result = connectSettingEntry.ConnectionSettings != null
                    ? ProcessConnectionSettingsChange(connectSettingEntry.ConnectionSettings)
                    : ProcessConnectionSettingsDeleteRequest();
                connectSettingEntry.TaskCompletionSource.SetResult(result);
            }
            else if (entry?.Value is KeepAliveCleanUpEntry keepAliveCleanUpEntry)
            {
                Logger.LogTrace("{Manager} Processing keep alive clean up.", ManagerTag);
                var result = CleanUpConnection(keepAliveCleanUpEntry.ConnectionToken, keepAliveCleanUpEntry.KeepAliveToken);
                keepAliveCleanUpEntry.TaskCompletionSource.SetResult(result);
            }
            else if (entry?.Value is SourceAuthUpdateEntry sourceAuthUpdateEntry)
            {
                Logger.LogTrace("{Manager} Processing source auth update.", ManagerTag);
                var result = ProcessSourceAuthorizationUpdate();
                sourceAuthUpdateEntry.TaskCompletionSource.SetResult(result);
            }
            else if (entry?.Value is PeriodicProcessingEntry periodicProcessingEntry)
            {
                // The periodic entry always reports Success; outcomes of the re-application are
                // handled inside ConformToConnectionSettings.
                ConformToConnectionSettings();
                periodicProcessingEntry.TaskCompletionSource.SetResult(OperationOutcome.Success);
            }
            else
            {
                Logger.LogError("{Manager} Unknown action request {QueueEntryType} - no processing done !", ManagerTag, entry?.Value?.GetType().Name ?? "null");
            }
        }

        protected override ReceiverConnectionData InitBaseObject()
        {
            return new ReceiverConnectionData();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The field is cleared before disposal, so it no longer refers to a disposed
                // timer.
                var tempTimer = periodicTimer;
                periodicTimer = null;
                tempTimer?.Dispose();

                sourceSettingsManager.InternalDataChanged -= SourceSettingsChanged;
                hotkeysManager.SourceHotkeyPressed -= SourceHotkeyPressed;
                // Taken so that a concurrent SourceSettingsChanged or SourceAuthTimerExpired
                // cannot rearm or replace the timer while it is being disposed.
                lock (sourceAuthUpdateSyncLock)
                {
                    var tempSecTimer = sourceAuthUpdateTimer;
                    sourceAuthUpdateTimer = null;
                    tempSecTimer?.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Applies new settings, restores the previous ones on failure, and raises Connecting
        /// followed by Connected or ConnectionError. Apart from the two early returns, every path
        /// ends by cleaning up connections that the now-stored settings no longer name.
        /// </summary>
        private OperationOutcome ProcessConnectionSettingsChange(ConnectionSettings newSettings)
        {
            if (deviceStatusInfos.OperationalModeStatus != OperationalMode.Receiver)
            {
                Logger.LogWarning("{Manager} Connection settings can be configured only on a Receiver device.", ManagerTag);
                return OperationOutcome.ConnectionFailureAsNotReceiver;
            }

            var connectionSettingBackup = BaseObject.ConnectionSettings;

            // Settings equal to the stored ones under the == operator of ConnectionSettings return
            // NoChange without touching any connection.
            if (newSettings == connectionSettingBackup)
            {
                return OperationOutcome.NoChange;
            }

            // The UUIDs are captured before applying, so the state events report the transmitters
            // that were requested even if the apply fails.
            var toBeConnectedTo = newSettings.GetTransmitterRessourceToConnect().Keys.ToList();

            ConnectionStateChanged?.Invoke(this,
                new ConnectionStateChangedEventArgs
                {
                    State = ConnectionState.Connecting,
                    DestinationUuids = toBeConnectedTo,
                    UserInitiated = true
                }
            );

            // ApplyConnection stores newSettings in BaseObject once USB and video have passed. It
            // can still return FailedToConnectToStream afterwards, so on failure either the old or
            // the new settings may be stored.
            var applyCodeResult = ApplyConnection(newSettings);
            if (applyCodeResult.IsFailure())
            {
                // Restores and persists the previous settings, which undoes a store that
                // ApplyConnection may already have made.
                BaseObject = BaseObject with { ConnectionSettings = connectionSettingBackup };
                persistedSettings.Value = BaseObject;

                // With no previous settings, the attempt is reported as ConnectionError and
                // observers are told the new settings are deleted. With previous settings,
                // observers are told those are back in force, and no ConnectionError event is
                // raised.
                if (connectionSettingBackup is null)
                {
                    ConnectionStateChanged?.Invoke(this,
                        new ConnectionStateChangedEventArgs
                        {
                            State = ConnectionState.ConnectionError,
                            DestinationUuids = toBeConnectedTo,
                            UserInitiated = true
                        }
                    );

                    SignalInternalDataChanged(this, DataOperation.Delete, newSettings);

                    Logger.LogWarning("{Manager} Connection failed.", ManagerTag);
                }
                else
                {
                    SignalInternalDataChanged(this, DataOperation.Update, connectionSettingBackup);

                    Logger.LogWarning("{Manager} Connection failed, fallback on the previous connection.", ManagerTag);
                }    
            }
            else
            {
                ConnectionStateChanged?.Invoke(this,
                    new ConnectionStateChangedEventArgs
                    {
                        State = ConnectionState.Connected,
                        DestinationUuids = toBeConnectedTo,
                        UserInitiated = true
                    }
                );   
            }

            // Disconnects transmitters that are still established but absent from the stored
            // settings, for example A after switching from A to B, or B after a failed switch
            // falls back to A.
            CleanUpEstablishedConnections(userInitiated: true);

            return applyCodeResult;
        }

        /// <summary>
        /// Clears the stored settings and tears down every connection. userInitiated is true, so
        /// the Disconnecting and Disconnected events are marked as user actions.
        /// </summary>
        private OperationOutcome ProcessConnectionSettingsDeleteRequest()
        {
            if (deviceStatusInfos.OperationalModeStatus != OperationalMode.Receiver)
            {
                Logger.LogInformation("{Manager} Connection settings can't be configured on a Transmitter device.", ManagerTag);
                return OperationOutcome.ConnectionFailureAsNotReceiver;
            }

            // Do not return if no connection settings are present to ensure that the connection proxy removes all connections.
            if (!establishedConnectionStateByUuids.Any() && BaseObject.ConnectionSettings is null)
            {
                return OperationOutcome.NoChange;
            }

            if (BaseObject.ConnectionSettings is not null)
            {
                // The backup lets observers receive the removed settings in the Delete
                // notification.
                var connectionSettingsBackup = BaseObject.ConnectionSettings;
                BaseObject = BaseObject with { ConnectionSettings = null };
                persistedSettings.Value = BaseObject;

                SignalInternalDataChanged(this, DataOperation.Delete, connectionSettingsBackup);

                Logger.LogInformation("{Manager} Disconnected from {ConnectionId}.", ManagerTag, connectionSettingsBackup.GenerateId());
            }

            // With the settings now null, this takes the branch that stops every output holding a
            // token and disconnects every established transmitter.
            CleanUpEstablishedConnections(userInitiated: true);
            return OperationOutcome.Success;
        }

        /// <summary>
        /// Brings the device to the state the settings describe. It validates them, drops unicast
        /// transmitters no longer listed, connects new ones, checks key ids and codec, connects
        /// USB, then video and audio, and stores the settings. It returns the first relevant
        /// failure; otherwise FailedToConnectToStream if a stream failed, NoChange if no stream was
        /// newly connected, and Success otherwise. ConformToConnectionSettings also calls it every
        /// 5 s with the stored settings.
        /// </summary>
        private OperationOutcome ApplyConnection(ConnectionSettings connectionSettings)
        {
            var isValid = connectionSettings.IsValid();
            if (isValid.IsFailure())
            {
                Logger.LogWarning("{Manager} Connection settings validation failed with error {OperationOutcome}.",
                    ManagerTag, isValid);
                return isValid;
            }

            var newTransmitterUuidsToConnectTo = connectionSettings.GetTransmitterRessourceToConnect();

            // Only transmitters that granted a unicast video or audio stream are removed here;
            // others wait for CleanUpEstablishedConnections. Example: established {A, B} with new
            // settings {B} gives [A] if A expects a unicast stream.
            var tobeRemovedUuids = establishedConnectionStateByUuids
                .Where(static kp => kp.Value.ExpectUnicastVideoStream || kp.Value.ExpectUnicastAudioStream)
                .Select(static kp => kp.Key)
                .Except(newTransmitterUuidsToConnectTo.Keys)
                .ToList();

            // Disconnect streams to existing connection.
            if (tobeRemovedUuids.Any())
            {
                // Primary video and audio are stopped in convertIP before the removed transmitters
                // are asked to disconnect.
                convertIP.SetStreamState(ConvertIP.Types.StreamType.Video, CardinalIndex.Primary, false);
                convertIP.SetStreamState(ConvertIP.Types.StreamType.Audio, CardinalIndex.Primary, false);
                DisconnectTransmitters(tobeRemovedUuids);
            }

            // Yields one outcome per requested UUID: OperationNotAllowed, ObjectDoesNotExist, the
            // failure from establishing, Success, or PreviouslyDone for transmitters already
            // established. The aggregated outcome is discarded here.
            var (connectionToTransmitterAttemptResultCodes, _) = ConnectToTransmitters(newTransmitterUuidsToConnectTo.Keys);

            // When no transmitter succeeded, one outcome is chosen by precedence: any
            // Error-flagged code first, then ResourceExhausted, ParameterValueInvalid,
            // OperationNotAllowed, ObjectDoesNotExist, and otherwise the first entry. Example: {A:
            // OperationNotAllowed, B: ResourceExhausted} returns ResourceExhausted.
            if (!connectionToTransmitterAttemptResultCodes.Any(static kp => kp.Value.IsSuccess()))
            {
                if (connectionToTransmitterAttemptResultCodes.Any(static kp => kp.Value.HasFlag(OperationOutcome.Error)))
                {
                    return connectionToTransmitterAttemptResultCodes
                        .Where(static e => e.Value.HasFlag(OperationOutcome.Error))
                        .Select(static e => e.Value)
                        .First();
                }
                if (connectionToTransmitterAttemptResultCodes.Any(static kp => kp.Value == OperationOutcome.ResourceExhausted))
                {
                    return OperationOutcome.ResourceExhausted;
                }
                if (connectionToTransmitterAttemptResultCodes.Any(static kp => kp.Value == OperationOutcome.ParameterValueInvalid))
                {
                    return OperationOutcome.ParameterValueInvalid;
                }
                if (connectionToTransmitterAttemptResultCodes.Any(static kp => kp.Value == OperationOutcome.OperationNotAllowed))
                {
                    return OperationOutcome.OperationNotAllowed;
                }
                if (connectionToTransmitterAttemptResultCodes.Any(static kp => kp.Value == OperationOutcome.ObjectDoesNotExist))
                {
                    return OperationOutcome.ObjectDoesNotExist;
                }
                return connectionToTransmitterAttemptResultCodes.First().Value;
            }

            // Key ids of the pre-shared keys the encryption manager currently uses. Each active
            // stream's privacy key id must be among them.
            var encryptionKeysIds = encryptionManager.EffectivePskIds;

            // The codec the receiver decodes follows the JPEG XS mode flag. A stream that reports
            // a different, known codec fails validation.
            var expectedVideoCodec = statusProvider.IsJpegXsMode ? VideoCodec.JpegXS : VideoCodec.ProAV;
            var failedArgumentValidationDevices = new Dictionary<string, OperationOutcome>();

            // Only transmitters with an established state are validated. A break leaves the whole
            // loop at the first failure, so at most one transmitter is recorded in
            // failedArgumentValidationDevices.
            foreach (var txUuid in newTransmitterUuidsToConnectTo.Keys)
            {
                if (!establishedConnectionStateByUuids.TryGetValue(txUuid, out var state))
                {
                    continue;
                }

                #region Key validation
                {
                    var streamDetails = state.VideoStreamDetails;
                    // Key ids are checked only for streams with a valid source address. A key id
                    // of 0 with privacy active is logged and accepted.
                    if (streamDetails.IsSourceIPAddressValid())
                    {
                        if (!streamDetails.PrivacyData.IsActive)
                        {
                            // Privacy disabled: no key id to validate.
                        }
                        else if (streamDetails.PrivacyData.KeyId == 0)
                        {
                            Logger.LogWarning("{Manager} Incoherent video stream privacy data, skipping key id {KeyId} validation of {TransmitterUuid}.",
                                ManagerTag, streamDetails.PrivacyData.KeyId, txUuid);
                        }
                        else if (!encryptionKeysIds.Contains(streamDetails.PrivacyData.KeyId))
                        {
                            Logger.LogError("{Manager} Failed to get the key id {KeyId} for the video stream of {TransmitterUuid}.",
                                ManagerTag, streamDetails.PrivacyData.KeyId, txUuid);
                            failedArgumentValidationDevices[txUuid] = OperationOutcome.VideoEncryptionKeyNotFound;
                            break;
                        }
                    }
                    else
                    {
                        Logger.LogWarning("{Manager} Invalid video stream address, skipping key id validation of {TransmitterUuid}.",
                            ManagerTag, txUuid);
                    }
                    
                    // An Unknown codec is accepted. On a mismatch, a receiver expecting JPEG XS
                    // records VideoStreamWithUnexpectedJpegXsCodec, and one expecting ProAV
                    // records VideoStreamWithUnexpectedMpegAvcCodec.
                    if (streamDetails.VideoCodec != VideoCodec.Unknown && expectedVideoCodec != streamDetails.VideoCodec)
                    {
                        if (expectedVideoCodec == VideoCodec.JpegXS)
                        {
                            Logger.LogError("{Manager} Device is configured to decode JPEG XS, not the ProAV encoded stream from {TransmitterUuid}.",
                                ManagerTag, txUuid);
                            failedArgumentValidationDevices[txUuid] = OperationOutcome.VideoStreamWithUnexpectedJpegXsCodec;
                            break;
                        }
                        if (expectedVideoCodec == VideoCodec.ProAV)
                        {
                            Logger.LogError("{Manager} Device is configured to decode ProAV, not the JPEG XS encoded stream from {TransmitterUuid}.",
                                ManagerTag, txUuid);
                            failedArgumentValidationDevices[txUuid] = OperationOutcome.VideoStreamWithUnexpectedMpegAvcCodec;
                            break;
                        }
                        Logger.LogInformation("{Manager} Stream codec is unknown.", ManagerTag);
                    }

                    // Only the first audio stream is checked, matching the single audio stream
                    // that EstablishConnectionToTransmitter keeps per connection.
                    if (state.AllAudioStreamDetails.Any())
                    {
                        var audioStreamDetails = state.AllAudioStreamDetails.FirstOrDefault();
                        if (audioStreamDetails != null)
                        {
                            if (audioStreamDetails.IsSourceIPAddressValid())
                            {
                                if (!audioStreamDetails.PrivacyData.IsActive)
                                {
                                    // Moves on to the next transmitter; nothing else remains to
                                    // check for this one.
                                    continue;
                                }
                                if (audioStreamDetails.PrivacyData.KeyId == 0)
                                {
                                    Logger.LogWarning("{Manager} Incoherent audio stream privacy data, skipping key id {KeyId} validation of {TransmitterUuid}.",
                                        ManagerTag, audioStreamDetails.PrivacyData.KeyId, txUuid);
                                }
                                else if (!encryptionKeysIds.Contains(audioStreamDetails.PrivacyData.KeyId))
                                {
                                    Logger.LogError("{Manager} Failed to get the key id {KeyId} for the audio stream of {TransmitterUuid}.",
                                        ManagerTag, audioStreamDetails.PrivacyData.KeyId, txUuid);
                                    failedArgumentValidationDevices[txUuid] = OperationOutcome.AudioEncryptionKeyNotFound;
                                    break;
                                }
                            }
                            else 
                            {
                                Logger.LogWarning("{Manager} Invalid audio stream address, skipping key id validation of {TransmitterUuid}.",
                                    ManagerTag, txUuid);
                            }
                        }
                    }
                }
                #endregion
            }

            // Transmitters that failed the key or codec checks are disconnected, and the first
            // recorded outcome is returned before any stream or USB output is touched.
            if (failedArgumentValidationDevices.Any())
            {
                DisconnectTransmitters(failedArgumentValidationDevices.Keys);
                return failedArgumentValidationDevices.First().Value;
            }
            
            // Gates the USB step below. It becomes false when USB already belongs to a transmitter
            // that is still listed with a video stream, which leaves the USB link as it is.
            var anyOperationSucceeded = true;

            if (usbConnectionToken is not null)
            {
                // Finds the UUID whose established tokens match the USB token pair; Key is null
                // when none matches.
                var currentOnUsb = establishedConnectionStateByUuids
                    .FirstOrDefault(p => p.Value.ConnectionToken == usbConnectionToken.Value.ConnectionToken &&
                                         p.Value.KeepAliveToken == usbConnectionToken.Value.KeepAliveToken).Key;
                if (currentOnUsb is not null && newTransmitterUuidsToConnectTo.TryGetValue(currentOnUsb, out var streamTypes))
                {
                    if (streamTypes.Contains(StreamType.Video))
                    {
                        anyOperationSucceeded = false;
                    }
                }
            }

            if (anyOperationSucceeded)
            {
                // USB follows the first listed transmitter that provides video. When no listed
                // transmitter provides video, USB is left untouched.
                string? txUuidForUsb = newTransmitterUuidsToConnectTo.FirstOrDefault(p => p.Value.Contains(StreamType.Video)).Key;
                if (txUuidForUsb != null)
                {
                    var oldConnectionStatus = connectionStatus;
                    // USB is connected only when the transmitter's grant allowed it. Otherwise the
                    // USB manager is disconnected, the USB stream is marked NotConnected and
                    // IsActive is set to true.
                    if (establishedConnectionStateByUuids.TryGetValue(txUuidForUsb, out var txState) && txState.IsUsbAllowed)
                    {
                        Logger.LogInformation("{Manager} Connecting USB to {UUID}.", ManagerTag, txUuidForUsb);
                        var usbConnectResult = usbReceiverManager.ConnectTx(txUuidForUsb);
                        // A USB failure ends ApplyConnection with FailedToConnectToTransmitter
                        // before video and audio run, and the settings are not stored.
                        if (usbConnectResult.IsFailure())
                        {
                            usbReceiverManager.DisconnectTx();
                            Logger.LogWarning("Failed to connect USB to transmitter {TransmitterUuid}", txUuidForUsb);
                            var usbAllStreamsConnectionStatus = UpdateStreamStatus(StreamType.Usb, CardinalIndex.Primary, StreamConnectionStatus.ConnectionFailed);
                            connectionStatus = connectionStatus with
                            {
                                IsActive = false,
                                AllStreamConnectionStatus = usbAllStreamsConnectionStatus
                            };
                            ConnectionStatusChanged?.Invoke(this, connectionStatus);
                            SignalInternalDataChanged(this, DataOperation.Update, connectionStatus, oldConnectionStatus);
                            return OperationOutcome.FailedToConnectToTransmitter;
                        }

                        Logger.LogInformation("Successfully connected USB to transmitter {TransmitterUuid}", txUuidForUsb);
                        var usbAllStreamsConnectionStatus2 = UpdateStreamStatus(StreamType.Usb, CardinalIndex.Primary, StreamConnectionStatus.Connected);
                        connectionStatus = connectionStatus with
                        {
                            IsActive = true,
                            AllStreamConnectionStatus = usbAllStreamsConnectionStatus2
                        };
                        ConnectionStatusChanged?.Invoke(this, connectionStatus);
                        SignalInternalDataChanged(this, DataOperation.Update, connectionStatus, oldConnectionStatus);

                        // Recording the tokens lets a later pass skip the USB step, and tells
                        // CleanUpConnection which transmitter owns USB.
                        usbConnectionToken = (txState.ConnectionToken, txState.KeepAliveToken);
                    }
                    else
                    {
                        usbReceiverManager.DisconnectTx();
                        Logger.LogWarning("USB connection not allowed to transmitter {TransmitterUuid}", txUuidForUsb);
                        var usbAllStreamsConnectionStatus = UpdateStreamStatus(StreamType.Usb, CardinalIndex.Primary, StreamConnectionStatus.NotConnected);
                        connectionStatus = connectionStatus with
                        {
                            IsActive = true,
                            AllStreamConnectionStatus = usbAllStreamsConnectionStatus
                        };
                        ConnectionStatusChanged?.Invoke(this, connectionStatus);
                        SignalInternalDataChanged(this, DataOperation.Update, connectionStatus, oldConnectionStatus);
                    }
                }
            }

            // hasAnErrorHappened collects video and audio failures. hasAnyVideoStreamBeenConnected
            // is also set by a successful audio connection, and it drives IsActive, the
            // device-list refresh and the NoChange result.
            bool hasAnErrorHappened = false;
            var hasAnyVideoStreamBeenConnected = false;

            var videoStreamsToConnect = connectionSettings.GetTransmitterVideoStreamsToConnect();
            foreach (var (streamId, settings) in videoStreamsToConnect)
            {
                if (!establishedConnectionStateByUuids.TryGetValue(streamId.Uuid, out var state))
                {
                    continue;
                }

                var videoStreamDetails = state.VideoStreamDetails;

                // A stream from the transmitter already feeding video is skipped, and a match on
                // either token is enough. On periodic passes this keeps a connected video stream
                // from being reconnected every 5 s.
                if (videoStreamConnectionToken is not null 
                    && (videoStreamConnectionToken.Value.ConnectionToken == state.ConnectionToken
                        || videoStreamConnectionToken.Value.KeepAliveToken == state.KeepAliveToken))
                {
                    continue;
                }

                Logger.LogDebug("{Manager} Video stream details to connect {VideoStreamDetails}",
                    ManagerTag, videoStreamDetails);

                // The stream details are mapped to the convertIP type before connecting; true
                // means convertIP accepted the stream.
                var result = convertIP.ConnectVideoStreamToSender(mapper.Map<ConvertIP.Types.VideoStreamDetails>(videoStreamDetails));
                var oldConnectionStatus = connectionStatus;
                if (result)
                {
                    // Video entries from other transmitters later in the loop are still attempted,
                    // and each success overwrites this token.
                    videoStreamConnectionToken = new ValueTuple<string, string>(state.ConnectionToken, state.KeepAliveToken);
                    Logger.LogInformation("{Manager} Connection to video stream was successful", ManagerTag);

                    var videoAllStreamsConnectionStatus = UpdateStreamStatus(StreamType.Video, CardinalIndex.Primary, StreamConnectionStatus.Connected);
                    hasAnyVideoStreamBeenConnected = true;
                    
                    connectionStatus = connectionStatus with
                    {
                        IsActive = hasAnyVideoStreamBeenConnected,
                        AllStreamConnectionStatus = videoAllStreamsConnectionStatus
                    };
                    ConnectionStatusChanged?.Invoke(this, connectionStatus);
                    SignalInternalDataChanged(this, DataOperation.Update, connectionStatus, oldConnectionStatus);
                    continue;
                }

                Logger.LogWarning("{Manager} Failed to apply video stream settings to connect to {StreamingDeviceId}.",
                    ManagerTag, streamId.Uuid);

                var errorConnectionStatus = UpdateStreamStatus(StreamType.Video, CardinalIndex.Primary, StreamConnectionStatus.ConnectionFailed);
                hasAnErrorHappened = true;
                connectionStatus = connectionStatus with
                {
                    IsActive = hasAnyVideoStreamBeenConnected,
                    AllStreamConnectionStatus = errorConnectionStatus
                };
                ConnectionStatusChanged?.Invoke(this, connectionStatus);
                SignalInternalDataChanged(this, DataOperation.Update, connectionStatus, oldConnectionStatus);
            }

            // With a single listed transmitter, a video failure stops before audio, disconnects
            // USB and returns SetSourceSystemInternalError. With several transmitters, processing
            // continues.
            if (hasAnErrorHappened && newTransmitterUuidsToConnectTo.Count == 1)
            {
                usbReceiverManager.DisconnectTx();
                return OperationOutcome.SetSourceSystemInternalError;
            }

            var audioStreamsToConnect = connectionSettings.GetTransmitterAudioStreamsToConnect();
            foreach (var (streamId, settings) in audioStreamsToConnect)
            {
                if (!establishedConnectionStateByUuids.TryGetValue(streamId.Uuid, out var state))
                {
                    continue;
                }

                // Same skip as for video: audio already fed by this transmitter's tokens is left
                // as it is.
                if (audioStreamConnectionToken is not null
                    && (audioStreamConnectionToken.Value.ConnectionToken == state.ConnectionToken
                        || audioStreamConnectionToken.Value.KeepAliveToken == state.KeepAliveToken))
                {
                    continue;
                }

                List<StreamConnectionBase> connectionStatusesAllStreams;
                var oldConnectionStatus = connectionStatus;
                // A transmitter that granted no audio stream has primary audio marked Unused.
                if (state.AllAudioStreamDetails.Any())
                {
                    var audioStreamDetails = state.AllAudioStreamDetails.FirstOrDefault();
                    if (audioStreamDetails != null)
                    {
                        Logger.LogDebug("{Manager} Audio stream details to connect {AudioStreamDetails}",
                            ManagerTag, audioStreamDetails);

                        var resultAudio = convertIP.ConnectAudioStreamToSender(mapper.Map<ConvertIP.Types.AudioStreamDetails>(audioStreamDetails));
                        if (resultAudio)
                        {
                            audioStreamConnectionToken = new ValueTuple<string, string>(state.ConnectionToken, state.KeepAliveToken);
                            Logger.LogInformation("{Manager} Connection to audio stream was successful", ManagerTag);

                            connectionStatusesAllStreams = UpdateStreamStatus(StreamType.Audio, CardinalIndex.Primary, StreamConnectionStatus.Connected);
                            // Audio success also sets this flag, so an audio-only connection
                            // yields Success and marks the status active.
                            hasAnyVideoStreamBeenConnected = true;
                        }
                        else
                        {
                            connectionStatusesAllStreams = UpdateStreamStatus(StreamType.Audio, CardinalIndex.Primary, StreamConnectionStatus.ConnectionFailed);

                            Logger.LogWarning("{Manager} Failed to apply audio stream settings to connect to {StreamingDeviceId}.",
                                ManagerTag, streamId.Uuid);
                            hasAnErrorHappened = true;
                        }
                    }
                    else
                    {
                        connectionStatusesAllStreams = [];
                    }
                }
                else
                {
                    connectionStatusesAllStreams = UpdateStreamStatus(StreamType.Audio, CardinalIndex.Primary, StreamConnectionStatus.Unused);
                }

                connectionStatus = connectionStatus with
                {
                    IsActive = hasAnyVideoStreamBeenConnected,
                    AllStreamConnectionStatus = connectionStatusesAllStreams
                };
                ConnectionStatusChanged?.Invoke(this, connectionStatus);
                SignalInternalDataChanged(this, DataOperation.Update, connectionStatus, oldConnectionStatus);
            }

            // Settings are stored once USB and video have passed, even if an audio or video stream
            // failed. This is why ProcessConnectionSettingsChange restores its backup on failure.
            if (BaseObject.ConnectionSettings != connectionSettings)
            {
                BaseObject = BaseObject with { ConnectionSettings = connectionSettings };
                persistedSettings.Value = BaseObject;

                SignalInternalDataChanged(this, DataOperation.Update, connectionSettings, null);
                Logger.LogInformation("{Manager} Updated connection to {ConnectionId}.", ManagerTag, connectionSettings.GenerateId());
            }

            // The published device list is refreshed only when this pass newly connected a stream.
            if (hasAnyVideoStreamBeenConnected)
            {
                allConnectedDevices = establishedConnectionStateByUuids.Keys.Select(static x => new ConnectedDevice { Uuid = x }).ToList();
                SignalInternalDataChanged(this, DataOperation.Update, allConnectedDevices);
            }

            // A failure takes precedence over success: a failed stream returns
            // FailedToConnectToStream even when another stream connected.
            if (hasAnErrorHappened)
            {
                return OperationOutcome.FailedToConnectToStream;
            }

            // On periodic passes where every stream is already connected, both loops skip every
            // entry, so the result is NoChange.
            if (!hasAnyVideoStreamBeenConnected)
            {
                return OperationOutcome.NoChange;
            }

            return OperationOutcome.Success;
        }

        /// <summary>
        /// Disconnects established transmitters that the stored settings do not name. With no
        /// stored settings, it tears down every connection and clears every stream token.
        /// </summary>
        private void CleanUpEstablishedConnections(bool userInitiated = false)
        {
            if (BaseObject.ConnectionSettings != null)
            {
                var newTransmitterUuidsToConnectTo = BaseObject.ConnectionSettings.GetTransmitterRessourceToConnect().Keys.ToHashSet() ?? [];
                // The keys are copied first because CleanUpConnection removes entries from the
                // dictionary while this loop runs.
                var establishedConnectionStateKeys = establishedConnectionStateByUuids.Keys.ToList();

                foreach (var uuid in establishedConnectionStateKeys)
                {
                    if (!newTransmitterUuidsToConnectTo.Contains(uuid))
                    {
                        if (establishedConnectionStateByUuids.TryGetValue(uuid, out var connectionState))
                        {
                            CleanUpConnection(connectionState.ConnectionToken, connectionState.KeepAliveToken, userInitiated);
                        }
                    }
                }
            }
            else
            {
                CleanUpConnection(userInitiated: userInitiated);
            }
        }

        /// <summary>
        /// Stops the outputs owned by the targeted token pair, disconnects the matching
        /// transmitters, and raises Disconnecting and Disconnected when outputs in use are cleared
        /// globally. A blank token targets everything. A pair that matches no established state
        /// only removes that keep-alive. Always returns Success, which the keep-alive clean-up
        /// entry reports.
        /// </summary>
        private OperationOutcome CleanUpConnection(string? targetedConnectionToken = null, string? targetedKeepAliveToken = null, bool userInitiated = false)
        {
            bool currentAudioStreamIsConcerned = false;
            bool currentVideoStreamIsConcerned = false;
            bool currentUsbIsConcerned = false;
            List<string> targetedUuids;
            bool anyConnectionChangeMightHaveHappened = false;

            // If either token is blank, the clean-up is global: every output holding a token and
            // every established transmitter.
            if (string.IsNullOrWhiteSpace(targetedConnectionToken) || string.IsNullOrWhiteSpace(targetedKeepAliveToken))
            {
                // Any connection.
                currentVideoStreamIsConcerned = videoStreamConnectionToken is not null;
                currentAudioStreamIsConcerned = audioStreamConnectionToken is not null;
                currentUsbIsConcerned = usbConnectionToken is not null;
                targetedUuids = establishedConnectionStateByUuids.Keys.ToList();
                anyConnectionChangeMightHaveHappened = currentVideoStreamIsConcerned || currentAudioStreamIsConcerned || currentUsbIsConcerned;
            }
            else
            {
                // Targeted connection.
                targetedUuids = establishedConnectionStateByUuids
                        .Where(p => p.Value.ConnectionToken == targetedConnectionToken &&
                                    p.Value.KeepAliveToken == targetedKeepAliveToken)
                        .Select(p => p.Key)
                        .ToList();

                // Determine if we are concerned by the targeted connection.
                if (establishedConnectionStateByUuids.Keys.Count - targetedUuids.Count > 0)
                {
                   // Reached when at least one established transmitter is not targeted. Only
                   // outputs whose stored pair equals the target are stopped. Example: established
                   // {A, B}, target A's tokens, video owned by A and audio by B stops video only.
                   currentUsbIsConcerned = usbConnectionToken?.ConnectionToken == targetedConnectionToken
                                           && usbConnectionToken?.KeepAliveToken == targetedKeepAliveToken;
                   currentVideoStreamIsConcerned = videoStreamConnectionToken?.ConnectionToken == targetedConnectionToken
                                                   && videoStreamConnectionToken?.KeepAliveToken == targetedKeepAliveToken;
                   currentAudioStreamIsConcerned = audioStreamConnectionToken?.ConnectionToken == targetedConnectionToken
                                                   && audioStreamConnectionToken?.KeepAliveToken == targetedKeepAliveToken;
                }
                else
                {
                    // No more transmitters exist, so the provided args do not matter.
                    currentVideoStreamIsConcerned = videoStreamConnectionToken is not null;
                    // Every established transmitter is targeted, or none exists, so every output
                    // holding a token is stopped, as in the global case.
                    currentAudioStreamIsConcerned = audioStreamConnectionToken is not null;
                    currentUsbIsConcerned = usbConnectionToken is not null;
                    anyConnectionChangeMightHaveHappened = currentVideoStreamIsConcerned || currentAudioStreamIsConcerned || currentUsbIsConcerned;
                }
            }

            // Events are raised only in the global or all-targeted branches, and only when some
            // output held a token.
            if (anyConnectionChangeMightHaveHappened)
            {
                ConnectionStateChanged?.Invoke(this,
                    new ConnectionStateChangedEventArgs
                    {
                        State = ConnectionState.Disconnecting,
                        UserInitiated = userInitiated
                    }
                );
            }

            // IsActive follows the last output stopped: true if its disconnection failed, false if
            // it succeeded. The token is cleared in both cases.
            if (currentVideoStreamIsConcerned)
            {
                var isDisconnected = convertIP.SetStreamState(ConvertIP.Types.StreamType.Video, CardinalIndex.Primary, false);
                var oldConnectionStatus = connectionStatus;
                List<StreamConnectionBase> encryptedStreamConnectionStatus;
                if (isDisconnected)
                {
                    Logger.LogInformation("{Manager} Successfully disconnected video stream from device.", ManagerTag);
                    encryptedStreamConnectionStatus = UpdateStreamStatus(StreamType.Video, CardinalIndex.Primary, StreamConnectionStatus.NotConnected);
                }
                else
                {
                    Logger.LogWarning("{Manager} Failed to disconnect video stream from device.", ManagerTag);
                    encryptedStreamConnectionStatus = UpdateStreamStatus(StreamType.Video, CardinalIndex.Primary, StreamConnectionStatus.DisconnectionFailed);
                }

                connectionStatus = connectionStatus with
                {
                    IsActive = !isDisconnected,
                    AllStreamConnectionStatus = encryptedStreamConnectionStatus
                };
                ConnectionStatusChanged?.Invoke(this, connectionStatus);
                SignalInternalDataChanged(this, DataOperation.Update, connectionStatus, oldConnectionStatus);
                videoStreamConnectionToken = null;
            }

            if (currentAudioStreamIsConcerned)
            {
                var isDisconnected = convertIP.SetStreamState(ConvertIP.Types.StreamType.Audio, CardinalIndex.Primary, false);
                var oldConnectionStatus = connectionStatus;
                List<StreamConnectionBase> audioAllStreamConnectionStatuses;
                if (isDisconnected)
                {
                    Logger.LogInformation("{Manager} Successfully disconnected audio stream from device.", ManagerTag);
                    audioAllStreamConnectionStatuses = UpdateStreamStatus(StreamType.Audio, CardinalIndex.Primary, StreamConnectionStatus.NotConnected);
                }
                else
                {
                    Logger.LogWarning("{Manager} Failed to disconnect audio stream from device.", ManagerTag);
                    audioAllStreamConnectionStatuses = UpdateStreamStatus(StreamType.Audio, CardinalIndex.Primary, StreamConnectionStatus.DisconnectionFailed);
                }
                connectionStatus = connectionStatus with
                {
                    IsActive = !isDisconnected,
                    AllStreamConnectionStatus = audioAllStreamConnectionStatuses
                };
                ConnectionStatusChanged?.Invoke(this, connectionStatus);
                SignalInternalDataChanged(this, DataOperation.Update, connectionStatus, oldConnectionStatus);

                audioStreamConnectionToken = null;
            }

            // USB is disconnected through the USB manager, not through convertIP.
            if (currentUsbIsConcerned)
            {
                var oldConnectionStatus = connectionStatus;
                var isDisconnected = false;
                Logger.LogTrace("{Manager} Disconnecting USB.",ManagerTag);
                List<StreamConnectionBase> usbAllStreamConnectionStatuses;
                if (usbReceiverManager.DisconnectTx().IsFailure())
                {
                    Logger.LogWarning("Failed to disconnect USB from device");
                    usbAllStreamConnectionStatuses = UpdateStreamStatus(StreamType.Usb, CardinalIndex.Primary, StreamConnectionStatus.DisconnectionFailed);
                }
                else
                {
                    Logger.LogInformation("Successfully disconnected USB from device");
                    usbAllStreamConnectionStatuses = UpdateStreamStatus(StreamType.Usb, CardinalIndex.Primary, StreamConnectionStatus.NotConnected);
                    isDisconnected = true;
                }

                connectionStatus = connectionStatus with
                {
                    IsActive = !isDisconnected,
                    AllStreamConnectionStatus = usbAllStreamConnectionStatuses
                };
                ConnectionStatusChanged?.Invoke(this, connectionStatus);
                SignalInternalDataChanged(this, DataOperation.Update, connectionStatus, oldConnectionStatus);

                usbConnectionToken = null;
            }

            // NOTE: rxKeepAliveProcessor has its own mechanism to deal with non existing token values like not providing a full valid pair of tokens.
            if (targetedUuids.Any())
            {
                // Releases ports and keep-alives of the targeted transmitters. Every UUID here
                // comes from the dictionary's keys, as DisconnectTransmitters requires.
                DisconnectTransmitters(targetedUuids);
            }
            else if (!string.IsNullOrWhiteSpace(targetedConnectionToken) && !string.IsNullOrWhiteSpace(targetedKeepAliveToken))
            {
                // NOTE: This path treats the case where the transmitter has been disestablished but the receiver was not aware of it.
                // The periodic processing or another connection action will put the state machine of the keep alive process back to a normal state if possible.
                rxKeepAliveProcessor.RemoveKeepAlive(targetedConnectionToken, targetedKeepAliveToken);
            }

            if (anyConnectionChangeMightHaveHappened)
            {
                ConnectionStateChanged?.Invoke(this,
                    new ConnectionStateChangedEventArgs
                    {
                        State = ConnectionState.Disconnected,
                        UserInitiated = userInitiated
                    }
                );
            }

            return OperationOutcome.Success;
        }

        /// <summary>
        /// Establishes a connection with each UUID that is allowed and known to the source store,
        /// sharing one USB encryption key across all new connections. Returns per-UUID outcomes
        /// plus an aggregate that becomes ParameterValueInvalid when the USB key could not be
        /// obtained.
        /// </summary>
        private (Dictionary<string, OperationOutcome>, OperationOutcome) ConnectToTransmitters(IEnumerable<string> uuids)
        {
            var aggregatedResult = OperationOutcome.Success;
            Dictionary<string, OperationOutcome> resultCodeByUuids = new();

            Dictionary<string, Device> deviceInfosByUuids = new();
            foreach (var txUuid in uuids)
            {
                // Authorization is checked first, so a UUID that is both disallowed and unknown
                // reports OperationNotAllowed rather than ObjectDoesNotExist.
                if (!IsSourceAllowed(txUuid))
                {
                    Logger.LogError("{Manager} Device {DeviceId} is not allowed to be connected to.", ManagerTag, txUuid);
                    resultCodeByUuids[txUuid] = OperationOutcome.OperationNotAllowed;
                    continue;
                }

                if (!sourceInfos.TryGetSource(txUuid, out var source))
                {
                    Logger.LogError("{Manager} Unable to find the device {DeviceId} in the data store.", ManagerTag, txUuid);
                    resultCodeByUuids[txUuid] = OperationOutcome.ObjectDoesNotExist;
                    continue;
                }

                if (!source.HasValue)
                {
                    Logger.LogError("{Manager} Unable the device {DeviceId} is null.", ManagerTag, txUuid);
                    resultCodeByUuids[txUuid] = OperationOutcome.ObjectDoesNotExist;
                    continue;
                }

                deviceInfosByUuids[txUuid] = source.Value;
            }

            UsbEncryptionData? encryptionKey = null;
            foreach (var kp in deviceInfosByUuids)
            {
                // Only transmitters without an established state are contacted. The others report
                // PreviouslyDone, which keeps periodic passes from requesting new grants.
                if (!establishedConnectionStateByUuids.TryGetValue(kp.Value.Uuid, out var connectionState) || connectionState == null)
                {
                    // The USB key is fetched lazily, at most once per call, and only when a new
                    // connection is attempted.
                    if (encryptionKey is null)
                    {
                        var resultCode = usbReceiverManager.GetEncryptionKey(out encryptionKey);
                        if (resultCode.IsFailure())
                        {
                            Logger.LogCritical("Failed to get the USB encryption key.");
                            aggregatedResult = OperationOutcome.ParameterValueInvalid;
                        }
                        // A null key is replaced by an empty one so the request can still be
                        // built. In that case the aggregate ends up ParameterValueInvalid either
                        // way.
                        if (encryptionKey == null)
                        {
                            // Prevents failure of connection & disconnection.
                            encryptionKey = new UsbEncryptionData()
                            {
                                KeyGen = [],
                                InitializationVector = 0,
                                KeyVersion = 0,
                                PskId = 0
                            };
                            if (aggregatedResult.IsSuccess())
                            {
                                Logger.LogCritical("Null USB encryption key on successful call.");
                                aggregatedResult = OperationOutcome.ParameterValueInvalid;
                            }
                        }
                    }

                    // Picks the first stored address without a colon. It is null when every stored
                    // address contains one, and EstablishConnectionToTransmitter then rejects it
                    // as ParameterValueInvalid.
                    var storedIp = kp.Value.IPAddressesAndLastPresenceStatus.FirstOrDefault(i => !i.Key.Contains(':')).Key;
                    var (operationOutcome, establishedState) = 
                        EstablishConnectionToTransmitter(kp.Value.Uuid, storedIp, kp.Value.Hostname, encryptionKey);
                    connectionState = establishedState;
                    if (operationOutcome.IsFailure() || connectionState == null)
                    {
                        resultCodeByUuids[kp.Value.Uuid] = operationOutcome;
                        continue;
                    }

                    // The state is registered before the keep-alive is added, so a later
                    // ConnectionLostHandler clean-up can find this transmitter by its tokens.
                    establishedConnectionStateByUuids[kp.Value.Uuid] = connectionState;

                    var deviceConnectionInfo = new DeviceConnectionInfo() { Uuid = kp.Value.Uuid, IsConnected = true };
                    // Copy-on-write: a new dictionary is built and wrapped, so existing readers
                    // keep the old snapshot.
                    var deviceConnectionInfoDic = deviceConnectionInfos.ToDictionary();
                    deviceConnectionInfoDic[kp.Value.Uuid] = deviceConnectionInfo;
                    deviceConnectionInfos = new ReadOnlyDictionary<string, DeviceConnectionInfo>(deviceConnectionInfoDic);
                    SignalInternalDataChanged(this, DataOperation.Update, deviceConnectionInfo);

                    // The keep-alive runs at the grant's heartbeat interval. On loss,
                    // ConnectionLostHandler queues a clean-up for this token pair.
                    rxKeepAliveProcessor.AddKeepAlive(connectionState.ConnectionToken, connectionState.KeepAliveToken, connectionState.EstablishedTransmitterAddress, connectionState.EstablishedTransmitterHostname, connectionState.KeepAliveInterval, ConnectionLostHandler);
                    resultCodeByUuids[kp.Value.Uuid] = OperationOutcome.Success;
                }
                else
                {
                    resultCodeByUuids[kp.Value.Uuid] = OperationOutcome.PreviouslyDone;
                }
            }

            return (resultCodeByUuids, aggregatedResult);
        }

        /// <summary>
        /// For each UUID it removes the keep-alive, asks the transmitter to disconnect, releases
        /// ports, drops the state, republishes the device list and publishes the connection info as
        /// disconnected. Every UUID must be in establishedConnectionStateByUuids, because the
        /// indexer throws KeyNotFoundException otherwise.
        /// </summary>
        private void DisconnectTransmitters(IEnumerable<string> uuids)
        {
            foreach (var uuid in uuids)
            {
                var connectionState = establishedConnectionStateByUuids[uuid];
                rxKeepAliveProcessor.RemoveKeepAlive(connectionState.ConnectionToken, connectionState.KeepAliveToken);
                // The outcome of the HTTP disconnect is not checked; the state is removed either
                // way.
                DisestablishTxConnection(uuid, connectionState);
                establishedConnectionStateByUuids.Remove(uuid);

                allConnectedDevices = establishedConnectionStateByUuids.Keys.Select(static x => new ConnectedDevice { Uuid = x }).ToList();
                SignalInternalDataChanged(this, DataOperation.Update, allConnectedDevices);
                Logger.LogInformation("Removed connection state of {UUID}", uuid);

                if (deviceConnectionInfos.TryGetValue(uuid, out var existingInfo))
                {
                    // Observers receive a copy with IsConnected set to false. The entry is then
                    // removed from the snapshot rather than kept as disconnected.
                    existingInfo = existingInfo with { IsConnected = false };
                    SignalInternalDataChanged(this, DataOperation.Update, existingInfo);

                    var deviceConnectionInfosDic = deviceConnectionInfos.ToDictionary();
                    deviceConnectionInfosDic.Remove(uuid);
                    deviceConnectionInfos = new ReadOnlyDictionary<string, DeviceConnectionInfo>(deviceConnectionInfosDic);
                }
            }
        }

        #region Transmitter connection

        /// <summary>
        /// Reserves four receiver ports and sends the transmitter's private API a request carrying
        /// the local streaming and USB addresses and the USB key, then turns the grant into an
        /// EstablishedConnectionState. It returns a null state with a failure outcome on bad input,
        /// an unsupported USB address, port exhaustion or a failed request. Ports the grant does
        /// not need, or that a failed request reserved, are released.
        /// </summary>
        private (OperationOutcome, EstablishedConnectionState?) EstablishConnectionToTransmitter(string transmitterUuid, string transmitterIpAddress, string transmitterHostname, UsbEncryptionData encryptionData)
        {
            if (string.IsNullOrWhiteSpace(transmitterUuid) || string.IsNullOrWhiteSpace(transmitterIpAddress) || encryptionData == null)
            {
                Logger.LogError("{Manager} Unable to establish connection to transmitter {TransmitterUuid}, invalid parameters.", ManagerTag, transmitterUuid);
                return (OperationOutcome.ParameterValueInvalid, null);
            }

            // Missing streaming addresses are only logged; only a missing or rejected USB address
            // ends the attempt.
            DetermineAddressToReceiveStreaming(out var localStreamIpAddress, out var localStreamRedundancyIpAddress);
            var localUsbIpAddress = DetermineAddressToReceiveUsb();

            if (string.IsNullOrWhiteSpace(localStreamIpAddress))
            {
                Logger.LogWarning("{Manager} Unable to get the IP address of one media network interface.", ManagerTag);
            }
            if (string.IsNullOrWhiteSpace(localStreamRedundancyIpAddress))
            {
                Logger.LogInformation("{Manager} Unable to get the redundancy IP address of one media network interface.", ManagerTag);
            }
            // The USB address must be non-blank and must not start with 169.254 or 0.0.
            if (string.IsNullOrWhiteSpace(localUsbIpAddress) || localUsbIpAddress.StartsWith("169.254") || localUsbIpAddress.StartsWith("0.0"))
            {
                Logger.LogWarning("{Manager} The IP address {UsbIP} of the network interface used for USB is not supported.", ManagerTag, localUsbIpAddress);
                return (OperationOutcome.InvalidDestinationAddress, null);
            }

            // Ports are obtained one by one. When one runs out, every port obtained before it is
            // released, so none stays reserved; for example, if the third Obtain throws, both
            // video ports are released.
            int receiverPortForUnicastVideo;
            try
            {
                receiverPortForUnicastVideo = portStore.Obtain();
            }
            catch (ResourceExhaustedException)
            {
                return (OperationOutcome.ResourceExhausted, null);
            }

            int redundancyReceiverPortForUnicastVideo;
            try
            {
                redundancyReceiverPortForUnicastVideo = portStore.Obtain();
            }
            catch (ResourceExhaustedException)
            {
                portStore.Release(receiverPortForUnicastVideo);
                return (OperationOutcome.ResourceExhausted, null);
            }

            int receiverPortForUnicastAudio;
            try
            {
                receiverPortForUnicastAudio = portStore.Obtain();
            }
            catch (ResourceExhaustedException)
            {
                portStore.Release(receiverPortForUnicastVideo);
                portStore.Release(redundancyReceiverPortForUnicastVideo);
                return (OperationOutcome.ResourceExhausted, null);
            }

            int redundancyReceiverPortForUnicastAudio;
            try
            {
                redundancyReceiverPortForUnicastAudio = portStore.Obtain();
            }
            catch (ResourceExhaustedException)
            {
                portStore.Release(receiverPortForUnicastVideo);
                portStore.Release(redundancyReceiverPortForUnicastVideo);
                portStore.Release(receiverPortForUnicastAudio);
                return (OperationOutcome.ResourceExhausted, null);
            }

            // Resolves the hostname for logging only. It is not awaited, so it runs alongside the
            // request and cannot change the outcome.
            LogResolveTransmitterHostnameAsync(transmitterHostname);

            var operationOutcome = OperationOutcome.Success;

            EstablishedConnectionState? establishedConnectionState = null;
            using (var handler = new SocketsHttpHandler())
            {
                handler.SslOptions = new SslClientAuthenticationOptions { RemoteCertificateValidationCallback = (_, _, _, _) => true };
                using (var httpClient = new HttpClient(handler))
                {
                    // Requests time out after 10 s. The timeout surfaces as TaskCanceledException
                    // and is mapped to Timeout below.
                    httpClient.Timeout = TimeSpan.FromSeconds(10);

                    // The request goes to the stored IP address; the hostname serves only for
                    // logging.
                    var client = new Client(httpClient) { BaseUrl = $"https://{transmitterIpAddress}/private"};

                    var settings = new ConnectionRequest
                    {
                        UnicastDestinationAddress = localStreamIpAddress,
                        UnicastRedundancyDestinationAddress = localStreamRedundancyIpAddress,
                        UnicastDestinationVideoPort = receiverPortForUnicastVideo,
                        UnicastDestinationAudioPort = receiverPortForUnicastAudio,
                        UnicastRedundancyDestinationVideoPort = redundancyReceiverPortForUnicastVideo,
                        UnicastRedundancyDestinationAudioPort = redundancyReceiverPortForUnicastAudio,
                        UsbConnectionData = new PrivateService.Clients.UsbConnectionData
                        {
                            ReceiverId = staticInfo.SerialNumber,
                            ReceiverUsbAddress = localUsbIpAddress,
                            EncryptionData = encryptionData.ToClientDTO()
                        },
                    };

                    try
                    {
                        // Blocks the calling consumer thread until the grant arrives or the 10 s
                        // timeout elapses, because ProcessConsumption is synchronous.
                        var connectionGrant = client.RequestConnectionAsync(settings).GetAwaiter().GetResult();
                        // Ports for a stream the transmitter will not send by unicast are returned
                        // at once and set to -1, so the stored state holds no port for that
                        // stream.
                        if (!connectionGrant.ExpectUnicastVideoStream)
                        {
                            portStore.Release(receiverPortForUnicastVideo);
                            portStore.Release(redundancyReceiverPortForUnicastVideo);
                            receiverPortForUnicastVideo = -1;
                            redundancyReceiverPortForUnicastVideo = -1;
                        }
                        if (!connectionGrant.ExpectUnicastAudioStream)
                        {
                            portStore.Release(receiverPortForUnicastAudio);
                            portStore.Release(redundancyReceiverPortForUnicastAudio);
                            receiverPortForUnicastAudio = -1;
                            redundancyReceiverPortForUnicastAudio = -1;
                        }

                        // Enum fields are converted by numeric cast from the client types, so each
                        // pair of enums must keep matching numeric values.
                        var videoStreamDetails = new VideoStreamDetails
                        {
                            SdpUrl = connectionGrant.VideoStreamDetails.SdpUrl,
                            Source = connectionGrant.VideoStreamDetails.Source,
                            Destination = connectionGrant.VideoStreamDetails.Destination,
                            DestinationPort = connectionGrant.VideoStreamDetails.DestinationPort,
                            RedundancySource = connectionGrant.VideoStreamDetails.RedundancySource,
                            RedundancyDestination = connectionGrant.VideoStreamDetails.RedundancyDestination,
                            RedundancyDestinationPort = connectionGrant.VideoStreamDetails.RedundancyDestinationPort,
                            RtpPayloadType = connectionGrant.VideoStreamDetails.RtpPayloadType,
                            IsRedundancyEnabled = connectionGrant.VideoStreamDetails.IsRedundancyEnabled,
                            IsIpmxMode = connectionGrant.VideoStreamDetails.IsIpmxMode,
                            LinkOffset = connectionGrant.VideoStreamDetails.LinkOffset,
                            PrivacyData = mapper.Map<StreamPrivacyData>(connectionGrant.VideoStreamDetails.PrivacyData),
                            Width = connectionGrant.VideoStreamDetails.Width,
                            Height = connectionGrant.VideoStreamDetails.Height,
                            RefreshRateNumerator = connectionGrant.VideoStreamDetails.RefreshRateNumerator,
                            RefreshRateDenominator = connectionGrant.VideoStreamDetails.RefreshRateDenominator,
                            PixelFormat = (PixelFormat)connectionGrant.VideoStreamDetails.PixelFormat,
                            ColorSpace = (ColorSpace)connectionGrant.VideoStreamDetails.ColorSpace,
                            ColorTcs = (ColorTcs)connectionGrant.VideoStreamDetails.ColorTcs,
                            VideoCodec = (VideoCodec)connectionGrant.VideoStreamDetails.VideoCodec
                        };

                        var audioStreamDetails = new List<AudioStreamDetails>();
                        // Only the first granted audio stream is kept. Missing fields fall back to
                        // empty strings, zeros, false and the L16 format.
                        if (connectionGrant.AllAudioStreamDetails.Any())
                        {
                            // NOTE: only the first audio stream is supported currently.
                            var connectionGrantAudioStreamDetails = connectionGrant.AllAudioStreamDetails.FirstOrDefault();
                            var audioDetails = new AudioStreamDetails
                            {
                                SdpUrl = connectionGrantAudioStreamDetails?.SdpUrl ?? string.Empty,
                                Source = connectionGrantAudioStreamDetails?.Source ?? string.Empty,
                                Destination = connectionGrantAudioStreamDetails?.Destination ?? string.Empty,
                                DestinationPort = connectionGrantAudioStreamDetails?.DestinationPort ?? 0,
                                RedundancySource = connectionGrantAudioStreamDetails?.RedundancySource ?? string.Empty,
                                RedundancyDestination = connectionGrantAudioStreamDetails?.RedundancyDestination ?? string.Empty,
                                RedundancyDestinationPort = connectionGrantAudioStreamDetails?.RedundancyDestinationPort ?? 0,
                                RtpPayloadType = connectionGrantAudioStreamDetails?.RtpPayloadType ?? 0,
                                IsRedundancyEnabled = connectionGrantAudioStreamDetails?.IsRedundancyEnabled ?? false,
                                IsIpmxMode = connectionGrantAudioStreamDetails?.IsIpmxMode ?? false,
                                LinkOffset = connectionGrantAudioStreamDetails?.LinkOffset ?? 0,
                                PrivacyData = mapper.Map<StreamPrivacyData>(connectionGrantAudioStreamDetails?.PrivacyData),
                                AudioFormat = (InternalTypes.Nmos.NmosAudioFormat)(connectionGrantAudioStreamDetails?.AudioFormat ?? ClientAudioFormat.NMOS_AUDIO_FMT_L16),
                                AudioMode = new AudioMode
                                {
                                    BitDepth = (uint)(connectionGrantAudioStreamDetails?.BitDepth ?? 0),
                                    SampleRate = (uint)(connectionGrantAudioStreamDetails?.SampleRate ?? 0),
                                    ChannelNumber = (uint)(connectionGrantAudioStreamDetails?.ChannelNumber ?? 0),
                                    MeasuredSampleRate = (uint)(connectionGrantAudioStreamDetails?.MeasuredSampleRate ?? 0)
                                },
                                PacketTime = connectionGrantAudioStreamDetails?.PacketTime ?? 0
                            };
                            audioStreamDetails.Add(audioDetails);
                        }
                        else
                        {
                            Logger.LogInformation("{Manager} No audio stream details to connect from {TxUuid}.",ManagerTag, transmitterUuid);
                        }

                        establishedConnectionState = new EstablishedConnectionState(
                            EstablishedTransmitterAddress: transmitterIpAddress,
                            EstablishedTransmitterHostname: transmitterHostname,
                            ReceiverAddressForUnicast: localStreamIpAddress,
                            RedundancyReceiverAddressForUnicast: localStreamRedundancyIpAddress,
                            ReceiverPortForUnicastVideo: receiverPortForUnicastVideo,
                            RedundancyReceiverPortForUnicastVideo: redundancyReceiverPortForUnicastVideo,
                            ReceiverPortForUnicastAudio: receiverPortForUnicastAudio,
                            RedundancyReceiverPortForUnicastAudio: redundancyReceiverPortForUnicastAudio,
                            ConnectionToken: connectionGrant.ConnectionToken,
                            KeepAliveToken: connectionGrant.KeepAliveToken,
                            KeepAliveInterval: TimeSpan.FromSeconds(connectionGrant.HeartbeatInterval),
                            VideoStreamDetails: videoStreamDetails,
                            AllAudioStreamDetails: audioStreamDetails,
                            IsUsbAllowed: connectionGrant.IsUsbAllowed,
                            ExpectUnicastVideoStream: connectionGrant.ExpectUnicastVideoStream,
                            ExpectUnicastAudioStream: connectionGrant.ExpectUnicastAudioStream);

                        Logger.LogInformation("{Manager} Successfully established connection with {TxUuid} at {TxIP} using hostname {Hostname}.",
                            ManagerTag, transmitterUuid, transmitterIpAddress, transmitterHostname);
                    }
                    catch (Exception exc)
                    {
                        // API errors combine the Error flag with the transmitter's cause code.
                        // Timeouts map to Timeout, TLS authentication failures to TunnelingFailed,
                        // and any other exception to ParameterValueInvalid.
                        operationOutcome = exc switch
                        {
                            ApiException<ErrorResponseStatus> errorResponse => OperationOutcome.Error | (OperationOutcome)errorResponse.Result.ErrorCause,
#pragma warning disable CA1508
                            TaskCanceledException => OperationOutcome.Timeout,
#pragma warning restore CA1508
                            HttpRequestException { InnerException: AuthenticationException } => OperationOutcome.TunnelingFailed,
                            _ => OperationOutcome.ParameterValueInvalid
                        };

                        Logger.LogWarning(exc,
                            "{Manager} Failed to establish connection with {TxUuid} at {TxIP} using hostname {Hostname}. Error: {ErrorCause}",
                            ManagerTag, transmitterUuid, transmitterIpAddress, transmitterHostname, operationOutcome);
                    }

                    // On failure, every port still held is released; ports already returned for an
                    // unused stream were set to -1 above.
                    if (operationOutcome.IsFailure())
                    {
                        if (portStore.IsValid(receiverPortForUnicastVideo))
                        {
                            portStore.Release(receiverPortForUnicastVideo);
                        }
                        if (portStore.IsValid(redundancyReceiverPortForUnicastVideo))
                        {
                            portStore.Release(redundancyReceiverPortForUnicastVideo);
                        }
                        if (portStore.IsValid(receiverPortForUnicastAudio))
                        {
                            portStore.Release(receiverPortForUnicastAudio);
                        }
                        if (portStore.IsValid(redundancyReceiverPortForUnicastAudio))
                        {
                            portStore.Release(redundancyReceiverPortForUnicastAudio);
                        }
                    }

                    return (operationOutcome, establishedConnectionState);
                }
            }
        }

        /// <summary>
        /// Sends a disconnect for the connection token, with the keep-alive token, to the
        /// transmitter's private API. It then releases the connection's ports whether or not the
        /// request succeeded. The returned outcome is ignored by DisconnectTransmitters.
        /// </summary>
        private OperationOutcome DisestablishTxConnection(string uuid, EstablishedConnectionState connectionState)
        {
            var operationOutcome = OperationOutcome.Success;

            using (var handler = new SocketsHttpHandler())
            {
                handler.SslOptions = new SslClientAuthenticationOptions {RemoteCertificateValidationCallback = static (_, _, _, _) => true};
                using (var httpClient = new HttpClient(handler))
                {
                    httpClient.Timeout = TimeSpan.FromSeconds(10);

                    var client = new Client(httpClient) { BaseUrl = $"https://{connectionState.EstablishedTransmitterAddress}/private" };

                    var connectionContract = new PrivateService.Clients.ConnectionContract()
                    {
                        KeepAliveToken = connectionState.KeepAliveToken,
                    };
                    try
                    {
                        client.DisconnectAsync(connectionState.ConnectionToken, connectionContract).GetAwaiter().GetResult();

                        Logger.LogInformation("{Manager} Successfully disestablished connection with {TxUuid} at {TxIP} using hostname {Hostname}.",
                            ManagerTag, uuid, connectionState.EstablishedTransmitterAddress, connectionState.EstablishedTransmitterHostname);
                    }
                    catch (Exception exception)
                    {
                        operationOutcome = exception switch
                        {
                            ApiException<ErrorResponseStatus> errorResponse => OperationOutcome.Error | (OperationOutcome)errorResponse.Result.ErrorCause,
#pragma warning disable CA1508
                            TaskCanceledException => OperationOutcome.Timeout,
#pragma warning restore CA1508
                            HttpRequestException { InnerException: AuthenticationException } => OperationOutcome.TunnelingFailed,
                            _ => OperationOutcome.ParameterValueInvalid
                        };
                        Logger.LogWarning(exception,
                            "{Manager} Failed to disestablish connection with {TxUuid} at {TxIP} using hostname {Hostname}. Error: {ErrorCause}",
                            ManagerTag, uuid, connectionState.EstablishedTransmitterAddress, connectionState.EstablishedTransmitterHostname, operationOutcome);
                    }

                    if (portStore.IsValid(connectionState.ReceiverPortForUnicastVideo))
                    {
                        portStore.Release(connectionState.ReceiverPortForUnicastVideo);
                    }
                    if (portStore.IsValid(connectionState.RedundancyReceiverPortForUnicastVideo))
                    {
                        portStore.Release(connectionState.RedundancyReceiverPortForUnicastVideo);
                    }
                    if (portStore.IsValid(connectionState.ReceiverPortForUnicastAudio))
                    {
                        portStore.Release(connectionState.ReceiverPortForUnicastAudio);
                    }
                    if (portStore.IsValid(connectionState.RedundancyReceiverPortForUnicastAudio))
                    {
                        portStore.Release(connectionState.RedundancyReceiverPortForUnicastAudio);
                    }

                    return operationOutcome;
                }
            }
        }

        /// <summary>
        /// Takes the receiving addresses from the R5 interfaces behind SFP1 (primary) and SFP2
        /// (redundancy). If SFP1 has no usable address, SFP2's address becomes the primary and the
        /// redundancy address is empty; for example, with SFP1 down and SFP2 up, ipAddress is
        /// SFP2's address.
        /// </summary>
        private void DetermineAddressToReceiveStreaming(out string ipAddress, out string redundancyIpAddress)
        {
            string streamIpAddress = string.Empty;
            string streamIpAddressRedundancy = string.Empty;

            var r5Port = NetworkConnectorUtils.InternalNetworkConnectorToInterfaceId(NetworkConnector.SFP1)
                .Where(NetworkConnectorUtils.IsR5InterfaceId).FirstOrDefault() ?? string.Empty;
            if (networkInfos.TryGetInterfaceStatus(r5Port, out var ethernetInterfaceStatus))
            {
                ComputeStreamingAddress(ethernetInterfaceStatus, out streamIpAddress);
            }
            var r5PortRedundancy = NetworkConnectorUtils.InternalNetworkConnectorToInterfaceId(NetworkConnector.SFP2)
                .Where(NetworkConnectorUtils.IsR5InterfaceId).FirstOrDefault() ?? string.Empty;
            if (networkInfos.TryGetInterfaceStatus(r5PortRedundancy, out var ethernetInterfaceStatusRedundancy))
            {
                ComputeStreamingAddress(ethernetInterfaceStatusRedundancy, out streamIpAddressRedundancy);
            }

            if (!string.IsNullOrEmpty(streamIpAddress))
            {
                ipAddress = streamIpAddress;
                redundancyIpAddress = streamIpAddressRedundancy;
            }
            else
            {
                ipAddress = streamIpAddressRedundancy;
                redundancyIpAddress = string.Empty;
            }
        }

        /// <summary>
        /// Returns the IPv4 address of the first non-R5 interface behind SFP1 that has one, or an
        /// empty string, which EstablishConnectionToTransmitter rejects.
        /// </summary>
        private string DetermineAddressToReceiveUsb()
        {
            var networkConnectorIds = NetworkConnectorUtils.InternalNetworkConnectorToInterfaceId(NetworkConnector.SFP1);
            foreach (var connectorInterfaceId in networkConnectorIds.Where(NetworkConnectorUtils.IsNotR5InterfaceId))
            {
                if (networkInfos.TryGetInterfaceStatus(connectorInterfaceId, out var ethernetInterfaceStatus))
                {
                    if (!string.IsNullOrWhiteSpace(ethernetInterfaceStatus?.IPv4Address?.Address))
                    {
                        return ethernetInterfaceStatus?.IPv4Address?.Address;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Only an interface that is up yields an address. IPv4 is preferred, and the first IPv6
        /// address is used only when IPv4 is not configured or is blank. Returns whether an address
        /// was found.
        /// </summary>
        internal static bool ComputeStreamingAddress(EthernetInterfaceStatus ethernetInterfaceStatus, out string ipAddress)
        {
            ipAddress = string.Empty;

            if (ethernetInterfaceStatus.OperationalStatus == OperationalStatus.Up)
            {
                if (ethernetInterfaceStatus.IpConfig.HasFlag(IpConfiguration.IPv4))
                {
                    ipAddress = ethernetInterfaceStatus.IPv4Address?.Address ?? string.Empty;
                }

                if (string.IsNullOrWhiteSpace(ipAddress) && ethernetInterfaceStatus.IpConfig.HasFlag(IpConfiguration.IPv6))
                {
                    ipAddress = ethernetInterfaceStatus.IPv6Addresses.ElementAtOrDefault(0)?.Address ?? string.Empty;
                }
            }

            return !string.IsNullOrWhiteSpace(ipAddress);
        }

        #endregion

        #region Device status update

        /// <summary>
        /// Resets and persists null settings on every initialization, so a previously saved
        /// connection is not restored at start-up.
        /// </summary>
        private bool InitializeConnectionSettings()
        {
            BaseObject = BaseObject with { ConnectionSettings = null };
            persistedSettings.Value = BaseObject;
            return true;
        }

        /// <summary>
        /// Builds the initial status from every routed stream, or from primary audio and video when
        /// no routing exists, plus primary USB, all NotConnected and inactive. UpdateStreamStatus
        /// can later change only the entries created here.
        /// </summary>
        private bool InitConnectionStatus()
        {
            var allStreamConnectionStatuses = new List<StreamConnectionBase>();

            if (streamingInfos.AllStreamRoutingSettings.Count != 0)
            {
                foreach (var item in streamingInfos.AllStreamRoutingSettings)
                {
                    allStreamConnectionStatuses.Add(new StreamConnectionBase()
                        { StreamType = item.Key.Item1, Index = item.Key.Item2, StreamConnectionStatus = StreamConnectionStatus.NotConnected });
                }
            }
            else
            {
                allStreamConnectionStatuses.Add(new StreamConnectionBase()
                    { StreamType = StreamType.Audio, Index = CardinalIndex.Primary, StreamConnectionStatus = StreamConnectionStatus.NotConnected });
                allStreamConnectionStatuses.Add(new StreamConnectionBase()
                    { StreamType = StreamType.Video, Index = CardinalIndex.Primary, StreamConnectionStatus = StreamConnectionStatus.NotConnected });
            }

            allStreamConnectionStatuses.Add(new StreamConnectionBase()
                { StreamType = StreamType.Usb, Index = CardinalIndex.Primary, StreamConnectionStatus = StreamConnectionStatus.NotConnected });
            connectionStatus = new ConnectionStatus { IsActive = false, AllStreamConnectionStatus = allStreamConnectionStatuses };

            ConnectionStatusChanged?.Invoke(this, connectionStatus);
            SignalInternalDataChanged(this, DataOperation.Update, connectionStatus);
            return true;
        }

        #endregion

        /// <summary>
        /// Re-applies the stored settings on each periodic tick; streams that are already connected
        /// are skipped by their tokens. A codec mismatch or an unsupported-profile result queues
        /// deletion of the settings. With no stored settings, it only cleans up leftovers.
        /// </summary>
        private void ConformToConnectionSettings()
        {
            var backingConnection = BaseObject.ConnectionSettings;
            if (backingConnection is not null)
            {
                var result = ApplyConnection(backingConnection).ExtractOperationOutcome();
                if (result == OperationOutcome.ConnectionFailureAsEncoderCodecMismatched ||
                    result == OperationOutcome.ConnectionFailureAsDecoderCodecMismatched ||
                    result == OperationOutcome.OperationNotSupportedForCurrentDeviceProfile)
                {
                    // Deletion is enqueued rather than awaited: this code runs on the consumer,
                    // and waiting here for the queued entry would block the very consumer that has
                    // to process it.
                    Logger.LogWarning("{ManagerTag} Invalid connection settings: " +
                                      "Either codec are mismatched or the operation is not supported on the target device, error {Error}. Deleting the connection settings...",
                        ManagerTag,
                        result);

                    // NOTE: this attempts to remove connection info, however GetReceiverConnections will still return the bad
                    // connection info until a successful connection is made for the transmitter in the bad connection info.
                    // Having said that, this block won't be reached again as the connection settings was removed.
                    _ = DeleteConnectionSettingsAsync();
                }
            }
            else
            {
                CleanUpEstablishedConnections();
            }
        }

        /// <summary>
        /// Called by the keep-alive processor. The clean-up is queued so it runs on the consumer
        /// and not on the keep-alive's thread.
        /// </summary>
        private void ConnectionLostHandler(string connectionToken, string keepAliveToken)
        {
            Logger.LogError("Connection {ConnectionToken} is lost, clean-up will be performed.", connectionToken);
            EnqueueItem(new KeepAliveCleanUpEntry(connectionToken, keepAliveToken), RxConnectionEventsPriority.KeepAliveCleanUp);
        }

        private void EnqueuePeriodicProcessingAction(object? state)
        {
            EnqueueItem(new PeriodicProcessingEntry(), RxConnectionEventsPriority.PeriodicProcessing);
        }

        /// <summary>
        /// Each settings change arms or rearms a one-shot 1 s timer, so the authorization check
        /// runs only after changes have stopped for 1 s.
        /// </summary>
        private void SourceSettingsChanged(object? sender, EventArgs<(DataOperation operation, object value)> args)
        {
            lock (sourceAuthUpdateSyncLock)
            {
                if (sourceAuthUpdateTimer is null)
                {
                    sourceAuthUpdateTimer = new Timer(SourceAuthTimerExpired, null, SourceAuthInactivityDelay, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    sourceAuthUpdateTimer.Change(SourceAuthInactivityDelay, Timeout.InfiniteTimeSpan);
                }
            }

        }

        /// <summary>
        /// Switches to the pressed source only when an OSD user is connected. It runs on the thread
        /// pool so the async check does not block the event raiser.
        /// </summary>
        private void SourceHotkeyPressed(object? sender, SourceHotkeyPressedEventArgs args)
        {
            _ = Task.Run(async () =>
            {
                var onGoingOsdSessions = await authLocalRequestsProvider.AnyOsdUserConnectedAsync().ConfigureAwait(false);
                if (onGoingOsdSessions)
                {
                    await SetConnectionSettingsAsync(new AutomaticConnectionSettings
                    {
                        DeviceId = args.SourceId
                    });
                }
            });
        }
        /// <summary>
        /// Enqueues the authorization update with KeepAliveCleanUp priority and discards the timer
        /// under the lock, so a change arriving afterwards creates a fresh timer.
        /// </summary>
        private void SourceAuthTimerExpired(object? state)
        {
            lock (sourceAuthUpdateSyncLock)
            {
                EnqueueItem(new SourceAuthUpdateEntry(), RxConnectionEventsPriority.KeepAliveCleanUp);

                sourceAuthUpdateTimer?.Dispose();
                sourceAuthUpdateTimer = null;
            }
        }

        /// <summary>
        /// Cleans up connections to listed, established transmitters that are no longer allowed,
        /// and deletes and persists the settings when none of the listed transmitters remain.
        /// Example: settings {A, B} with A revoked cleans up A and keeps the settings; both revoked
        /// and established deletes the settings. Returns NoChange when nothing was removed.
        /// </summary>
        private OperationOutcome ProcessSourceAuthorizationUpdate()
        {
            if (BaseObject.ConnectionSettings is { } connectionSettings)
            {
                var newTransmitterUuidsToConnectTo = connectionSettings.GetTransmitterRessourceToConnect().Keys.ToHashSet() ?? [];
                var tobeRemovedUuids = new HashSet<string>();

                foreach (var txUuid in newTransmitterUuidsToConnectTo)
                {
                    if (!string.IsNullOrWhiteSpace(txUuid) && !IsSourceAllowed(txUuid)
                        && establishedConnectionStateByUuids.TryGetValue(txUuid, out var state))
                    {
                        Logger.LogCritical("{Manager} Device is no longer allowed to be connected to.", ManagerTag);
                        CleanUpConnection(state.ConnectionToken, state.KeepAliveToken, true);
                        tobeRemovedUuids.Add(txUuid);
                    }
                }

                // Update the receiver connection settings since the allowance of a transmitter given as argument was revoked.
                if (tobeRemovedUuids.Any())
                {
                    var reducedNewTransmitterUuidsToConnectTo = newTransmitterUuidsToConnectTo.Except(tobeRemovedUuids);

                    // Remove the connection settings if no devices are remaining.
                    if (!reducedNewTransmitterUuidsToConnectTo.Any())
                    {
                        var connectionSettingsBackup = BaseObject.ConnectionSettings;
                        BaseObject = BaseObject with { ConnectionSettings = null };
                        persistedSettings.Value = BaseObject;

                        SignalInternalDataChanged(this, DataOperation.Delete, connectionSettingsBackup);
                    }
                    return OperationOutcome.Success;
                }
            }
            return OperationOutcome.NoChange;
        }

        /// <summary>
        /// A source's own settings take precedence; a source without its own settings uses the
        /// default IsAllowed.
        /// </summary>
        private bool IsSourceAllowed(string sourceId)
        {
            sourceSettingsManager.TryGetSourceSettings(sourceId, out var settings);
            var defaultSettings = sourceSettingsManager.DefaultSettings;
            return settings?.IsAllowed ?? defaultSettings.IsAllowed;
        }

        /// <summary>
        /// Port fields hold -1 for streams the transmitter does not send by unicast.
        /// </summary>
        private record EstablishedConnectionState(string EstablishedTransmitterAddress, string EstablishedTransmitterHostname,
            string ReceiverAddressForUnicast, string RedundancyReceiverAddressForUnicast,
            int ReceiverPortForUnicastVideo, int RedundancyReceiverPortForUnicastVideo, int ReceiverPortForUnicastAudio, int RedundancyReceiverPortForUnicastAudio,
            string ConnectionToken, string KeepAliveToken, TimeSpan KeepAliveInterval, VideoStreamDetails VideoStreamDetails,
            List<AudioStreamDetails> AllAudioStreamDetails, bool IsUsbAllowed, bool ExpectUnicastVideoStream, bool ExpectUnicastAudioStream);

        /// <summary>
        /// Returns a new list in which the entry for the given stream type and index receives the
        /// new status; other entries are copied unchanged. A USB entry also raises
        /// UsbStreamStatusChanged, marked as encrypted only when Connected. A stream absent from
        /// the current status is not added.
        /// </summary>
        private List<StreamConnectionBase> UpdateStreamStatus(StreamType streamType, int index, StreamConnectionStatus connectionStatus)
        {
            var allStreamConnectionStatuses = new List<StreamConnectionBase>();
            foreach (var item in this.connectionStatus?.AllStreamConnectionStatus ?? [])
            {
                if (item.StreamType == streamType && item.Index == index)
                {
                    StreamConnectionBase connectionStatusItem;
                    if (item.StreamType == StreamType.Usb)
                    {
                        var usbStreamConnectionStatus = new UsbStreamStatus()
                        {
                            StreamType = streamType,
                            Index = index,
                            IsEncrypted = connectionStatus == StreamConnectionStatus.Connected,
                            StreamConnectionStatus = connectionStatus
                        };
                        UsbStreamStatusChanged?.Invoke(this, usbStreamConnectionStatus);
                    }
                    connectionStatusItem = item with
                    {
                        StreamType = streamType,
                        Index = index,
                        StreamConnectionStatus = connectionStatus
                    };
                    allStreamConnectionStatuses.Add(connectionStatusItem);
                }
                else
                {
                    allStreamConnectionStatuses.Add(item);
                }
            }
            return allStreamConnectionStatuses;
        }

        /// <summary>
        /// Diagnostic only: logs the IPv4 addresses the hostname resolves to and catches every
        /// exception, since it runs unawaited.
        /// </summary>
        private async Task LogResolveTransmitterHostnameAsync(string transmitterHostname)
        {
            if (string.IsNullOrWhiteSpace(transmitterHostname))
            {
                Logger.LogWarning("{Manager} Transmitter hostname is empty, cannot resolve.", ManagerTag);
                return;
            }

            try
            {
                var hostAddresses = await Dns.GetHostAddressesAsync(transmitterHostname).ConfigureAwait(false);
                var ipv4Addresses = hostAddresses
                    .Where(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    .Select(i => i.ToString())
                    .ToList();

                if (ipv4Addresses.Any())
                {
                    Logger.LogInformation("{Manager} Resolved IPv4 addresses for hostname {TransmitterHostname} : {Ipv4Addresses}.",
                        ManagerTag, transmitterHostname, string.Join(", ", ipv4Addresses));
                }
                else
                {
                    Logger.LogWarning("{Manager} Unable to resolve any IPv4 addresses for hostname {TransmitterHostname}.",
                        ManagerTag, transmitterHostname);
                }
            }
            catch (SocketException exc)
            {
                Logger.LogWarning(exc, "{Manager} Failed to resolve hostname {TransmitterHostname}.", ManagerTag, transmitterHostname);
            }
            catch (Exception exc)
            {
                Logger.LogWarning(exc, "{Manager} Unexpected exception while trying to resolve hostname {TransmitterHostname}.",
                    ManagerTag, transmitterHostname);
            }
        }
    }
}
