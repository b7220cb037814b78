/*
 * Runs the transmitter side of receiver connections: connect, heartbeat, disconnect and
 * connection-sharing changes. The public methods check that the device is in transmitter mode,
 * wrap each request in an entry and queue it through the base class. ProcessConsumption then
 * handles one entry at a time and completes the caller's awaited task with the outcome.
 * Connections are kept in a dictionary keyed by a generated connection token, with a keep-alive
 * per connection whose expiry feeds back into Disconnect. The per-stream ConnectionStatus, the
 * connected-device list and the sharing mode are republished through SignalInternalDataChanged
 * after each change, and the sharing mode is also persisted to a JSON file.
 */
using AppService.DeviceData;
using AppService.Managers;
using AppService.Streaming;
using AppService.USB;
using AutoMapper;
using ConvertIP;
using FileStore;
using InternalTypes.Device;
using InternalTypes.Streaming;
using Microsoft.Extensions.Logging;
using SignalR.Events;

namespace AppService.Connection
{
    /// <summary>
    /// Manager over TransmitterConnectionData (the persisted sharing mode), driven by queued
    /// ManagerEntry items prioritised by DeviceEventsPriority and completed with an
    /// OperationOutcome.
    /// </summary>
    public class TransmitterConnectionManager : ManagerBase<TransmitterConnectionData, DeviceEventsPriority, ManagerEntry<OperationOutcome>, OperationOutcome>, ITransmitterConnectionManager
    {
        private readonly IConvertIP convertIP;
        private readonly IMapper mapper;
        /// <summary>
        /// File-backed copy of TransmitterConnectionData. Its Value is read at initialisation and
        /// written whenever the sharing mode changes, so the mode survives restarts.
        /// </summary>
        private readonly IFileStore<TransmitterConnectionData> persistedSettings;
        private readonly ITxKeepAliveProcessor keepAliveProcessor;
        private readonly IUsbTransmitterManager usbTransmitterManager;
        private readonly IDeviceStatusGetters deviceStatusInfos;
        private readonly IStreamingSettingsManagerGetters streamingSettingsInfos;
        /// <summary>
        /// Active connections keyed by connection token (a GUID string made in ProcessConnect).
        /// Holds host and guest connections alike. The keep-alive token stored in each entry must
        /// match on heartbeat and disconnect requests.
        /// </summary>
        private readonly Dictionary<string, ConnectionData> connectionDataByConnectionTokens = new(1);
        /// <summary>
        /// Sent to receivers as ConnectResult.HeartbeatInterval, so each receiver is told to send a
        /// heartbeat every 5 seconds.
        /// </summary>
        private readonly TimeSpan receiverInterval = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Recomputed from connectionDataByConnectionTokens after each add or remove. It is true
        /// while at least one connection, host or guest, remains.
        /// </summary>
        private bool hasConnection = false;
        /// <summary>
        /// Audio stream index used to wait for audio readiness and to read audio details.
        /// ProcessConnect sets it to 1 for a digital audio input and to 0 otherwise.
        /// </summary>
        private int audioIndex = 0;

        /// <summary>
        /// Gives the base class its own DeviceQueue, which orders the queued entries. The settings
        /// store is created here, so InitializeManagerAsync can read persisted values later.
        /// </summary>
        public TransmitterConnectionManager(
            ILoggerFactory loggerFactory,
            IMapper mapper,
            IFileStoreFactory fileStoreFactory,
            IConvertIP convertIP,
            ITxKeepAliveProcessor keepAliveProcessor,
            IUsbTransmitterManager usbTransmitterManager,
            IDeviceStatusGetters deviceStatusInfos,
            IStreamingSettingsManagerGetters streamingSettingsInfos)
                : base(
                      new DeviceQueue(loggerFactory),
                      loggerFactory)
        {
            this.convertIP = convertIP;
            this.mapper = mapper;
            this.keepAliveProcessor = keepAliveProcessor;
            this.usbTransmitterManager = usbTransmitterManager;
            this.deviceStatusInfos = deviceStatusInfos;
            this.streamingSettingsInfos = streamingSettingsInfos;
            persistedSettings = fileStoreFactory.Create<TransmitterConnectionData>("transmitter-connection-settings.json", TimeSpan.FromMilliseconds(1500));
        }

        #region ITransmitterConnectionManager Implementation

        /// <summary>
        /// Replaced rather than mutated: each update builds a new record with a "with" expression.
        /// Holding the previous instance in oldStatus gives change events both the old and the new
        /// value.
        /// </summary>
        private ConnectionStatus connectionStatus = new ConnectionStatus();
        public ConnectionStatus ConnectionStatus => connectionStatus;

        public bool IsConnected => hasConnection;

        protected override string ManagerTag => "[Connection/Transmitter]";

        /// <summary>
        /// Raised from UpdateStreamStatus whenever the USB stream entry is rewritten, carrying that
        /// stream's new connection status.
        /// </summary>
        public event EventHandler<StreamStatusBase>? UsbStreamStatusChanged;

        /// <summary>
        /// Rebuilt from the connection dictionary after each successful connect or disconnect, one
        /// ConnectedDevice per connection holding the receiver UUID.
        /// </summary>
        private List<ConnectedDevice> allConnectedDevices = new List<ConnectedDevice>();
        public List<ConnectedDevice> AllConnectedDevices => allConnectedDevices;
        /// <summary>
        /// Read straight from BaseObject, which InitTxConnectionManager loads and
        /// ProcessConnectionSharing replaces.
        /// </summary>
        public ConnectionSharing ConnectionSharing => BaseObject.ConnectionSharing;

        /// <summary>
        /// Returns WrongOpeationMode without queuing when not in transmitter mode. Otherwise the
        /// outcome comes from ProcessConnectionSharing once the queue reaches the entry.
        /// </summary>
        public async Task<OperationOutcome> SetConnectionSharingAsync(ConnectionSharing newSharing)
        {
            if (!IsDeviceInTxMode())
            {
                return OperationOutcome.WrongOpeationMode;
            }

            var entry = new ConnectionSharingEntry { Sharing = newSharing };
            var result = await EnqueueItem(entry, DeviceEventsPriority.DeviceChange);

            return result;
        }

