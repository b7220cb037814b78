#nullable enable

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace WebAppService.Controllers
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("NSwag", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [Route("private/webapp")]
    public abstract partial class WebappControllerBase : ControllerBase
    {
        /// <summary>Returns all web source IDs.</summary>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("sources", Name = "GetSourceIds")]
        public abstract Task<ActionResult<System.Collections.Generic.IList<string>>> GetSourceIds(System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Returns the web source settings.</summary>
        /// <param name="sourceId">The ID of the web source.</param>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("sources/{sourceId}", Name = "GetWebSourceSettings")]
        public abstract Task<ActionResult<WebSourceSettings>> GetWebSourceSettings(string sourceId, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Sets the web source settings.</summary>
        /// <param name="body">The settings to use.</param>
        /// <param name="sourceId">The ID of the web source.</param>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("sources/{sourceId}", Name = "SetWebSourceSettings")]
        public abstract Task<IActionResult> SetWebSourceSettings([Microsoft.AspNetCore.Mvc.FromBody] WebSourceSettings body, string sourceId, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Deletes the web source settings.</summary>
        /// <param name="sourceId">The ID of the web source.</param>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpDelete]
        [Microsoft.AspNetCore.Mvc.Route("sources/{sourceId}", Name = "DeleteWebSourceSettings")]
        public abstract Task<IActionResult> DeleteWebSourceSettings(string sourceId, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Returns all folders.</summary>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("folders", Name = "GetFolders")]
        public abstract Task<ActionResult<System.Collections.Generic.IList<string>>> GetFolders(System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Returns the folder setting.</summary>
        /// <param name="folderId">The ID of the folder</param>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("folders/{folderId}", Name = "GetFolderSettings")]
        public abstract Task<ActionResult<FolderSettings>> GetFolderSettings(string folderId, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Sets the folder setting.</summary>
        /// <param name="body">The settings to use.</param>
        /// <param name="folderId">The ID of the folder</param>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("folders/{folderId}", Name = "SetFolderSettings")]
        public abstract Task<IActionResult> SetFolderSettings(System.Collections.Generic.ICollection<Microsoft.AspNetCore.Http.IFormFile> body, string folderId, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Deletes the folder setting.</summary>
        /// <param name="folderId">The ID of the folder</param>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpDelete]
        [Microsoft.AspNetCore.Mvc.Route("folders/{folderId}", Name = "DeleteFolderSettings")]
        public abstract Task<IActionResult> DeleteFolderSettings(string folderId, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Returns the folder setting image.</summary>
        /// <param name="folderId">The ID of the folder</param>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("folders/{folderId}/image", Name = "GetFolderSettingsImage")]
        public abstract Task<IActionResult> GetFolderSettingsImage(string folderId, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Returns all folder, which are published via settings.</summary>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("folders/all", Name = "GetAllFoldersAndSettings")]
        public abstract Task<ActionResult<System.Collections.Generic.IList<FolderSettings>>> GetAllFoldersAndSettings(System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Returns the device identities of known usb devices.</summary>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("usb/known/all", Name = "GetUsbDevices")]
        public abstract Task<ActionResult<System.Collections.Generic.IList<string>>> GetUsbDevices(System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Sets the known usb device to manage a usb Relay card.</summary>
        /// <param name="body">The device id (VID_PID) as string</param>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [Microsoft.AspNetCore.Mvc.Route("usb/known", Name = "SetUsbDeviceId")]
        public abstract Task<IActionResult> SetUsbDeviceId([Microsoft.AspNetCore.Mvc.FromBody] UsbDeviceKnownId body, System.Threading.CancellationToken cancellationToken = default);

    }

}

#pragma warning restore 1591
