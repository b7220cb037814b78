namespace SignalR.Attributes
{
    /// <summary>
    /// Names the key under which values of the marked type are published to SignalR clients.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum)]
    public sealed class SignalRPublicNameAttribute : Attribute
    {
        public SignalRPublicNameAttribute(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The public key, e.g. "settings.network.global".
        /// </summary>
        public string Name { get; }
    }
}
