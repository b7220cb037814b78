/*
 * Keeps the NMOS enable flag, node settings and registry settings in a cached BaseObject, mirrors
 * that object to a JSON file store and pushes the enable state and the node interface and port to
 * convertIP. InitializeManagerAsync loads the stored settings, applies them and then listens for
 * control-interface changes. Setting requests from SetNmosSettingsAsync and from control-interface
 * changes are queued as NmosSettingsChangeEntry items and applied one at a time in
 * ProcessConsumption. Each applied change is written to the store, announced through
 * SignalInternalDataChanged and NmosSettingsChanged, and its outcome is handed back through the
 * entry's TaskCompletionSource.
 */
using FileStore;

using Microsoft.Extensions.Logging;

using AppService.Managers;
using AppService.Network;

using FrameworkExt;

using InternalTypes.Device;
using InternalTypes.Network;
using InternalTypes.Nmos;

using SignalR.Events;

using ConvertIP;

namespace AppService.Nmos
{
    public class NmosSettingsManager : ManagerBase<NmosSettingsData, DeviceEventsPriority, ManagerEntry<OperationOutcome>, OperationOutcome>, INmosSettingsManager
    {
        private readonly IFileStore<NmosSettingsData> persistedSettings;
        private readonly IConvertIP convertIP;
        private readonly INetworkControlInterfaceManager controlInterfaceManager;

        public NmosSettingsManager(ILoggerFactory loggerFactory, IFileStoreFactory fileStoreFactory, IConvertIP convertIP, INetworkControlInterfaceManager controlInterfaceManager)
            : base(new DeviceQueue(loggerFactory), loggerFactory)
        {
            persistedSettings = fileStoreFactory.Create<NmosSettingsData>("nmos-settings.json", new TimeSpan(0, 0, 0, 0, 1500));

            this.convertIP = convertIP;
            this.controlInterfaceManager = controlInterfaceManager;
        }

        public event EventHandler<NmosSettingsChangedEventArgs>? NmosSettingsChanged;

        public bool IsEnabled => BaseObject.IsEnabled;

        public NmosNodeSettings NodeSettings => BaseObject.NodeSettings;

        public NmosRegistryServerSettings RegistrySettings => BaseObject.RegistrySettings;

        protected override string ManagerTag => "[Settings/Nmos]";

        public override Task<OperationOutcome> InitializeManagerAsync()
        {
            // OkNoWait is what a repeated call returns once InitDone is set, so a second call
            // neither reapplies settings nor adds a second event subscription.
            var result = OperationOutcome.OkNoWait;

            if (!InitDone)
            {
                result = InitNmosSettings();

                // The subscription comes after InitNmosSettings, so control-interface events only
                // arrive once BaseObject holds the loaded settings.
                controlInterfaceManager.InternalDataChanged += ControlInterfaceChanged;

                FireFirstEventToInitializeObserver();
                InitDone = true;
            }

            return Task.FromResult(result);
        }

        public async Task<OperationOutcome> SetNmosSettingsAsync(bool enabled, NmosNodeSettings newNodeSettings, NmosRegistryServerSettings newRegistrySettings)
        {
            var settings = new NmosSettingsChangeEntry
            {
                IsEnabled = enabled,
                NodeSettings = newNodeSettings,
                RegistrySettings = newRegistrySettings,
            };

            // The awaited outcome is the one ProcessConsumption sets on the entry's
            // TaskCompletionSource after the change has been applied.
            return await EnqueueItem(settings, DeviceEventsPriority.DeviceChange);
        }

        protected override NmosSettingsData InitBaseObject() => new ();

        protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<OperationOutcome>> entry)
        {
            // Null entries and entries of any other type are only logged, and no completion source
            // is set for them here.
            if (entry?.Value is NmosSettingsChangeEntry settingsChangeEntry)
            {
                var outcome = ProcessSetNmosGlobalSettings(settingsChangeEntry.IsEnabled, settingsChangeEntry.NodeSettings, settingsChangeEntry.RegistrySettings);

                if (outcome.IsSuccess())
                {
                    Logger.LogTrace("{ManagerTag} Nmos settings changed", ManagerTag);
                }
                else
                {
                    Logger.LogError("{ManagerTag} Nmos settings change failed.", ManagerTag);
                }

                // The result is set on failure as well, so a caller awaiting SetNmosSettingsAsync
                // always gets an outcome for a processed entry.
                settingsChangeEntry.TaskCompletionSource.SetResult(outcome);
            }
            else
            {
                Logger.LogError("{ManagerTag} Unknown action request {QueueEntryType} - no processing done !", ManagerTag, entry?.Value?.GetType().Name ?? "null");
            }
        }

