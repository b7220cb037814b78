using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using ServiceCommon;

#pragma warning disable NUD001

namespace MgmtService.Controllers
{
    [System.CodeDom.Compiler.GeneratedCode("NSwag", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [Route("mgmt")]
    public abstract class API_VersionControllerBase : ControllerBase
    {
        protected API_VersionControllerBase() {}

        [HttpGet, Route("", Name = "GetMgmtApiVersions")]
        public abstract Task<ActionResult<IList<MgmtApiVersion>>> GetMgmtApiVersions(CancellationToken cancellationToken = default);

        [HttpGet, Route("apiversion", Name = "GetLatestMgmtApiVersion")]
        public abstract Task<ActionResult<CompleteMgmtApiVersion>> GetLatestMgmtApiVersion(CancellationToken cancellationToken = default);
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [Route("mgmt")]
    public abstract class API_PathsControllerBase : ControllerBase
    {
        protected API_PathsControllerBase() {}

        [HttpGet, Route("v1", Name = "GetMgmtApiPaths")]
        public abstract Task<ActionResult<IList<string>>> GetMgmtApiPaths(CancellationToken cancellationToken = default);
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [Route("mgmt")]
    public abstract class CommandControllerBase : ControllerBase
    {
        protected CommandControllerBase() {}

        [HttpPost, Route("v1/configreset", Name = "ResetConfiguration")]
        public abstract Task<IActionResult> ResetConfiguration(CancellationToken cancellationToken = default);

        [HttpPost, Route("v1/reboot", Name = "RebootDevice")]
        public abstract Task<ActionResult<int>> RebootDevice(CancellationToken cancellationToken = default);
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [Route("mgmt")]
    public abstract class Device_InformationControllerBase : ControllerBase
    {
        protected Device_InformationControllerBase() {}

        [HttpGet, Route("v1/deviceinformation", Name = "GetDeviceInformation")]
        public abstract Task<ActionResult<DeviceInformation>> GetDeviceInformation(CancellationToken cancellationToken = default);

        [HttpGet, Route("v1/productinformation", Name = "GetProductInformation")]
        public abstract Task<ActionResult<ProductInformation>> GetProductInformation(CancellationToken cancellationToken = default);

        [HttpGet, Route("v1/deviceinformation/packageversion", Name = "GetPackageVersion")]
        public abstract Task<ActionResult<string>> GetPackageVersion(CancellationToken cancellationToken = default);

        [HttpGet, Route("v1/deviceinformation/encryptedsystem", Name = "GetIsFilesystemEncrypted")]
        public abstract Task<ActionResult<bool>> GetIsFilesystemEncrypted(CancellationToken cancellationToken = default);
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [Route("mgmt")]
    public abstract class AgreementControllerBase : ControllerBase
    {
        protected AgreementControllerBase() {}

        [HttpGet, Route("v1/agreements/sw", Name = "GetAgreementStatus")]
        public abstract Task<ActionResult<LicenseAccepted>> GetAgreementStatus(CancellationToken cancellationToken = default);

        [HttpPut, Route("v1/agreements/sw", Name = "SetAgreementStatus")]
        public abstract Task<IActionResult> SetAgreementStatus([FromBody] LicenseAccepted body, CancellationToken cancellationToken = default);
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [Route("mgmt")]
    public abstract class FirmwareControllerBase : ControllerBase
    {
        protected FirmwareControllerBase() {}

        [HttpPost, Route("v1/uploadfirmware", Name = "StartFirmwareUploadSession")]
        public abstract Task<ActionResult<string>> StartFirmwareUploadSession([FromBody] NewFirmwareUploadSession body, CancellationToken cancellationToken = default);

        [HttpPut, Route("v1/uploadfirmware", Name = "UploadFirmwarePortion")]
        public abstract Task<IActionResult> UploadFirmwarePortion([FromQuery] string firmwareUploadSessionId, [FromQuery] long startOffset, [FromQuery] int partSize, [FromQuery] bool? lastPart, IFormFile body, CancellationToken cancellationToken = default);

        [HttpGet, Route("v1/uploadfirmware", Name = "GetFirmwareUploadStatus")]
        public abstract Task<ActionResult<FirmwareUploadStatus>> GetFirmwareUploadStatus([FromQuery] string firmwareUploadSessionId, CancellationToken cancellationToken = default);

        [HttpDelete, Route("v1/uploadfirmware", Name = "DeleteFirmwareSession")]
        public abstract Task<IActionResult> DeleteFirmwareSession(CancellationToken cancellationToken = default);

        [HttpPost, Route("v1/updatefirmware", Name = "UpdateFirmware")]
        public abstract Task<IActionResult> UpdateFirmware([FromQuery] string firmwareUploadSessionId, [FromQuery] bool? migrateData = true, CancellationToken cancellationToken = default);

        [HttpGet, Route("v1/updatefirmware", Name = "GetFirmwareUpdateStatus")]
        public abstract Task<ActionResult<FirmwareUpdateStatus>> GetFirmwareUpdateStatus(CancellationToken cancellationToken = default);
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [Route("mgmt")]
    public abstract class LogsControllerBase : ControllerBase
    {
        protected LogsControllerBase() {}

        [HttpGet, Route("v1/updatefirmware/logs", Name = "DownloadFirmwareUpdateLogs")]
        public abstract Task<IActionResult> DownloadFirmwareUpdateLogs(CancellationToken cancellationToken = default);

        [HttpGet, Route("v1/logs", Name = "GetDiagnosticLogs")]
        public abstract Task<IActionResult> GetDiagnosticLogs(CancellationToken cancellationToken = default);

        [HttpDelete, Route("v1/logs", Name = "DeleteDiagnosticLogs")]
        public abstract Task<IActionResult> DeleteDiagnosticLogs(CancellationToken cancellationToken = default);

        [HttpGet, Route("v1/audits", Name = "GetAuditLogs")]
        public abstract Task<IActionResult> GetAuditLogs([FromQuery] string password, CancellationToken cancellationToken = default);
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [Route("mgmt")]
    public abstract class Health_StatusControllerBase : ControllerBase
    {
        protected Health_StatusControllerBase() {}

        [HttpGet, Route("v1/healthstatus", Name = "GetHealthStatus")]
        public abstract Task<ActionResult<GlobalHealthStatus>> GetHealthStatus([FromQuery] bool? critical, CancellationToken cancellationToken = default);

        [HttpGet, Route("v1/healthstatus/ishealthy", Name = "GetIsHealthy")]
        public abstract Task<ActionResult<bool>> GetIsHealthy(CancellationToken cancellationToken = default);
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class CompleteMgmtApiVersion
    {
        [JsonConstructor]
        public CompleteMgmtApiVersion() {}

        public CompleteMgmtApiVersion(string detailedVersion, string majorVersion)
        {
            MajorVersion = majorVersion;
            DetailedVersion = detailedVersion;
        }

        [JsonPropertyName("majorVersion"), Required(AllowEmptyStrings = true)]
        public string MajorVersion { get; init; }

        [JsonPropertyName("detailedVersion"), Required(AllowEmptyStrings = true)]
        public string DetailedVersion { get; init; }
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class AllMgmtApiVersions : System.Collections.ObjectModel.Collection<MgmtApiVersion>
    {
        [JsonConstructor]
        public AllMgmtApiVersions() {}
    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class DeviceInformation
    {
        [JsonConstructor]
        public DeviceInformation() {}

        public DeviceInformation(string controlIpAddress, string deviceName, string hostname, string packageVersion, string productFamilyName, string productId, string productName, string revisionId, string serialNumber, DateTimeOffset? upSince)
        {
            DeviceName = deviceName;
            Hostname = hostname;
            ControlIpAddress = controlIpAddress;
            ProductName = productName;
            ProductId = productId;
            ProductFamilyName = productFamilyName;
            SerialNumber = serialNumber;
            PackageVersion = packageVersion;
            RevisionId = revisionId;
            UpSince = upSince;
        }

        [JsonPropertyName("deviceName"), Required(AllowEmptyStrings = true)]
        public string DeviceName { get; init; }

        [JsonPropertyName("hostname"), Required(AllowEmptyStrings = true)]
        public string Hostname { get; init; }

        [JsonPropertyName("controlIpAddress"), Required(AllowEmptyStrings = true)]
        public string ControlIpAddress { get; init; }

        [JsonPropertyName("productName"), Required(AllowEmptyStrings = true)]
        public string ProductName { get; init; }

        [JsonPropertyName("productId"), Required(AllowEmptyStrings = true)]
        public string ProductId { get; init; }

        [JsonPropertyName("productFamilyName"), Required(AllowEmptyStrings = true)]
        public string ProductFamilyName { get; init; }

        [JsonPropertyName("serialNumber"), Required(AllowEmptyStrings = true)]
        public string SerialNumber { get; init; }

        [JsonPropertyName("packageVersion"), Required(AllowEmptyStrings = true)]
        public string PackageVersion { get; init; }

        [JsonPropertyName("revisionId"), Required(AllowEmptyStrings = true)]
        public string RevisionId { get; init; }

        [JsonPropertyName("upSince")]
        public DateTimeOffset? UpSince { get; init; }
    }
}
