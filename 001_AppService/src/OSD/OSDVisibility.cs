namespace AppService.OSD;

/// <summary>
/// Internal data payload: the OSD became visible or hidden.
/// </summary>
public class OSDVisibility
{
    public bool IsVisible { get; init; }
}
