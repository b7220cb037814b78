namespace InternalTypes.Nmos;

public static class NmosHttpProtocolExtensions
{
    /// <summary>
    /// <para>Represents this NMOS HTTP protocol as a string for use via REST API.</para>
    /// </summary>
    /// <param name="protocol">Protocol enum.</param>
    /// <returns>Protocol string.</returns>
    public static string ToProtocolString(this NmosHttpProtocol protocol)
    {
        // Named apart from ToString, which Enum.ToString would otherwise take over for
        // protocol.ToString(). Unlisted values give an empty string.
        return protocol switch
        {
            NmosHttpProtocol.Http => "http",
            NmosHttpProtocol.Https => "https",
            _ => string.Empty
        };
    }

    /// <summary>
    /// <para>Convert a string to an enumerated NMOS HTTP protocol.</para>
    /// </summary>
    /// <param name="protocol">The protocol string.</param>
    /// <returns>An instance of the enum.</returns>
    public static NmosHttpProtocol ParseAsProtocol(this string protocol)
    {
        // Case and surrounding whitespace are ignored; unrecognised text gives Unknown.
        return protocol.Trim().ToLowerInvariant() switch
        {
            "http" => NmosHttpProtocol.Http,
            "https" => NmosHttpProtocol.Https,
            _ => NmosHttpProtocol.Unknown
        };
    }
}
