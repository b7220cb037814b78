/*
 * Describes one registry service endpoint by its address, port, supported API versions and
 * optional priority, protocol and authentication flag. It can be turned into a
 * NmosRegistryServiceStatus for a chosen version or for the last listed one. Equality and hashing
 * are overridden so that two instances with the same version list contents count as equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace InternalTypes.Nmos
{
    public record NmosRegistryServiceInformation(NmosAnnouncementMethod AnnouncementMethod, string Address, int Port, List<NmosApiVersion> SupportedVersions, int? Priority = null, NmosHttpProtocol? HttpProtocol = null, bool? AuthenticationRequired = null)
    {
        public NmosRegistryServiceStatus GetStatusFromLatestVersion()
        {
            // Takes the last element of SupportedVersions, so the result depends on list order,
            // and an empty list makes Last throw.
            return GetStatusFromVersion(SupportedVersions.Last());
        }

        /// <summary>
        /// AuthenticationRequired is carried over; when it is unknown the status gets false.
        /// </summary>
        public NmosRegistryServiceStatus GetStatusFromVersion(NmosApiVersion version)
        {
            return new NmosRegistryServiceStatus(Address, Port, version) { AuthenticationRequired = AuthenticationRequired ?? false };
        }

        /// <summary>
        /// Compares SupportedVersions element by element and in order, not by list reference; a
        /// null other yields false because the lifted AnnouncementMethod comparison fails first.
        /// </summary>
        public virtual bool Equals(NmosRegistryServiceInformation? other)
        {
            return AnnouncementMethod == other?.AnnouncementMethod &&
                Address == other.Address &&
                Port == other.Port &&
                ((SupportedVersions == null) == (other.SupportedVersions == null)) &&
                (SupportedVersions == null || SupportedVersions.SequenceEqual(other.SupportedVersions)) &&
                Priority == other.Priority &&
                HttpProtocol == other.HttpProtocol &&
                AuthenticationRequired == other.AuthenticationRequired;
        }

        /// <summary>
        /// Before each field is added, the running value becomes itself shifted left two bits ORed
        /// with itself shifted right thirty bits.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode;

            hashCode = AnnouncementMethod.GetHashCode();
            hashCode = (hashCode << 2) | (hashCode >> (32 - 2));
            hashCode = hashCode + Address?.GetHashCode() ?? 0;
            hashCode = (hashCode << 2) | (hashCode >> (32 - 2));
            hashCode += Port.GetHashCode();
            hashCode = (hashCode << 2) | (hashCode >> (32 - 2));
            hashCode = hashCode + Priority?.GetHashCode() ?? 0;
            hashCode = (hashCode << 2) | (hashCode >> (32 - 2));
            hashCode = hashCode + HttpProtocol?.GetHashCode() ?? 0;
            hashCode = (hashCode << 2) | (hashCode >> (32 - 2));
            hashCode = hashCode + AuthenticationRequired?.GetHashCode() ?? 0;
            if (SupportedVersions != null)
            {
                hashCode = (hashCode << 2) | (hashCode >> (32 - 2));
                // Versions are sorted before hashing, so list order does not change the hash. This
                // stays consistent with Equals, because lists that Equals accepts have the same
                // elements and so give the same hash.
                foreach (var version in SupportedVersions.OrderBy(i => i))
                {
                    hashCode = ((hashCode << 2) | (hashCode >> (32 - 2))) + version.GetHashCode();
                }
            }

            return hashCode;
        }

        /// <summary>
        /// Doubled braces print literal braces around the joined list, e.g. SupportedVersions={ a,
        /// b }.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(AnnouncementMethod)}={AnnouncementMethod}, {nameof(Address)}={Address}, {nameof(Port)}={Port}, {nameof(SupportedVersions)}={{ {string.Join(", ", SupportedVersions)} }}, {nameof(Priority)}={Priority}, {nameof(HttpProtocol)}={HttpProtocol}, {nameof(AuthenticationRequired)}={AuthenticationRequired}";
        }
    }
}
