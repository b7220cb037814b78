/*
 * Converts public connection settings into the internal form for AutoMapper, and only the Auto
 * connection type is supported.
 */
using AppService.Controllers;
using AutoMapper;

namespace AppService.AutoMapperProfile.Public.Converters
{
    internal class PublicConnectionSettingsConverter : ITypeConverter<ConnectionSettings, InternalTypes.Device.ConnectionSettings>
    {
        public InternalTypes.Device.ConnectionSettings Convert(ConnectionSettings source, InternalTypes.Device.ConnectionSettings destination, ResolutionContext context)
        {
            if (source.ConnectionType == ConnectionType.Auto)
            {
                // A missing AutoSource gives an empty DeviceId rather than null.
                return new InternalTypes.Device.AutomaticConnectionSettings
                {
                    DeviceId = source.AutoSource?.SourceId ?? string.Empty
                };
            }

            // Any other connection type throws, which makes the whole Map call fail.
            throw new InvalidOperationException("Invalid connection type.");
        }
    }
}
