/*
 * Immutable record holding a single connection settings value.
 */
using FrameworkExt;
using InternalTypes.Device;

namespace AppService.Connection
{
    public record ReceiverConnectionData
    {
        public ConnectionSettings ConnectionSettings { get; init; }

    }
}
