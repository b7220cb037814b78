using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace MgmtService.Controllers
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum MgmtApiVersion
    {
        [EnumMember(Value = @"v1")]
        V1 = 0,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum FirmwareType
    {
        [EnumMember(Value = @"FirmwareUpdate")]
        FirmwareUpdate = 0,

        [EnumMember(Value = @"License")]
        License = 1,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum FirmwareUploadStatusState
    {
        [EnumMember(Value = @"Ready")]
        Ready = 0,

        [EnumMember(Value = @"UploadInProgress")]
        UploadInProgress = 1,

        [EnumMember(Value = @"UploadFailed")]
        UploadFailed = 2,

        [EnumMember(Value = @"UploadSucceeded")]
        UploadSucceeded = 3,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum FirmwareUpdateStatusLastUpdateState
    {
        [EnumMember(Value = @"Ok")]
        Ok = 0,

        [EnumMember(Value = @"Error")]
        Error = 1,

        [EnumMember(Value = @"Succeeded")]
        Succeeded = 2,

        [EnumMember(Value = @"UpdateFailure")]
        UpdateFailure = 3,

        [EnumMember(Value = @"DataMigrationFailure")]
        DataMigrationFailure = 4,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public enum ErrorLocation
    {
        [EnumMember(Value = @"Local")]
        Local = 0,

        [EnumMember(Value = @"Remote")]
        Remote = 1,
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class LicenseAccepted
    {
        [JsonConstructor]
        public LicenseAccepted() { }

        [JsonPropertyName("isAccepted")]
        public bool IsAccepted { get; init; }
    }
}
