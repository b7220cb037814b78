/*
 * Declares the settings contract that web controllers use. It exposes source, folder and known USB
 * id settings, offers try-lookups by id, and has setters and deletes that return an operation
 * outcome. It also extends a public data event source. A try-lookup that returns true guarantees a
 * non-null out value.
 */
using InternalTypes.Device;
using InternalTypes.WebSettings;
using SignalR.Events;
using System.Diagnostics.CodeAnalysis;

namespace WebAppService.Controllers
{
    public interface IWebSettingsAdapter : IPublicDataEventSource
    {
        public Dictionary<string, WebSourceSettings> AllSourceWebAppSettingsBySourceIds { get; }
        public Dictionary<string, FolderSettings> AllFolderSettingsByFolderIds { get; }
        public List<string> AllKnownUsbIds { get; }

        public bool TryGetSourceWebAppSettings(string sourceId, [NotNullWhen(true)] out WebSourceSettings? settings);

        public List<string> GetSourcesIds();

        public OperationOutcome SetSourceWebAppSettings(string sourceId, WebSourceSettings settings);
        public OperationOutcome DeleteSourceWebAppSettings(string sourceId);

        public bool TryGetFolderSettings(string folderId, [NotNullWhen(true)] out FolderSettings? settings);
        public List<string> GetFolderIds();

        public OperationOutcome SetFolderSettings(string folderId, FolderSettings settings);
        /// <summary>
        /// Deleting a folder takes its settings as well as its id, which deleting source settings
        /// does not.
        /// </summary>
        public OperationOutcome DeleteFolder(string folderId, FolderSettings folderSettings);


        public List<string> GetUsbIds();
        public OperationOutcome SetUsbId(string usbId);
    }
}
