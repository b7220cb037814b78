namespace AppService.Nmos;

/// <summary>
/// NMOS settings changed; PreviousSettings is null for the first notification.
/// </summary>
public class NmosSettingsChangedEventArgs : EventArgs
{
    public NmosSettingsData? PreviousSettings { get; init; }

    public required NmosSettingsData CurrentSettings { get; init; }
}
