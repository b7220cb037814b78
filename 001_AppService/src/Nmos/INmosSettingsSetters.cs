/*
 * Sets the NMOS enable flag, node settings and registry settings together in a single asynchronous
 * call.
 */
using System.Threading.Tasks;
using InternalTypes.Device;
using InternalTypes.Nmos;

namespace AppService.Nmos;

public interface INmosSettingsSetters
{
    Task<OperationOutcome> SetNmosSettingsAsync(
        bool enabled,
        NmosNodeSettings newNodeSettings,
        NmosRegistryServerSettings newRegistrySettings);
}
