/*
 * Declares separate read and write contracts for stored web settings. Entries are keyed by source
 * id and by folder id, and there is a list of known USB ids. Getters expose read-only views and
 * try-lookups, and setters and deletes return an operation outcome.
 */
using InternalTypes.Device;
using InternalTypes.WebSettings;
using System.Diagnostics.CodeAnalysis;

namespace WebAppService.WebSettings
{
    public interface IWebSettingsGetters
    {
        public IReadOnlyDictionary<string, SourceSettings> AllSourceSettings { get; }
        public IReadOnlyDictionary<string, FolderSettings> AllFolderSettings { get; }
        public IReadOnlyList<string> AllKnownUsbIds { get; }

        /// <summary>
        /// A true result guarantees the out settings are non-null.
        /// </summary>
        public bool TryGetSourceWebAppSettings(string sourceId, [NotNullWhen(true)] out SourceSettings sourceSettings);

        /// <summary>
        /// Returns the root folder configuration for a given folderId.
        /// </summary>
        /// <returns>Whether or not the given folder is configured.</returns>
        public bool TryGetFolderSettings(string folderId, [NotNullWhen(true)] out FolderSettings folderSettings);
    }

    public interface IWebSettingsManagerSetters
    {
        /// <summary>
        /// Takes SourceSettings, whereas the controller adapter passes WebSourceSettings for a
        /// source id.
        /// </summary>
        public OperationOutcome SetSourceWebAppSettings(string sourceId, SourceSettings settings);
        public OperationOutcome DeleteSourceWebAppSettings(string sourceId);

        public OperationOutcome SetFolder(string folderId, FolderSettings folderSettings);
        public OperationOutcome DeleteFolder(string folderId, FolderSettings folderSettings);

        public OperationOutcome SetUsbId(string usbId);
    }
}
