namespace Discovery.LLMNR
{
    using FrameworkExt;
    using InternalTypes.Discovery;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class LinkLocalMulticastAnnouncerSettings : ILinkLocalMulticastAnnouncerSettings, IDeviceDiscoveryClientSettings
    {
        private List<string> allowedNetworkInterfaceNames = new List<string>();

        public event EventHandler<EventArgs>? Updated;

        public List<string> AllowedNetworkInterfaceNames
        {
            // Returns a copy, so callers who edit the list change neither these settings nor
            // anything that raises Updated.
            get => allowedNetworkInterfaceNames.ToList();
            // Stores a copy, and null becomes an empty list. This setter never raises Updated.
            set => allowedNetworkInterfaceNames = value?.ToList() ?? new();
        }

        public bool Active { get; set; }

        /// <summary>
        /// Sets the specified settings for the announcer.
        /// </summary>
        /// <param name="serviceName">Not used by these settings.</param>
        /// <param name="allowedNetworkInterfaceNames">The network interfaces to use or <see langword="null"/> to keep the old value.</param>
        /// <param name="active">Whether to announce the device or <see langword="null"/> to keep the old value.</param>
        public void Update(string? serviceName = null, IEnumerable<string>? allowedNetworkInterfaceNames = null, bool? active = default)
        {
            var updated = false;

            // A null argument keeps the current value. Setting the same value again counts as no
            // change.
            if (active is not null && Active != active.Value)
            {
                Active = active.Value;
                updated = true;
            }

            // Lists are compared by content, so a new list with the same names does not raise
            // Updated.
            if (allowedNetworkInterfaceNames is not null && !this.allowedNetworkInterfaceNames.ContentEqual(allowedNetworkInterfaceNames))
            {
                // Takes a copy so later changes to the caller's sequence do not leak in.
                this.allowedNetworkInterfaceNames = allowedNetworkInterfaceNames.ToList();
                updated = true;
            }

            // Updated fires at most once per call, even when both values changed.
            if (updated)
            {
                Updated?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
