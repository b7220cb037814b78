/*
 * Turns the internal device connection settings into the controller's ConnectionSettings by
 * testing the runtime subtype. Automatic settings carry their device id as the auto source,
 * explicit settings get a null auto source, and anything else gets a default-constructed object.
 */
using AutoMapper;
using AppService.Controllers;

namespace AppService.AutoMapperProfile;

class InternalConnectionSettingsConverter : ITypeConverter<InternalTypes.Device.ConnectionSettings, ConnectionSettings>
{
    public ConnectionSettings Convert(InternalTypes.Device.ConnectionSettings source, ConnectionSettings destination, ResolutionContext context)
    {
        if (source is InternalTypes.Device.AutomaticConnectionSettings autoSettings)
        {
            return new ConnectionSettings()
            {
                ConnectionType = ConnectionType.Auto,
                AutoSource = new AutoConnectionSettings{ SourceId = autoSettings.DeviceId },
            };
        }
        else if (source is InternalTypes.Device.ExplicitConnectionSettings)
        {
            return new ConnectionSettings()
            {
                ConnectionType = ConnectionType.Explicit,
                AutoSource = null
            };
        }
        // Reached for any subtype other than the two tested and also for a null source, since a
        // type pattern never matches null.
        return new ConnectionSettings();
    }
}
