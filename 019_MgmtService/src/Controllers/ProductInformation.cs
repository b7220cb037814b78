using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using JsonExt;

namespace MgmtService.Controllers
{
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class ProductInformation
    {
        [JsonConstructor]
        public ProductInformation() { }
        public ProductInformation(int deviceId, System.DateTimeOffset manufactured, string packageVersion, string pcbRevision, string productFamily, string productSku, int revisionId, string serialNumber, int? subDeviceId, int subVendorId, int vendorId)
        {
            SerialNumber = serialNumber;
            PackageVersion = packageVersion;
            Manufactured = manufactured;
            ProductSku = productSku;
            ProductFamily = productFamily;
            PcbRevision = pcbRevision;
            VendorId = vendorId;
            DeviceId = deviceId;
            SubVendorId = subVendorId;
            SubDeviceId = subDeviceId;
            RevisionId = revisionId;
        }

        [JsonPropertyName("serialNumber")]
        [Required(AllowEmptyStrings = true)]
        public string SerialNumber { get; init; } = null!;

        [JsonPropertyName("packageVersion")]
        [Required(AllowEmptyStrings = true)]
        public string PackageVersion { get; init; } = null!;

        [JsonPropertyName("manufactured")]
        [Required(AllowEmptyStrings = true)]
        public System.DateTimeOffset Manufactured { get; init; }

        [JsonPropertyName("productSku")]
        [Required(AllowEmptyStrings = true)]
        public string ProductSku { get; init; } = null!;

        [JsonPropertyName("productFamily")]
        [Required(AllowEmptyStrings = true)]
        public string ProductFamily { get; init; } = null!;

        [JsonPropertyName("pcbRevision")]
        [Required(AllowEmptyStrings = true)]
        public string PcbRevision { get; init; } = null!;

        [JsonPropertyName("vendorId")]
        [Range(0, 65535)]
        public int VendorId { get; init; }

        [JsonPropertyName("deviceId")]
        [Range(0, 65535)]
        public int DeviceId { get; init; }

        [JsonPropertyName("subVendorId")]
        [Range(0, 65535)]
        public int SubVendorId { get; init; }

        [JsonPropertyName("subDeviceId")]
        [Range(0, 65535)]
        public int? SubDeviceId { get; init; }

        [JsonPropertyName("revisionId")]
        [Range(0, 65535)]
        public int RevisionId { get; init; }
    }
}
