/*
 * Keeps a cached list of installed licenses by scanning a licenses directory, and reports the
 * video codec mode read from the status provider. Initialization creates the directory on Linux
 * when it is missing, scans it, reads the codec, and then fires the first event for observers.
 * Later rescans go through UpdateLicenseCache, which queues an entry; consuming that entry rescans
 * and completes the caller's task. Changes are published as a (key, list) tuple, the shape
 * LicensesSettingsManager's handler matches.
 */
namespace AppService.Licenses;

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using AppService.Managers;
using ConvertIP;
using FrameworkExt;
using InternalTypes.Device;
using InternalTypes.VideoSettings;
using LinuxExt.FileOperation;
using Microsoft.Extensions.Logging;
using SignalR.Events;

/// <summary>
/// Licenses manager class.
/// </summary>
public class LicensesStatusManager : ManagerBase<object, DeviceEventsPriority, ManagerEntry<OperationOutcome>, OperationOutcome>, ILicensesStatusManager
{
    private static readonly string LicensesDir = "/data/licenses/";
    private static readonly string InstalledLicensesSignalRKey = "internal.status.licenses";
    private static readonly string CurrentCodecStatusSignalRKey = "internal.status.video.codec";
    private readonly IFileSystemOperationProvider fileSystemOperation;
    private readonly IR5StatusProvider r5StatusProvider;
    /// <summary>
    /// Replaced as a whole only when a scan produces different content.
    /// </summary>
    private List<string> installedLicenses = new();
    /// <summary>
    /// Set only by UpdateCodecStatus, which runs during initialization.
    /// </summary>
    private Codec currentCodec;

    private class UpdateLicenseEntry : ManagerEntry<OperationOutcome>
    {
    }

    public LicensesStatusManager(ILoggerFactory loggerFactory, IFileSystemOperationProvider fileSystemOperation, IR5StatusProvider r5StatusProvider)
        : base(new DeviceQueue(loggerFactory), loggerFactory)
    {
        this.fileSystemOperation = fileSystemOperation;
        this.r5StatusProvider = r5StatusProvider;
    }

    public Codec CurrentCodecStatus => this.currentCodec;

    /// <summary>
    /// Returns a copy, so callers cannot alter the cached list.
    /// </summary>
    public List<string> InstalledLicenses => new List<string>(this.installedLicenses);

    protected override string ManagerTag => "[Status/Licenses]";

public override Task<OperationOutcome> InitializeManagerAsync()
    {
        OperationOutcome ret = OperationOutcome.AlreadyDone;

        if (!this.InitDone)
        {
            // The directory is created only on Linux.
            if (this.fileSystemOperation.OperatingSystem.IsOsPlatformLinux() && !this.fileSystemOperation.Directory.Exists(LicensesDir))
            {
                this.fileSystemOperation.Directory.CreateDirectory(LicensesDir);
            }

            // Scans directly rather than through the queue, because initialization runs before any
            // queued work is needed.
            this.ProcessUpdateLicenseCache();

            // The codec status is read once here; nothing else in this class refreshes it.
            this.UpdateCodecStatus();

            // Fire an event for the observers to receive the first data dump.
            this.FireFirstEventToInitializeObserver();

            this.InitDone = true;
            ret = OperationOutcome.Success;
        }

        return Task.FromResult(ret);
    }

    public Task<OperationOutcome> UpdateLicenseCache()
    {
        return this.EnqueueItem(
            new UpdateLicenseEntry(),
            DeviceEventsPriority.DeviceChange);
    }

    protected override object InitBaseObject() => new ();

    protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<OperationOutcome>> entry)
    {
        switch (entry?.Value)
        {
            case UpdateLicenseEntry updateEntry:
                // ProcessUpdateLicenseCache returns true on every path, so a queued update
                // completes with Success unless the scan throws.
                bool result = this.ProcessUpdateLicenseCache();

                // Unblock the awaiting thread
                updateEntry.TaskCompletionSource.SetResult(result ? OperationOutcome.Success : OperationOutcome.Failure);
                break;

            default:
                this.Logger.LogError("{Manager} Unknown action request {QueueEntryType} - no processing done !", this.ManagerTag, entry?.Value?.GetType().Name ?? "null");
                break;
        }
    }

    private bool ProcessUpdateLicenseCache()
    {
        List<string> licenses = new List<string>();

        foreach (string file in this.fileSystemOperation.Directory.EnumerateFiles(LicensesDir))
        {
            string name = Path.GetFileName(file);
            // Maps the file name to a display name; a name missing from SupportedLicenses.All
            // leaves prettyName null, so a file named "foo" is listed as "foo".
            _ = SupportedLicenses.All.TryGetValue(name, out string prettyName);

            if (prettyName == null)
            {
                prettyName = name;
            }

            licenses.Add(prettyName);
        }

        if (!licenses.ContentEqual(this.installedLicenses))
        {
            // The payload is the new list object itself, which then also becomes the cache.
            this.SignalInternalDataChanged(this, SignalR.Events.DataOperation.Modify, (InstalledLicensesSignalRKey, licenses), null);
            this.installedLicenses = licenses;
        }

        return true;
    }

    private void UpdateCodecStatus()
    {
        // Publishes the codec on every call, even when it has not changed.
        this.currentCodec = this.r5StatusProvider.IsJpegXsMode ? Codec.JPEGXS : Codec.H264_HIGH_10;
        this.SignalInternalDataChanged(this, SignalR.Events.DataOperation.Modify, (CurrentCodecStatusSignalRKey, this.currentCodec), null);
    }
}
