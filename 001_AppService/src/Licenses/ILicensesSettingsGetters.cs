/*
 * Exposes the codec currently held in the license settings.
 */
using InternalTypes.VideoSettings;

namespace AppService.Licenses;

public interface ILicensesSettingsGetters
{
    Codec CurrentCodecSettings { get; }
}
