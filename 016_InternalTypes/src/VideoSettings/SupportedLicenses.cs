/*
 * Maps license file names to display names; All is one shared, mutable dictionary keyed by file
 * name.
 */
namespace InternalTypes.VideoSettings;
public static class SupportedLicenses
{
    public const string JpegXSLicenseFileName = "avio2_jpegxs_intopix_license_1";
    public const string JpegXs = "JPEG XS";
    public static readonly Dictionary<string, string> All = new()
    {
        { JpegXSLicenseFileName, JpegXs },
        {"console","Console"},
        {"ssh","SSH"},
        {"jenkins","Jenkins"}
    };
}
