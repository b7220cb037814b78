namespace AppService.SourcesSettings;

/// <summary>
/// Persisted source settings: one entry per source id, and the settings for sources without one.
/// </summary>
public record SourceSettingsData
{
    /// <summary>
    /// Nothing stored: what the file store yields (a new instance) when there is no file.
    /// </summary>
    public static SourceSettingsData Empty { get; } = new();

    public IReadOnlyDictionary<string, SourceSettings> Settings { get; init; }

    public SourceSettings DefaultSettings { get; init; }
}
