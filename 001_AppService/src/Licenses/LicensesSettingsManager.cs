/*
 * Switches the device's video codec between JPEG XS and H.264 High 10, handling each request on
 * the manager's queue one at a time. ProcessSetCodec refuses JPEG XS until a "JPEG XS" license has
 * been seen. It then asks the boot-mode provider to change mode, flags a reboot based on the codec
 * read at initialization, and publishes the new codec under a settings key. The license flag is
 * first read from the status manager at initialization. It is also set when the status manager
 * raises a data-changed event whose list contains "JPEG XS", and that event then queues a switch
 * to JPEG XS.
 */
namespace AppService.Licenses;

using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AppService.Managers;
using AppService.Reboot;
using ConvertIP;
using InternalTypes.Device;
using InternalTypes.VideoSettings;
using LinuxExt.Interfaces;
using Microsoft.Extensions.Logging;
using SignalR.Events;

public class LicensesSettingsManager : ManagerBase<object, DeviceEventsPriority, ManagerEntry<OperationOutcome>, OperationOutcome>, ILicensesSettingsManager
{
    private static readonly string CurrentCodecSettingsSignalRKey = "internal.settings.video.codec";
    private readonly IR5BootModeProvider bootModeProvider;
    private readonly ILicensesStatusManager licenseGetters;
    private readonly IRebootListenerProvider rebootListenerProvider;
    /// <summary>
    /// Only ever goes from false to true; nothing in this class clears it once a JPEG XS license is
    /// seen.
    /// </summary>
    private bool isJpegXsInstalled = false;
    /// <summary>
    /// Captured once at initialization and used for the reboot flag: initial H264_HIGH_10 then a
    /// switch to JPEGXS signals a reboot, while switching back to H264_HIGH_10 signals none.
    /// </summary>
    private Codec initialCodecSettings;

    public LicensesSettingsManager(ILoggerFactory loggerFactory, IR5BootModeProvider bootModeProvider, ILicensesStatusManager licenseStatus, IRebootListenerProvider rebootListenerProvider)
        : base(new DeviceQueue(loggerFactory), loggerFactory)
    {
        this.bootModeProvider = bootModeProvider;
        this.licenseGetters = licenseStatus;
        this.rebootListenerProvider = rebootListenerProvider;
        // Subscribed in the constructor, so license events can arrive before
        // InitializeManagerAsync has read the initial license list.
        licenseStatus.InternalDataChanged += this.HandleJpegXSLicenseAdded;
    }

    /// <summary>
    /// Read from the boot-mode provider on every access, so after a successful ChangeBootMode it
    /// reports the newly configured mode rather than the codec captured at initialization.
    /// </summary>
    public Codec CurrentCodecSettings => this.bootModeProvider.IsJpegXsCodecSetting ? Codec.JPEGXS : Codec.H264_HIGH_10;

    protected override string ManagerTag => "[Settings/Licenses]";

    private class SetCodecEntry : ManagerEntry<OperationOutcome>
    {
        public Codec Codec { get; init; }
    }

    public override Task<OperationOutcome> InitializeManagerAsync()
    {
        OperationOutcome ret = OperationOutcome.AlreadyDone;

        if (!this.InitDone)
        {
            // Exact string match against the status manager's display names, which that manager
            // builds from file names in its licenses directory.
            this.isJpegXsInstalled = this.licenseGetters.InstalledLicenses.Contains("JPEG XS");
            // Fire an event for the observers to receive the first data dump.
            this.FireFirstEventToInitializeObserver();

            // Not updated by later SetCodec calls, so reboot decisions always compare against the
            // codec of this run.
            this.initialCodecSettings = this.bootModeProvider.IsJpegXsCodecSetting ? Codec.JPEGXS : Codec.H264_HIGH_10;

            this.InitDone = true;
            ret = OperationOutcome.Success;
        }

        return Task.FromResult(ret);
    }

    /// <summary>
    /// The returned task completes only when ProcessConsumption sets the entry's
    /// TaskCompletionSource after the request is dequeued.
    /// </summary>
    public Task<OperationOutcome> SetCodec(Codec newCodec)
    {
        return this.EnqueueItem(
            new SetCodecEntry { Codec = newCodec },
            DeviceEventsPriority.DeviceChange);
    }

    protected override object InitBaseObject() => new();

    protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<OperationOutcome>> entry)
    {
        switch (entry?.Value)
        {
            case SetCodecEntry codecEntry:
                var result = this.ProcessSetCodec(codecEntry.Codec);

                // Unblock the awaiting thread
                codecEntry.TaskCompletionSource.SetResult(result);
                break;

            default:
                // Unrecognized entries are only logged; no outcome is produced for them.
                this.Logger.LogError("{Manager} Unknown action request {QueueEntryType} - no processing done !", this.ManagerTag, entry?.Value?.GetType().Name ?? "null");
                break;
        }
    }

    private OperationOutcome ProcessSetCodec(Codec newCodec)
    {
        // Checked before the license, so requesting JPEG XS while already configured for it
        // returns AlreadyDone even without a license.
        if (newCodec == this.CurrentCodecSettings)
        {
            this.Logger.LogInformation("Already configured to use {CodecSettings}.", newCodec);
            return OperationOutcome.AlreadyDone;
        }

        if (newCodec == Codec.JPEGXS && !this.isJpegXsInstalled)
        {
            this.Logger.LogWarning("A license is required to enable JPEG XS codec.");
            return OperationOutcome.LicenseRequired;
        }

        bool jpegXsMode = newCodec == Codec.JPEGXS;
        bool success = this.bootModeProvider.ChangeBootMode(jpegXsMode: jpegXsMode);

        // Called whether or not ChangeBootMode succeeded, with true only when the requested codec
        // differs from the one captured at initialization.
        this.rebootListenerProvider.SignalRebootNeeded("Codec", this.initialCodecSettings != newCodec);

        if (success)
        {
            // Only a successful mode change publishes the new codec to observers.
            this.SignalInternalDataChanged(this, SignalR.Events.DataOperation.Modify, (CurrentCodecSettingsSignalRKey, newCodec), null);
        }
        else
        {
            this.Logger.LogWarning("Failed to configure the device with codec {OperationalMode}.", newCodec);
        }

        return success ? OperationOutcome.Success : OperationOutcome.Failure;
    }

    private void HandleJpegXSLicenseAdded(object sender, FrameworkExt.EventArgs<(SignalR.Events.DataOperation Operation, object Value)> args)
    {
        // Once the flag is set, later license events are ignored.
        if (!this.isJpegXsInstalled)
        {
            // Only match the new way to describe DataEvents
            if (args.Value.Value is ITuple { Length: 2 } tuple && tuple[0] is string && tuple[1] is {} installedLicenses)
            {
                if (installedLicenses is List<string> licensesList && licensesList.Contains("JPEG XS"))
                {
                    this.isJpegXsInstalled = true;
                    // The returned task is not awaited; the switch runs later on the queue and can
                    // still return AlreadyDone.
                    this.SetCodec(Codec.JPEGXS);
                }
            }
        }
    }
}
