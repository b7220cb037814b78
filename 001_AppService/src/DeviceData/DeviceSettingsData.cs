using InternalTypes.Device;

namespace AppService.DeviceData;

/// <summary>
/// This record acts as the Data Transfer Object (DTO) between the Model (data) and the ViewModel.
/// ViewModels transfer data between the Controller and the View.
/// </summary>
public record DeviceSettingsData
{
    /// <summary>
    /// The DeviceIdentity
    /// </summary>
    public DeviceIdentity DeviceIdentity { get; init; } = new();

    /// <summary>
    /// An initializer that omits these gets ButtonLock.UnlockPwChange, volume 50 and unmuted.
    /// </summary>
    public ButtonLock ButtonLock { get; init; } = ButtonLock.UnlockPwChange;

    public int Volume { get; init; } = 50;

    public bool MuteStatus { get; init; } = false;
}