        /// <summary>
        /// Queues the request and, after it is processed, returns both the outcome and the
        /// ConnectResult that ProcessConnect stored on the entry. Out stays null unless the
        /// connection succeeded. This pre-check returns WrongConfiguration, unlike the
        /// WrongOpeationMode returned by the other public methods.
        /// </summary>
        public async Task<(OperationOutcome, ConnectResult?)> Connect(ConnectRequest connectionRequest)
        {
            if (!IsDeviceInTxMode())
            {
                return (OperationOutcome.WrongConfiguration, null);
            }

            var entry = new ConnectionEntry { In = connectionRequest };
            var result = await EnqueueItem(entry, DeviceEventsPriority.DeviceChange);

            return (result, entry.Out);
        }

        /// <summary>
        /// The bool is the entry's IsAlive, set by ProcessHeartbeat only when the keep-alive
        /// processor accepts the heartbeat. It stays null on earlier validation failures, and is
        /// false when the mode check fails here.
        /// </summary>
        public async Task<(OperationOutcome, bool?)> HandleHeartbeat(
            string connectionToken,
            string keepAliveToken)
        {
            if (!IsDeviceInTxMode())
            {
                return (OperationOutcome.WrongOpeationMode, false);
            }

            var entry = new HeartbeatEntry
            {
                ConnectionToken = connectionToken,
                KeepAliveToken = keepAliveToken,
            };

            var result = await EnqueueItem(entry, DeviceEventsPriority.DeviceChange);

            return (result, entry.IsAlive);
        }

        /// <summary>
        /// Also reached from ConnectionExpiredHandler when a keep-alive expires, so expiries are
        /// handled in queue order with the other requests.
        /// </summary>
        public async Task<OperationOutcome> Disconnect(string connectionToken, string keepAliveToken)
        {
            if (!IsDeviceInTxMode())
            {
                return OperationOutcome.WrongOpeationMode;
            }

            var entry = new DisconnectEntry
            {
                ConnectionToken = connectionToken,
                KeepAliveToken = keepAliveToken,
            };

            var result = await EnqueueItem(entry, DeviceEventsPriority.DeviceChange);

            return result;
        }

        #endregion

        #region ManagerBase Overrides

        /// <summary>
        /// Order matters: the stream status list must exist before BaseObject is loaded and before
        /// the first event is fired to observers. The first call returns InitTxConnectionManager's
        /// outcome; later calls return NoChange and do nothing.
        /// </summary>
        public async override Task<OperationOutcome> InitializeManagerAsync()
        {
            OperationOutcome result = OperationOutcome.NoChange;
            if (!InitDone)
            {
                InitConnectionStatus();
                result = InitTxConnectionManager();
                FireFirstEventToInitializeObserver();
                InitDone = true;
            }

            return await Task.FromResult(result);
        }

        /// <summary>
        /// Placeholder BaseObject until InitTxConnectionManager replaces it with the persisted
        /// settings.
        /// </summary>
        protected override TransmitterConnectionData InitBaseObject()
        {
            return new TransmitterConnectionData();
        }

        /// <summary>
        /// Dispatches on the runtime type of the queued entry and completes that entry's
        /// TaskCompletionSource with the processing outcome, which resumes the awaiting public
        /// method. Entries are handled one at a time, so the dictionary and status fields change
        /// only here.
        /// </summary>
        protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<OperationOutcome>> entry)
        {
            if (entry?.Value is ConnectionEntry connectionEntry)
            {
                OperationOutcome result = ProcessConnect(connectionEntry);
                connectionEntry.TaskCompletionSource.SetResult(result);
            }

            else if (entry?.Value is HeartbeatEntry heartbeatEntry)
            {
                OperationOutcome result = ProcessHeartbeat(heartbeatEntry);
                heartbeatEntry.TaskCompletionSource.SetResult(result);
            }
            else if (entry?.Value is DisconnectEntry disconnectEntry)
            {
                OperationOutcome result = ProcessDisconnect(disconnectEntry);
                disconnectEntry.TaskCompletionSource.SetResult(result);
            }
            else if (entry?.Value is ConnectionSharingEntry sharingEntry)
            {
                OperationOutcome result = ProcessConnectionSharing(sharingEntry);
                sharingEntry.TaskCompletionSource.SetResult(result);
            }
            else
            {
                // An entry of an unrecognised type is logged and not processed.
                LogError("{Manager} Unknown action request {QueueEntryType} - no processing done !", ManagerTag, entry?.Value?.GetType().Name ?? "null");
            }
        }

        #endregion

        #region Private stuff to initialize manager

        /// <summary>
        /// Loads the persisted settings into BaseObject. A stored sharing mode of Invalid, for
        /// example a first run with a new file, is replaced with ShareNone and written back before
        /// loading.
        /// </summary>
        private OperationOutcome InitTxConnectionManager()
        {
            if (persistedSettings.Value.ConnectionSharing == ConnectionSharing.Invalid)
            {
                persistedSettings.Value = persistedSettings.Value with { ConnectionSharing = ConnectionSharing.ShareNone };
            }

            BaseObject = persistedSettings.Value;

            return OperationOutcome.Success;
        }

        /// <summary>
        /// Seeds ConnectionStatus with exactly three Disabled entries, Video, Audio and Usb, in
        /// that order. UpdateStreamStatus only rewrites entries that already exist, so later
        /// updates depend on these. Video and audio take their index from the current streaming
        /// status when present, else 0. Always returns true.
        /// </summary>
        private bool InitConnectionStatus()
        {
            var streams = new List<StreamConnectionBase>();
            if (streamingSettingsInfos.VideoStreamStatus != null)
            {
                streams.Add(
                    new StreamConnectionBase
                    {
                        StreamType = StreamType.Video,
                        Index = streamingSettingsInfos.VideoStreamStatus.Index,
                        StreamConnectionStatus = StreamConnectionStatus.Disabled,
                    });
            }
            else
            {
                streams.Add(
                    new StreamConnectionBase
                    {
                        StreamType = StreamType.Video,
                        Index = 0,
                        StreamConnectionStatus = StreamConnectionStatus.Disabled,
                    });
            }

            if (streamingSettingsInfos.AudioStreamStatus != null)
            {
                streams.Add(
                    new StreamConnectionBase
                    {
                        StreamType = StreamType.Audio,
                        Index = streamingSettingsInfos.AudioStreamStatus.Index,
                        StreamConnectionStatus = StreamConnectionStatus.Disabled,
                    });
            }
            else
            {
                streams.Add(
                    new StreamConnectionBase
                    {
                        StreamType = StreamType.Audio,
                        Index = 0,
                        StreamConnectionStatus = StreamConnectionStatus.Disabled,
                    });
            }

            // USB always has index 0; there is no streaming status to read it from.
            streams.Add(
                new StreamConnectionBase
                {
                    StreamType = StreamType.Usb,
                    Index = 0,
                    StreamConnectionStatus = StreamConnectionStatus.Disabled,
                });

            // IsActive starts false because no connection exists yet.
            connectionStatus = new ConnectionStatus
            {
                IsActive = false,
                AllStreamConnectionStatus = streams,
            };

            // Published without an old value, as this is the first status observers see.
            SignalInternalDataChanged(this, DataOperation.Change, connectionStatus);
            return true;
        }

