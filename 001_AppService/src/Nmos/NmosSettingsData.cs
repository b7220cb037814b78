using InternalTypes.Nmos;

namespace AppService.Nmos;

/// <summary>
/// Persisted NMOS settings: enable flag, node settings and registry settings.
/// </summary>
public record NmosSettingsData
{
    public bool IsEnabled { get; init; }

    public NmosNodeSettings NodeSettings { get; init; } = new();

    public NmosRegistryServerSettings RegistrySettings { get; init; } = new();
}
