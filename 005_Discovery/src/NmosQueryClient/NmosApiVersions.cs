/*
 * NMOS API version strings from v1.0 to v1.3, in lowercase v form.
 */
namespace Discovery.NmosQueryClient
{
    internal static class NmosApiVersions
    {
        public const string V10 = "v1.0";
        public const string V11 = "v1.1";
        public const string V12 = "v1.2";
        public const string V13 = "v1.3";
    }
}
