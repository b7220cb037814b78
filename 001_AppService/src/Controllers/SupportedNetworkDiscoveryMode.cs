using System.Text.Json.Serialization;

namespace AppService.Controllers;

[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class SupportedNetworkDiscoveryMode : System.Collections.ObjectModel.Collection<NetworkDiscoveryMode>
{
    [JsonConstructor]
    public SupportedNetworkDiscoveryMode()
    {
    }
}
