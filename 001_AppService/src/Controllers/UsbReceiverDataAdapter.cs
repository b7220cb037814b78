/*
 * Keeps locked caches of USB rules and device data in DTO form, and republishes the receiver
 * manager's changes to them. The constructor subscribes to InternalDataChanged and converts the
 * manager's default rules once into a dictionary that nothing here changes later. It then copies
 * the current rules, device settings and device statuses through InitCache. Each event goes
 * through UpdatePublicSettingsData, which adds, replaces or removes one entry according to the
 * tuple shape of the value. The handler then raises PublicDataChanged with the cached entry or,
 * after a delete, with the removed one. Setters convert to internal types and call the manager
 * without touching the cache.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Microsoft.Extensions.Logging;

using FrameworkExt;

using InternalTypes.Device;

using SignalR.Events;

using AppService.USB;
using AppService.Controllers.Extensions;

namespace AppService.Controllers
{
    public class UsbReceiverDataAdapter : IUsbReceiverDataAdapter, IPublicDataEventSource
    {
        #region Private data members

        private readonly ILogger logger;

        private readonly IUsbReceiverManager receiverManager;

        private readonly object adapterLock = new ();

        /// <summary>
        /// Replaced once in the constructor and only read afterwards; the other three dictionaries
        /// are filled by InitCache and edited by UpdatePublicSettingsData.
        /// </summary>
        private readonly Dictionary<UsbFamilyId, UsbRuleWithFamilyId> usbDefaultRulesByFamilyId = new();

        private readonly Dictionary<UsbFamilyId, UsbRuleWithFamilyId> usbRulesByFamilyId = new();

        private readonly Dictionary<string, UsbDeviceStatus> usbDeviceStatusById = new();

        private readonly Dictionary<string, UsbDeviceSettings> usbDeviceSettingsById = new();

        #endregion Private data members

        #region Constructor

        public UsbReceiverDataAdapter(ILogger<UsbReceiverDataAdapter> logger, IUsbReceiverManager receiverManager)
        {
            this.logger = logger;

            this.receiverManager = receiverManager;

            this.receiverManager.InternalDataChanged += InternalStatusDataChangedHandler;

            // Each key is converted twice, once for the dictionary key and once inside the
            // UsbRuleWithFamilyId, so the rule carries its own family id. ToDictionary throws if
            // two converted keys are equal.
            usbDefaultRulesByFamilyId = this.receiverManager.AllDefaultRulesByFamilyId
                .Select(pair => new KeyValuePair<UsbFamilyId, UsbRuleWithFamilyId>(pair.Key.ToDTO(), new(pair.Key.ToDTO(), pair.Value.ToDTO())))
                .ToDictionary(pair => pair.Key, pair => pair.Value);

            InitCache();

            this.logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
        }

        #endregion Constructor

        #region Public events

        public event EventHandler<FrameworkExt.EventArgs<(DataOperation, object)>>? PublicDataChanged;

        #endregion Public events

        #region Inherited interface methods

        /// <summary>
        /// Copies the cache into a new dictionary under the lock, so callers can enumerate or
        /// change the copy without holding the lock; later cache changes do not appear in it.
        /// </summary>
        public Dictionary<UsbFamilyId, UsbRuleWithFamilyId> AllDefaultUsbRulesById
        {
            get
            {
                lock (adapterLock)
                {
                    return new(usbDefaultRulesByFamilyId);
                }
            }
        }

        public Dictionary<UsbFamilyId, UsbRuleWithFamilyId> AllCurrentUsbRulesById
        {
            get
            {
                lock (adapterLock)
                {
                    return new(usbRulesByFamilyId);
                }
            }
        }

        public Dictionary<string, UsbDeviceStatus> AllUsbDeviceStatusById
        {
            get
            {
                lock (adapterLock)
                {
                    return new(usbDeviceStatusById);
                }
            }
        }

        public Dictionary<string, UsbDeviceSettings> AllUsbDeviceSettingsById
        {
            get
            {
                lock (adapterLock)
                {
                    return new(usbDeviceSettingsById);
                }
            }
        }

        /// <summary>
        /// GetValueOrDefault yields null for a missing id, so the method returns false when no
        /// entry, or a null entry, is stored.
        /// </summary>
        public bool TryGetDefaultUsbRule(UsbFamilyId id, [NotNullWhen(true)] out UsbRuleWithFamilyId? defaultUsbRule)
        {
            lock (adapterLock)
            {
                defaultUsbRule = usbDefaultRulesByFamilyId.GetValueOrDefault(id);
            }

            return defaultUsbRule != null;
        }

        public bool TryGetCurrentUsbRule(UsbFamilyId id, [NotNullWhen(true)] out UsbRuleWithFamilyId? currentUsbRule)
        {
            lock (adapterLock)
            {
                currentUsbRule = usbRulesByFamilyId.GetValueOrDefault(id);
            }

            return currentUsbRule != null;
        }

        public bool TryGetUsbDeviceStatus(string id, [NotNullWhen(true)] out UsbDeviceStatus? usbDeviceStatus)
        {
            lock (adapterLock)
            {
                usbDeviceStatus = usbDeviceStatusById.GetValueOrDefault(id);
            }

            return usbDeviceStatus != null;
        }

        public bool TryGetUsbDeviceSettings(string id, [NotNullWhen(true)] out UsbDeviceSettings? usbDeviceSettings)
        {
            lock (adapterLock)
            {
                usbDeviceSettings = usbDeviceSettingsById.GetValueOrDefault(id);
            }

            return usbDeviceSettings != null;
        }

        /// <summary>
        /// Converts the DTO family id and rule to internal types for the manager; the cache changes
        /// only through InternalStatusDataChangedHandler.
        /// </summary>
        public OperationOutcome SetUsbFamilyRule(UsbFamilyId familyId, UsbRule rule) 
            => receiverManager.SetUsbFamilyRule(familyId.ToInternal(), rule.ToInternal());

        public OperationOutcome SetUsbOverrideRule(string usbId, UsbDeviceSettings settings) 
            => receiverManager.SetUsbOverrideRule(usbId, settings.ToInternal());

        public OperationOutcome DeleteUsbOverrideRule(string usbId) 
            => receiverManager.DeleteUsbOverrideRule(usbId);

        #endregion Inherited interface methods

        #region Private methods

        /// <summary>
        /// Uses indexer assignment, so a repeated key overwrites instead of throwing; existing
        /// entries are not cleared first.
        /// </summary>
        private void InitCache()
        {
            lock(adapterLock)
            {
                foreach (var pair in receiverManager.AllCurrentRulesByFamilyId)
                    usbRulesByFamilyId[pair.Key.ToDTO()] = new(pair.Key.ToDTO(), pair.Value.ToDTO());

                foreach (var pair in receiverManager.AllDeviceSettingsById)
                    usbDeviceSettingsById[pair.Key] = pair.Value.ToDTO();

                foreach (var pair in receiverManager.AllDeviceStatusById)
                    usbDeviceStatusById[pair.Key] = pair.Value.ToDTO();
            }
        }

        /// <summary>
        /// A delete removes the matching entry and returns it through removedValue; otherwise the
        /// converted DTO is stored, overwriting any previous entry. A value of any other shape
        /// changes nothing and leaves removedValue null.
        /// </summary>
        private void UpdatePublicSettingsData(bool isDelete, object value, out object? removedValue)
        {
            removedValue = null;

            lock ( adapterLock )
            {
                // A positional pattern on an object matches any two-item ITuple whose items have
                // these types, such as a boxed value tuple.
                if (value is ( USB.UsbFamilyId familyId, USB.UsbRule rule))
                {
                    var id = familyId.ToDTO();

                    if (isDelete)
                    {
                        if (usbRulesByFamilyId.TryGetValue(id, out var ruleWithId))
                        {
                            removedValue = ruleWithId;
                            usbRulesByFamilyId.Remove(id);
                        }
                        else
                            logger.LogWarning("{AdapterTag} Couldn't remove {FamilyId}: USB Rule was not present in the dictionary.", AdapterTag, familyId);

                        return;
                    }

                    usbRulesByFamilyId[id] = new(id, rule.ToDTO());
                    return;
                }

                // Status and settings tuples share the string key but differ in the second item's
                // type, so at most one of these branches matches.
                if (value is (string usbId, USB.UsbDeviceStatus usbDeviceStatus))
                {
                    if (isDelete)
                    {
                        if (usbDeviceStatusById.TryGetValue(usbId, out var status))
                        {
                            removedValue = status;
                            usbDeviceStatusById.Remove(usbId);
                        }
                        else
                            logger.LogWarning("{AdapterTag} Couldn't remove {UsbId}: USB Device Status was not present in the dictionary.", AdapterTag, usbId);

                        return;
                    }

                    usbDeviceStatusById[usbId] = usbDeviceStatus.ToDTO();
                    return;
                }

                if (value is (string usbId2, USB.UsbDeviceSettings usbDeviceSettings))
                {
                    if (isDelete)
                    {
                        if (usbDeviceSettingsById.TryGetValue(usbId2, out var settings))
                        {
                            removedValue = settings;
                            usbDeviceSettingsById.Remove(usbId2);
                        }
                        else
                            logger.LogWarning("{AdapterTag} Couldn't remove {UsbId}: USB Device Settings was not present in the dictionary.", AdapterTag, usbId2);

                        return;
                    }

                    usbDeviceSettingsById[usbId2] = usbDeviceSettings.ToDTO();
                }
            }
        }

        /// <summary>
        /// The cache is updated first, so the published object is the cached DTO. After a delete
        /// the entry is gone and the handler falls back to removedValue. If neither exists, as for
        /// a delete of an unknown id, no event is raised. Example: a Delete of a known family id
        /// removes the rule, TryGetCurrentUsbRule fails, and the removed UsbRuleWithFamilyId is
        /// published with the Delete operation.
        /// </summary>
        private void InternalStatusDataChangedHandler(object? sender, EventArgs<(DataOperation, object)> args)
        {
            var (operation, newValue) = args.Value;

            if (newValue == null)
            {
                logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
                return;
            }

            UpdatePublicSettingsData(operation == DataOperation.Delete, newValue, out var removedValue);

            if ( newValue is (USB.UsbFamilyId familyId, USB.UsbRule) )
            {
                if (!TryGetCurrentUsbRule(familyId.ToDTO(), out var ruleOutput))
                    ruleOutput = removedValue as UsbRuleWithFamilyId;

                if(ruleOutput == null)
                    return;

                PublicDataChanged?.Invoke(this, new(new(operation, ruleOutput)));
                return;
            }

            if ( newValue is (string id, USB.UsbDeviceStatus) )
            {
                if(!TryGetUsbDeviceStatus(id, out var status))
                    status = removedValue as UsbDeviceStatus;

                if(status == null)
                    return;

                PublicDataChanged?.Invoke(this, new(new(operation, status)));
                return;
            }

            // A value matching none of the three shapes raises no event.
            if (newValue is (string id2, USB.UsbDeviceSettings))
            {
                if(!TryGetUsbDeviceSettings(id2, out var settings))
                    settings = removedValue as UsbDeviceSettings;

                if(settings != null)
                    PublicDataChanged?.Invoke(this, new(new(operation, settings)));
            }
        }

        private static string AdapterTag => "[Adapter/Settings/USB]";

        #endregion Private methods
    }
}