        #endregion

        #region Private stuff to process consumption

        /// <summary>
        /// Sets up one receiver connection in this order: validate the request, enforce sharing and
        /// unicast rules, configure unicast routing, enable video then audio, wait for readiness,
        /// create the keep-alive, configure USB, store the connection, then read stream details
        /// into entry.Out. Each failure after streams are enabled calls DisableStreams, and later
        /// failures also undo the keep-alive and dictionary entry, before returning a specific
        /// outcome.
        /// </summary>
        private OperationOutcome ProcessConnect(ConnectionEntry entry)
        {
            if (!IsDeviceInTxMode())
            {
                LogWarning("{Manager} Connection request can be processed only on a transmitter device.", ManagerTag);
                return OperationOutcome.WrongConfiguration;
            }

            if (entry.In == null)
            {
                LogWarning("{Manager} Connection request is null.", ManagerTag);
                return OperationOutcome.InvalidData;
            }

            if (string.IsNullOrWhiteSpace(entry.In.ReceiverUuid))
            {
                LogWarning("{Manager} Receiver UUID in connection request is null.", ManagerTag);
                return OperationOutcome.InvalidParameter;
            }

            if (string.IsNullOrWhiteSpace(entry.In.ReceiverUsbAddress))
            {
                LogWarning("{Manager} Receiver USB address in connection request is null or white space.", ManagerTag);
                return OperationOutcome.InvalidParameter;
            }

            // A connection counts as first when no non-guest connection is stored; guests alone do
            // not count. Example: with one host stored, the new request is not first and becomes a
            // guest.
            bool isFirstConnection = !connectionDataByConnectionTokens.Any(i => !i.Value.IsGuestConnection);

            // With ShareNone, only a request that becomes the host connection is accepted; a
            // would-be guest gets NotSharable.
            if ((BaseObject.ConnectionSharing == ConnectionSharing.ShareNone) && !isFirstConnection)
            {
                LogWarning("{Manager} An exclusive connection is in progress.", ManagerTag);
                return OperationOutcome.NotSharable;
            }

            // Routing lookups may fail and leave the settings null. The null checks below then
            // treat that stream as not using UnicastAuto.
            _ = streamingSettingsInfos.TryGetStreamRoutingSettings(StreamType.Audio, 0, out StreamRoutingSettings? audioSettings);
            _ = streamingSettingsInfos.TryGetStreamRoutingSettings(StreamType.Video, 0, out StreamRoutingSettings? videoSettings);

            var oldStatus = connectionStatus;
            // UnicastAuto on either stream needs a destination from the receiver, so unicast is
            // only offered to the host connection.
            if ((videoSettings is not null && videoSettings.Scheme == RoutingScheme.UnicastAuto)
                || (audioSettings is not null && audioSettings.Scheme == RoutingScheme.UnicastAuto))
            {
                // A second receiver cannot share a unicast destination, so any non-first request
                // is refused here.
                if (!isFirstConnection)
                {
                    LogWarning("{Manager} Cannot connect a guest with unicast streams.", ManagerTag);
                    return OperationOutcome.UnicastGuestNotSupported;
                }

                if (string.IsNullOrWhiteSpace(entry.In.UnicastDestinationAddress))
                {
                    LogWarning("{Manager} Unicast destination address in connection request is null or white space.",
                        ManagerTag);
                    return OperationOutcome.InvalidParameter;
                }

                if (videoSettings is not null && videoSettings.Scheme == RoutingScheme.UnicastAuto)
                {
                    // Ports are accepted in 0 to 65535 inclusive. For example, 70000 or -1 returns
                    // InvalidPort before any routing is changed.
                    if (entry.In.UnicastVideoPort < 0 || entry.In.UnicastVideoPort > 65535)
                    {
                        LogWarning("{Manager} Unicast video port in the connection request is not between 0 and 65535.",
                            ManagerTag);
                        return OperationOutcome.InvalidPort;
                    }

                    // Points video stream 0 at the receiver's main and redundancy addresses and
                    // ports. A false return aborts the connect before any stream is enabled.
                    if (!convertIP.SetStreamRoutingSettings(ConvertIP.Types.StreamType.Video,
                            0,
                            entry.In.UnicastDestinationAddress,
                            entry.In.UnicastVideoPort,
                            entry.In.UnicastRedundancyDestinationAddress,
                            entry.In.UnicastRedundancyVideoPort))
                    {
                        LogWarning("{Manager} Failed to configure the video unicast stream.", ManagerTag);
                        return OperationOutcome.VideoStreamFailure;
                    }

                    LogInformation("{Manager} Video unicast stream configured.", ManagerTag);
                }

                if (audioSettings is not null && audioSettings.Scheme == RoutingScheme.UnicastAuto)
                {
                    if (entry.In.UnicastAudioPort < 0 || entry.In.UnicastAudioPort > 65535)
                    {
                        LogWarning("{Manager} Unicast audio port in the connection request is not between 0 and 65535.",
                            ManagerTag);
                        return OperationOutcome.InvalidPort;
                    }

                    // Audio routing is set at index 1, unlike the video routing and the audio
                    // state changes, which use index 0.
                    if (!convertIP.SetStreamRoutingSettings(ConvertIP.Types.StreamType.Audio,
                            1,
                            entry.In.UnicastDestinationAddress,
                            entry.In.UnicastAudioPort,
                            entry.In.UnicastRedundancyDestinationAddress,
                            entry.In.UnicastRedundancyAudioPort))
                    {
                        LogWarning("{Manager} Failed to configure the audio unicast stream.", ManagerTag);
                        return OperationOutcome.AudioStreamFailure;
                    }

                    LogInformation("{Manager} Audio unicast stream configured.", ManagerTag);
                }
            }

            // Chosen from the current audio input source so the readiness wait and detail lookup
            // below use the matching audio index.
            audioIndex = streamingSettingsInfos.AudioStreamInputSource == AudioSource.Digital ? 1 : 0;

            // Refreshed snapshot so that every status event below reports the status as it stood
            // after validation.
            oldStatus = connectionStatus;
            var status = new List<StreamConnectionBase>();
            // Video is enabled before audio. If video fails, audio is never tried; both streams
            // are turned off and the video entry is marked ConfigurationFailed.
            if (!convertIP.SetStreamState(ConvertIP.Types.StreamType.Video, 0, true))
            {
                LogWarning("{Manager} Failed to enable the video stream.", ManagerTag);

                // Runs before the ConfigurationFailed update so that this final update overwrites
                // the Disabled or Error entry DisableStreams wrote for video.
                DisableStreams();

                status = UpdateStreamStatus(StreamType.Video, 0, StreamConnectionStatus.ConfigurationFailed, isPresent: null,
                    state: SignalState.Unknown);
                connectionStatus = connectionStatus with { IsActive = false, AllStreamConnectionStatus = status };

                SignalInternalDataChanged(this, DataOperation.Change, connectionStatus, oldStatus);
                return OperationOutcome.VideoStreamFailure;
            }

            LogInformation("{Manager} Successfully enabled the video stream", ManagerTag);

            // Each call reads the current connectionStatus, so connectionStatus must be assigned
            // before the next UpdateStreamStatus call. Otherwise an earlier change would be lost.
            status = UpdateStreamStatus(StreamType.Video, 0, StreamConnectionStatus.Enabled, isPresent: true,
                state: SignalState.Unknown);
            connectionStatus = connectionStatus with { IsActive = true, AllStreamConnectionStatus = status };

            SignalInternalDataChanged(this, DataOperation.Change, connectionStatus, oldStatus);

            // Video is already enabled at this point, so the DisableStreams call below must turn
            // it back off when audio fails.
            if (!convertIP.SetStreamState(ConvertIP.Types.StreamType.Audio, 0, true))
            {
                LogWarning("{Manager} Failed to enable the audio stream.", ManagerTag);

                DisableStreams();

                status = UpdateStreamStatus(StreamType.Audio, 0, StreamConnectionStatus.ConfigurationFailed,
                    isPresent: false, state: SignalState.Unknown);
                connectionStatus = connectionStatus with { IsActive = false, AllStreamConnectionStatus = status };

                SignalInternalDataChanged(this, DataOperation.Change, connectionStatus, oldStatus);
                return OperationOutcome.AudioStreamFailure;
            }

            LogInformation("{Manager} Successfully enabled the audio stream", ManagerTag);

            status = UpdateStreamStatus(StreamType.Audio, 0, StreamConnectionStatus.Enabled, isPresent: true,
                state: SignalState.Unknown);
            connectionStatus = connectionStatus with { IsActive = true, AllStreamConnectionStatus = status };
            SignalInternalDataChanged(this, DataOperation.Change, connectionStatus, oldStatus);

            // Wait for streams to be ready
            var returnCodeVideo = convertIP.WaitForStreamState(ConvertIP.Types.StreamType.Video, 0, true, 2500);

            // The two waits only produce warnings. Neither blocks the connection; audioIndex
            // selects which audio stream is awaited.
            var returnCodeAudio = convertIP.WaitForStreamState(ConvertIP.Types.StreamType.Audio,
                audioIndex,
                true,
                2500);

            // A video stream that is not ready is still connected; only the return code is logged.
            if (returnCodeVideo != ConvertIP.Types.ReturnCode.OK)
            {
                LogWarning("{Manager} Video stream is not ready {ReturnCodeStreamState}.",
                    ManagerTag,
                    returnCodeVideo);
            }

            if (returnCodeAudio != ConvertIP.Types.ReturnCode.OK)
            {
                LogWarning("{Manager} Audio stream is not ready {ReturnCodeStreamState}.",
                    ManagerTag,
                    returnCodeAudio);
            }

            // Create connection and keepAlive tokens
            string connectionToken = Guid.NewGuid().ToString();

            // Create Tx keep-alive for connection
            (OperationOutcome keepAliveOutcome, string keepAliveToken) = keepAliveProcessor.AddKeepAlive(
                connectionToken,
                ConnectionExpiredHandler);
            // The keep-alive is registered with ConnectionExpiredHandler, so a receiver that stops
            // sending heartbeats is disconnected through the queue. If registration fails, the
            // streams are turned off and the processor's outcome is returned as is.
            if (keepAliveOutcome.IsFailure())
            {
                DisableStreams();

                LogWarning("{Manager} Failed to create the connection keep-alive.", ManagerTag);
                return keepAliveOutcome;
            }

            // Start USB driver configuration
            // - Allow guest USB connection ?
            bool canEnableUsb = false;
            // USB goes to the host connection, and to guests only when sharing is
            // ShareAudioVideoUsb. Under ShareAudioVideo a guest gets audio and video without USB.
            if (isFirstConnection || (BaseObject.ConnectionSharing == ConnectionSharing.ShareAudioVideoUsb))
            {
                LogInformation("{Manager} Connection request from {ReceiverUuid} with USB address {ReceiverUsbAddress}. Connection will be {FirstConnection}.",
                    ManagerTag,
                    entry.In.ReceiverUuid,
                    entry.In.ReceiverUsbAddress,
                    isFirstConnection ? "the first one" : "guest");

                // Configures the USB driver for this receiver's UUID, USB address and the
                // encryption data from the request.
                OperationOutcome usbConfigurationResult = usbTransmitterManager.SetupTxForRx(
                    entry.In.ReceiverUuid,
                    entry.In.ReceiverUsbAddress,
                    entry.In.EncryptionData);

                // The connection is not in the dictionary yet, so undoing the streams and the
                // keep-alive is enough to roll back.
                if (usbConfigurationResult.IsFailure())
                {
                    DisableStreams();
                    _ = keepAliveProcessor.RemoveKeepAlive(connectionToken, keepAliveToken);

                    LogError("{Manager} Failed to configure the USB driver {Error}.",
                        ManagerTag,
                        usbConfigurationResult);

                    // These two outcomes are returned to the caller unchanged; any other USB
                    // failure is reported as UsbFailure.
                    if (usbConfigurationResult == OperationOutcome.UsbInvalidEncryption
                        || usbConfigurationResult == OperationOutcome.UsbInvalidIp)
                    {
                        return usbConfigurationResult;
                    }

                    return OperationOutcome.UsbFailure;
                }

                canEnableUsb = true;
            }
            else
            {
                LogInformation("{Manager} Skipped USB driver configuration; USB guest not allowed.", ManagerTag);
            }

            // A guest without USB is still connected, but its USB entry is reported as
            // ConfigurationFailed and IsActive is set false in the published status.
            if (!canEnableUsb)
            {
                LogWarning("{Manager} Failed to enable the usb stream.", ManagerTag);

                status = UpdateStreamStatus(StreamType.Usb,
                    0,
                    StreamConnectionStatus.ConfigurationFailed,
                    isPresent: null,
                    state: SignalState.Disabled);

                // Uses the oldStatus from before the video was enabled, so this event's old value
                // is the pre-connect status, not the previous step's.
                connectionStatus = connectionStatus with { IsActive = false, AllStreamConnectionStatus = status };
                SignalInternalDataChanged(this, DataOperation.Change, connectionStatus, oldStatus);
            }
            else
            {
                LogInformation("{Manager} Successfully enabled the usb stream", ManagerTag);

                status = UpdateStreamStatus(StreamType.Usb,
                    0,
                    StreamConnectionStatus.Enabled,
                    isPresent: null,
                    state: SignalState.Disabled);

                connectionStatus = connectionStatus with { IsActive = true, AllStreamConnectionStatus = status };
                SignalInternalDataChanged(this, DataOperation.Change, connectionStatus, oldStatus);
            }

            // Save connection data and keepAliveToken
            connectionDataByConnectionTokens.Add(connectionToken,
                new ConnectionData(
                    entry.In.ReceiverUuid,
                    entry.In.ReceiverUsbAddress,
                    keepAliveToken,
                    !isFirstConnection,
                    canEnableUsb));

            // Gather connection result
            if (!convertIP.GetVideoStreamDetails(out ConvertIP.Types.VideoStreamDetails? videoStreamDetails)
                || videoStreamDetails is null)
            {
                // The connection was already stored, so this rollback also removes it and
                // recomputes hasConnection.
                DisableStreams();
                _ = keepAliveProcessor.RemoveKeepAlive(connectionToken, keepAliveToken);
                connectionDataByConnectionTokens.Remove(connectionToken);
                hasConnection = connectionDataByConnectionTokens.Any();

                LogWarning("{Manager} Failed to get the video streaming details.", ManagerTag);
                return OperationOutcome.VideoStreamFailure;
            }

            LogInformation("{Manager} Video stream details: {Details}.", ManagerTag, videoStreamDetails);

            // Set only after the video details were read, so a failed lookup never leaves
            // hasConnection true for this connection.
            hasConnection = connectionDataByConnectionTokens.Any();

            var allAudioStreamDetails = new List<AudioStreamDetails>();

            // With FailNoSignal from the audio wait, no audio details are read and
            // AllAudioStreamDetails stays empty.
            if (returnCodeAudio != ConvertIP.Types.ReturnCode.FailNoSignal)
            {
                if (convertIP.GetAudioStreamDetails(audioIndex, out ConvertIP.Types.AudioStreamDetails? audioStreamDetails)
                    || audioStreamDetails is not null)
                {
                    LogInformation("{Manager} Digital audio stream details: {Details}.", ManagerTag, audioStreamDetails);
                    allAudioStreamDetails.Add(mapper.Map<InternalTypes.Streaming.AudioStreamDetails>(audioStreamDetails));
                }
                else
                {
                    LogWarning("{Manager} Failed to get the digital audio streaming details.", ManagerTag);
                }
            }
            else
            {
                LogWarning("{Manager} Audio is not present, audio stream details ignored.", ManagerTag);
            }

            LogInformation("{Manager} Connection established with {ReceiverUuid}.", ManagerTag, entry.In.ReceiverUuid);

            // The ExpectUnicast flags tell the receiver which streams were routed to it by the
            // unicast settings checked above.
            entry.Out = new ConnectResult
            {
                ConnectionToken = connectionToken,
                KeepAliveToken = keepAliveToken,
                ExpectUnicastVideoStream = videoSettings is not null && videoSettings.Scheme == RoutingScheme.UnicastAuto,
                ExpectUnicastAudioStream = audioSettings is not null && audioSettings.Scheme == RoutingScheme.UnicastAuto,
                HeartbeatInterval = receiverInterval,
                VideoStreamDetails = mapper.Map<VideoStreamDetails>(videoStreamDetails),
                AllAudioStreamDetails = allAudioStreamDetails,
                IsUsbAllowed = canEnableUsb,
            };

            // Update Connected Devices
            allConnectedDevices = connectionDataByConnectionTokens.Values.Select(x => new ConnectedDevice { Uuid = x.ReceiverUuid }).ToList();
            // Republished after each successful connect so observers see the receiver UUIDs of
            // every stored connection, guests included.
            SignalInternalDataChanged(this, DataOperation.Change, allConnectedDevices);
            return OperationOutcome.Success;
        }

