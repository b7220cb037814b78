using System;
using System.Collections.Generic;

namespace AppService.Connection
{
    /// <summary>
    /// Provides data for connection events.
    /// </summary>
    public class ConnectionStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the instant ConnectionState after the state update
        /// </summary>
        public required ConnectionState State { get; init; }

        /// <summary>
        /// Optional parameter containing the uuids of the related private destinations
        /// </summary>
        public List<string>? DestinationUuids { get; init; }

        /// <summary>
        /// Optional parameter informing if the state change was caused by the user or by
        /// a peripheral event
        /// </summary>
        public bool UserInitiated { get; init; } = false;
    }
}
