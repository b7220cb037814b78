namespace AppService.Controllers.Network
{
    /// <summary>
    ///     A collection of static methods to get the public names of ethernet interfaces.
    /// </summary>
    internal static class PublicInterfaceNameUtils
    {
        /// <summary>
        /// These display strings are also the keys that ToInternal matches on, so renaming one
        /// changes what clients must send.
        /// </summary>
        private const string LanControl = "LAN Control";
        private const string Sfp1Control = "SFP1 Control";
        private const string Sfp2Control = "SFP2 Control";
        private const string Sfp1Media = "SFP1 Media";
        private const string Sfp2Media = "SFP2 Media";
        private const string ExternalControl = "External Control";

        /// <summary>
        ///     Get the visible name from the internal id of the interface.
        /// </summary>
        /// <param name="internalName">the internal name to map</param>
        /// <returns>the public name of that interface</returns>
        public static string ToPublic(string internalName)
        {
            // Any name not listed maps to itself, so unknown interfaces keep their internal id as
            // their public name.
            return internalName switch
                   {
                       "zalneria2net" => LanControl,
                       "zalneria2netSfp1" => Sfp1Control,
                       "zalneria2netSfp2" => Sfp2Control,
                       "lan1" => Sfp1Media,
                       "lan2" => Sfp2Media,
                       "eth0" => ExternalControl,
                       _ => internalName,
                   };
        }

        /// <summary>
        ///     Get the internal id from the visible name of the interface.
        /// </summary>
        /// <param name="publicName">the public name to map</param>
        /// <returns>the internal id of that interface</returns>
        public static string ToInternal(this string publicName)
        {
            // This is the exact inverse of ToPublic; a pair added to one must also be added to the
            // other.
            return publicName switch
                   {
                       LanControl => "zalneria2net",
                       Sfp1Control => "zalneria2netSfp1",
                       Sfp2Control => "zalneria2netSfp2",
                       Sfp1Media => "lan1",
                       Sfp2Media => "lan2",
                       ExternalControl => "eth0",
                       _ => publicName,
                   };
        }
    }
}