        /// <summary>
        /// Carries the full requested state rather than a difference, so processing can compare the
        /// whole result with the cached settings.
        /// </summary>
        protected class NmosSettingsChangeEntry : ManagerEntry<OperationOutcome>
        {
            public required bool IsEnabled { get; init; }

            public required NmosNodeSettings NodeSettings { get; init; }

            public required NmosRegistryServerSettings RegistrySettings { get; init; }
        }

        /// <summary>
        /// Requeues the current settings so the node is bound to the new control interface; the
        /// returned task is not awaited, so its outcome only shows up in the logs.
        /// </summary>
        private void ControlInterfaceChanged(object? sender, EventArgs<(DataOperation, object?)> args)
        {
            // when the control interface has changed -> update the NMOS node settings only if the NodeSettings.ConnectorOverride is not set to an explicit interface
            if (args.Value.Item2 is NetworkControlInterfaceData)
            {
                // With an explicit connector override the node interface stays fixed, so a
                // control-interface change needs no action.
                if (BaseObject.NodeSettings.ConnectorOverride is null)
                {
                    // it will process the queue entry and update the nmos connector setup accordingly, for this the RegistrySettings are required beside the NodeSettings
                    EnqueueItem(new NmosSettingsChangeEntry
                    {
                        IsEnabled = BaseObject.IsEnabled,
                        NodeSettings = BaseObject.NodeSettings,
                        RegistrySettings = RegistrySettings,
                    }, DeviceEventsPriority.DeviceChange);
                }
            }
        }

        private OperationOutcome ProcessSetNmosNodeSettings(NmosNodeSettings newSettings, NetworkConnector connector)
        {
            // The connector is translated to a convertIP interface index, and that index and the
            // node port are applied in a single call.
            var interfaceIndex = connector.NetworkConnectorToConvertIpInterfaceIndex();

            var success = convertIP.SetNmosNodeInterface(interfaceIndex, newSettings.Port);

            if (!success)
            {
                Logger.LogWarning("Failed to configure the NMOS node settings with {NmosNodeSettings}.", newSettings);
            }

            return success ? OperationOutcome.Ok : OperationOutcome.Failed;
        }

        private OperationOutcome ProcessSetNmosGlobalSettings(bool enabled, NmosNodeSettings newNodeSettings, NmosRegistryServerSettings newRegistrySettings)
        {
            // If the enable state cannot be set, nothing else is applied or saved and the method
            // falls through to the Failed return at the end.
            if (convertIP.SetNmosEnabled(enabled))
            {
                // The node is bound to the override connector when one is given, otherwise to the
                // current control interface.
                var nodeOutcome = ProcessSetNmosNodeSettings(newNodeSettings, newNodeSettings.ConnectorOverride ?? controlInterfaceManager.ControlInterface);
                // A manual address is cleared unless Manual is among the discovery flags, e.g.
                // Mdns | DnsSd with address "x" is stored with a null address.
                if (!newRegistrySettings.DiscoveryMethod.HasFlag(NmosRegistryDiscoveryMethod.Manual))
                {
                    newRegistrySettings = newRegistrySettings with { ManualAddress = null, };
                }

                // Registry settings are only validated here and are not sent to convertIP.
                var registryOutcome = ValidateRegistrySettings(newRegistrySettings);

                // disabled/enabled state -> new state must be saved independently of the node/registry configuration errors
                var nodeSettings = BaseObject.NodeSettings;
                // Each part falls back to its cached value if its own step failed, while enabled
                // always comes from the request; e.g. a good node with an invalid registry saves
                // the new node and the old registry and returns InvalidArgument.
                var registrySettings = BaseObject.RegistrySettings;

                if (nodeOutcome.IsSuccess())
                {
                    nodeSettings = newNodeSettings;
                }

                if (registryOutcome.IsSuccess())
                {
                    registrySettings = newRegistrySettings;
                }

                var updatedSettings = new NmosSettingsData()
                {
                    IsEnabled = enabled,
                    NodeSettings = nodeSettings,
                    RegistrySettings = registrySettings,
                };

                // maintain cached copy
                if (BaseObject != updatedSettings)
                {
                    // This block runs only when the new record differs from the cached one by
                    // record equality, so an identical request stores and announces nothing but
                    // still returns its outcome.
                    var prevSettings = BaseObject;

                    // The file store and the cache are updated in the same assignment, so both
                    // hold the same object.
                    persistedSettings.Value = BaseObject = updatedSettings;

                    SignalInternalDataChanged(this, DataOperation.Update, BaseObject);

                    // notify service of update
                    NmosSettingsChanged?.Invoke(this, new NmosSettingsChangedEventArgs { CurrentSettings = updatedSettings, PreviousSettings = prevSettings, });
                }

                // A node failure is reported before a registry failure when both occur.
                if (nodeOutcome.IsFailure())
                {
                    return nodeOutcome;
                }
                else if (registryOutcome.IsFailure())
                {
                    return registryOutcome;
                }

                return OperationOutcome.Ok;
            }

            Logger.LogError("{ManagerTag} Failed to change NMOS enable state to: {State}.", ManagerTag, enabled ? "Enabled" : "Disabled");
            return OperationOutcome.Failed;
        }

