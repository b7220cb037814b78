namespace InternalTypes.WebSettings;
/// <summary>
/// Settings for Web Folders.
/// Intentially unparameterized, because it doesn't make sense to refer to folder 42 if
/// there are only 2 configured: it will just display disabled. Flexibility is better in the GUI.
/// </summary>
public record FolderSettings
{
    public FolderSettings()
    {
    }

    /// <summary>
    /// Used by with-expressions. The Image array is shared by reference, not cloned, so both copies
    /// hold the same array.
    /// </summary>
    protected FolderSettings(FolderSettings original)
    {
        FolderId = original.FolderId;
        Label = original.Label;
        Image = original.Image;
        MimeType = original.MimeType;
    }

    public string FolderId { get; init; }
    public string Label { get; init; }

    /// <summary>
    /// Folder image.
    /// </summary>
    public byte[] Image { get; init; }

    public string MimeType { get; init; }
}
