/*
 * NMOS resource collection names held as string constants, one for each resource type plus
 * subscriptions, so every caller uses the same spelling.
 */
namespace Discovery.NmosQueryClient
{
    internal static class NmosApiPrefixes
    {
        public const string NodesPrefix = "nodes";
        public const string SourcesPrefix = "sources";
        public const string FlowsPrefix = "flows";
        public const string DevicesPrefix = "devices";
        public const string SendersPrefix = "senders";
        public const string ReceiversPrefix = "receivers";
        public const string SubscriptionPrefix = "subscriptions";
    }
}
