namespace InternalTypes.WebSettings;

public record SourceSettings
{
    public SourceSettings()
    {
    }

    protected SourceSettings(SourceSettings original)
    {
        Uuid = original.Uuid;
        // The list is shared, so adding a folder id through one copy shows in both.
        FolderIds = original.FolderIds;
    }

    public string Uuid { get; init; }

    /// <summary>
    /// Foldes in which to store the stream.
    /// </summary>
    public List<string> FolderIds { get; init; }
}
