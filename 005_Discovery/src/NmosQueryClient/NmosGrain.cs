using NmosTypes;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Discovery.NmosQueryClient
{
    /// <summary>
    /// A message of a Query API subscription websocket: a grain listing the resources that
    /// changed, each as it was before (pre) and after (post) the change.
    /// </summary>
    internal record NmosGrain
    {
        [JsonPropertyName("grain")]
        public NmosGrainBody? Grain { get; set; }
    }

    internal record NmosGrainBody
    {
        [JsonPropertyName("data")]
        public List<NmosGrainData>? Data { get; set; }
    }

    /// <summary>
    /// No pre means the resource was added, no post that it was removed.
    /// </summary>
    internal record NmosGrainData
    {
        [JsonPropertyName("pre")]
        public NmosResource? Pre { get; set; }

        [JsonPropertyName("post")]
        public NmosResource? Post { get; set; }
    }
}