        /// <summary>
        /// Checks that both tokens are present and that the keep-alive token matches the one stored
        /// for the connection before resetting its keep-alive timer. An unknown token or a mismatch
        /// both give UnknownConnection and leave IsAlive null.
        /// </summary>
        private OperationOutcome ProcessHeartbeat(HeartbeatEntry entry)
        {
            if (string.IsNullOrWhiteSpace(entry.ConnectionToken))
            {
                LogWarning("{Manager} Connection token in heartbeat request is null or whitespace.", ManagerTag);
                return OperationOutcome.InvalidParameter;
            }

            if (string.IsNullOrWhiteSpace(entry.KeepAliveToken))
            {
                LogWarning("{Manager} Keep-alive token in heartbeat request is null or whitespace.", ManagerTag);
                return OperationOutcome.InvalidParameter;
            }

            // The dictionary lookup rejects tokens from connections already removed, for example
            // after a disconnect, before the keep-alive processor is asked.
            if (!connectionDataByConnectionTokens.TryGetValue(entry.ConnectionToken, out var connectionData))
            {
                LogWarning("{Manager} Connection token in heartbeat request is unknown.", ManagerTag);
                return OperationOutcome.UnknownConnection;
            }
            else if (connectionData.KeepAliveToken != entry.KeepAliveToken)
            {
                LogWarning("{Manager} Keep-alive token in heartbeat request doesn't match the connection.", ManagerTag);
                return OperationOutcome.UnknownConnection;
            }

            // The processor can still report UnknownConnection, for example when its own
            // keep-alive for the token is gone; that case is only logged and returned.
            OperationOutcome result = keepAliveProcessor.OnHeartbeatReceived(entry.ConnectionToken, entry.KeepAliveToken);
            if (result == OperationOutcome.UnknownConnection)
            {
                LogWarning("{Manager} Keep alive not found with connection and keep-alive token in heartbeat request.", ManagerTag);
            }

            // IsAlive mirrors whether the processor accepted the heartbeat.
            entry.IsAlive = result.IsSuccess();
            return result;
        }

