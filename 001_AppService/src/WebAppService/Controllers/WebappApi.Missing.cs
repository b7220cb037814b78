// Web app API models that the web app controller and adapter name and that the generated files lack
// (InternalTypes.WebSettings holds FolderSettings and SourceSettings, mapped by name).
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace WebAppService.Controllers
{
    using System = global::System;

    /// <summary>
    /// The folders in which a source is shown.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class WebSourceSettings
    {
        [JsonConstructor]
        public WebSourceSettings()
        {
        }

        public WebSourceSettings(List<string> folderIds, string uuid)
        {
            Uuid = uuid;
            FolderIds = folderIds;
        }

        [JsonPropertyName("uuid")]
        [Required(AllowEmptyStrings = true)]
        public string Uuid { get; init; }

        [JsonPropertyName("folderIds")]
        public List<string> FolderIds { get; init; } = new List<string>();
    }

    /// <summary>
    /// A folder: its label and image.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class FolderSettings
    {
        [JsonConstructor]
        public FolderSettings()
        {
        }

        public FolderSettings(string folderId, byte[] image, string label, string mimeType)
        {
            FolderId = folderId;
            Image = image;
            Label = label;
            MimeType = mimeType;
        }

        [JsonPropertyName("folderId")]
        [Required(AllowEmptyStrings = true)]
        public string FolderId { get; init; }

        [JsonPropertyName("label")]
        public string Label { get; init; }

        [JsonPropertyName("image")]
        public byte[] Image { get; init; }

        [JsonPropertyName("mimeType")]
        public string MimeType { get; init; }
    }

    /// <summary>
    /// A USB device to remember: its device id and, when it has one, its serial number.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    public class UsbDeviceKnownId
    {
        [JsonConstructor]
        public UsbDeviceKnownId()
        {
        }

        public UsbDeviceKnownId(string deviceId, string serialNumber)
        {
            DeviceId = deviceId;
            SerialNumber = serialNumber;
        }

        [JsonPropertyName("deviceId")]
        [Required(AllowEmptyStrings = true)]
        public string DeviceId { get; init; }

        [JsonPropertyName("serialNumber")]
        public string SerialNumber { get; init; }
    }
}
