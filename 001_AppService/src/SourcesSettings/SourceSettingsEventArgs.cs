/*
 * Carries one SourceSettings object as the payload of an event.
 */
namespace AppService.SourcesSettings;

public class SourceSettingsEventArgs : EventArgs
{
    public required SourceSettings SourceSettings { get; init; }
}
