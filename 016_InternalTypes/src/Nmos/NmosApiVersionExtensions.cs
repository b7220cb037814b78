using InternalTypes.Nmos;

namespace InternalTypes.Nmos;

public static class NmosApiVersionExtensions
{
    /// <summary>
    /// <para>Represents this NMOS API version as a string for use via REST API.</para>
    /// </summary>
    /// <param name="version">API enum version.</param>
    /// <returns>Version string.</returns>
    public static string ToConvertIpString(this NmosApiVersion version)
    {
        // Any value not listed, such as UNKNOWN, yields an empty string rather than throwing, so
        // callers must check for it before use.
        return version switch
        {
            NmosApiVersion.V1_0 => "v1.0",
            NmosApiVersion.V1_1 => "v1.1",
            NmosApiVersion.V1_2 => "v1.2",
            NmosApiVersion.V1_3 => "v1.3",
            _ => string.Empty
        };
    }

    /// <summary>
    /// <para>Convert a string to an enumerated NMOS API version.</para>
    /// </summary>
    /// <param name="version">The API version string.</param>
    /// <returns>An instance of the enum.</returns>
    public static NmosApiVersion ParseAsNmosVersion(string version)
    {
        // Matching ignores case and surrounding whitespace, so " V1.2 " parses. Unrecognised text
        // gives UNKNOWN, and a null argument throws when Trim is called.
        return version.Trim().ToLowerInvariant() switch
        {
            "v1.3" => NmosApiVersion.V1_3,
            "v1.2" => NmosApiVersion.V1_2,
            "v1.1" => NmosApiVersion.V1_1,
            "v1.0" => NmosApiVersion.V1_0,
            _ => NmosApiVersion.UNKNOWN
        };
    }
}
