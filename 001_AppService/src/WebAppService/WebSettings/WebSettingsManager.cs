/*
 * Keeps web app settings in one shared record held as BaseObject, made of three collections:
 * source settings keyed by id, folder settings keyed by id, and a list of known USB ids.
 * InitializeManagerAsync loads the record from a JSON file store. Every later change runs under
 * SyncLock: it copies the affected collection, edits the copy, builds a new record with a `with`
 * expression and assigns that record to both BaseObject and the file store. After the lock is
 * released, each change is logged and, when something changed, announced through
 * SignalInternalDataChanged with the affected id and value. The three property getters hand out
 * the current read-only collections; a published collection is never edited afterwards, because
 * changes always replace it with a new one.
 */
using AppService.Managers;
using FileStore;
using FrameworkExt;
using InternalTypes.Device;
using InternalTypes.WebSettings;
using SignalR.Events;
using System.Diagnostics.CodeAnalysis;

namespace WebAppService.WebSettings;

public class WebSettingsManager : ManagerSyncBase<WebSettingsData, OperationOutcome>, IWebSettingsManager
{
    /// <summary>
    /// Store for the settings record; assigning its Value is how each change is saved, in the same
    /// statement that updates BaseObject.
    /// </summary>
    private readonly IFileStore<WebSettingsData> persistedSettings;

    public WebSettingsManager(ILoggerFactory loggerFactory, IFileStoreFactory fileStoreFactory)
        : base(loggerFactory)
    {
        // The file name and a 1500 ms interval are passed to the factory as they stand.
        persistedSettings = fileStoreFactory.Create<WebSettingsData>("webapp-settings.json", TimeSpan.FromMilliseconds(1500));
    }
    /// <summary>
    /// Returns the dictionary that is current at the time of the call; later changes replace it
    /// rather than modify it, so a caller's reference keeps its old contents.
    /// </summary>
    public IReadOnlyDictionary<string, SourceSettings> AllSourceSettings
    {
        get
        {
            lock (SyncLock)
            {
                return BaseObject.SourcesUuids;
            }
        }
    }

    public IReadOnlyDictionary<string, FolderSettings> AllFolderSettings
    {
        get
        {
            lock (SyncLock)
            {
                return BaseObject.FolderIds;
            }
        }
    }

    public IReadOnlyList<string> AllKnownUsbIds
    {
        get
        {
            lock (SyncLock)
            {
                return BaseObject.KnownUsbIds;
            }
        }
    }


    /// <summary>
    /// Prefix for every log line this class writes.
    /// </summary>
    protected override string ManagerTag => "[Settings/Folder]";

    public bool TryGetSourceWebAppSettings(string sourceId, [NotNullWhen(true)] out SourceSettings? sourceSettings)
    {
        lock (SyncLock)
        {
            return BaseObject.SourcesUuids.TryGetValue(sourceId, out sourceSettings);
        }
    }

    public bool TryGetFolderSettings(string sourceId, [NotNullWhen(true)] out FolderSettings? folderSettings)
    {
        lock (SyncLock)
        {
            return BaseObject.FolderIds.TryGetValue(sourceId, out folderSettings);
        }
    }

    /// <summary>
    /// Replaces whatever BaseObject held with the persisted record, so settings saved by earlier
    /// runs take effect.
    /// </summary>
    public override Task<OperationOutcome> InitializeManagerAsync()
    {
        lock (SyncLock)
        {
            BaseObject = persistedSettings.Value;
        }

        Logger.LogInformation("{ManagerTag} Initialized successfully.", ManagerTag);
        return Task.FromResult(OperationOutcome.SUCCESS);

    }

