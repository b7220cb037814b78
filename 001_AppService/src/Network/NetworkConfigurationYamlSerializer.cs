using System;
using System.IO;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace AppService.Network
{
    /// <summary>
    /// Class that supports serializationg and deserialziation of Netplan configuration.
    /// </summary>
    internal class NetworkConfigurationYamlSerializer : INetworkConfigurationSerializerProvider
    {
        /// <summary>
        /// Deserializes the specified YAML content into the NetplanConfiguration object.
        /// </summary>
        /// <param name="content">The YAML content.</param>
        /// <returns>The object containing YAML data.</returns>
        public NetplanConfiguration Deserialize(string content)
        {
            // A null content throws at once, before any YAML builder is created.
            ArgumentNullException.ThrowIfNull(content);

            // The deserializer is rebuilt on every call, so each call gets its own instance and
            // nothing is kept between calls.
            var deserializer = new DeserializerBuilder()
                // YAML keys that have no matching property in the NetplanConfiguration class are ignored.
                .IgnoreUnmatchedProperties()

                // The NetplanConfiguration class uses camelCase but yaml uses hyphenatedCase
                .WithNamingConvention(HyphenatedNamingConvention.Instance)
                .Build();

            // Deserialize the data
            var netConfig = deserializer.Deserialize<NetplanConfiguration>(content);

            return netConfig;
        }

        /// <summary>
        /// Serializes netplan configuration to YAML format.
        /// </summary>
        /// <param name="networkConfig"></param>
        /// <returns>string of serializated network settings.</returns>
        public string Serialize(NetplanConfiguration networkConfig)
        {
            // A null configuration throws here, before anything is written.
            ArgumentNullException.ThrowIfNull(networkConfig);

            // With DisableAliases, an object that is reached more than once is written out in full
            // each time instead of as an anchor and alias.
            var serializer = new SerializerBuilder()
                // If a value is null don't write it. 
                // The netplan all properties have default values. For example dhcp4 = false, dhcp6 = false
                // So It's safe to skip them when are null
                .ConfigureDefaultValuesHandling(DefaultValuesHandling.OmitNull)

                // The NetplanConfiguration class uses camelCase but the yaml uses hyphenatedCase
                .WithNamingConvention(HyphenatedNamingConvention.Instance)
                .DisableAliases()
                .Build();

            using StringWriter writer = new();
            serializer.Serialize(writer, networkConfig);
            var serializedYaml = writer.ToString();

            // The result is a new string with the same characters as the text the writer produced.
            return new string(serializedYaml);
        }
    }
}
