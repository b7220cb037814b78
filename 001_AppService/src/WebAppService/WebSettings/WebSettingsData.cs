/*
 * Holds the web settings as a record of three read-only collections: source settings keyed by a
 * string, folder settings keyed by a string, and a list of known USB ids. The parameterless
 * constructor sets every property to an empty collection, so the shared Default instance and a
 * bare new instance start with no null collections until an object initializer replaces them. The
 * protected copy constructor backs with-expressions and copies only references, so a copy shares
 * its collection objects with its source.
 */
#region using

using InternalTypes.WebSettings;

#endregion

namespace WebAppService.WebSettings {
  //------------------------------------------------------------------------------------------------
  public record WebSettingsData {
    //----------------------------------------------------------------------------------------------
    private readonly IReadOnlyDictionary< string, SourceSettings > _SourcesUuids;
    private readonly IReadOnlyDictionary< string, FolderSettings > _FolderIds     ;
    private readonly IReadOnlyList      < string               > _KnownUsbIds    ;

    //----------------------------------------------------------------------------------------------
    [ System.Diagnostics.CodeAnalysis.SetsRequiredMembers ]
    public WebSettingsData() {
      // SetsRequiredMembers lets callers write new WebSettingsData() without setting the required
      // properties, and these empty read-only wrappers are what they then hold.
      SourcesUuids = new Dictionary< string, SourceSettings >().AsReadOnly();
      FolderIds    = new Dictionary< string, FolderSettings >().AsReadOnly();
      KnownUsbIds  = new List < string >()                     .AsReadOnly();
    } // WebSettingsData

    //----------------------------------------------------------------------------------------------
    /// <summary>
    ///   Ключ - идентификатор источника данных
    /// </summary>
    public required IReadOnlyDictionary< string, SourceSettings > SourcesUuids {
      get => _SourcesUuids;
      init => _SourcesUuids = value;
    } // SourcesUuids

    //----------------------------------------------------------------------------------------------
    public required IReadOnlyDictionary< string, FolderSettings > FolderIds {
      get => _FolderIds;
      init => _FolderIds = value;
    } // FolderIds

    //----------------------------------------------------------------------------------------------
    public required IReadOnlyList< string > KnownUsbIds {
      get => _KnownUsbIds;
      init => _KnownUsbIds = value;
    } // KnownUsbIds

    //----------------------------------------------------------------------------------------------
    public static WebSettingsData Default { get; } = new WebSettingsData();

    //----------------------------------------------------------------------------------------------
    [ System.Diagnostics.CodeAnalysis.SetsRequiredMembers ]
    protected WebSettingsData( WebSettingsData original ) {
      // Record equality compares these fields with their own Equals, which for the read-only
      // wrappers built here is reference equality, so a with-copy equals its source while two
      // separately built instances with the same contents do not.
      _SourcesUuids = original._SourcesUuids;
      _FolderIds    = original._FolderIds   ;
      _KnownUsbIds  = original._KnownUsbIds ;
    } // WebSettingsData
    } // WebSettingsData
} // WebAppService.WebSettings