        /// <summary>
        /// Validates the tokens like ProcessHeartbeat, then removes the connection, republishes the
        /// device list, resets the reported stream status, turns off unicast streams and drops the
        /// keep-alive. ProcessConnectionSharing also calls it directly for each guest it evicts.
        /// </summary>
        private OperationOutcome ProcessDisconnect(DisconnectEntry entry)
        {
            if (!IsDeviceInTxMode())
            {
                LogWarning("{Manager} Disconnection request can be processed only on a transmitter device.", ManagerTag);
                return OperationOutcome.WrongOpeationMode;
            }

            if (string.IsNullOrWhiteSpace(entry.ConnectionToken))
            {
                LogWarning("{Manager} Connection token in disconnect request is null or whitespace.", ManagerTag);
                return OperationOutcome.InvalidParameter;
            }

            if (string.IsNullOrWhiteSpace(entry.KeepAliveToken))
            {
                LogWarning("{Manager} Keep-alive token in disconnect request is null or whitespace.", ManagerTag);
                return OperationOutcome.InvalidParameter;
            }

            if (!connectionDataByConnectionTokens.TryGetValue(entry.ConnectionToken, out var connectionData))
            {
                LogWarning("{Manager} Connection token in disconnect request is unknown.", ManagerTag);
                return OperationOutcome.UnknownConnection;
            }
            else if (connectionData.KeepAliveToken != entry.KeepAliveToken)
            {
                LogWarning("{Manager} Keep-alive token in disconnect request doesn't match the connection.", ManagerTag);
                return OperationOutcome.UnknownConnection;
            }

            // Remove connection and update hasConnection
            _ = connectionDataByConnectionTokens.Remove(entry.ConnectionToken);
            // The device list is rebuilt after the removal, so it holds only the remaining
            // connections.
            allConnectedDevices = connectionDataByConnectionTokens.Values.Select(x => new ConnectedDevice { Uuid = x.ReceiverUuid }).ToList();
            SignalInternalDataChanged(this, DataOperation.Change, allConnectedDevices);
            // Recomputed from the remaining connections; it stays true if other receivers are
            // still connected.
            hasConnection = connectionDataByConnectionTokens.Any();

            // Resets the reported Video, Audio and USB entries to Disabled and IsActive to false.
            UpdateFollowingDisconnection();

            // Only streams whose routing scheme is UnicastAuto are switched off here.
            DisableUnicastStreams();

            // A failed keep-alive removal is logged, but the disconnect still returns Success
            // because the connection is already gone from the dictionary.
            if (keepAliveProcessor.RemoveKeepAlive(entry.ConnectionToken, entry.KeepAliveToken).IsFailure())
            {
                LogWarning("{Manager} Keep-alive token in disconnect request doesn't match the connection.", ManagerTag);
            }

            LogInformation("{Manager} Disconnected from {ReceiverUuid}.", ManagerTag, connectionData.ReceiverUuid);
            return OperationOutcome.Success;
        }

