/*
 * Keeps the device's video state: a default and an override EDID for each connector, HDMI
 * connection flags, the current input signal info, and persisted pass-through flags. Public
 * setters and status-provider events become typed entries on a DeviceQueue. ProcessConsumption
 * takes the entries one at a time, runs the matching Process method and completes each entry's
 * task with its OperationOutcome. Each accepted change updates the in-memory cache and raises
 * SignalInternalDataChanged. InitializeManagerAsync has to run first: it fills the connector and
 * EDID caches that the queued handlers index into, and it pushes stored overrides and pass-through
 * flags to convertIP.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using AppService.DeviceData;
using AppService.Managers;
using ConvertIP;
using ConvertIP.Types;
using EdidParser;
using FileStore;
using InternalTypes.Device;
using InternalTypes.Signal;
using InternalTypes.VideoSettings;
using LinuxExt.FileOperation;
using Microsoft.Extensions.Logging;
using SignalR.Events;
using VideoMode = ConvertIP.Types.VideoMode;
using VideoInfo = InternalTypes.Signal.VideoInfo;

namespace AppService.VideoSettings;

/// <summary>
/// Uses a plain object as the base object. All work on the shared dictionaries is serialized
/// through the device queue; only the initialization path touches them outside it.
/// </summary>
public class VideoManager : ManagerBase<
    object,
    DeviceEventsPriority,
    ManagerEntry<OperationOutcome>,
    OperationOutcome>, IVideoManager
{
    /// <summary>
    /// Queued when the status provider reports a new input signal. Processing reads only
    /// LatestVideoSignalInfo.
    /// </summary>
    protected class VideoSignalInfoChangeEntry : ManagerEntry<OperationOutcome>
    {
        public required ConvertIP.Types.VideoInfo     PreviousVideoSignalInfo { get; init; }
        public required ConvertIP.Types.VideoInfo     LatestVideoSignalInfo   { get; init; }
    }
	
    /// <summary>
    /// Carries the raw EDID bytes that SetEdidOverride receives. The bytes are validated only when
    /// the entry is consumed, not when it is enqueued.
    /// </summary>
    protected class EdidOverrideEntry : ManagerEntry<OperationOutcome>
    {
        public required int   ConnectorId { get; init; }
        public required byte[] Edid        { get; init; }
    }
	
    protected class EdidDeleteEntry : ManagerEntry<OperationOutcome>
    {
        public required int ConnectorId { get; init; }
    }
	
    /// <summary>
    /// Queued on HDMI hot-plug changes. ProcessHdmiStatusChanged compares NewStatus against
    /// hdmiConnectorsState instead of against OldStatus.
    /// </summary>
    protected class HdmiStatusEntry : ManagerEntry<OperationOutcome>
    {
        public required HdmiStatus OldStatus        { get; init; }
        public required HdmiStatus NewStatus        { get; init; }
    }
	
    /// <summary>
    /// Enable is compared with the persisted flag for ConnectorId, so re-sending the current value
    /// yields Unchanged.
    /// </summary>
    protected class EnableVideoPassThroughEntry : ManagerEntry<OperationOutcome>
    {
        public required int   ConnectorId { get; init; }
        public required bool  Enable      { get; init; }
    }

    private readonly IConvertIP                                            convertIP;
    private readonly IR5StatusProvider                                     r5StatusProvider;
    private readonly IFileSystemOperationProvider                          fileSystemOperationProvider;
    private readonly IDeviceStatusGetters                                  deviceStatus;
    private readonly IFileStore<VideoSettingsData>                       persistedSettings;
    /// <summary>
    /// Maps a connector index to a pair (default, override). The override item is null when no
    /// override file was loaded or after a delete. Entries are created by InitializeCachedEdids,
    /// and the processing methods index this map directly.
    /// </summary>
    private readonly ConcurrentDictionary<int, (EdidInfo, EdidInfo)> edidsOverrides              = new();
    /// <summary>
    /// Connector index to plugged flag. It is filled for every index below VideoConnectorCount by
    /// InitializeConnectorState, and ProcessHdmiStatusChanged reads it with the indexer.
    /// </summary>
    private readonly Dictionary<int, bool> hdmiConnectorsState            = new();
    /// <summary>
    /// Replaced as a whole object on each signal update rather than mutated, so readers of
    /// VideoSignalInfo see either the old snapshot or the new one.
    /// </summary>
    private          VideoInfo                                                   videoSignalInfo            = new();

    protected override string ManagerTag => "[Settings/IO/Video]";

    public VideoInfo VideoSignalInfo => videoSignalInfo;
    
    public VideoManager(
        ILoggerFactory            loggerFactory,
	    IConvertIP                convertIP,
	    IR5StatusProvider         r5StatusProvider,
	    IFileSystemOperationProvider fileSystemOperationProvider,
	    IDeviceStatusGetters      deviceStatus,
	    IFileStoreFactory         fileStoreFactory
    ) : base(new DeviceQueue(loggerFactory), loggerFactory)
	{
		this.convertIP                   = convertIP;
		this.deviceStatus                = deviceStatus;
		this.fileSystemOperationProvider = fileSystemOperationProvider;
		this.r5StatusProvider            = r5StatusProvider;
        r5StatusProvider.HdmiStatusChanged       += R5StatusProvider_HdmiStatusChanged;
        r5StatusProvider.VideoSignalInfoChanged  += R5StatusProvider_VideoSignalInfoChanged;
        // The settings file name is prefixed with the operational mode, so each mode keeps its own
        // pass-through settings file.
        string filename = $"{deviceStatus.OperationalModeStatus}.video-settings.json";
        persistedSettings = fileStoreFactory.Create<VideoSettingsData>(filename, TimeSpan.FromMilliseconds(1500.0));
    }

    /// <summary>
    /// Runs once. A later call returns Unchanged because InitDone is set even when a step fails
    /// (success false keeps InitDone false, so a failed run can be retried).
    /// </summary>
    public override Task<OperationOutcome> InitializeManagerAsync()
    {
	    if (!InitDone)
	    {
            bool success = true;
            // On non-Linux platforms the connector and EDID caches are left empty and success
            // stays true.
            if (fileSystemOperationProvider.OperatingSystem.IsOsPlatformLinux())
            {
                // Connector state must be filled before any HDMI status entry is processed. Cached
                // EDIDs must be loaded before ApplyEdidsOverridesToR5, which iterates
                // edidsOverrides.
                InitializeConnectorState();
			    OperationOutcome edidInitOutcome = InitializeCachedEdids();
			    OperationOutcome outcome         = ApplyEdidsOverridesToR5();
			    success = edidInitOutcome.IsSuccess() && outcome.IsSuccess();
            }
		    // Called directly rather than enqueued, so the signal snapshot is current before the
		    // first event is fired.
		    ProcessVideoSignalInfoUpdate(r5StatusProvider.CurrentVideoSignalInfo);
		    InitializePassthrough();
		    FireFirstEventToInitializeObserver();
		    r5StatusProvider.HdmiStatusChanged += R5StatusProvider_HdmiStatusChanged;
	        InitDone = success;
	        if (success)
	        {
	            Logger.LogInformation("{ManagerTag} Initialization successful.",ManagerTag);
	        }
	        else
	        {
                Logger.LogWarning("{ManagerTag} Initialization failed.",ManagerTag);
	        }
	    
            return Task.FromResult(success ? OperationOutcome.Success : OperationOutcome.Failure);
        }

        return Task.FromResult(OperationOutcome.Unchanged);
    }

    /// <summary>
    /// Returns a copy, so callers can enumerate it while the queue updates the concurrent map.
    /// </summary>
    public Dictionary<int, (EdidInfo Default, EdidInfo Override)> GetAllEdidsInfos()
    {
        return new Dictionary<int, (EdidInfo, EdidInfo)>(edidsOverrides);
    }

    public bool GetEdidDefault(int connector, [NotNullWhen(true)] out EdidInfo? edidInfo)
    {
        // For a connector with no entry, GetValueOrDefault yields a tuple of nulls, so the method
        // returns false with edidInfo null.
        edidInfo = edidsOverrides.GetValueOrDefault(connector).Item1;
        return edidInfo != null;
    }

    public bool GetEdidOverride(int connector, [NotNullWhen(true)] out EdidInfo? edidInfo)
    {
        edidInfo = edidsOverrides.GetValueOrDefault(connector).Item2;
        return edidInfo != null;
    }

    /// <summary>
    /// The returned task completes only when the queue consumes the entry and
    /// ProcessSetEdidOverride has finished.
    /// </summary>
    public Task<OperationOutcome> SetEdidOverride(int connector, byte[] stream)
    {
        return EnqueueItem(new EdidOverrideEntry { ConnectorId = connector, Edid = stream }, DeviceEventsPriority.DeviceChange);
    }

    public Task<OperationOutcome> DeleteEdidOverride(int connector)
    {
        return EnqueueItem(new EdidDeleteEntry { ConnectorId = connector }, DeviceEventsPriority.DeviceChange);
    }

    public Task<OperationOutcome> EnableVideoPassThrough(int connector, bool enable)
    {
        return EnqueueItem(new EnableVideoPassThroughEntry { ConnectorId = connector, Enable = enable }, DeviceEventsPriority.DeviceChange);
    }

    public Dictionary<int, bool> PassThroughEnabledByConnectorId()
    {
        // Copied so that callers never hold the dictionary instance that ProcessUpdatePassThrough
        // mutates.
        Dictionary<int, bool> passThroughEnabledByConnectorId = persistedSettings.Value.PassThroughEnableByConnectorId;
        return new Dictionary<int, bool>(passThroughEnabledByConnectorId);
    }

    public Dictionary<int, bool> HdmiConnectedByConnectorId()
    {
        return new Dictionary<int, bool>(hdmiConnectorsState);
    }

    protected override object InitBaseObject()
    {
        return new object();
    }

    /// <summary>
    /// Dispatches on the runtime type of the queued entry. Each known branch completes that entry's
    /// TaskCompletionSource with the outcome, which resumes the caller awaiting EnqueueItem.
    /// </summary>
    protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<OperationOutcome>>? entry)
    {
        if (entry?.Value is EdidOverrideEntry edidOverrideEntry)
        {
            Logger.LogTrace("{ManagerTag} Processing EDID override changed entry.",(object)ManagerTag);
            OperationOutcome outcome = ProcessSetEdidOverride(edidOverrideEntry.ConnectorId,edidOverrideEntry.Edid);
            edidOverrideEntry.TaskCompletionSource.SetResult(outcome);
        }
        else if (entry?.Value is EdidDeleteEntry edidDeleteEntry)
        {
            Logger.LogTrace("{ManagerTag} Processing EDID override deleted entry.",ManagerTag);
            OperationOutcome outcome = ProcessDeleteEdidOverride(edidDeleteEntry.ConnectorId);
            edidDeleteEntry.TaskCompletionSource.SetResult(outcome);
        }
        else if (entry?.Value is VideoSignalInfoChangeEntry videoSignalInfoChangeEntry)
        {
            OperationOutcome outcome = ProcessVideoSignalInfoUpdate(videoSignalInfoChangeEntry.LatestVideoSignalInfo);
            videoSignalInfoChangeEntry.TaskCompletionSource.SetResult(outcome);
        }
        else if (entry?.Value is HdmiStatusEntry hdmiStatusEntry)
        {
            Logger.LogTrace("{ManagerTag} Processing HDMI status changed entry.", (object)ManagerTag);
            OperationOutcome outcome = ProcessHdmiStatusChanged(hdmiStatusEntry.NewStatus);
            hdmiStatusEntry.TaskCompletionSource.SetResult(outcome);
        }
        else if (entry?.Value is EnableVideoPassThroughEntry enableVideoPassThroughEntry)
        {
            Logger.LogTrace("{ManagerTag} Processing pass through changed entry.",(object)ManagerTag);
            OperationOutcome outcome = ProcessUpdatePassThrough(enableVideoPassThroughEntry.ConnectorId,enableVideoPassThroughEntry.Enable);
            enableVideoPassThroughEntry.TaskCompletionSource.SetResult(outcome);
        }
        else
        {
            Logger.LogError("{ManagerTag} Unknown action request {QueueEntryType} - no processing done !",(object)ManagerTag,(object)entry?.Value?.GetType().Name??"null");
        }
    }
    
    /// <summary>
    /// Builds a Default-usage EdidInfo. An all-zero buffer keeps only the raw bytes and connector
    /// id, and the parser is not run on it.
    /// </summary>
    private EdidInfo GetEdidInfoFromBytes(byte[] edid, int connectorId)
    {
        EdidInfo outputEdidInfo = new EdidInfo
        {
            Edid = edid,
            DisplayConnectorId = connectorId,
            Usage = EdidUsage.Default, 
        };
        if (!edid.All(x => x == 0))
        {
            EdidParser.EdidParser edidObject = new EdidParser.EdidParser(edid);
            // When parsing fails, the unparsed EdidInfo with raw bytes is still returned; only an
            // error is logged.
            if (!edidObject.InitializationFailed)
            {
                outputEdidInfo = outputEdidInfo with
                {
                    Manufacturer   = edidObject.ManufacturerName,
                    SerialNumber   = edidObject.SerialNumber,
                    Model          = edidObject.ModelName,
                    PreferredMode = new InternalTypes.VideoSettings.VideoMode
                    {
                        Height      = (int)((VidParamTiming)edidObject.PreferredMode).GetVerticalActive(),
                        Width       = (int)((VidParamTiming)edidObject.PreferredMode).GetHorizontalActive(),
                        RefreshRate = (float)((VidParamTiming)edidObject.PreferredMode).GetVerticalRateInHz()
                    }
                };
            }
            else
            {
                Logger.LogError("{ManagerTag} Error occurred while parsing EDID for display connector {ConnectorId}.",
                    ManagerTag, connectorId);
            }
        }

        return outputEdidInfo;
    }
    
	private void R5StatusProvider_VideoSignalInfoChanged(object? sender, R5StatusChangedEventArgs<ConvertIP.Types.VideoInfo> e)
	{
		// The returned task is discarded. The handler only enqueues, so hardware events never run
		// processing on the provider's thread.
		EnqueueItem(
			new VideoSignalInfoChangeEntry
			{
				PreviousVideoSignalInfo = e.PreviousStatus,
				LatestVideoSignalInfo   = e.Status
			},
			DeviceEventsPriority.StreamStatusChange
		);
	}

	private void R5StatusProvider_HdmiStatusChanged(object? sender, R5StatusChangedEventArgs<HdmiStatus> e)
	{
		EnqueueItem(
			new HdmiStatusEntry
			{
				OldStatus        = e.PreviousStatus,
				NewStatus        = e.Status
			},
			DeviceEventsPriority.DeviceChange
		);
	}
	
    /// <summary>
    /// Order matters: validate, parse, push to convertIP, write the file, and only then update the
    /// cache and signal. A failure at any step returns before the cache changes. A file write
    /// failure returns after convertIP has already received the EDID.
    /// </summary>
    private OperationOutcome ProcessSetEdidOverride(int connector, byte[] edid)
    {
        // Example: with connector -1, or connector equal to VideoConnectorCount, the method
        // returns FailureInvalidParameter before the bytes are inspected.
        if (connector < 0 || connector >= VideoSettingsConstants.VideoConnectorCount)
        {
            Logger.LogWarning("{ManagerTag} Connector {ConnectorId} is out of range.",ManagerTag,connector);
            return OperationOutcome.FailureInvalidParameter;
        }

        if (edid.Length == 0)
        {
            Logger.LogError("{ManagerTag} Edid stream was empty.",ManagerTag);
            return OperationOutcome.FailureEmptyParameter;
        }

        // Take returns fewer bytes than the pattern length when the stream is shorter, so
        // SequenceEqual fails and a too-short stream is rejected here. A stream longer than
        // MaxEdidBytes is rejected as well.
        if (!edid.Take(InternalTypes.VideoSettings.EdidInfo.FixedHeaderPattern.Length).ToArray().SequenceEqual(InternalTypes.VideoSettings.EdidInfo.FixedHeaderPattern) || 
            edid.Length > InternalTypes.VideoSettings.EdidInfo.MaxEdidBytes)
        {
            Logger.LogError("{ManagerTag} Edid stream was invalid.",ManagerTag);
            return OperationOutcome.FailureTechnical;
        }

        EdidInfo edidOverride = new EdidInfo
        {
            DisplayConnectorId = connector,
            Edid               = edid,
            Usage              = EdidUsage.Override
        };
        // Unlike GetEdidInfoFromBytes, a parse failure here rejects the override instead of
        // keeping the raw bytes.
        EdidParser.EdidParser edidObject = new(edid);
        if (!edidObject.InitializationFailed)
        {
            edidOverride = edidOverride with
            {
                Manufacturer   = edidObject.ManufacturerName,
                SerialNumber   = edidObject.SerialNumber,
                Model          = edidObject.ModelName,
                PreferredMode  = new InternalTypes.VideoSettings.VideoMode
                {
                    Height      = (int)((VidParamTiming)edidObject.PreferredMode).GetVerticalActive(),
                    Width       = (int)((VidParamTiming)edidObject.PreferredMode).GetHorizontalActive(),
                    RefreshRate = (float)((VidParamTiming)edidObject.PreferredMode).GetVerticalRateInHz()
                }
            };
        }
        else
        {
            Logger.LogError("{ManagerTag} Error occurred while parsing EDID.",ManagerTag);
            return OperationOutcome.FailureTechnical;
        }

        if (!convertIP.SetEdid(connector, edid))
        {
            Logger.LogError("{ManagerTag} Exception when applying EDID to R5.",ManagerTag);
            return OperationOutcome.FailureTechnical;
        }

        // The file written here is what InitializeCachedEdids reads back at the next start to
        // restore the override.
        string edidPath = VideoSettingsPath.GetEdidFilePath(connector);
        try
        {
            fileSystemOperationProvider.File.WriteAllBytes(edidPath, edid);
        }
        catch (Exception e)
        {
            Logger.LogError(e,"{ManagerTag} Exception when writing EDID to path {Path}.",ManagerTag,edidPath);
            return OperationOutcome.FailureTechnical;
        }

        // Uses the indexer, which expects the connector entry created during initialization. The
        // default item of the pair is kept as is.
        EdidInfo oldValue = edidsOverrides[connector].Item2; 
        edidsOverrides[connector] = (edidsOverrides[connector].Item1,edidOverride);
		SignalInternalDataChanged(this,DataOperation.Changed,edidOverride,oldValue);

        return OperationOutcome.Success;
    }
    
    /// <summary>
    /// Returns Unchanged when no override file exists for the connector, without calling convertIP.
    /// </summary>
    private OperationOutcome ProcessDeleteEdidOverride(int connector)
    {
        if (connector < 0 || connector >= VideoSettingsConstants.VideoConnectorCount)
        {
            Logger.LogWarning("{ManagerTag} Connector {ConnectorId} is out of range.",ManagerTag,connector);
            return OperationOutcome.FailureInvalidParameter;
        }

        string edidPath = VideoSettingsPath.GetEdidFilePath(connector);
        if (!fileSystemOperationProvider.File.Exists(edidPath))
        {
            Logger.LogInformation("{ManagerTag} No edid to delete for connector {ConnectorId}.",ManagerTag,connector);
            return OperationOutcome.Unchanged;
        }

        try
        {
            // Passing null to SetEdid clears the override on the device. Only a thrown exception
            // counts as failure here; the returned value is not checked.
            convertIP.SetEdid(connector, null);
        }
        catch (Exception e)
        {
            Logger.LogError(e,"{ManagerTag} Exception when deleting EDID on R5.",ManagerTag);
            return OperationOutcome.FailureTechnical;
        }

        try
        {
            fileSystemOperationProvider.File.Delete(edidPath);
        }
        catch (Exception e)
        {
            Logger.LogError(e,"{ManagerTag} Exception when deleting EDID in path {Path}.",ManagerTag,edidPath);
            return OperationOutcome.FailureTechnical;
        }

        EdidInfo oldValue = edidsOverrides[connector].Item1;
        // Sets the override item to null, which is how the getters and ProcessHdmiStatusChanged
        // recognise "no override".
        edidsOverrides[connector] = (edidsOverrides[connector].Item1, null!);
        SignalInternalDataChanged(this, DataOperation.Changed, oldValue, null);

        return OperationOutcome.Success;
    }

    /// <summary>
    /// A null input resets the snapshot to an empty VideoInfo. Pixel format and scan type are cast
    /// between enum types by numeric value. The method always returns Success.
    /// </summary>
    private OperationOutcome ProcessVideoSignalInfoUpdate(ConvertIP.Types.VideoInfo? latestVideoSignalInfo)
    {
        videoSignalInfo = latestVideoSignalInfo is not null
            ? new VideoInfo
            {
                VideoMode       = new InternalTypes.VideoSettings.VideoMode
                {
                    Height = latestVideoSignalInfo.VideoMode.Height,
                    Width = latestVideoSignalInfo.VideoMode.Width,
                    RefreshRate = latestVideoSignalInfo.VideoMode.RefreshRate,
                },
                PixelFormat     = (InternalTypes.Streaming.PixelFormat)latestVideoSignalInfo.PixelFormat,
                ResolutionScan  = (InternalTypes.Signal.ResolutionScan)latestVideoSignalInfo.ResolutionScan
            }
            : new VideoInfo();

        SignalInternalDataChanged(this, DataOperation.Changed, videoSignalInfo, null);
        
        return OperationOutcome.Success;
    }
    
    /// <summary>
    /// Returns Success when at least one connector flag flipped. It returns Unchanged otherwise,
    /// even if the default output EDID was refreshed.
    /// </summary>
    private OperationOutcome ProcessHdmiStatusChanged(HdmiStatus latestStatus)
    {
        OperationOutcome outcome = OperationOutcome.Success;
        // Example: stored input flag false and IsInputConnected true gives a change; the flag
        // becomes true and one change signal is sent. The same status again gives no change.
        bool inputConnectorHasChanged = hdmiConnectorsState[VideoSettingsConstants.DefaultStreamConnectorIndex] != latestStatus.IsInputConnected;
        if (inputConnectorHasChanged)
        {
            hdmiConnectorsState[VideoSettingsConstants.DefaultStreamConnectorIndex] = latestStatus.IsInputConnected;
            SignalInternalDataChanged(this,DataOperation.Changed,hdmiConnectorsState,null);
            Logger.LogInformation("{ManagerTag} Input connector became {NewState}.",ManagerTag,latestStatus.IsInputConnected?"Connected":"Disconnected");
        }

        bool outputConnectorHasChanged = hdmiConnectorsState[VideoSettingsConstants.DefaultDisplayConnectorIndex] != latestStatus.IsOutputConnected;
        if (outputConnectorHasChanged)
        {
            hdmiConnectorsState[VideoSettingsConstants.DefaultDisplayConnectorIndex] = latestStatus.IsOutputConnected;
            // When both connectors flip in one status, two change signals are raised, each
            // carrying the whole dictionary.
            SignalInternalDataChanged(this,DataOperation.Changed,hdmiConnectorsState,null);
            Logger.LogInformation("{ManagerTag} Output connector became {NewState}.",ManagerTag,latestStatus.IsOutputConnected?"Connected":"Disconnected");
        }
        
        //Default EDID
        if (edidsOverrides[VideoSettingsConstants.DefaultDisplayConnectorIndex].Item2 == null!)
        {
            // An unplugged output uses a zero-filled buffer of standard length, which
            // GetEdidInfoFromBytes turns into a bare EdidInfo with no parsed fields.
            byte[] outputEdid = hdmiConnectorsState[VideoSettingsConstants.DefaultDisplayConnectorIndex]?latestStatus.CurrentOutputEdid:new byte[InternalTypes.VideoSettings.EdidInfo.StandardEdidLength];
            EdidInfo outputEdidInfo = GetEdidInfoFromBytes(outputEdid,VideoSettingsConstants.DefaultDisplayConnectorIndex);
            // The cache entry and signal are updated only when the new EdidInfo differs from the
            // stored default by EdidInfo equality.
            if (outputEdidInfo != edidsOverrides[VideoSettingsConstants.DefaultDisplayConnectorIndex].Item1)
            {
                edidsOverrides[VideoSettingsConstants.DefaultDisplayConnectorIndex] = (outputEdidInfo,edidsOverrides[VideoSettingsConstants.DefaultDisplayConnectorIndex].Item2);
                SignalInternalDataChanged(this,DataOperation.Changed,outputEdidInfo,null);
                Logger.LogDebug("{ManagerTag} New output default EDID status info: {Info}.",ManagerTag,outputEdidInfo);
            }
        }

        if (!inputConnectorHasChanged && !outputConnectorHasChanged)
        {
            //Not really a change in connector status, no need to fire event.
            outcome = OperationOutcome.Unchanged;
        }
        
        return outcome;
    }

    /// <summary>
    /// Only a connector already present in the persisted settings can be changed. A missing key
    /// returns FailureUnhandledException, not FailureInvalidParameter.
    /// </summary>
    private OperationOutcome ProcessUpdatePassThrough(int connectorId, bool enable)
    {
        if (connectorId < 0 || connectorId >= VideoSettingsConstants.VideoConnectorCount)
        {
            Logger.LogWarning("{ManagerTag} Connector {ConnectorId} is out of range.", ManagerTag, connectorId);
            return OperationOutcome.FailureInvalidParameter;
        }
        Dictionary<int, bool> passThroughSetting = persistedSettings.Value.PassThroughEnableByConnectorId;
        if (passThroughSetting.TryGetValue(connectorId, out bool oldPassThroughValue))
        {
            if (oldPassThroughValue != enable)
            {
                // SetPassThroughEnable takes no connector argument. The persisted flag is updated
                // only after it returns OK, so a device failure leaves the stored setting
                // unchanged.
                ReturnCode returnCode = convertIP.SetPassThroughEnable(enable);
                if (returnCode != ReturnCode.OK)
                {
                    return OperationOutcome.FailureTechnical;
                }
                passThroughSetting[connectorId] = enable;
                // Value is reassigned with a with-expression instead of only mutating the
                // dictionary in place.
                persistedSettings.Value = persistedSettings.Value with
                {
                    PassThroughEnableByConnectorId = passThroughSetting
                };
                SignalInternalDataChanged(this, DataOperation.Changed, (connectorId,enable), null);
                return OperationOutcome.Success;
            }
            
            return OperationOutcome.Unchanged;
            
        }
        Logger.LogWarning("{ManagerTag} Pass through setting for connector {ConnectorId} is not found.", ManagerTag,
            connectorId);
        return OperationOutcome.FailureUnhandledException;
    }

    
    /// <summary>
    /// Every index gets an entry. Indexes other than the stream and display connectors are stored
    /// as unplugged.
    /// </summary>
    private void InitializeConnectorState()
    {
        for (int i = 0; i < VideoSettingsConstants.VideoConnectorCount; i++)
        {
            bool isPlugged = false;
            if (i == VideoSettingsConstants.DefaultStreamConnectorIndex)
            {
                isPlugged = r5StatusProvider.CurrentHdmiStatus.IsInputConnected;
            }
            else if (i == VideoSettingsConstants.DefaultDisplayConnectorIndex)
            {
                isPlugged = r5StatusProvider.CurrentHdmiStatus.IsOutputConnected;
            }
            hdmiConnectorsState[i] = isPlugged;
        }
    }
    
    /// <summary>
    /// Fills edidsOverrides for every connector index. A failure while reading the default EDIDs
    /// returns before any entry is written, so the cache stays empty.
    /// </summary>
    private OperationOutcome InitializeCachedEdids()
    {
        List<byte[]> defaultEdids = new List<byte[]>();
        try
        {
            //Get default EDIDs
            byte[] inputEdid;
            // The input default file is only read in Transmitter mode. Other modes use a zero-filled
            // buffer, which GetEdidInfoFromBytes treats as no display.
            if (deviceStatus.OperationalModeStatus == OperationalMode.Transmitter)
            {
                inputEdid = fileSystemOperationProvider.File.ReadAllBytes(VideoSettingsConstants.DefaultInputEdidPath);
            }
            else
            {
                inputEdid = new byte[InternalTypes.VideoSettings.EdidInfo.StandardEdidLength];
            }

            defaultEdids.Add(inputEdid);
            // A null result is treated as a read failure and aborts initialization of the cache
            // with FailureTechnical.
            byte[]? outputEdid = convertIP.ReadOutputEdidStatus();
            if (outputEdid != null)
            {
                defaultEdids.Add(outputEdid);
            }
            else
            {
                Logger.LogError("{ManagerTag} Exception while reading R5 default output EDID.", ManagerTag);
                return OperationOutcome.FailureTechnical;
            }
        }
        catch (Exception e)
        {
            Logger.LogError(e, "{ManagerTag} Exception while reading R5 default EDIDs.", ManagerTag);
            return OperationOutcome.FailureTechnical;
        }
       

        // Connector i takes defaultEdids[i], so the input EDID, added first, goes to index 0 and
        // the output EDID to index 1.
        for (int i = 0; i < VideoSettingsConstants.VideoConnectorCount; i++)
        {
            byte[] outputEdid = defaultEdids[i];
                
            EdidInfo outputEdidInfo = GetEdidInfoFromBytes(outputEdid, i);

            //Override EDIDs
            EdidInfo? outputEdidOverride = null;
            string edidPath = VideoSettingsPath.GetEdidFilePath(i);
            if (fileSystemOperationProvider.File.Exists(edidPath))
            {
                try
                {
                    // If reading the override file throws, the override stays null and the loop
                    // continues with the next connector. If only parsing fails, an Override
                    // EdidInfo holding the raw bytes is kept.
                    byte[] edid = fileSystemOperationProvider.File.ReadAllBytes(edidPath);
                    outputEdidOverride = new EdidInfo
                    {
                        Edid = edid,
                        DisplayConnectorId = i,
                        Usage = EdidUsage.Override, 
                    };
                    EdidParser.EdidParser edidObject = new EdidParser.EdidParser(edid);
                    if (!edidObject.InitializationFailed)
                    {
                        outputEdidOverride = outputEdidOverride with
                        {
                            Manufacturer   = edidObject.ManufacturerName,
                            SerialNumber   = edidObject.SerialNumber,
                            Model          = edidObject.ModelName,
                            PreferredMode = new InternalTypes.VideoSettings.VideoMode
                            {
                                Height      = (int)((VidParamTiming)edidObject.PreferredMode).GetVerticalActive(),
                                Width       = (int)((VidParamTiming)edidObject.PreferredMode).GetHorizontalActive(),
                                RefreshRate = (float)((VidParamTiming)edidObject.PreferredMode).GetVerticalRateInHz()
                            }
                        };
                    }
                    else if(outputEdid.Any(x => x != 0))
                    {
                        Logger.LogError("{ManagerTag} Error occurred while parsing override EDID for display connector {ConnectorId}.",
                            ManagerTag,
                            i);
                    }
                }
                catch (Exception e)
                {
                    Logger.LogError(e,"{ManagerTag} Error occurred while reading override EDID file for display connector {ConnectorId}.",
                        ManagerTag,i);
                }
            }
            edidsOverrides[i] = (outputEdidInfo, outputEdidOverride);
        }
        return OperationOutcome.Success;
    }

    /// <summary>
    /// Skipped in Ice mode. Otherwise it applies each persisted flag to convertIP, logging failures
    /// without changing the outcome of initialization.
    /// </summary>
    private void InitializePassthrough()
    {
        if (deviceStatus.OperationalModeStatus is OperationalMode.Ice )
        {
            return;
        }
        
        // With no stored entries, a single entry for connector 1 set to true is created and
        // persisted before being applied.
        if(!persistedSettings.Value.PassThroughEnableByConnectorId.Any())
        {
            Dictionary<int, bool> passThroughEnableByConnectorId = persistedSettings.Value.PassThroughEnableByConnectorId;
            passThroughEnableByConnectorId[1] = true;
            persistedSettings.Value = persistedSettings.Value with
            {
                PassThroughEnableByConnectorId = passThroughEnableByConnectorId
            };
        }
        
        foreach (var entry in persistedSettings.Value.PassThroughEnableByConnectorId)
        {
            ReturnCode returnCode = convertIP.SetPassThroughEnable(entry.Value);
            if (returnCode != ReturnCode.OK)
            {
                Logger.LogError(
                    "{ManagerTag} Error while setting pass through on connector {ConnectorId}.",ManagerTag,entry.Key);
            }
        }
    }

    /// <summary>
    /// Pushes every loaded override, continuing past failures. The result is FailureTechnical if
    /// any SetEdid call returned false, and Success if none did or no overrides exist.
    /// </summary>
    private OperationOutcome ApplyEdidsOverridesToR5()
    {
        var outcome = OperationOutcome.Success;
        foreach (var (connectorId,edidsExtension) in edidsOverrides)
        {
            if (edidsExtension.Item2 != null && !convertIP.SetEdid(connectorId,edidsExtension.Item2.Edid))
            {
                Logger.LogError("{ManagerTag} Error when applying override EDID",ManagerTag);
                outcome = OperationOutcome.FailureTechnical;
            }
        }
        return outcome;
    }
}
