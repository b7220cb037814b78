/*
 * Makes sure the boot configuration agrees with the hardware and the installed licenses. It checks
 * whether the module speed in SFP1 disagrees with the 10G link setting, and whether JPEG XS is
 * configured without its license. If either check fails, it writes the corrected boot mode,
 * creates a marker file and reboots one second later. The next boot finds the marker, deletes it
 * and skips the checks, so a mismatch that outlasts the reboot cannot cause an endless reboot
 * loop. Checking resumes on the boot after that.
 */
using LinuxExt.Interfaces;
using LinuxExt.FileOperation;
using AppService.Licenses;
using ConvertIP;
using Microsoft.Extensions.Logging;

namespace AppService.BootSkuState;

public class BootState : IBootState
{
    /// <summary>
    /// The marker must survive the reboot for the loop guard to work.
    /// </summary>
    private const string AlreadyRebootedPath = "/rw/conformed_to_state_last_boot";
    private readonly ILogger logger;
    private readonly IR5BootModeProvider bootModeProvider;
    private readonly ILicensesStatusGetters licensesStatusGetter;
    private readonly IR5StatusProvider r5StatusProvider;
    private readonly IRebootProvider rebootProvider;
    private readonly IFileSystemOperationProvider filesystem;

    public BootState(
        ILogger<BootState> logger,
        IR5BootModeProvider bootModeProvider,
        ILicensesStatusGetters licensesStatusGetter,
        IR5StatusProvider r5StatusProvider,
        IRebootProvider rebootProvider,
        IFileSystemOperationProvider filesystem)
    {
        this.logger = logger;
        this.bootModeProvider = bootModeProvider;
        this.licensesStatusGetter = licensesStatusGetter;
        this.r5StatusProvider = r5StatusProvider;
        this.rebootProvider = rebootProvider;
        this.filesystem = filesystem;
    }

    public void ConformToState()
    {
        if (!filesystem.File.Exists(AlreadyRebootedPath))
        {
            // Both checks run before the OR is evaluated, so each out value is always assigned and
            // each warning is logged. Putting the calls directly inside the || would skip the
            // second check whenever the first one changes something.
            bool isLinkSpeedChanged = ConformToLinkSpeedState(out bool enable10gSpeed);
            bool isJpegXsCodecChanged = ConformToJpegXsState(out bool enableJpegXs);
            if (isLinkSpeedChanged || isJpegXsCodecChanged)
            {
                // Both values are passed even when only one check changed, because each out value
                // starts as the current setting.
                this.bootModeProvider.ChangeBootMode(null, enableJpegXs, enable10gSpeed);
                this.logger.LogInformation("[BootState] Boot SKU was not conform to expected state. Rebooting in 1 second...");
                // The marker is created before the reboot is scheduled, so it exists when the next
                // boot reaches ConformToState.
                this.filesystem.File.Create(AlreadyRebootedPath);
                this.rebootProvider.RebootIn(TimeSpan.FromSeconds(1));
            }
        }
        else
        {
            this.filesystem.File.Delete(AlreadyRebootedPath);
            this.logger.LogInformation("[BootState] Last boot was not conform to state. Skipping conform to state for the current boot to avoid looping reboots.");
        }
    }

    private bool ConformToLinkSpeedState(out bool enable10gSpeed)
    {
        enable10gSpeed = this.bootModeProvider.Is10GbLinkSpeedSetting;
        bool isLinkSpeedChanged = false;
        // Index 1 is SFP1, and a value of 0 or less leaves the setting alone. A value above 1000
        // counts as 10G and anything up to 1000 counts as 1G: 10000 under a 1G setting switches to
        // 10G, while 1000 under a 10G setting switches to 1G.
        if (this.r5StatusProvider.SfpHardwareDetectedSpeeds[1] > 0)
        {
            if (!this.bootModeProvider.Is10GbLinkSpeedSetting &&
                this.r5StatusProvider.SfpHardwareDetectedSpeeds[1] > 1000)
            {
                this.logger.LogWarning("[BootState] Expected 1GB link speed in configuration, but 10GB SFP module present in SFP1.");
                enable10gSpeed = true;
                isLinkSpeedChanged = true;
            }
            else if (this.bootModeProvider.Is10GbLinkSpeedSetting &&
                this.r5StatusProvider.SfpHardwareDetectedSpeeds[1] <= 1000)
            {
                this.logger.LogWarning("[BootState] Expected 10GB link speed in configuration, but 1GB SFP module present in SFP1.");
                enable10gSpeed = false;
                isLinkSpeedChanged = true;
            }
        }
        return isLinkSpeedChanged;
    }

    private bool ConformToJpegXsState(out bool enableJpegXs)
    {
        enableJpegXs = this.bootModeProvider.IsJpegXsCodecSetting;
        bool isJpegXsChanged = false;
        // This check can only turn JPEG XS off when the "JPEG XS" license entry is missing. It
        // never turns the codec on when the license is present.
        if (this.bootModeProvider.IsJpegXsCodecSetting &&
            !this.licensesStatusGetter.InstalledLicenses.Contains("JPEG XS"))
        {
            this.logger.LogWarning("[BootState] JPEG XS configured, but no license was found. Changing codec to ProAV.");
            enableJpegXs = false;
            isJpegXsChanged = true;
        }
        return isJpegXsChanged;
    }
}
