/*
 * Converts a NetplanConfiguration to and from its string content.
 */
namespace AppService.Network;

public interface INetworkConfigurationSerializerProvider
{
    NetplanConfiguration Deserialize(string content);

    string Serialize(NetplanConfiguration networkConfig);
}
