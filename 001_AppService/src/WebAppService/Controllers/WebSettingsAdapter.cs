/*
 * Presents the web settings held by the settings manager to the front end as front-end types,
 * keeping its own mapped cache of folders, sources and USB ids. The constructor subscribes to the
 * manager's change event and then fills the cache from the manager's current collections. Writes
 * and deletes only map and forward to the manager. The cache changes only when the manager raises
 * InternalDataChanged: the handler applies the change under adapterLock and then re-raises it as
 * PublicDataChanged with a topic string. Folder and source lookups by id read through the manager,
 * while id lists and the All* properties are served from the cache.
 */
using AutoMapper;
using FrameworkExt;
using InternalTypes.Device;
using InternalTypes.WebSettings;
using Microsoft.Extensions.Logging;
using SignalR.Events;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WebAppService.WebSettings;

namespace WebAppService.Controllers
{
    /// <summary>
    /// WebSettingsAdapter exposes Web settings data to our front end.
    /// wraps the manager so it can make DTO's for the front end, keeps
    /// a mapped copy of the data and forwards updates and events to the front end.
    /// </summary>
    public class WebSettingsAdapter : IWebSettingsAdapter, IPublicDataEventSource
    {
        /// <summary>
        /// The front-end copies of folder settings, source settings and USB ids live in these
        /// fields, and every read or write of them happens under adapterLock.
        /// </summary>
        readonly ILogger logger;
        readonly IMapper mapper;
        readonly IWebSettingsManager webSettingsManager;
        readonly object adapterLock = new();
        readonly Dictionary<string, FolderSettings> folderSettingsByFolderIds = new();
        readonly Dictionary<string, WebSourceSettings> sourceSettingsBySourceIds = new();
        readonly List<string> usbIds = new();
        /// <summary>
        /// These receive settings sent with an empty key, which are kept out of the dictionaries.
        /// </summary>
        FolderSettings defaultFolderSettings = new();
        WebSourceSettings defaultSourceSettings = new();

        public event EventHandler<EventArgs<(DataOperation, object)>>? PublicDataChanged;
        /// <summary>
        /// This returns a new list so callers can enumerate it after the lock is released, while
        /// later handler updates go on changing the live list.
        /// </summary>
        public List<string> AllKnownUsbIds { get { lock (adapterLock) { return new(usbIds); } } }

        public Dictionary<string, WebSourceSettings> AllSourceWebAppSettingsBySourceIds
        {
            get
            {
                lock (adapterLock)
                {
                    // This copies the entries into a new dictionary, so adding or removing keys on
                    // the result does not touch the cache.
                    return new(sourceSettingsBySourceIds);
                }
            }
        }

        public Dictionary<string, FolderSettings> AllFolderSettingsByFolderIds
        {
            get
            {
                lock (adapterLock)
                {
                    return new(folderSettingsByFolderIds);
                }
            }
        }
        static string AdapterTag { get { return "[Adapter/Settings/Folder]"; } }
        public WebSettingsAdapter(ILoggerFactory loggerFactory, IMapper mapper, IWebSettingsManager webSettingsManager)
        {
            logger = loggerFactory.CreateLogger<WebSettingsAdapter>();
            this.mapper = mapper;
            this.webSettingsManager = webSettingsManager;
            // The handler is attached before InitCache runs, and both take adapterLock, so a
            // change raised during start-up is applied either before or after the initial fill,
            // never in the middle of it.
            this.webSettingsManager.InternalDataChanged += InternalDataChangedHandler;
            InitCache();
            logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
        }

        public bool TryGetSourceWebAppSettings(string sourceId, [NotNullWhen(true)] out WebSourceSettings? settings)
        {
            lock (adapterLock)
            {
                // The manager's bool result is ignored; the return value depends only on whether
                // the mapped value is null.
                webSettingsManager.TryGetSourceWebAppSettings(sourceId, out SourceSettings? settingsItem);
                settings = mapper.Map<WebSourceSettings>(settingsItem);
            }
            return settings is not null;
        }

        public List<string> GetSourcesIds()
        {
            lock (adapterLock)
            {
                return sourceSettingsBySourceIds.Keys.ToList();
            }
        }

        public OperationOutcome SetSourceWebAppSettings(string sourceId, WebSourceSettings settings)
        {
            var map = mapper.Map<SourceSettings>(settings);
            return webSettingsManager.SetSourceWebAppSettings(sourceId, map);
        }

        public OperationOutcome DeleteSourceWebAppSettings(string sourceId)
        {
            return webSettingsManager.DeleteSourceWebAppSettings(sourceId);
        }

        public bool TryGetFolderSettings(string folderId, [NotNullWhen(true)] out FolderSettings? settings)
        {
            lock (adapterLock)
            {
                // Like the source lookup, this reads from the manager rather than from
                // folderSettingsByFolderIds.
                webSettingsManager.TryGetFolderSettings(folderId, out InternalTypes.WebSettings.FolderSettings? settingsItem);
                settings = mapper.Map<FolderSettings>(settingsItem);
            }
            return settings is not null;
        }

        public List<string> GetFolderIds()
        {
            lock (adapterLock)
            {
                // The ids come from each cached value's FolderId property, not from the dictionary
                // keys as GetSourcesIds does.
                return folderSettingsByFolderIds.Values.Select(x => x.FolderId).ToList();
            }
        }

