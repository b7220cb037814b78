/*
 * Record of a device label and description, both empty by default, with a shared Empty instance
 * and a SignalR public name.
 */
using SignalR.Attributes;

namespace InternalTypes.Device
{

    [SignalRPublicName("internal.settings.identity")]
    public record DeviceIdentity
    {

        public string Label { get; init; } = string.Empty;

        public string Description { get; init; } = string.Empty;
        
        public static DeviceIdentity Empty { get; } = new DeviceIdentity();
        
    }
}
