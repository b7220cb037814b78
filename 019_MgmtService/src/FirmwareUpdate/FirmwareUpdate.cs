#nullable enable

using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

using FirmwareUpdated = System.EventHandler<FrameworkExt.EventArgs<(SignalR.Events.DataOperation, object)>>;

namespace MgmtService.FirmwareUpdate
{
    /// <summary>
    /// Represents the mechanism that handles firmware
    /// upload.
    ///
    /// Generally manages a single file upload, where
    /// any concurrency is managed by the client.
    /// </summary>
    internal sealed class FirmwareUpdate : IFirmwareUpdate, SignalR.Events.IPublicDataEventSource, IDisposable
    {
        // Using String to avoid unnecessary run-time type
        //   dependency on SignalRHubLib AssemblyQualifiedName
        const string SignalRUpdaterSessionIdKey = "updater.sessionid";

        /// <summary>
        /// Static, so every instance and the static CleanUploadDirectory share one lock; session
        /// state and the upload folder are changed only under it.
        /// </summary>
        static readonly object SyncObject = new();

        /// <summary>
        /// Event which occurs whenever the current
        /// firmware upload session is updated.
        /// 
        /// Event requires synchronization.
        /// </summary>
        public event FirmwareUpdated? PublicDataChanged;

        readonly IServiceProvider serviceProvider;
        readonly AppClient.IAppRequestsProvider requestProvider;

        /// <summary>
        /// Gets the current upload configuration session.
        /// 
        /// Configuration requires synchronization.
        /// </summary>
        UploadSessionConfiguration? uploadSessionConfiguration;

        bool disposedValue;

        public FirmwareUpdate(
            IServiceProvider serviceProvider,
            AppClient.IAppRequestsProvider requestProvider)
        {
            this.serviceProvider = serviceProvider;
            this.requestProvider = requestProvider;

            // Each new instance wipes the session folder, so any upload left from an earlier run
            // is gone before a session can be opened.
            CleanUploadDirectory();
        }

        ~FirmwareUpdate() => Dispose(false);

        Controllers.FirmwareUpdateStatusLastUpdateState IFirmwareUpdate.LastUpdateState { get; set; }

        Controllers.FirmwareType IFirmwareUpdate.FirmwareType
        {
            get
            {
                // The upload status type wins over the update status type; with no session at all,
                // FirmwareUpdate is reported.
                return uploadSessionConfiguration?.FirmwareUploadStatus.FirmwareType
                    ?? uploadSessionConfiguration?.FirmwareUpdateStatus.FirmwareType
                    ?? Controllers.FirmwareType.FirmwareUpdate;
            }
        }

        /// <remarks>
        /// Implements IDisposable pattern, which allows
        /// for inheritance and additional protected
        /// overrides, according to MSDN Documentation.
        /// </remarks>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called after firmware update has been completed.
        /// Disposes and releases the current session.
        /// </summary>
        public void CompleteUpdate(
            UploadSessionConfiguration session,
            Controllers.FirmwareUpdateStatusLastUpdateState? state = default)
        {
            lock (SyncObject)
            {
                // A session that is no longer current is ignored, so a late completion cannot
                // close a newer session or change LastUpdateState.
                if (uploadSessionConfiguration?.SessionId == session.SessionId)
                {
                    // With a null state the previous LastUpdateState is kept.
                    if (state is not null)
                        ((IFirmwareUpdate)this).LastUpdateState = state.Value;

                    // The licence signal is sent before the session is disposed, while its status
                    // can still be read.
                    if (uploadSessionConfiguration.FirmwareUpdateStatus.FirmwareType == Controllers.FirmwareType.License)
                        requestProvider.SignalLicenseInstalled();

                    uploadSessionConfiguration.Dispose();

                    uploadSessionConfiguration = null;

                    // Subscribers are invoked while the lock is held, so another thread calling
                    // into this class waits until every handler returns.
                    PublicDataChanged?.Invoke(this, new(
                        (SignalR.Events.DataOperation.Delete, data: (SignalRUpdaterSessionIdKey, session.SessionId))));
                }
            }
        }

