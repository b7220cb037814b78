using System.Collections.Generic;
using Newtonsoft.Json;

namespace AppService.VideoSettings
{
    /// <summary>
    /// Data object to save all of the applications settings.
    /// </summary>
    public record VideoSettingsData
    {
        /// <summary>
        /// Video pass-through enable state dictionary, by connector ID.
        /// </summary>
        public Dictionary<int, bool> PassThroughEnableByConnectorId { get; init; } = new();
    }
}