    public OperationOutcome SetSourceWebAppSettings(string sourceId, SourceSettings settings)
    {
        // A blank id or null settings returns NULL_VALUE at once, with no logging and no signal.
        if (string.IsNullOrWhiteSpace(sourceId) || settings == null)
        {
            return OperationOutcome.NULL_VALUE;
        }

        OperationOutcome outcome = OperationOutcome.UNKNOWN;

        lock (SyncLock)
        {
            // The copy is made before any checks, so nothing changes if validation fails.
            var updatedSettingsDictionary = new Dictionary<string, SourceSettings>(BaseObject.SourcesUuids);

            // The entry is written when the id is new or the stored value compares unequal under
            // !=; equal settings for a known id lead to DUPLICATE.
            if (!BaseObject.SourcesUuids.TryGetValue(sourceId, out var currentSettings) || currentSettings != settings)
            {
                if(settings.FolderIds!= null)
                {
                    bool allAvailable = true;
                    // Each listed folder id must already be a key in FolderIds. For example, with
                    // folders {"a"} and settings listing ["a","b"], "b" is missing, so the result
                    // is INVALID_VALUE.
                    foreach (var folderId in settings.FolderIds) 
                    {
                        allAvailable &= BaseObject.FolderIds.ContainsKey(folderId); 
                    }

                    if(!allAvailable)
                    {
                        // This return leaves from inside the lock, so nothing is stored, logged or
                        // signalled.
                        return OperationOutcome.INVALID_VALUE;
                    }
                }

                updatedSettingsDictionary[sourceId] = settings;

                outcome = OperationOutcome.SUCCESS;
                persistedSettings.Value = BaseObject = this.BaseObject with { SourcesUuids = updatedSettingsDictionary.AsReadOnly() };
            }
            else
            {
                outcome = OperationOutcome.DUPLICATE;
            }
        }

        // Runs outside the lock, so log output and signal handlers do not hold SyncLock. A
        // DUPLICATE outcome produces the "already configured" log line.
        LogAndSignalAddOrUpdateOperation(outcome.IsSuccess(), settings);

        return outcome;
    }

    public OperationOutcome DeleteSourceWebAppSettings(string sourceId)
    {
        // DUPLICATE here means that no settings were stored for the id; it is only replaced by
        // SUCCESS when the id is found.
        OperationOutcome outcome = OperationOutcome.DUPLICATE;
        // Stays null when the id is missing, and the remove signal is only raised when the entry
        // was found.
        SourceSettings? valueRemoved = null;

        lock (SyncLock)
        {
            var updatedSettingsDictionary = new Dictionary<string, SourceSettings>(BaseObject.SourcesUuids);

            if (updatedSettingsDictionary.TryGetValue(sourceId, out valueRemoved))
            {
                updatedSettingsDictionary.Remove(sourceId);

                outcome = OperationOutcome.SUCCESS;
                persistedSettings.Value = BaseObject = this.BaseObject with { SourcesUuids = updatedSettingsDictionary.AsReadOnly() };
            }
        }

        LogAndSignalRemoveOperation(outcome.IsSuccess(), sourceId, valueRemoved);

        return outcome;
    }


    public OperationOutcome SetFolder(string folderId, FolderSettings folderSettings)
    {
        // Stays UNKNOWN when the same settings are already stored for this id; the call then logs
        // "already configured" and raises no signal.
        OperationOutcome outcome = OperationOutcome.UNKNOWN;

        lock (SyncLock)
        {
            var updatedFolderDictionary = new Dictionary<string, FolderSettings>(BaseObject.FolderIds);

            // Unlike SetSourceWebAppSettings, this method checks neither id nor settings for null.
            if(!updatedFolderDictionary.TryGetValue(folderId, out var _folderSettings) || _folderSettings != folderSettings)
            {
                updatedFolderDictionary[folderId] = folderSettings;

                outcome = OperationOutcome.SUCCESS;
                persistedSettings.Value = BaseObject = this.BaseObject with { FolderIds = updatedFolderDictionary.AsReadOnly() };
            }
        }

        LogAndSignalAddOrUpdateOperation(outcome.IsSuccess(), folderSettings);

        return outcome;
    }

    public OperationOutcome DeleteFolder(string folderId, FolderSettings folderSettings)
    {
        OperationOutcome outcome = OperationOutcome.DUPLICATE;
        FolderSettings? folderSettingsRemoved = null;

        lock (SyncLock)
        {
            var updatedDictionary = new Dictionary<string, FolderSettings>(BaseObject.FolderIds);

            // The entry is removed only if the key exists and its stored FolderId equals the
            // FolderId of the settings passed in; if either test fails, the result is DUPLICATE
            // and the record is left as it is.
            if (updatedDictionary.TryGetValue(folderId, out folderSettingsRemoved) && (folderSettingsRemoved.FolderId == folderSettings.FolderId))
            {
                updatedDictionary.Remove(folderId);

                outcome = OperationOutcome.SUCCESS;
                persistedSettings.Value = BaseObject = this.BaseObject with { FolderIds = updatedDictionary.AsReadOnly() };
            }
        }

        LogAndSignalRemoveOperation(outcome.IsSuccess(), folderId, folderSettingsRemoved);

        return outcome;
    }

