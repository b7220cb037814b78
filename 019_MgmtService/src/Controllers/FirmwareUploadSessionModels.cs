using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using JsonExt;

namespace MgmtService.Controllers
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class NewFirmwareUploadSession
    {
        [JsonConstructor]
        public NewFirmwareUploadSession() { }
        public NewFirmwareUploadSession(long fileSize, FirmwareType? firmwareType)
        {
            FileSize = fileSize;
            FirmwareType = firmwareType;
        }

        [JsonPropertyName("fileSize")]
        public long FileSize { get; init; }

        [JsonPropertyName("firmwareType")]
        public FirmwareType? FirmwareType { get; init; }

    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class FirmwareUploadStatus
    {
        [JsonConstructor]
        public FirmwareUploadStatus() { }
        public FirmwareUploadStatus(FirmwareType? firmwareType, long progress, FirmwareUploadStatusState state, List<string> uploadError)
        {
            State = state;
            Progress = progress;
            UploadError = uploadError;
            FirmwareType = firmwareType;
        }

        [JsonPropertyName("state")]
        [Required(AllowEmptyStrings = true)]
        [JsonConverter(typeof(JsonStringEnumConverterFactory))]
        public FirmwareUploadStatusState State { get; init; }

        [JsonPropertyName("progress")]
        public long Progress { get; init; }

        [JsonPropertyName("uploadError")]
        public List<string> UploadError { get; init; } = null!;

        [JsonPropertyName("firmwareType")]
        public FirmwareType? FirmwareType { get; init; }
    }
}
