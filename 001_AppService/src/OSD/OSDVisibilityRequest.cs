namespace AppService.OSD;

/// <summary>
/// Internal data payload: showing or hiding the OSD was requested.
/// </summary>
public class OSDVisibilityRequest
{
    public bool IsVisible { get; init; }
}
