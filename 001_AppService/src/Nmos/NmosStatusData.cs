using InternalTypes.Nmos;

namespace AppService.Nmos
{
    /// <summary>
    /// Data related to the status of Nmos.
    /// </summary>
    public record NmosStatusData
    {
        /// <summary>
        /// Current state of a connected Node at the level above this.
        /// </summary>
        public NmosNodeStatus NodeStatus { get; init; } = new NmosNodeStatus
        {
            IsRegistered = false
        };

        /// <summary>
        /// Current state of the connection to an MRS at the level above this
        /// </summary>
        public NmosRegistryServerStatus ConnectedRegistryStatus { get; init; } = new NmosRegistryServerStatus();
    }
}
