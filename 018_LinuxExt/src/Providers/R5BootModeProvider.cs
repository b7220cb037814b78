/*
 * Reads and rewrites a small boot-mode file that encodes receive/transmit role, codec and link
 * speed as short text tokens. The constructor picks the file, using a development fallback if the
 * device path is missing, and fills the three properties from case-insensitive substring checks.
 * ChangeBootMode rebuilds the whole token string and overwrites the file, then updates the
 * properties to match.
 */
using Microsoft.Extensions.Logging;
using LinuxExt.Interfaces;

namespace LinuxExt.Providers;

public class R5BootModeProvider : IR5BootModeProvider
{
    private const string RxString = "RX";
    private const string TxString = "TX";
    private const string JpegXsString = "J";
    private const string ColibriString = "C";
    private const string OneGbString = "1G";
    private const string TenGbString = "10G";
    private const string PartAString = "A";
    private const string PartBString = "B";
    private readonly ILogger logger;
    private string r5BootModeFilePath = "/run/media/mmcblk0p3/BOOTSKU.LNK";

    public R5BootModeProvider(ILoggerFactory loggerFactory)
    {
        this.logger = loggerFactory.CreateLogger(GetType());

        // The fallback is taken only if it exists. Otherwise the device path is kept, and
        // ReadAllText below throws, so construction fails.
        if (!File.Exists(this.r5BootModeFilePath))
        {
            var windowsFilePath = Path.Combine(Directory.GetParent(Directory.GetCurrentDirectory())?.FullName ?? Directory.GetCurrentDirectory(), "AppService", "windows-dev-config", "BOOTSKU");
            if (File.Exists(windowsFilePath))
            {
                logger.LogInformation("Filepath {Filepath} couldn't be found. Using windows config file.", this.r5BootModeFilePath);
                this.r5BootModeFilePath = windowsFilePath;
            }
        }
        

        var fileContent = File.ReadAllText(r5BootModeFilePath);
        this.IsRxBootModeSetting = fileContent.Contains(RxString, StringComparison.InvariantCultureIgnoreCase);
        // A "J" anywhere in the text, in either case, marks the JPEG XS codec.
        this.IsJpegXsCodecSetting = fileContent.Contains(JpegXsString, StringComparison.InvariantCultureIgnoreCase);
        this.Is10GbLinkSpeedSetting = fileContent.Contains(TenGbString, StringComparison.InvariantCultureIgnoreCase);
        logger.LogInformation("R5 mode booted is {OperationalMode}. Codec is {Codec} and link speed is {LinkSpeed}",
                this.IsRxBootModeSetting ? RxString : TxString,
                this.IsJpegXsCodecSetting ? "JPEG XS" : "Pro AV / Colibri",
                this.Is10GbLinkSpeedSetting ? "10Gb" : "1Gb");
    }

    public bool IsRxBootModeSetting { get; private set; }

    public bool IsJpegXsCodecSetting { get; private set; }

    public bool Is10GbLinkSpeedSetting { get; private set; }

    public bool ChangeBootMode(
        bool? isRxEnabled = null,
        bool? isJpegXsCodec = null,
        bool? is10gbLinkSpeed = null)
    {
        bool result;
        // A null argument keeps the current setting, so ChangeBootMode(isRxEnabled: false) changes
        // only the role.
        var setRx = isRxEnabled ?? this.IsRxBootModeSetting;
        var setJpegXs = isJpegXsCodec ?? this.IsJpegXsCodecSetting;
        var set10G = is10gbLinkSpeed ?? this.Is10GbLinkSpeedSetting;
        try
        {
            var currentBootMode = File.ReadAllText(this.r5BootModeFilePath);

            // The part letter is read from the current file with a case-sensitive check and is
            // carried over; a file without "A" is written back as part B.
            var isPartA = currentBootMode.Contains(PartAString);
            var hasExtraData = !currentBootMode.Contains('G');

            var newDataMode = setJpegXs ? JpegXsString : ColibriString;
            var newDataSpeed = set10G ? TenGbString : OneGbString;
            
            var newRxTxMode = setRx ? RxString : TxString;
            var newPartMode = isPartA ? PartAString : PartBString;
            // Without a 'G', only role and part are written, e.g. "RXB" becomes "TXB" when
            // switching to transmit. Otherwise all four tokens are written, e.g. "J10GRXA" becomes
            // "J10GTXA".
            var newBootMode = hasExtraData ? newRxTxMode + newPartMode : newDataMode + newDataSpeed + newRxTxMode + newPartMode;
            
            File.WriteAllText(this.r5BootModeFilePath, newBootMode);

            result = true;

            // The properties change only after the write succeeds, so a failed write leaves them
            // matching the old file.
            this.IsRxBootModeSetting = setRx;
            this.IsJpegXsCodecSetting = setJpegXs;
            this.Is10GbLinkSpeedSetting = set10G;
        }
        catch (Exception e)
        {
            logger.LogError(e, "Exception when setting new R5 boot mode.");
            result = false;
        }

        return result;
    }
}
