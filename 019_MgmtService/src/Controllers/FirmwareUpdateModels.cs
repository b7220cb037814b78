using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using JsonExt;

namespace MgmtService.Controllers
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum FirmwareUpdateStatusCurrentState
    {

        [System.Runtime.Serialization.EnumMember(Value = @"Ready")]
        Ready = 0,

        [System.Runtime.Serialization.EnumMember(Value = @"UploadInProgress")]
        UploadInProgress = 1,

        [System.Runtime.Serialization.EnumMember(Value = @"UploadFailed")]
        UploadFailed = 2,

        [System.Runtime.Serialization.EnumMember(Value = @"ReadyToUpdate")]
        ReadyToUpdate = 3,

        [System.Runtime.Serialization.EnumMember(Value = @"UpdateInProgress")]
        UpdateInProgress = 4,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class FirmwareUpdateStatus
    {
        [JsonConstructor]
        public FirmwareUpdateStatus() { }
        public FirmwareUpdateStatus(FirmwareUpdateStatusCurrentState currentState, FirmwareType? firmwareType, FirmwareUpdateStatusLastUpdateState lastUpdateState, int progress, string versionReadyToUpdate)
        {
            CurrentState = currentState;
            VersionReadyToUpdate = versionReadyToUpdate;
            Progress = progress;
            LastUpdateState = lastUpdateState;
            FirmwareType = firmwareType;
        }

        [JsonPropertyName("currentState")]
        [Required(AllowEmptyStrings = true)]
        [JsonConverter(typeof(JsonStringEnumConverterFactory))]
        public FirmwareUpdateStatusCurrentState CurrentState { get; init; } = FirmwareUpdateStatusCurrentState.Ready;

        [JsonPropertyName("versionReadyToUpdate")]
        public string VersionReadyToUpdate { get; init; } = null!;

        [JsonPropertyName("progress")]
        [Range(0, 100)]
        public int Progress { get; init; }

        [JsonPropertyName("lastUpdateState")]
        [Required(AllowEmptyStrings = true)]
        [JsonConverter(typeof(JsonStringEnumConverterFactory))]
        public FirmwareUpdateStatusLastUpdateState LastUpdateState { get; init; }

        [JsonPropertyName("firmwareType")]
        public FirmwareType? FirmwareType { get; init; }

    }
}
