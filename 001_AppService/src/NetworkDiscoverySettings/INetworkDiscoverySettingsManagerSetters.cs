/*
 * Replaces the client discovery settings asynchronously with a new DeviceDiscoverySettings and
 * returns an OperationOutcome.
 */
using System.Threading.Tasks;
using InternalTypes.Device;
using InternalTypes.Discovery;

namespace AppService.NetworkDiscoverySettings;

public interface INetworkDiscoverySettingsManagerSetters
{
    Task<OperationOutcome> UpdateClientSettingsAsync(DeviceDiscoverySettings newSettings);
}
