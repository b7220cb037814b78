/*
 * Converts source settings between the internal type and the Controllers DTO. Uuid maps to
 * SourceId and IsAllowed is copied unchanged; each call builds a new object.
 */
namespace AppService.SourcesSettings;

public static class SourceSettingsExtensions
{
    public static Controllers.SourceSettings ToDTO(this SourceSettings settings)
    {
        return new Controllers.SourceSettings()
        {
            SourceId = settings.Uuid,
            IsAllowed = settings.IsAllowed,
        };
    }

    public static SourceSettings ToInternal(this Controllers.SourceSettings settings)
    {
        return new SourceSettings()
        {
            Uuid = settings.SourceId,
            IsAllowed = settings.IsAllowed,
        };
    }
}
