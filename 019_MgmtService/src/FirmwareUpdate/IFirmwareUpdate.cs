/*
 * Holds fixed paths for updater sessions, state and validation files, the update scripts and the
 * Python interpreter. Declares a firmware update contract that is also a public data event source.
 * It creates an upload session from a request, deletes it, looks sessions up by id and completes
 * an update with an optional final state.
 */
using MgmtService.Controllers;
using System.Diagnostics.CodeAnalysis;

namespace MgmtService.FirmwareUpdate
{
    internal static class Constants
    {
        public const string FirmwareUploadFilePath = "/data/updater/Sessions";
        public const string UpdateStatePath = "/data/updater/state.json";
        public const string LocalUpdaterPath = "/data/updater/store/pkg/local_updater.py";
        public const string UpdaterValidationPath = "/opt/matrox/updater/validator_pkg.py";
        public const string Python3Path = "/usr/bin/python3";

        public const string ValidationStatePath = "/data/updater/validate.json";
    }

    internal interface IFirmwareUpdate : SignalR.Events.IPublicDataEventSource
    {
        public FirmwareUpdateStatusLastUpdateState LastUpdateState { get; set; }
        public FirmwareType FirmwareType { get; }

        public string GetFirmwareUploadSession(NewFirmwareUploadSession newFirmwareUploadSession);

        public void DeleteFirmwareUploadSession();

        /// <summary>
        /// NotNullWhen(true) tells nullable analysis that the session is non-null only when the
        /// method returns true.
        /// </summary>
        public bool TryGetSession(string sessionId, [NotNullWhen(true)] out UploadSessionConfiguration session);

        public void CompleteUpdate(UploadSessionConfiguration session, FirmwareUpdateStatusLastUpdateState? state = null);
    }
}