        /// <summary>
        /// Rejects integer values with no named ConnectionSharing member and returns NoChange when
        /// the mode is unchanged. Otherwise the new mode is stored, persisted, published, and
        /// guests no longer allowed under it are disconnected.
        /// </summary>
        private OperationOutcome ProcessConnectionSharing(ConnectionSharingEntry entry)
        {
            if (!Enum.IsDefined(typeof(ConnectionSharing), entry.Sharing))
            {
                return OperationOutcome.InvalidSharing;
            }

            if (entry.Sharing != BaseObject.ConnectionSharing)
            {
                var previousValue = BaseObject.ConnectionSharing;
                // BaseObject is a record, so the new mode is set by replacing it, and the same
                // instance is written to the settings file.
                BaseObject = BaseObject with { ConnectionSharing = entry.Sharing };
                persistedSettings.Value = BaseObject;

                SignalInternalDataChanged(this, DataOperation.Change, BaseObject.ConnectionSharing, previousValue);

                // Discard guest if only one connection allowed
                if (BaseObject.ConnectionSharing == ConnectionSharing.ShareNone)
                {
                    // ToList takes a snapshot first, because ProcessDisconnect removes entries
                    // from the dictionary while the loop runs. ProcessDisconnect is called
                    // directly rather than through Disconnect because this code already runs
                    // inside queue processing.
                    var keyValues = connectionDataByConnectionTokens
                        .Where(x => x.Value.IsGuestConnection)
                        .ToList();
                    foreach (var item in keyValues)
                    {
                        _ = ProcessDisconnect(
                            new DisconnectEntry
                            {
                                ConnectionToken = item.Key,
                                KeepAliveToken = item.Value.KeepAliveToken,
                            });
                    }
                }

                else if (BaseObject.ConnectionSharing == ConnectionSharing.ShareAudioVideo)
                {
                    // Under ShareAudioVideo guests may keep audio and video, so only guests
                    // holding USB are disconnected. For example, of two guests where only one has
                    // IsUsbConnected, just that one is removed.
                    var usbGuests = connectionDataByConnectionTokens
                        .Where(x => x.Value.IsGuestConnection && x.Value.IsUsbConnected)
                        .ToList();
                    foreach (var item in usbGuests)
                    {
                        _ = ProcessDisconnect(
                            new DisconnectEntry
                            {
                                ConnectionToken = item.Key,
                                KeepAliveToken = item.Value.KeepAliveToken,
                            });
                    }
                }

                return OperationOutcome.Success;
            }

            return OperationOutcome.NoChange;
        }