        public OperationOutcome SetFolderSettings(string folderId, FolderSettings settings)
        {
            // The cache is not touched here; the new folder only appears in it if the manager
            // later raises InternalDataChanged.
            var map = mapper.Map<InternalTypes.WebSettings.FolderSettings>(settings);
            return webSettingsManager.SetFolder(folderId, map);
        }

        public OperationOutcome DeleteFolder(string folderId, FolderSettings folderSettings)
        {
            var map = mapper.Map<InternalTypes.WebSettings.FolderSettings>(folderSettings);
            return webSettingsManager.DeleteFolder(folderId, map);
        }

        public List<string> GetUsbIds()
        {
            lock (adapterLock)
            {                
                // AllKnownUsbIds takes adapterLock again; C# locks are re-entrant on the same
                // thread, so this does not deadlock, and the list is copied twice.
                return new(AllKnownUsbIds);
            }
        }

        public OperationOutcome SetUsbId(string usbId)
        {
            return webSettingsManager.SetUsbId(usbId);
        }

        void InitCache()
        {
            lock (adapterLock)
            {
                foreach ((string key, InternalTypes.WebSettings.FolderSettings value) in webSettingsManager.AllFolderSettings)
                {
                    folderSettingsByFolderIds[key] = mapper.Map<FolderSettings>(value);
                }

                foreach ((string key, InternalTypes.WebSettings.SourceSettings value) in webSettingsManager.AllSourceSettings)
                {
                    sourceSettingsBySourceIds[key] = mapper.Map<WebSourceSettings>(value);
                }

                // These are appended without a duplicate check, so the list starts out exactly as
                // the manager reports it.
                usbIds.AddRange(webSettingsManager.AllKnownUsbIds);
            }
        }

        /// <summary>
        /// The positional patterns match any two-item tuple whose items are a string and the given
        /// settings type. Any other value, including a tuple with a null key, falls through without
        /// a change.
        /// </summary>
        void UpdatePublicData(bool isDelete, object newValue)
        {
            lock (adapterLock)
            {
                switch (newValue)
                {
                    case (string key, InternalTypes.WebSettings.SourceSettings val):

                        // An empty key is treated as the default entry. For example, ("", val)
                        // replaces defaultSourceSettings even when isDelete is true, then returns
                        // without touching the dictionary.
                        if (key == string.Empty)
                        {
                            defaultSourceSettings = mapper.Map<WebSourceSettings>(val);
                            return;
                        }

                        if (isDelete)
                        {
                            // Removing a missing key is only logged. The operation is not reported
                            // as failed.
                            if (!sourceSettingsBySourceIds.Remove(key))
                            {
                                logger.LogWarning("{AdapterTag} Couldn't remove {SourceId}: Source was not present in the dictionary.", AdapterTag, key);
                            }
                        }
                        else
                        {
                            sourceSettingsBySourceIds[key] = mapper.Map<WebSourceSettings>(val);
                        }
                        break;

                    case (string key, InternalTypes.WebSettings.FolderSettings val):

                        if (key == string.Empty)
                        {
                            defaultFolderSettings = mapper.Map<FolderSettings>(val);
                            return;
                        }

                        if (isDelete)
                        {
                            if (!folderSettingsByFolderIds.Remove(key))
                            {
                                logger.LogWarning("{AdapterTag} Couldn't remove {FolderId}: Folder was not present in the dictionary.", AdapterTag, key);
                            }
                        }
                        else
                        {
                            folderSettingsByFolderIds[key] = mapper.Map<FolderSettings>(val);
                        }
                        break;
                    
                    // The list case ignores isDelete: each id is passed to AddIfNotExists, so a
                    // Remove event carrying a list never takes ids out of usbIds.
                    case List<string> val:    
                        for (int i = 0; i < val.Count; i++)
                        {
                            usbIds.AddIfNotExists(val[i]);
                        }
                        break;
                }
            }
        }

        void InternalDataChangedHandler(object? sender, EventArgs<(DataOperation operation, object data)>? args)
        {
            if (args == null)
            {
                return;
            }

            var newOperation = args.Value.operation;
            var newValue = args.Value.data;

            // A null payload stops here, so no PublicDataChanged event is raised for it.
            if (newValue is null)
            {
                logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
                return;
            }

            // The cache is updated before the event is raised, so a subscriber that reads the
            // adapter inside its handler already sees the new state.
            UpdatePublicData((newOperation == DataOperation.Remove), newValue);

            // The event forwards the manager's internal item, not the mapped front-end copy,
            // paired with a topic string. Payload types that match no case are cached by no one
            // and raise no event.
            switch (newValue)
            {
                case (string, InternalTypes.WebSettings.SourceSettings item):
                    PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation, object)>((newOperation, ("settings.web.sources", item))));
                    break;

                case (string, InternalTypes.WebSettings.FolderSettings item):
                    PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation, object)>((newOperation, ("settings.web.folders", item))));
                    break;

                case List<string> item:
                    PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation, object)>((newOperation, ("settings.web.usb", item))));
                    break;
            }
        }
    }
}
