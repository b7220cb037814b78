/*
 * Exposes the NMOS enable flag, node settings and registry settings, with an event for changes.
 */
using System;
using InternalTypes.Nmos;

namespace AppService.Nmos;

public interface INmosSettingsGetters
{
    event EventHandler<NmosSettingsChangedEventArgs> NmosSettingsChanged;

    bool IsEnabled { get; }

    NmosNodeSettings NodeSettings { get; }

    NmosRegistryServerSettings RegistrySettings { get; }
}