        /// <summary>
        /// Transmitter mode is read from the current device status on each call, so it can change
        /// between the public pre-check and queue processing; ProcessConnect and ProcessDisconnect
        /// check again for that reason.
        /// </summary>
        private bool IsDeviceInTxMode()
        {
            return deviceStatusInfos.OperationalModeStatus == OperationalMode.Transmitter;
        }
        #endregion

        #region Private stuff for connection processing
        /// <summary>
        /// Called by the keep-alive processor when a connection expires. It goes through the public
        /// Disconnect, so the removal is queued like any other request; the returned task is not
        /// awaited.
        /// </summary>
        private void ConnectionExpiredHandler(string connectionToken, string keepAliveToken)
        {
            _ = Disconnect(connectionToken, keepAliveToken);
        }

        /// <summary>
        /// Turns off video and then audio at index 0 and records each result. A failed switch-off
        /// marks the stream Error, a successful one Disabled. Two change events are published, both
        /// with the status captured at entry as their old value.
        /// </summary>
        private void DisableStreams()
        {
            var oldStatus = connectionStatus;
            var status = new List<StreamConnectionBase>();
            // The same bool is reused for audio below, so after audio is processed it holds only
            // the audio result.
            var result = convertIP.SetStreamState(ConvertIP.Types.StreamType.Video, 0, false);
            if (!result)
            {
                LogWarning("{Manager} Failed to disable the video stream.", ManagerTag);

                status = UpdateStreamStatus(StreamType.Video, 0, StreamConnectionStatus.Error, isPresent: null,
                    state: SignalState.Unknown);
            }
            else
            {
                LogInformation("{Manager} Successfully disabled the video stream.", ManagerTag);

                status = UpdateStreamStatus(StreamType.Video, 0, StreamConnectionStatus.Disabled, isPresent: false);
            }

            // Written back before the audio update so that UpdateStreamStatus for audio starts
            // from the list that already has the new video entry.
            connectionStatus = connectionStatus with { AllStreamConnectionStatus = status };
            SignalInternalDataChanged(this, DataOperation.Change, connectionStatus, oldStatus);

            result = convertIP.SetStreamState(ConvertIP.Types.StreamType.Audio, 0, false);
            if (!result)
            {
                LogWarning("{Manager} Failed to disable the audio stream.", ManagerTag);

                status = UpdateStreamStatus(StreamType.Audio, 0, StreamConnectionStatus.Error, isPresent: null,
                    state: SignalState.Unknown);
            }
            else
            {
                LogInformation("{Manager} Successfully disabled the audio stream.", ManagerTag);

                status = UpdateStreamStatus(StreamType.Audio, 0, StreamConnectionStatus.Disabled, isPresent: false);
            }

            connectionStatus = connectionStatus with { IsActive = result == false, AllStreamConnectionStatus = status };
            SignalInternalDataChanged(this, DataOperation.Change, connectionStatus, oldStatus);
        }

        /// <summary>
        /// Used after a disconnect: turns off only the streams whose routing scheme is UnicastAuto
        /// and then recomputes IsActive from the live stream states. Nothing changes when neither
        /// stream uses UnicastAuto.
        /// </summary>
        private void DisableUnicastStreams()
        {
            _ = streamingSettingsInfos.TryGetStreamRoutingSettings(StreamType.Audio, 0, out StreamRoutingSettings? audioSettings);
            _ = streamingSettingsInfos.TryGetStreamRoutingSettings(StreamType.Video, 0, out StreamRoutingSettings? videoSettings);
            // Routing is read again rather than reused from ProcessConnect, since the settings may
            // have changed after the connection was made.
            if ((videoSettings is not null && videoSettings.Scheme == RoutingScheme.UnicastAuto)
                || (audioSettings is not null && audioSettings.Scheme == RoutingScheme.UnicastAuto))
            {
                var oldStatus = connectionStatus;
                var status = new List<StreamConnectionBase>();

                if (videoSettings is not null && videoSettings.Scheme == RoutingScheme.UnicastAuto)
                {
                    var result = convertIP.SetStreamState(ConvertIP.Types.StreamType.Video, 0, false);
                    if (!result)
                    {
                        LogWarning("{Manager} Failed to disable the unicast video stream.", ManagerTag);
                        status = UpdateStreamStatus(StreamType.Video, 0, StreamConnectionStatus.Error, isPresent: null,
                            state: SignalState.Unknown);
                    }
                    else
                    {
                        LogInformation("{Manager} Successfully disabled the unicast video stream.", ManagerTag);
                        status = UpdateStreamStatus(StreamType.Video, 0, StreamConnectionStatus.Disabled,
                            isPresent: false);
                    }

                    connectionStatus = connectionStatus with { AllStreamConnectionStatus = status };
                    SignalInternalDataChanged(this, DataOperation.Change, connectionStatus, oldStatus);
                    // Advancing oldStatus after each event makes every event report its immediate
                    // predecessor.
                    oldStatus = connectionStatus;
                }

                if (audioSettings is not null && audioSettings.Scheme == RoutingScheme.UnicastAuto)
                {
                    var result = convertIP.SetStreamState(ConvertIP.Types.StreamType.Audio, 0, false);
                    if (!result)
                    {
                        LogWarning("{Manager} Failed to disable the unicast audio stream.", ManagerTag);
                        status = UpdateStreamStatus(StreamType.Audio, 0, StreamConnectionStatus.Error, isPresent: null,
                            state: SignalState.Unknown);
                    }
                    else
                    {
                        LogInformation("{Manager} Successfully disabled the unicast audio stream.", ManagerTag);
                        status = UpdateStreamStatus(StreamType.Audio, 0, StreamConnectionStatus.Disabled,
                            isPresent: false);
                    }

                    connectionStatus = connectionStatus with { AllStreamConnectionStatus = status };
                    SignalInternalDataChanged(this, DataOperation.Change, connectionStatus, oldStatus);
                    oldStatus = connectionStatus;
                }

                // IsActive is updated only when both states can be read; it becomes true if either
                // stream is still enabled. If either query fails, the previous IsActive is kept.
                if (convertIP.TryGetStreamState(ConvertIP.Types.StreamType.Video, 0, out bool videoEnabled)
                    && convertIP.TryGetStreamState(ConvertIP.Types.StreamType.Audio, 0, out bool audioEnabled))
                {
                    connectionStatus = connectionStatus with { IsActive = videoEnabled || audioEnabled };
                    SignalInternalDataChanged(this, DataOperation.Change, connectionStatus, oldStatus);
                }
            }
        }