        /// <summary>
        /// Acquires an upload session which is valid
        /// at least until DeleteFirmwareUploadSession
        /// has been called.
        /// 
        /// Returns null, if there is already an upload
        /// session in effect.
        /// </summary>
        string? IFirmwareUpdate.GetFirmwareUploadSession(Controllers.NewFirmwareUploadSession newFirmwareUploadSession)
        {
            lock (SyncObject)
            {
                try
                {
                    // A null request yields null, the same answer as when a session is already
                    // open.
                    ArgumentNullException.ThrowIfNull(newFirmwareUploadSession);
                }
                catch (ArgumentNullException)
                {
                    return default;
                }

                // Only one session exists at a time; a caller receiving null must delete or
                // complete the current one first.
                if (uploadSessionConfiguration?.SessionId is not null)
                    return default;

                // Reached only when there is no session or its id is null; such a leftover is
                // disposed before being replaced.
                uploadSessionConfiguration?.Dispose();

                uploadSessionConfiguration = UploadSessionConfiguration.CreateUploadSession(
                    serviceProvider,
                    newFirmwareUploadSession.FileSize,
                    newFirmwareUploadSession.FirmwareType ?? Controllers.FirmwareType.FirmwareUpdate);

                PublicDataChanged?.Invoke(this, new(
                    (SignalR.Events.DataOperation.Create, data: (SignalRUpdaterSessionIdKey, uploadSessionConfiguration.SessionId))));

                return uploadSessionConfiguration.SessionId;
            }
        }

        /// <summary>
        /// Deletes the current upload session.
        /// Is a no-op if there is no such session.
        /// Current upload is cancelled.
        /// </summary>
        void IFirmwareUpdate.DeleteFirmwareUploadSession()
        {
            lock (SyncObject)
            {
                // The id is read before disposal so the Delete notification can carry it; nothing
                // is published when no session existed or its id was empty.
                var sessionId = uploadSessionConfiguration?.SessionId;

                uploadSessionConfiguration?.Dispose();

                uploadSessionConfiguration = default;

                if (!string.IsNullOrEmpty(sessionId))
                    PublicDataChanged?.Invoke(this, new(
                        (SignalR.Events.DataOperation.Delete, data: (SignalRUpdaterSessionIdKey, sessionId))));
            }
        }

        /// <summary>
        /// If there is a current upload, acquires its
        /// session for use and disposal.
        /// 
        /// Does not enforce the validity of the session.
        /// This is the responsibility of the caller.
        /// </summary>
        bool IFirmwareUpdate.TryGetSession(
            string? sessionId,
            [NotNullWhen(true)] out UploadSessionConfiguration? session)
        {
            lock (SyncObject)
            {
                var sessionFetch = uploadSessionConfiguration;

                bool SessionIdMatches() => sessionFetch?.SessionId == sessionId;

                // A null id matches whatever session is current; a given id must equal the current
                // session's id. Either way the result is false when there is no session.
                var sessionMatches = sessionId is null;

                sessionMatches = sessionFetch is not null &&
                    (sessionMatches || SessionIdMatches());

                if (sessionMatches)
                    session = sessionFetch;
                else
                    session = null;

                return sessionMatches;
            }
        }

        internal static void CleanUploadDirectory()
        {
            lock (SyncObject)
            {
                // Everything below this folder is deleted recursively, including the Update.pkg
                // the validator reads.
                const string updateParentDirectory = "/data/updater/Sessions";
                if (Directory.Exists(updateParentDirectory))
                {
                    Directory.Delete(updateParentDirectory, recursive: true);
                }
                Directory.CreateDirectory(updateParentDirectory);
            }
        }

        /// <summary>
        /// From the finalizer only the flag is set; the session and subscribers are touched only on
        /// an explicit Dispose.
        /// </summary>
        void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Disposing publishes Delete just like DeleteFirmwareUploadSession, but leaves
                    // the field pointing at the disposed session.
                    var sessionId = uploadSessionConfiguration?.SessionId;

                    uploadSessionConfiguration?.Dispose();

                    if (!string.IsNullOrEmpty(sessionId))
                        PublicDataChanged?.Invoke(this, new(
                            (SignalR.Events.DataOperation.Delete, data: (SignalRUpdaterSessionIdKey, sessionId))));
                }

                disposedValue = true;
            }
        }
    }
}
