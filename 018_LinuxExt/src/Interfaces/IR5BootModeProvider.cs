namespace LinuxExt.Interfaces;

/// <summary>
/// The boot mode of the device board: receiver or transmitter, codec and link speed.
/// </summary>
public interface IR5BootModeProvider
{
    bool IsRxBootModeSetting { get; }

    bool IsJpegXsCodecSetting { get; }

    bool Is10GbLinkSpeedSetting { get; }

    /// <summary>
    /// Writes the boot mode for the next boot; a null value keeps the current setting.
    /// </summary>
    bool ChangeBootMode(bool? isBootModeRx = null, bool? jpegXsMode = null, bool? is10gbLinkSpeed = null);
}
