/*
 * Runs one firmware upload-and-update session. Portions of a package arrive through UploadAsync
 * and are each written to their own part file under the session directory. The final portion
 * starts a background step that checks the portions are contiguous, joins them into Update.pkg,
 * runs an external validation and reads its verdict from validate.json. Update then starts the
 * update process on a background task while a five-second periodic timer polls state.json for
 * progress, failure or completion. A one-slot semaphore guards the state that the status
 * properties snapshot. Outcomes, including the one-hour expiration, go to
 * IFirmwareUpdate.CompleteUpdate, and disposing the session deletes its files and stops its
 * timers.
 */
using LinuxExt.Interfaces;
using MgmtService.Controllers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace MgmtService.FirmwareUpdate
{
    internal sealed class UploadSessionConfiguration : IDisposable
    {
        /// <summary>
        /// Acts as a non-reentrant lock over the status fields; a path that holds it must not call
        /// anything that waits on it again. After Dispose, any wait on it throws
        /// ObjectDisposedException, which UploadAsync and Update catch.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new(1);
        /// <summary>
        /// Maps each portion's start offset to its declared size. It is a concurrent dictionary
        /// because UploadAsync writes it after releasing the semaphore, so parallel portion
        /// requests can add entries at the same time. A repeated offset is rejected through TryAdd.
        /// </summary>
        private readonly ConcurrentDictionary<long, long> portionDict = new();
        /// <summary>
        /// Collects the messages for each upload failure; FirmwareUploadStatus passes this list out
        /// as UploadError.
        /// </summary>
        private readonly List<string> uploadErrors = new();
        private readonly BackGroundTaskManager backGroundTaskManager = new();
        private readonly IFirmwareUpdate firmwareUpdate;
        private readonly Microsoft.Extensions.Logging.ILogger logger;
        private readonly Microsoft.Extensions.Logging.ILogger uploadLogger;
        private readonly ILinuxProcessControlProvider linuxProcess;
        private readonly long fileSize;
        private readonly FirmwareType firmwareType;

        private bool disposedValue = false;
        /// <summary>
        /// Counts the bytes of portions that were fully written, not a percentage; for example,
        /// three accepted portions of 4096 bytes give 12288.
        /// </summary>
        private long uploadStatusProgress;
        /// <summary>
        /// Holds the CompletionPct last read from state.json; FirmwareUpdateStatus casts it to int.
        /// </summary>
        private long updateStatusProgress;
        private FirmwareUpdateStatusCurrentState updateStatusCurrentState;
        private FirmwareUploadStatusState uploadStatusState;
        /// <summary>
        /// Filled from validate.json when validation succeeds; empty until then.
        /// </summary>
        private string packageVersion;
        /// <summary>
        /// Ticks every five seconds while an update runs. Disposing it makes the pending
        /// WaitForNextTickAsync return false, which ends the polling loop in HandleTimerAsync.
        /// </summary>
        private PeriodicTimer? periodicTimer;
        /// <summary>
        /// The running HandleTimerAsync loop, awaited once the update reports completion so polling
        /// has stopped before control moves on.
        /// </summary>
        private Task? updateTimerTask;
        /// <summary>
        /// True only in the execution flow of HandleTimerAsync. A value set inside an async method
        /// does not flow back to its caller, so UpdateAsync still sees false after starting the
        /// loop. DeserializeUpdateOutputsAsync uses this to avoid awaiting the polling task from
        /// inside that same task.
        /// </summary>
        private readonly AsyncLocal<bool> inPollingLoop = new();


        /// <summary>
        /// Private: sessions are made only through CreateUploadSession, which also creates the
        /// directory and moves the states on from Ready.
        /// </summary>
        private UploadSessionConfiguration(IServiceProvider serviceProvider, string sessionId, TimeSpan expirationTimeSpan, long fileSize, FirmwareType firmwareType)
        {
            var loggerFactory = serviceProvider.GetRequiredService<Microsoft.Extensions.Logging.ILoggerFactory>();
            firmwareUpdate = serviceProvider.GetRequiredService<IFirmwareUpdate>();
            logger = loggerFactory.CreateLogger(GetType());
            uploadLogger = loggerFactory.CreateLogger("UPLOAD");
            linuxProcess = serviceProvider.GetRequiredService<ILinuxProcessControlProvider>();

            SessionId = sessionId;
            this.fileSize = fileSize;
            this.firmwareType = firmwareType;

            // Uses an infinite period, so the expiration callback fires once after the given span
            // and does not repeat.
            ExpirationTimer = new Timer(OnExpirationTimedEvent, null, expirationTimeSpan, Timeout.InfiniteTimeSpan);
            uploadStatusProgress = 0;
            uploadStatusState = FirmwareUploadStatusState.Ready;
            updateStatusProgress = 0;
            updateStatusCurrentState = FirmwareUpdateStatusCurrentState.Ready;
            packageVersion = string.Empty;
        }
        /// <summary>
        /// On the finalizer path Dispose(false) only marks the instance as disposed; files, timers
        /// and the semaphore are released only by an explicit Dispose.
        /// </summary>
        ~UploadSessionConfiguration()
        {
            Dispose(false);
        }

        public string SessionId { get; init; }
        /// <summary>
        /// Returns a snapshot built under the semaphore, so progress and state are read together
        /// and never straddle an update made by UploadAsync or validation.
        /// </summary>
        public FirmwareUploadStatus FirmwareUploadStatus
        {
            get
            {
                semaphore.Wait();
                try
                {
                    return new FirmwareUploadStatus
                    {
                        Progress = uploadStatusProgress,
                        State = uploadStatusState,
                        UploadError = uploadErrors,
                        FirmwareType = firmwareType
                    };
                }
                finally
                {
                    semaphore.Release();
                }
            }
        }
        /// <summary>
        /// LastUpdateState comes from IFirmwareUpdate and is read before the semaphore is taken.
        /// Only this session's own fields are read under the lock.
        /// </summary>
        public FirmwareUpdateStatus FirmwareUpdateStatus
        {
            get
            {
                // if the update progress has been updated we can check the last update traces
                FirmwareUpdateStatusLastUpdateState lastUpdateState = firmwareUpdate.LastUpdateState;

                semaphore.Wait();
                try
                {
                    return new FirmwareUpdateStatus
                    {
                        CurrentState = updateStatusCurrentState,
                        LastUpdateState = lastUpdateState,
                        Progress = (int)updateStatusProgress,
                        VersionReadyToUpdate = packageVersion,
                        FirmwareType = firmwareType
                    };
                }
                finally
                {
                    semaphore.Release();
                }
            }
        }
        /// <summary>
        /// Set once in the constructor and disposed in Dispose(true).
        /// </summary>
        private Timer ExpirationTimer { get; init; }
        /// <summary>
        /// Each session gets its own directory named by its id; Update.pkg sits one level up, so it
        /// survives when PrepareUpdatePackageAsync deletes this directory.
        /// </summary>
        private string UploadDirectory
        {
            get
            {
                return Path.Combine("/data/updater/Sessions", SessionId);
            }
        }

        public override string ToString()
        {
            return $"{{SessionId = {SessionId}, fileSize = {fileSize}}}";
        }

        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stores one portion of the package. The semaphore is held only for the state checks and
        /// the progress update; the file copy runs unlocked, so several portions can be written at
        /// once. needRelease tracks whether this call currently owns the semaphore, so the finally
        /// block releases it exactly once.
        /// </summary>
        public async Task UploadAsync(long startOffset, long portionSize, bool lastPortion, Stream? uploadFile, CancellationToken token)
        {
            await semaphore.WaitAsync(token).ConfigureAwait(false);
            var needRelease = true;
            try
            {
                // Portions are accepted only in Ready or UploadInProgress. After a failure or a
                // successful validation, every further portion is rejected with BadRequest.
                if (uploadStatusState != FirmwareUploadStatusState.Ready &&
                    uploadStatusState != FirmwareUploadStatusState.UploadInProgress)
                {
                    uploadLogger.LogError("Upload state is incoherent: {UploadStatusState}.", uploadStatusState);
                    throw new HttpRequestException($"Upload state is incoherent: {uploadStatusState}.", null, System.Net.HttpStatusCode.BadRequest);
                }
                if (uploadFile != null)
                {
                    uploadStatusState = FirmwareUploadStatusState.UploadInProgress;
                    updateStatusCurrentState = FirmwareUpdateStatusCurrentState.UploadInProgress;
                    // The semaphore is let go before the copy and before validation starts. The
                    // validation path takes the semaphore itself when it records its verdict, and
                    // it can do that while this call is still waiting.
                    semaphore.Release();
                    needRelease = false;
                    // Rejects a second portion with the same start offset before anything is
                    // written. A portion with a new offset that overlaps an earlier one is
                    // accepted here and caught later by the contiguity check.
                    if (!portionDict.TryAdd(startOffset, portionSize))
                    {
                        logger.LogError("Portion {StartOffset} already received.", startOffset);
                        uploadLogger.LogError("Portion {StartOffset} already received.", startOffset);
                        throw new HttpRequestException($"Portion {startOffset} already received.", null, System.Net.HttpStatusCode.BadRequest);
                    }

                    // The part file name is "part" followed by the decimal offset;
                    // PrepareUpdatePackageAsync parses that suffix to order the files.
                    var path = Path.Combine("/data/updater/Sessions", SessionId, "part" + startOffset);
                    // FileMode.Create overwrites a leftover file with the same name, and
                    // PreallocationSize reserves the declared size up front.
                    using (var uploadStream = new FileStream(path,
                        new FileStreamOptions
                        {
                            Mode = FileMode.Create,                                 // Creates a new file, or overwrites an existing file.
                            Access = FileAccess.ReadWrite,
                            Share = FileShare.Write,
                            BufferSize = 1024 * 512,                                // 512 KB
                            PreallocationSize = portionSize,
                            Options = FileOptions.SequentialScan | FileOptions.WriteThrough | FileOptions.Asynchronous
                        }))
                    {
                        await uploadFile.CopyToAsync(uploadStream, token).ConfigureAwait(false);

                        // Ensures that the stream length is equal to the json body portion length
                        if (uploadStream.Position != portionSize)
                        {
                            // The stream position after the copy is the number of bytes actually
                            // received. If a portion declared as 1000 bytes delivers 900, the
                            // whole upload moves to UploadFailed, not just this portion.
                            uploadStatusState = FirmwareUploadStatusState.UploadFailed;
                            updateStatusCurrentState = FirmwareUpdateStatusCurrentState.UploadFailed;
                            uploadErrors.Add($"Part effective size ({uploadStream.Position}) mismatch declared size ({portionSize}) on offset {startOffset}.");
                            logger.LogError("Part effective size ({UploadStreamPosition}) mismatch declared size ({PortionSize}) on offset {StartOffset}.", uploadStream.Position, portionSize, startOffset);
                            uploadLogger.LogError("Part effective size ({UploadStreamPosition}) mismatch declared size ({PortionSize}) on offset {StartOffset}.", uploadStream.Position, portionSize, startOffset);
                            throw new HttpRequestException($"Part effective size ({uploadStream.Position}) mismatch declared size ({portionSize}) on offset {startOffset}.", null, System.Net.HttpStatusCode.BadRequest);
                        }
                    }
                    // Preparation and validation get CancellationToken.None, so cancelling this
                    // request does not stop them; the request token is passed only to
                    // WaitAndAddAsync. The async method starts running at once, up to its first
                    // incomplete await, before it is handed over.
                    if (lastPortion)
                        await backGroundTaskManager.WaitAndAddAsync(PrepareAndValidateAsync(CancellationToken.None), 10, token).ConfigureAwait(false);

                    // The semaphore is taken again only for the progress counter; from here the
                    // finally block owns the release.
                    await semaphore.WaitAsync(token).ConfigureAwait(false);
                    needRelease = true;
                    // Progress grows only after the portion's size check has passed.
                    uploadStatusProgress += portionSize;
                }
                else
                {
                    // A request with no stream fails the call. The catch below then marks the
                    // whole session as UploadFailed.
                    uploadErrors.Add($"The file upload part is empty on offset : {startOffset}.");
                    logger.LogError("The file upload part is empty on offset : {StartOffset}.", startOffset);
                    uploadLogger.LogError("The file upload part is empty on offset : {StartOffset}.", startOffset);
                    throw new HttpRequestException($"The file upload part is empty on offset : {startOffset}.", null, System.Net.HttpStatusCode.BadRequest);
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is ObjectDisposedException)
            {
                // A session whose validation already succeeded keeps UploadSucceeded, for example
                // when the wait at the end of the last portion is cancelled. Every other failure
                // marks both states as failed, and the exception is rethrown to the caller.
                if (uploadStatusState != FirmwareUploadStatusState.UploadSucceeded)
                {
                    uploadStatusState = FirmwareUploadStatusState.UploadFailed;
                    updateStatusCurrentState = FirmwareUpdateStatusCurrentState.UploadFailed;
                }
                throw;
            }
            finally
            {
                // False only while the semaphore is released during the copy, so an exception
                // thrown there does not release it a second time.
                if (needRelease)
                    semaphore.Release();
            }
        }

        public void Update(bool migrateData)
        {
            semaphore.Wait();
            try
            {
                // The update runs in the background, off this thread: an update that fails at once
                // completes the session, which waits for the semaphore held here. Update returns
                // once the task has been handed to the task manager.
                Task retTask = Task.Run(() => UpdateAsync(migrateData));
                backGroundTaskManager.WaitAndAdd(retTask, 10);
                semaphore.Release();
            }
            catch (ObjectDisposedException)
            {
                // the session has expired and have been released
            }
        }

        /// <summary>
        /// Builds the id from 16 random bytes printed as two uppercase hex digits each, so every id
        /// is 32 characters. Both expiration values are one hour from now; the computed time is
        /// only logged.
        /// </summary>
        internal static UploadSessionConfiguration CreateUploadSession(IServiceProvider serviceProvider, long fileSize, FirmwareType type)
        {
            using (var rng = RandomNumberGenerator.Create())
            {
                var buffer = new byte[16];
                rng.GetBytes(buffer);
                string sessionId = string.Concat(buffer.Select(p => $"{p:X2}"));
                var expiration = DateTime.UtcNow + TimeSpan.FromHours(1);
                UploadSessionConfiguration retSession = new(serviceProvider, sessionId, TimeSpan.FromHours(1), fileSize, type);
                // Called before the new session's directory is created.
                FirmwareUpdate.CleanUploadDirectory();
                Directory.CreateDirectory(retSession.UploadDirectory);
                // The constructor leaves both states at Ready, and the new session is switched to
                // UploadInProgress right away.
                retSession.uploadStatusState = FirmwareUploadStatusState.UploadInProgress;
                retSession.updateStatusCurrentState = FirmwareUpdateStatusCurrentState.UploadInProgress;
                retSession.logger.LogDebug("CreateUploadSession(..., {FileSize}) -> {Result} expected expiration at {ExpectedExpiration}", fileSize, retSession, expiration);
                return retSession;
            }
        }

        /// <summary>
        /// Only an explicit Dispose deletes the session directory and the joined package and
        /// disposes the timers, the task manager and the semaphore. The disposedValue flag makes
        /// any repeat call do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (SessionId is not null && Directory.Exists(UploadDirectory))
                        Directory.Delete(UploadDirectory, true);
                    // Update.pkg lives outside the session directory, so it is deleted separately.
                    if (File.Exists("/data/updater/Sessions/Update.pkg"))
                        File.Delete("/data/updater/Sessions/Update.pkg");
                    ExpirationTimer.Dispose();
                    backGroundTaskManager.Dispose();
                    periodicTimer?.Dispose();
                    semaphore.Dispose();
                    logger.LogDebug("Disposing of upload session ({UploadSession}).", this);
                    // The counters and upload state are reset after the semaphore is disposed;
                    // later reads of the status properties fail on the disposed semaphore.
                    uploadStatusProgress = 0;
                    uploadStatusState = FirmwareUploadStatusState.Ready;
                    updateStatusProgress = 0;
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// Wraps the joining and validation steps. HTTP and cancellation failures are recorded in
        /// uploadErrors and in both states, not rethrown, so the background task completes
        /// normally. Other exception types still propagate out of it.
        /// </summary>
        private async Task PrepareAndValidateAsync(CancellationToken token)
        {
            try
            {
                await PrepareUpdatePackageAsync(token).ConfigureAwait(false);
                await ValidateUpdatePackageAsync(token).ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                uploadErrors.Add(ex.Message);
                logger.LogError("PrepareAndValidateAsync Trap exception: {Exception}", ex);
                uploadLogger.LogError("PrepareAndValidateAsync Trap exception: {Exception}", ex);
                updateStatusCurrentState = FirmwareUpdateStatusCurrentState.UploadFailed;
                uploadStatusState = FirmwareUploadStatusState.UploadFailed;
            }
        }

        /// <summary>
        /// Needs every portion to be on disk. The offsets must tile the file with no gap or
        /// overlap, and their sizes must add up to fileSize, before the parts are joined in offset
        /// order.
        /// </summary>
        private async Task PrepareUpdatePackageAsync(CancellationToken token)
        {
            uploadLogger.LogInformation("All parts were uploaded with success.");
            uploadLogger.LogInformation("Preparing the package for validation.");

            // check that all portions are contigue and that the addition of their sizes is equal to the file size
            long sumPortionsSize = 0;

            // Walking in offset order, each key must equal the running sum. For sizes {0:100,
            // 100:50, 150:50} the sum reaches 200; with {0:100, 120:80} the key 120 meets a sum of
            // 100 and the check throws.
            foreach (var current in portionDict.OrderBy(p => p.Key))
            {
                if (sumPortionsSize != current.Key)
                {
                    uploadLogger.LogError("Portion {PortionId} is not contiguous with the previous portion {Offset}.", current.Key, sumPortionsSize);
                    throw new HttpRequestException($"Portion {current.Key} is not contiguous with the previous portion {sumPortionsSize}.", null, System.Net.HttpStatusCode.BadRequest);
                }
                sumPortionsSize += current.Value;
            }

            // An upload that stops short also ends here: portions {0:100} against a fileSize of
            // 150 give a sum of 100 and are rejected.
            if (sumPortionsSize != fileSize)
            {
                uploadLogger.LogError("The sum of the portions : {Offset} is not equal to the file size {FileSize}.", sumPortionsSize, fileSize);
                throw new HttpRequestException($"The sum of the portions : {sumPortionsSize} is not equal to the file size {fileSize}.", null, System.Net.HttpStatusCode.BadRequest);
            }

            long currDestStreamLength = 0;
            var destStreamPath = "/data/updater/Sessions/Update.pkg";
            // AsSpan(4) skips the "part" prefix and the rest is parsed as a number. This gives
            // numeric order, so part200 comes before part1000, which plain text order would
            // reverse.
            var filesIndexed = Directory.EnumerateFiles(UploadDirectory).OrderBy(file => long.Parse(Path.GetFileName(file).AsSpan(4))).ToArray();
            using (Stream destStream = File.OpenWrite(destStreamPath))
            {
                // copy the uploaded files to the update structure
                foreach (var partFilePath in filesIndexed)
                {
                    using (Stream srcStream = File.OpenRead(partFilePath))
                    {
                        await srcStream.CopyToAsync(destStream, token).ConfigureAwait(false);
                        // After each part, the position must have grown by exactly that part's
                        // length. A short copy stops the join with BadRequest.
                        if (destStream.Position != currDestStreamLength + srcStream.Length)
                        {
                            uploadLogger.LogError("The entire source stream ({SrcStreamLength}) was not copied to the destination stream.", srcStream.Length);
                            throw new HttpRequestException($"The entire source stream ({srcStream.Length}) was not copied to the destination stream.", null, System.Net.HttpStatusCode.BadRequest);
                        }
                        // Each part is deleted as soon as it has been copied, so disk use stays
                        // near one copy of the package.
                        if (File.Exists(partFilePath))
                            File.Delete(partFilePath);
                        currDestStreamLength = destStream.Length;
                    }
                }

                // The session directory is removed once all parts are joined; only Update.pkg
                // remains for validation.
                if (SessionId is not null && Directory.Exists(UploadDirectory))
                    Directory.Delete(UploadDirectory, true);
            }
        }

        /// <summary>
        /// Checks Update.pkg's length against the size declared at session creation. It then runs
        /// the external validation and takes the verdict and package version from validate.json.
        /// Each failure branch records its message and sets both failure states before it throws.
        /// </summary>
        private async Task ValidateUpdatePackageAsync(CancellationToken token)
        {
            uploadLogger.LogInformation("Package ready for validation.");
            string updatePkgFile = "/data/updater/Sessions/Update.pkg";

            // This repeats the size check on the joined file, comparing what is actually on disk
            // rather than the sum of declared sizes.
            if (new FileInfo(updatePkgFile).Length == fileSize)
            {
                uploadLogger.LogInformation("Validating package.");
                // execute a firmware verification
                var validationResult = await ValidateUploadFileAsync(token).ConfigureAwait(false);
                // A true result only means the validation process ran successfully; whether the
                // package is valid comes from validate.json below.
                if (validationResult == true)
                {
                    uploadLogger.LogInformation("Validation completed.");
                    // The semaphore is taken so that the status properties see the package version
                    // and both new states change together.
                    await semaphore.WaitAsync(token).ConfigureAwait(false);
                    try
                    {
                        // A missing or empty-content validate.json counts as invalid and leads to
                        // UploadFailed.
                        var success = DeserializeValidationState();
                        if (success == true)
                        {
                            updateStatusCurrentState = FirmwareUpdateStatusCurrentState.ReadyToUpdate;
                            uploadStatusState = FirmwareUploadStatusState.UploadSucceeded;
                            uploadLogger.LogInformation("Validation succeeded.");
                        }
                        else
                        {
                            uploadStatusState = FirmwareUploadStatusState.UploadFailed;
                            updateStatusCurrentState = FirmwareUpdateStatusCurrentState.UploadFailed;
                            uploadErrors.Add("The upload file is not valid, the validation failed.");
                            uploadLogger.LogError("The upload file is not valid, the validation failed.");
                            throw new HttpRequestException("The upload file is not valid, the validation failed.", null, System.Net.HttpStatusCode.BadRequest);
                        }
                    }
                    finally
                    {
                        semaphore.Release();
                    }
                }
                else
                {
                    uploadStatusState = FirmwareUploadStatusState.UploadFailed;
                    updateStatusCurrentState = FirmwareUpdateStatusCurrentState.UploadFailed;
                    uploadErrors.Add("The validation process has failed.");
                    uploadLogger.LogError("The validation process has failed.");
                    throw new HttpRequestException("The validation process has failed.", null, System.Net.HttpStatusCode.BadRequest);
                }
            }
            else
            {
                uploadStatusState = FirmwareUploadStatusState.UploadFailed;
                updateStatusCurrentState = FirmwareUpdateStatusCurrentState.UploadFailed;
                long fileLength = new FileInfo(updatePkgFile).Length;
                uploadErrors.Add($"The upload failed, since the upload file size is invalid. Expected file size: {fileSize}, actual file size: {fileLength}");
                uploadLogger.LogError("The upload failed, since the upload file size is invalid. Expected file size: {FileSize}, actual file size: {FileLength}", fileSize, fileLength);
                throw new HttpRequestException($"The upload failed, since the upload file size is invalid. Expected file size: {fileSize}, actual file size: {fileLength}", null, System.Net.HttpStatusCode.BadRequest);
            }
        }

        /// <summary>
        /// Returns the success flag of the validation process; any trace output is logged as a
        /// warning, not treated as a failure.
        /// </summary>
        private async Task<bool> ValidateUploadFileAsync(CancellationToken token)
        {
            // execute a firmware verification
            var (Success, Traces) = await UpdateProcess.StartValidationProcessAsync(token).ConfigureAwait(false);
            if (!string.IsNullOrWhiteSpace(Traces))
            {
                uploadLogger.LogWarning("Validation process errors: {Traces}", Traces);
            }

            return Success;
        }

        /// <summary>
        /// Reads state.json, which the update process writes, and applies it. A missing or empty
        /// file, or a null result, leaves everything unchanged. Only the states "Error" and
        /// "Validate" end the update; any other state just updates progress, and polling goes on.
        /// </summary>
        private async Task DeserializeUpdateOutputsAsync()
        {
            var updateStatePath = "/data/updater/state.json";
            if (File.Exists(updateStatePath))
            {
                string updateState = File.ReadAllText(updateStatePath);
                if (!string.IsNullOrEmpty(updateState))
                {
                    var deserializedUpdateState = JsonSerializer.Deserialize<UpdateState>(updateState);
                    if (deserializedUpdateState is not null)
                    {
                        // Progress is copied on every read, including reads that do not end the
                        // update.
                        updateStatusProgress = deserializedUpdateState.CompletionPct;

                        switch (deserializedUpdateState.State)
                        {
                            case "Error":
                                {
                                    logger.LogError("The firmware update failed.");
                                    // An error raised in the component named
                                    // "SolvitraApps_Migration" is reported as a data migration
                                    // failure; any other component's error counts as an update
                                    // failure.
                                    var errorState = deserializedUpdateState.CurrentComponent == "SolvitraApps_Migration"
                                        ? FirmwareUpdateStatusLastUpdateState.DataMigrationFailure
                                        : FirmwareUpdateStatusLastUpdateState.UpdateFailure;
                                    firmwareUpdate.CompleteUpdate(this, errorState);
                                }
                                break;

                            case "Validate":
                                firmwareUpdate.CompleteUpdate(this, FirmwareUpdateStatusLastUpdateState.Succeeded);

                                // Disposing the timer ends the polling loop at its next
                                // WaitForNextTickAsync.
                                if (periodicTimer is not null)
                                {
                                    periodicTimer.Dispose();
                                }

                                // The polling task is awaited only from outside the loop. Inside
                                // the loop the task would be waiting on itself and would never
                                // finish.
                                if (updateTimerTask is not null && !inPollingLoop.Value)
                                {
                                    await updateTimerTask.ConfigureAwait(false);
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Polls state.json every five seconds until the timer is disposed, which makes
        /// WaitForNextTickAsync return false. Any exception, including a cancelled token or bad
        /// JSON, reports UpdateFailure through CompleteUpdate and is then rethrown into the task.
        /// </summary>
        private async Task HandleTimerAsync(CancellationToken token)
        {
            try
            {
                // Marks this flow as the polling loop before the first await, so the calls to
                // DeserializeUpdateOutputsAsync inside it skip awaiting their own task.
                inPollingLoop.Value = true;
                if (periodicTimer is not null)
                {
                    while (await periodicTimer.WaitForNextTickAsync(token).ConfigureAwait(false))
                    {
                        await DeserializeUpdateOutputsAsync().ConfigureAwait(false);
                    }

                }
            }
            catch (Exception ex)
            {
                firmwareUpdate.CompleteUpdate(this, FirmwareUpdateStatusLastUpdateState.UpdateFailure);
                logger.LogError("The function HandleTimerAsync threw the exception {Exception}", ex);
                throw;
            }            
        }

        /// <summary>
        /// Runs on a thread-pool task started by Update and needs UploadSucceeded first. It starts
        /// polling, deletes any stale state.json, runs the update process and reads state.json a
        /// final time. Only HTTP and cancellation failures are caught here; they turn into
        /// UpdateFailure. CompleteUpdate is called at the end with the result, and it may also be
        /// called from the polling path.
        /// </summary>
        private async Task UpdateAsync(bool migrateData, CancellationToken token = default)
        {
            var firmwareUpdateStatus = FirmwareUpdateStatusLastUpdateState.Succeeded;
            try
            {
                // An update is possible only after validation has set UploadSucceeded.
                if (uploadStatusState != FirmwareUploadStatusState.UploadSucceeded)
                {
                    uploadLogger.LogError("Upload state is incoherent: {UploadStatusState}.", uploadStatusState);
                    throw new HttpRequestException($"Upload state is incoherent: {uploadStatusState}.", null, System.Net.HttpStatusCode.BadRequest);
                }

                // indicate the current update process
                updateStatusCurrentState = FirmwareUpdateStatusCurrentState.UpdateInProgress;

                // Replaces the timer and task from any earlier update on this session before a new
                // polling loop starts.
                periodicTimer?.Dispose();
                updateTimerTask?.Dispose();
                periodicTimer = new PeriodicTimer(TimeSpan.FromSeconds(5));
                // Starts the loop without awaiting it; it runs alongside the update process until
                // state.json reports Error or Validate.
                updateTimerTask = HandleTimerAsync(token);

                // Upgrade the license Fw only if it is the type defined
                var updateLicense = firmwareType == FirmwareType.License;
                var updateStatePath = "/data/updater/state.json";
                // Deletes a state.json left from an earlier run, so the first ticks do not act on
                // that run's result.
                if (File.Exists(updateStatePath))
                {
                    File.Delete(updateStatePath);
                }

                // Stops the syncing service while the machine is on maintenance mode. 
                linuxProcess.Execute("systemctl", "stop systemd-timesyncd", LinuxExt.ProcessStartType.WithTimeout);

                // execute a firmware update
                (_, string traces) = await UpdateProcess.StartUpdateProcessAsync(migrateData, updateLicense, token).ConfigureAwait(false);

                // Trace output is logged only; the result of the update is taken from state.json.
                if (!string.IsNullOrWhiteSpace(traces))
                {
                    uploadLogger.LogWarning("Update process errors: {Traces}", traces);
                }

                // A last read after the process exits catches a final state written after the most
                // recent tick.
                await DeserializeUpdateOutputsAsync().ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                // The state file is removed on failure, so a later update does not see it.
                if (File.Exists("/data/updater/state.json"))
                {
                    File.Delete("/data/updater/state.json");
                }

                logger.LogDebug("Last update failed with: {Exception}", ex);
                uploadLogger.LogError("Last update failed with: {Exception}", ex);
                uploadStatusState = FirmwareUploadStatusState.UploadFailed;
                updateStatusCurrentState = FirmwareUpdateStatusCurrentState.UploadFailed;
                firmwareUpdateStatus = FirmwareUpdateStatusLastUpdateState.UpdateFailure;
            }

            // complete the update process
            firmwareUpdate.CompleteUpdate(this, firmwareUpdateStatus);
        }

        /// <summary>
        /// Returns true only when validate.json exists, deserializes to a non-null object and has
        /// IsValid set. Otherwise it returns false and leaves packageVersion unchanged. It is
        /// called under the semaphore from ValidateUpdatePackageAsync.
        /// </summary>
        private bool DeserializeValidationState()
        {
            var validationStatePath = "/data/updater/validate.json";
            if (File.Exists(validationStatePath))
            {
                string deserializedState = File.ReadAllText(validationStatePath);
                ValidationState? validationSessionConfig = JsonSerializer.Deserialize<ValidationState>(deserializedState);

                if (validationSessionConfig is not null)
                {
                    packageVersion = validationSessionConfig.PackageVersion;
                    return validationSessionConfig.IsValid;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs on a timer thread one hour after creation, whatever the session state. It reports
        /// UpdateFailure and leaves disposal to the receiver.
        /// </summary>
        private void OnExpirationTimedEvent(Object? source)
        {

            firmwareUpdate.CompleteUpdate(this, FirmwareUpdateStatusLastUpdateState.UpdateFailure);
        }
    }

    /// <summary>
    /// Shape of validate.json, read with default JsonSerializer options, so property names must
    /// match in case. A missing IsValid stays false and makes the package invalid.
    /// </summary>
    internal sealed class ValidationState
    {
        public string PackageVersion { get; set; } = string.Empty;
        public int Version { get; set; }
        public bool IsValid { get; set; }
    }
}