    public OperationOutcome SetUsbId(string usbId)
    {
        // An empty or null id skips the block and keeps NULL_VALUE, which then goes to the
        // non-success log branch below.
        OperationOutcome outcome = OperationOutcome.NULL_VALUE;

        lock (SyncLock)
        {
            var updatedUsbIds = new List<string>(BaseObject.KnownUsbIds);

            if (!usbId.IsNullOrEmpty())
            {
                // The check uses List.Contains, which compares ids as exact, case-sensitive
                // strings; a repeated id returns DUPLICATE from inside the lock, without logging.
                if (updatedUsbIds.Contains(usbId))
                {
                    return OperationOutcome.DUPLICATE;
                }

                updatedUsbIds.Add(usbId);

                outcome = OperationOutcome.SUCCESS;
                persistedSettings.Value = BaseObject = this.BaseObject with { KnownUsbIds = updatedUsbIds.AsReadOnly() };
            }
        }

        LogAndSignalAddOrUpdateOperation(outcome.IsSuccess(), usbId);

        return outcome;
    }

    /// <summary>
    /// Supplies WebSettingsData.Default as the base's starting record.
    /// </summary>
    protected override WebSettingsData InitBaseObject()
    {
        return WebSettingsData.Default;
    }



    /// <summary>
    /// The overloads are picked by argument type: SourceSettings, FolderSettings or a USB id
    /// string. Each one logs, and on success signals UpdateOrAdd with an (id, settings) pair.
    /// </summary>
    private void LogAndSignalAddOrUpdateOperation(bool signalUpdate, SourceSettings settings)
    {
        if (signalUpdate)
        {
            Logger.LogInformation("{ManagerTag} {SourceId} is now set with these source settings : {Settings}.", ManagerTag, settings.Uuid, settings);
            SignalInternalDataChanged(this, DataOperation.UpdateOrAdd, (settings.Uuid, settings));
        }
        else
        {
            Logger.LogInformation("{ManagerTag} {SourceId} is already configured to use these source settings : {Settings}.", ManagerTag, settings.Uuid, settings);
        }
    }

    /// <summary>
    /// The remove payload pairs the id with the value that was removed, so listeners receive the
    /// settings that were dropped.
    /// </summary>
    private void LogAndSignalRemoveOperation(bool signalUpdate, string sourceId, SourceSettings? valueRemoved)
    {
        if (signalUpdate)
        {
            Logger.LogInformation("{ManagerTag} Removed source settings for {SourceId}. Default source settings are now in effect.", ManagerTag, sourceId);
            SignalInternalDataChanged(this, DataOperation.Remove, (sourceId, valueRemoved));
        }
        else
        {
            Logger.LogInformation("{ManagerTag} Couldn't remove settings. No settings were set for {SourceId}.", ManagerTag, sourceId);
        }
    }


    private void LogAndSignalAddOrUpdateOperation(bool signalUpdate, FolderSettings settings)
    {
        if (signalUpdate)
        {
            Logger.LogInformation("{ManagerTag} {FolderId} is now set with these folder settings : {Settings}.", ManagerTag, settings.FolderId, settings);
            SignalInternalDataChanged(this, DataOperation.UpdateOrAdd, (settings.FolderId, settings));
        }
        else
        {
            Logger.LogInformation("{ManagerTag} {FolderId} is already configured to use these folder settings : {Settings}.", ManagerTag, settings.FolderId, settings);
        }
    }

    /// <summary>
    /// Used by DeleteFolder; valueRemoved is non-null whenever signalUpdate is true, because
    /// success requires a stored entry.
    /// </summary>
    private void LogAndSignalRemoveOperation(bool signalUpdate, string folderId, FolderSettings? valueRemoved)
    {
        if (signalUpdate)
        {
            Logger.LogInformation("{ManagerTag} Removed folder settings for {FolderId}. Default folder settings are now in effect.", ManagerTag, folderId);
            SignalInternalDataChanged(this, DataOperation.Remove, (folderId, valueRemoved));
        }
        else
        {
            Logger.LogInformation("{ManagerTag} Couldn't remove settings. No settings were set for {FolderId}.", ManagerTag, folderId);
        }
    }

    /// <summary>
    /// The settings parameter is the single USB id that was added, and the log lines use the fixed
    /// label "usb Ids" in place of an id.
    /// </summary>
    private void LogAndSignalAddOrUpdateOperation(bool signalUpdate, string settings)
    {
        if (signalUpdate)
        {
            Logger.LogInformation("{ManagerTag} {UsbId} are now updated with these usb settings : {Settings}.", ManagerTag, "usb Ids", settings);
            // For USB ids the signal carries a list of only the id that was added, not the whole list.
            SignalInternalDataChanged(this, DataOperation.UpdateOrAdd, new List<string> { settings });
        }
        else
        {
            Logger.LogInformation("{ManagerTag} {UsbId} are already configured to use these usb settings : {Settings}.", ManagerTag, "usb Ids", settings);
        }
    }
}
