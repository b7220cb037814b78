/*
 * Groups a host name, a NetworkConfiguration, a second interface-config map keyed by interface
 * name, and an IgmpControl value into one record with init-only properties. The parameterless
 * constructor gives each member a non-null starting value, so readers can use any property
 * directly unless an initializer sets it to null.
 */
using InternalTypes.Network;
using System.Collections.Generic;

namespace AppService.Network.Managers
{
    public record NetworkSettingsData
    {
        private readonly string hostname;
        private readonly NetworkConfiguration a53Configuration;
        private readonly Dictionary<string, EthernetInterfaceConfig> r5Configuration;
        private readonly IgmpControl igmpControl;

        public string Hostname { get => this.hostname; init => this.hostname = value; }

        public NetworkConfiguration A53Configuration { get => this.a53Configuration; init => this.a53Configuration = value; }

        /// <summary>
        /// This map is separate from A53Configuration.Ethernets; filling one does not affect the
        /// other.
        /// </summary>
        public Dictionary<string, EthernetInterfaceConfig> R5Configuration { get => this.r5Configuration; init => this.r5Configuration = value; }

        public IgmpControl IgmpControl { get => this.igmpControl; init => this.igmpControl = value; }

        public NetworkSettingsData()
        {
            this.hostname = string.Empty;
            this.a53Configuration = new NetworkConfiguration();
            this.r5Configuration = new Dictionary<string, EthernetInterfaceConfig>();
            // IGMP control starts at None until an initializer overrides it.
            this.igmpControl = IgmpControl.None;
        }
    }
}
