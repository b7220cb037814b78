/*
 * Exposes a two-connector HDMI video model, one input and one output, to public consumers, backed
 * by a video manager. The constructor subscribes to the manager's change event and then seeds
 * caches of connector info, plug state, EDID status, pass-through settings and pass-through
 * status. Reads come from those caches, while EDID overrides and pass-through enablement are
 * forwarded to the manager. The cache changes only when the manager reports back through
 * InternalDataChangedHandler, which updates the matching dictionary, recomputes pass-through
 * status and re-raises PublicDataChanged with public types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AutoMapper;
using InternalTypes;
using InternalTypes.Device;
using InternalTypes.Signal;
using InternalTypes.VideoSettings;
using Microsoft.Extensions.Logging;
using SignalR.Events;
using System.Diagnostics.CodeAnalysis;
using AppService.VideoSettings;
using FrameworkExt;

namespace AppService.Controllers
{
    public class VideoAdapter : IVideoAdapter, IPublicDataEventSource
    {
        public event System.EventHandler<EventArgs<(DataOperation, object)>>? PublicDataChanged;
        /// <summary>
        /// InitCache seeds only connector ids 0 and 1, and ConnectorIdIsValid uses this count as
        /// the exclusive upper bound.
        /// </summary>
        public int MaximumNumberOfDisplays => 2;

        public Dictionary<int, VideoConnectorInfo> ConnectorInfos => connectorInfos;
        /// <summary>
        /// Returns a new dictionary copied from the cache, so later cache updates do not change
        /// what the caller holds.
        /// </summary>
        public Dictionary<int, VideoConnectorStatus> ConnectorStatus { get { return new Dictionary<int, VideoConnectorStatus>(connectorStatus); } }
        public bool IsPassThroughEnabled
        {
            get
            {
                lock (adapterLock)
                {
                    // True when at least one connector has pass-through enabled; an empty settings
                    // map yields false.
                    return passThroughEnableByConnectorId.Any(pt => pt.Value.Enable);
                }
            }
        }

        public VideoInfo? VideoSignalInfo
        {
            get
            {
                lock (adapterLock)
                {
                    return videoSignalInfo;
                }
            }
        }


        private readonly Dictionary<int, EdidStatus> edidStatus = new();
        private readonly Dictionary<int, VideoConnectorInfo> connectorInfos = new();
        private readonly Dictionary<int, VideoConnectorStatus> connectorStatus = new();
        /// <summary>
        /// Pass-through enable flag per connector, as last reported by the manager.
        /// </summary>
        private readonly Dictionary<int, EnableSetting> passThroughEnableByConnectorId = new();
        /// <summary>
        /// Derived pass-through state per connector; UpdatePassThroughStatus recomputes only the
        /// connectors InitCache put here.
        /// </summary>
        private readonly Dictionary<int, VideoPassThroughStatusValue> passThroughStatusByConnectorId = new();

        private readonly ILogger logger;
        private readonly IMapper mapper;
        private readonly VideoSettings.IVideoManager videoInformationManager;

        /// <summary>
        /// Guards the cache dictionaries; PublicDataChanged is always raised after this lock has
        /// been released.
        /// </summary>
        private readonly object adapterLock = new();

        // Keep a cache of the most recent video info received. 
        private VideoInfo? videoSignalInfo;


        public VideoAdapter(ILogger<VideoAdapter> logger, IMapper mapper, VideoSettings.IVideoManager videoManager)
        {
            this.logger = logger;
            this.mapper = mapper;
            this.videoInformationManager = videoManager;

            videoInformationManager.InternalDataChanged += InternalDataChangedHandler;
            InitCache();
            logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
        }

        public bool TryGetVideoConnectorInfo(int connector, [NotNullWhen(true)] out VideoConnectorInfo? info)
        {
            info = connectorInfos.GetValueOrDefault(connector);
            return info != null;
        }

        public bool TryGetVideoConnectorStatus(int connector, [NotNullWhen(true)] out VideoConnectorStatus? info)
        {
            lock (adapterLock)
            {
                info = connectorStatus.GetValueOrDefault(connector);
                return info != null;
            }
        }

        public bool TryGetEdidStatus(int connector, [NotNullWhen(true)] out EdidStatus? edidStatus)
        {
            lock (adapterLock)
            {
                edidStatus = this.edidStatus.GetValueOrDefault(connector);
                return edidStatus != null;
            }
        }

        public bool TryGetEdidDefault(int connector, [NotNullWhen(true)] out (string name, byte[] data)? edid)
        {
            // On success the tuple pairs the file name generated from the EDID info with its raw
            // bytes; otherwise edid is null and false is returned.
            edid = videoInformationManager.GetEdidDefault(connector, out var edidInfo) ? (edidInfo.GenerateFileName(), edidInfo.Edid) : null;
            return edid != null;
        }

        public bool TryGetEdidOverride(int connector, [NotNullWhen(true)] out (string name, byte[] data)? edid)
        {
            edid = videoInformationManager.GetEdidOverride(connector, out var edidInfo) ? (edidInfo.GenerateFileName(), edidInfo.Edid) : null;
            return edid != null;
        }

        public Task<OperationOutcome> SetEdidOverride(int connector, byte[] edid)
        {
            // The manager must also implement IVideoSettingsManagerSetters, or the cast throws
            // InvalidCastException; edidStatus is not touched here and changes only when the
            // handler receives EDID info.
            return ((IVideoSettingsManagerSetters)videoInformationManager).SetEdidOverride(connector, edid);
        }

        public Task<OperationOutcome> DeleteEdidOverride(int connector)
        {
            return ((IVideoSettingsManagerSetters)videoInformationManager).DeleteEdidOverride(connector);
        }

        public bool ConnectorIdIsValid(int connectorId)
        {
            // Example: with two displays, ids 0 and 1 pass, while -1 and 2 fail.
            return connectorId >= 0 && connectorId < MaximumNumberOfDisplays;
        }

        public bool TryGetVideoPassThroughSettings(int connector, [NotNullWhen(true)] out EnableSetting? enableSettings)
        {
            lock (adapterLock)
            {
                if (passThroughEnableByConnectorId.TryGetValue(connector, out enableSettings))
                {
                    // A stored null entry is reported as not found.
                    return enableSettings != null;
                }

                return false;
            }
        }

        public Task<OperationOutcome> SetVideoPassThroughSettings(int connector, EnableSetting enableSetting)
        {
            // Only the Enable flag is forwarded; the cached setting changes only when the handler
            // later receives an (int, bool) tuple for this connector.
            return ((IVideoSettingsManagerSetters)videoInformationManager).EnableVideoPassThrough(connector, enableSetting.Enable);
        }

        public bool TryGetVideoPassThroughStatus(int connector, [NotNullWhen(true)] out VideoPassThroughStatusValue? status)
        {
            lock (adapterLock)
            {
                if (passThroughStatusByConnectorId.TryGetValue(connector, out status))
                {
                    return status != null;
                }

                status = null;
                return false;
            }
        }

        /// <summary>
        /// Dispatches on the runtime type of the payload: EDID info, video signal info, an (int,
        /// bool) pass-through tuple, or a map of connector id to plugged-in flag. Each branch maps
        /// to a public type, updates the cache, then raises PublicDataChanged; payloads of any
        /// other type are ignored.
        /// </summary>
        private void InternalDataChangedHandler(object? sender, EventArgs<(DataOperation operation, object? data)> args)
        {
            (var operation, var data) = args.Value;

            // A null payload is logged and dropped before any cache change.
            if (data == null)
            {
                logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
                return;
            }

            if (data is InternalTypes.VideoSettings.EdidInfo edidInfo)
            {
                var edidStatus = mapper.Map<EdidStatus>(edidInfo);

                lock(adapterLock)
                {
                    // Keyed by the connector id carried in the EDID info, so a later report for
                    // the same connector replaces the earlier one.
                    this.edidStatus[edidInfo.DisplayConnectorId] = edidStatus;
                }
                PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation, object)>((operation, (object)edidStatus)));
                // Whether an EDID status exists changes how an enabled connector's pass-through
                // status is derived, so it is recomputed here.
                UpdatePassThroughStatus();
            }
            else if (data is InternalTypes.Signal.VideoInfo info)
            {
                var downStreamInfo = mapper.Map<VideoInfo>(info);
                this.videoSignalInfo = downStreamInfo;
                // Signal updates are always published as Ping, whatever operation the manager
                // reported.
                PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation, object)>((DataOperation.Ping, (object)this.videoSignalInfo)));
            }
            else if (data is ITuple tuple && tuple.Length == 2 && tuple[0] is int connectorId && tuple[1] is bool enable)
            {
                // Value tuples implement ITuple, so an (int, bool) payload matches by position:
                // item 0 is the connector id and item 1 is the enable flag.
                var enableSetting = new EnableSetting() {Enable = enable};
                
                lock(adapterLock)
                {
                    passThroughEnableByConnectorId[connectorId] = enableSetting;
                }

                // Published as a connector-plus-setting pair so subscribers can tell which
                // connector changed.
                PublicDataChanged?.Invoke
                    (this, 
                        new EventArgs<(DataOperation, object)>((operation, (object) new VideoPassThroughConnectorSetting()
                            {
                                Id = connectorId,
                                Setting = enableSetting
                            }
                        )
                    )
                );
                UpdatePassThroughStatus();
            }
            else if (data is Dictionary<int, bool> connectorPluggedIn)
            {
                foreach (var connector in connectorPluggedIn.Keys)
                {
                    // Example: {1: true} with connector 1 stored as Disconnected yields Connected,
                    // a cache update, one event and a status recompute; an unchanged state
                    // produces no event.
                    var newState = connectorPluggedIn[connector] ? VideoConnectorState.Connected : VideoConnectorState.Disconnected;

                    var status = connectorStatus[connector];
                    if (status.State != newState)
                    {
                        lock(adapterLock)
                        {
                            connectorStatus[connector] = new VideoConnectorStatus(connector, newState);
                        }
                        PublicDataChanged?.Invoke
                                    (this, 
                                        new EventArgs<(DataOperation, object)>((operation, (object) connectorStatus[connector])));
                        // Runs once per changed connector, so a map with two changes triggers two
                        // recompute passes.
                        UpdatePassThroughStatus();
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the derived state for each connector already in
        /// passThroughStatusByConnectorId that has an enable setting, using the same rules as
        /// InitCache. Disabled gives Disabled; enabled with an EDID status and a connected plug
        /// gives Enabled; any other enabled case gives PossibilityNoDisplayReady. Changed values
        /// are stored and collected under the lock, then published afterwards.
        /// </summary>
        private void UpdatePassThroughStatus()
        {
            List<VideoPassThroughConnectorStatus> toPublish = new();
            lock (adapterLock)
            {
                foreach (var pt in passThroughStatusByConnectorId)
                {
                    if (passThroughEnableByConnectorId.TryGetValue(pt.Key, out var stored))
                    {
                        if (edidStatus.TryGetValue(pt.Key, out var edids))
                        {
                            // Example: connector 1 enabled, with an EDID status and its plug
                            // Connected, gives Enabled; once it is unplugged the result is
                            // PossibilityNoDisplayReady.
                            var status = stored.Enable ? (connectorStatus[pt.Key].State == VideoConnectorState.Connected ? VideoPassThroughStatus.Enabled :  VideoPassThroughStatus.PossibilityNoDisplayReady) : VideoPassThroughStatus.Disabled;
                            if (pt.Value.Value != status)
                            {
                                passThroughStatusByConnectorId[pt.Key] = new VideoPassThroughStatusValue() {Value = status};
                                toPublish.Add(new VideoPassThroughConnectorStatus() {Id = pt.Key, Status = status});
                            }
                        }
                        else
                        {
                            // Without an EDID status the plug state is not consulted.
                            var status = stored.Enable ? VideoPassThroughStatus.PossibilityNoDisplayReady : VideoPassThroughStatus.Disabled;
                            if (pt.Value.Value != status)
                            {
                                passThroughStatusByConnectorId[pt.Key] = new VideoPassThroughStatusValue() {Value = status};
                                toPublish.Add(new VideoPassThroughConnectorStatus() {Id = pt.Key, Status = status});
                            }
                        }
                    }
                }
            }
            // Raised after the lock is released, so subscriber work does not run while other
            // threads wait on adapterLock; each change goes out as a Ping.
            foreach(var state in toPublish)
            {
                PublicDataChanged?.Invoke
                            (this, 
                                new EventArgs<(DataOperation, object)>((DataOperation.Ping, (object) state)));
            }
        }

        /// <summary>
        /// Seeds the caches from the manager's current state: fixed info for the two HDMI
        /// connectors, their plug states, EDID status, pass-through settings, derived pass-through
        /// status and the latest signal info.
        /// </summary>
        private void InitCache()
        {
            connectorInfos.Add(0, new VideoConnectorInfo()
            {
                Id = 0,
                Direction = IoConnectorDirection.Input,
                Type = VideoConnectorType.Hdmi,
                Label = "VIDEO-IN"
            });

            connectorInfos.Add(1, new VideoConnectorInfo()
            {
                Id = 1,
                Direction = IoConnectorDirection.Output,
                Type = VideoConnectorType.Hdmi,
                Label = "VIDEO-OUT"
            });

            // Plug state comes from the manager's per-connector flags, indexed by connector id.
            connectorStatus.Add(0,
                new VideoConnectorStatus()
                {
                    Id = 0,
                    State = videoInformationManager.HdmiConnectedByConnectorId()[0]
                        ? VideoConnectorState.Connected
                        : VideoConnectorState.Disconnected
                });

            connectorStatus.Add(1,
                new VideoConnectorStatus()
                {
                    Id = 1,
                    State = videoInformationManager.HdmiConnectedByConnectorId()[1]
                        ? VideoConnectorState.Connected
                        : VideoConnectorState.Disconnected
                });

            lock (adapterLock)
            {
                foreach (var pair in videoInformationManager.GetAllEdidsInfos())
                {
                    // An override EDID takes precedence; the default is mapped when there is no
                    // override.
                    edidStatus[pair.Key] = mapper.Map<EdidStatus>(pair.Value.Override ?? pair.Value.Default);
                }

                foreach (var pair in videoInformationManager.PassThroughEnabledByConnectorId())
                {
                    passThroughEnableByConnectorId[pair.Key] = new()
                    {
                        Enable = pair.Value
                    };
                    // Same derivation as UpdatePassThroughStatus, which later updates only the
                    // connectors that receive a status here.
                    if (edidStatus.TryGetValue(pair.Key, out var edids))
                    {
                        passThroughStatusByConnectorId[pair.Key] = new()
                        {
                            Value =  pair.Value ? (connectorStatus[pair.Key].State == VideoConnectorState.Connected ? VideoPassThroughStatus.Enabled : VideoPassThroughStatus.PossibilityNoDisplayReady) : VideoPassThroughStatus.Disabled
                        };
                    }
                    else
                    {
                        passThroughStatusByConnectorId[pair.Key] = new()
                        {
                            Value =  pair.Value ? VideoPassThroughStatus.PossibilityNoDisplayReady : VideoPassThroughStatus.Disabled
                        };
                    }
                }

                // Caches the mapped current signal, so VideoSignalInfo returns it before any
                // signal event arrives.
                videoSignalInfo = mapper.Map<VideoInfo>(videoInformationManager.VideoSignalInfo);
            }
        }

        /// <summary>
        /// Prefix for this adapter's log messages.
        /// </summary>
        private static readonly string AdapterTag = "[Adapter/Settings/Video]";
    }
}
