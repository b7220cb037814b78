/*
 * Holds one device's diagnostic status as a sealed, immutable record whose four properties must
 * all be set when it is created.
 */
using InternalTypes.Diagnostics;
using System.Collections.Generic;

namespace AppService.Diagnostics.R5;
public sealed record DeviceStatus
{
    public required bool IsNmosResourcesRegistered { get; init; }
    public required int Reserved { get; init; }
    public required ServerStatus RegistryServer { get; init; }
    /// <summary>
    /// Init-only stops the list from being replaced, not from being changed, and record equality
    /// compares it by reference.
    /// </summary>
    public required List<ServiceStatus> ServicesStatus { get; init; }
}
