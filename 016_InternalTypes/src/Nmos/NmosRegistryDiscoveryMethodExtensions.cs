namespace InternalTypes.Nmos;

public static class NmosRegistryDiscoveryMethodExtensions
{
    /// <summary>
    /// <para>Represents this NMOS registry discovery method as a string for use via REST API.</para>
    /// </summary>
    /// <param name="method">Discovery method enum.</param>
    /// <returns>Discovery method string.</returns>
    public static string ToConvertIpString(this NmosRegistryDiscoveryMethod method)
    {
        // Both maps to "dns_mdns". These strings must stay in step with ParseAsDiscoveryMethod so
        // that a value survives a round trip. Unlisted values give an empty string.
        return method switch
        {
            NmosRegistryDiscoveryMethod.Manual => "manual",
            NmosRegistryDiscoveryMethod.Both => "dns_mdns",
            NmosRegistryDiscoveryMethod.DnsSd => "dns",
            NmosRegistryDiscoveryMethod.Mdns => "mdns",
            _ => string.Empty
        };
    }

    /// <summary>
    /// <para>Convert a string to an enumerated NMOS registry discovery method.</para>
    /// </summary>
    /// <param name="method">The discovery method string.</param>
    /// <returns>An instance of the enum.</returns>
    public static NmosRegistryDiscoveryMethod ParseAsDiscoveryMethod(string method)
    {
        // Case and outer whitespace are ignored. The empty string produced for an unlisted value
        // parses back as Unknown.
        return method.Trim().ToLowerInvariant() switch
        {
            "manual" => NmosRegistryDiscoveryMethod.Manual,
            "dns_mdns" => NmosRegistryDiscoveryMethod.Both,
            "dns" => NmosRegistryDiscoveryMethod.DnsSd,
            "mdns" => NmosRegistryDiscoveryMethod.Mdns,
            _ => NmosRegistryDiscoveryMethod.Unknown
        };
    }
}
