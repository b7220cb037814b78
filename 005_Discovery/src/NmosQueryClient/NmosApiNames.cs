/*
 * String constants naming the NMOS query, registration and node APIs.
 */
namespace Discovery.NmosQueryClient
{
    internal static class NmosApiNames
    {
        public const string Query = "query";
        public const string Registration = "registration";
        public const string Node = "node";
    }
}