        private OperationOutcome ValidateRegistrySettings(NmosRegistryServerSettings newSettings)
        {
            // Manual discovery needs a non-blank address and both manual ports; an empty string or
            // a null port fails with InvalidArgument.
            if (newSettings.DiscoveryMethod.HasFlag(NmosRegistryDiscoveryMethod.Manual))
            {
                if (string.IsNullOrWhiteSpace(newSettings.ManualAddress) || newSettings.ManualRegistrationPort is null || newSettings.ManualQueryPort is null)
                {
                    Logger.LogError("{ManagerTag} Manual settings must have a well-formed address and a valid port {NmosRegistrySettings}.", ManagerTag, newSettings);

                    return OperationOutcome.InvalidArgument;
                }
            }

            // Versions 1.0, 1.1 and UNKNOWN are rejected, so only 1.2 or newer passes.
            if (newSettings.ApiVersion == NmosApiVersion.V1_0 || newSettings.ApiVersion == NmosApiVersion.V1_1 || newSettings.ApiVersion == NmosApiVersion.UNKNOWN)
            {
                Logger.LogError("{ManagerTag} NMOS API Version must be 1.2 or newer.", ManagerTag);

                return OperationOutcome.InvalidArgument;
            }

            return OperationOutcome.Ok;
        }

        private bool InitNmosNodeSettings()
        {
            // first validate the settings and update the BaseObject if necessary
            var newNodeSettings = BaseObject.NodeSettings;
            // Applies the stored node settings unchanged; newNodeSettings is the cached value, so
            // a successful result only writes the same settings back to storage.
            var updateStatus = ProcessSetNmosNodeSettings(newNodeSettings, newNodeSettings.ConnectorOverride ?? controlInterfaceManager.ControlInterface);

            // and update the BaseObject only if the Node settings have been stored to the storage
            if (updateStatus.IsSuccess())
            {
                // The value of the assignment is the object written to the store, and the cast
                // turns it back into NmosSettingsData for the cache.
                BaseObject = ((persistedSettings.Value = BaseObject with { NodeSettings = newNodeSettings }) as NmosSettingsData)!;
            }

            return updateStatus.IsSuccess();
        }

        private bool InitNmosServerSettings()
        {
            NmosRegistryServerSettings registrySettings;

            // An uninitialized registry gets defaults of ports 8235 and 8870, mDNS plus DNS-SD
            // discovery and API V1_3; the manual ports stay unused until Manual is chosen.
            if (!BaseObject.RegistrySettings.IsInitialized())
            {
                registrySettings = new NmosRegistryServerSettings
                {
                    ManualRegistrationPort = 8235,
                    ManualQueryPort = 8870,
                    DiscoveryMethod = NmosRegistryDiscoveryMethod.Mdns | NmosRegistryDiscoveryMethod.DnsSd,
                    ApiVersion = NmosApiVersion.V1_3,
                };
            }
            else
            {
                registrySettings = BaseObject.RegistrySettings;
            }

            // The registry settings are written back even when they were already initialized, and
            // this step always reports success.
            BaseObject = ((persistedSettings.Value = BaseObject with { RegistrySettings = registrySettings }) as NmosSettingsData)!;
            return true;
        }

        private OperationOutcome InitNmosSettings()
        {
            // The three steps below run in a fixed order, and each one runs even if an earlier one
            // failed, because each result is kept in its own variable.
            BaseObject = persistedSettings.Value;

            bool nmosEnableSet = convertIP.SetNmosEnabled(BaseObject.IsEnabled);
            bool nmosNodeSettingsSet = InitNmosNodeSettings();
            bool nmosServerSettingsSet = InitNmosServerSettings();

            var initSuccess = nmosEnableSet && nmosNodeSettingsSet && nmosServerSettingsSet;
            if (!initSuccess)
            {
                Logger.LogWarning("{ManagerTag} Initialization failed.", ManagerTag);
            }

            // notify service of update
            SignalInternalDataChanged(this, DataOperation.Update, BaseObject);
            // Both notifications are raised even after a failed initialization, with
            // PreviousSettings null to mark the first state.
            NmosSettingsChanged?.Invoke(this, new NmosSettingsChangedEventArgs { PreviousSettings = null, CurrentSettings = BaseObject });

            // Any failed step turns the whole result into InitializationFailed, although the
            // settings loaded so far stay cached.
            return initSuccess ? OperationOutcome.Ok : OperationOutcome.InitializationFailed;
        }
    }
}
