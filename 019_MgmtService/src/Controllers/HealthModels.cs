using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace MgmtService.Controllers
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class GlobalHealthStatus
    {
        [JsonPropertyName("messages")]
        [Required]
        public List<string> Messages { get; init; } = new List<string>();

        [JsonPropertyName("healthStatusCollection")]
        [Required]
        public List<ModuleHealthStatus> HealthStatusCollection { get; init; } = new List<ModuleHealthStatus>();

        [JsonConstructor]
        public GlobalHealthStatus() { }
        public GlobalHealthStatus(List<ModuleHealthStatus> healthStatusCollection, bool isHealthy, List<string> messages)
        {
            IsHealthy = isHealthy;
            Messages = messages;
            HealthStatusCollection = healthStatusCollection;
        }

        [JsonPropertyName("isHealthy")]
        public bool IsHealthy { get; init; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ModuleHealthStatus
    {
        [JsonPropertyName("messages")]
        [Required]
        public List<string> Messages { get; init; } = new List<string>();

        [JsonConstructor]
        public ModuleHealthStatus() { }
        public ModuleHealthStatus(bool isHealthy, List<string> messages, string moduleName)
        {
            ModuleName = moduleName;
            IsHealthy = isHealthy;
            Messages = messages;
        }

        [JsonPropertyName("moduleName")]
        [Required(AllowEmptyStrings = true)]
        public string ModuleName { get; init; } = null!;

        [JsonPropertyName("isHealthy")]
        public bool IsHealthy { get; init; }
    }

}