        /// <summary>
        /// Resets the published status after a disconnect in three steps: video and IsActive, then
        /// audio, then USB. All three events carry the status from before the first step as their
        /// old value.
        /// </summary>
        private void UpdateFollowingDisconnection()
        {
            var oldStatus = connectionStatus;
            var status = UpdateStreamStatus(StreamType.Video, 0, StreamConnectionStatus.Disabled, state: SignalState.Unknown);
            connectionStatus = connectionStatus with { IsActive = false, AllStreamConnectionStatus = status };
            SignalInternalDataChanged(this, DataOperation.Change, connectionStatus, oldStatus);

            status = UpdateStreamStatus(StreamType.Audio, 0, StreamConnectionStatus.Disabled, state: SignalState.Unknown);
            connectionStatus = connectionStatus with { AllStreamConnectionStatus = status };
            SignalInternalDataChanged(this, DataOperation.Change, connectionStatus, oldStatus);

            status = UpdateStreamStatus(StreamType.Usb, 0, StreamConnectionStatus.Disabled, state: SignalState.Disabled);
            connectionStatus = connectionStatus with { AllStreamConnectionStatus = status };
            SignalInternalDataChanged(this, DataOperation.Change, connectionStatus, oldStatus);
        }

        /// <summary>
        /// Builds a new list from the current connectionStatus, replacing only the entry whose type
        /// and index match with a copy that has the new connection status. Example: for [Video 0,
        /// Audio 0, Usb 0] and (Audio, 0, Enabled), only the middle entry changes. With no match,
        /// the list is returned with the same entries.
        /// </summary>
        private List<StreamConnectionBase> UpdateStreamStatus(
            StreamType streamType,
            int index,
            StreamConnectionStatus connectionStatus,
            int? bitrate = null,
            bool? isPresent = null,
            SignalState state = SignalState.Disabled)
        {
            var newStreamList = new List<StreamConnectionBase>();
            // Reads the field through "this." because the parameter of the same name is the
            // per-stream status; an empty sequence covers a status with no list.
            foreach (var stream in this.connectionStatus?.AllStreamConnectionStatus ??
                                   Enumerable.Empty<StreamConnectionBase>())
            {
                if (stream.StreamType == streamType && stream.Index == index)
                {
                    // Changes to the USB entry are also announced to UsbStreamStatusChanged
                    // subscribers. IsEncrypted is true exactly when the new status is Enabled.
                    if (stream.StreamType == StreamType.Usb)
                    {
                        var usbStatus = new UsbStreamStatus
                        {
                            StreamType = streamType,
                            Index = index,
                            IsEncrypted = connectionStatus == StreamConnectionStatus.Enabled,
                            StreamConnectionStatus = connectionStatus,
                        };
                        UsbStreamStatusChanged?.Invoke(this, usbStatus);
                    }

                    // A "with" copy keeps the entry's other values and its runtime record type,
                    // and changes only the listed properties.
                    var status = stream with
                    {
                        StreamType = streamType,
                        Index = index,
                        StreamConnectionStatus = connectionStatus,
                    };
                    newStreamList.Add(status);
                }
                else
                {
                    newStreamList.Add(stream);
                }
            }

            return newStreamList;
        }

        #endregion

        /// <summary>
        /// Carries a connection request into the queue; ProcessConnect sets Out only on success,
        /// and Connect reads it after the awaited result.
        /// </summary>
        private class ConnectionEntry : ManagerEntry<OperationOutcome>
        {
            /// <summary>
            /// Input data. Must be initialized before queuing entry.
            /// </summary>
            public required ConnectRequest In { get; init; }

            /// <summary>
            /// Output data. Initialized during entry processing.
            /// </summary>
            public ConnectResult? Out { get; set; }
        }

        /// <summary>
        /// Carries both tokens into ProcessHeartbeat; IsAlive is filled in there and read by
        /// HandleHeartbeat after the await.
        /// </summary>
        private class HeartbeatEntry : ManagerEntry<OperationOutcome>
        {
            /// <summary>
            /// Input data. Must be initialized before queuing entry.
            /// </summary>
            public required string ConnectionToken { get; init; }

            /// <summary>
            /// Input data. Must be initialized before queuing entry.
            /// </summary>
            public required string KeepAliveToken { get; init; }

            /// <summary>
            /// Output data. Initialized during entry processing.
            /// </summary>
            public bool? IsAlive { get; set; }
        }

        /// <summary>
        /// Also built directly by ProcessConnectionSharing, which passes each guest's stored tokens
        /// so the token checks in ProcessDisconnect pass.
        /// </summary>
        private class DisconnectEntry : ManagerEntry<OperationOutcome>
        {
            /// <summary>
            /// Input data. Must be initialized before queuing entry.
            /// </summary>
            public required string ConnectionToken { get; init; }

            /// <summary>
            /// Input data. Must be initialized before queuing entry.
            /// </summary>
            public required string KeepAliveToken { get; init; }
        }

        /// <summary>
        /// The requested sharing mode, checked against the defined ConnectionSharing values during
        /// processing.
        /// </summary>
        private class ConnectionSharingEntry : ManagerEntry<OperationOutcome>
        {
            /// <summary>
            /// Input data. Must be initialized before queuing entry.
            /// </summary>
            public required ConnectionSharing Sharing { get; init; }
        }

        /// <summary>
        /// Stored per connection token. IsGuestConnection is true when the connection was not
        /// first; IsUsbConnected records whether USB was configured for it.
        /// ProcessConnectionSharing filters on both flags, and the keep-alive token is checked on
        /// heartbeat and disconnect.
        /// </summary>
        private record ConnectionData(
            string ReceiverUuid,
            string ReceiverUsbIp,
            string KeepAliveToken,
            bool IsGuestConnection,
            bool IsUsbConnected);
    }
}
