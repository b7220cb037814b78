#nullable enable
#pragma warning disable 108 // Disable "CS0108 '{derivedDto}.ToJson()' hides inherited member '{dtoBase}.ToJson()'. Use the new keyword if hiding was intended." when an object is directly inherited from another object with a discriminator.
#pragma warning disable 114 // Disable "CS0114 '{derivedDto}.RaisePropertyChanged(String)' hides inherited member 'dtoBase.RaisePropertyChanged(String)'. To make the current member override that implementation, add the override keyword. Otherwise add the new keyword." when an object is directly inherited from another object with a discriminator.
#pragma warning disable 472 // Disable "CS0472 The result of the expression is always 'false' since a value of type 'Int32' is never equal to 'null' of type 'Int32?'
#pragma warning disable 612 // Disable "CS0612 '...' is obsolete"
#pragma warning disable 1573 // Disable "CS1573 Parameter '...' has no matching param tag in the XML comment for ...
#pragma warning disable 1591 // Disable "CS1591 Missing XML comment for publicly visible type or member ..."
#pragma warning disable 8073 // Disable "CS8073 The result of the expression is always 'false' since a value of type 'T' is never equal to 'null' of type 'T?'"
#pragma warning disable 3016 // Disable "CS3016 Arrays as attribute arguments is not CLS-compliant"
#pragma warning disable 8603 // Disable "CS8603 Possible null reference return"

using Microsoft.AspNetCore.Mvc;
using SignalR.Attributes;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FrameworkExt;

namespace LocalService.Controllers
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalRPublicName("settings.overlay.message")]
    public partial class OverlayMessage : System.IEquatable<OverlayMessage> {
        
        /// <inheritdoc />
        public override bool Equals(object other)
        {
            // Any object that is not an OverlayMessage, including null, becomes null through the
            // "as" cast and compares unequal.
            return this.Equals(other as OverlayMessage);
        }
        
        /// <summary>Indicates whether the current object is equal to another object of the same type.</summary>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(OverlayMessage? other)
        {
            // A null argument is never equal, so the property reads below can assume other is set.
            if (other == null)
            {
                return false;
            }
        
            // Same instance: skip the field comparison.
            if (object.ReferenceEquals(other, this))
            {
                return true;
            }
        
            // Two messages are equal when id, severity and Args all match. Args counts as matching
            // when both are null, or both are set and ContentEqual accepts them. One null and one
            // empty list are unequal. Keep this in step with GetHashCode and ToString when adding
            // a property.
            return 
                this.MessageId.Equals(other.MessageId) &&
                 this.Severity.Equals(other.Severity) && 
                     (this.Args == null && other.Args == null || this.Args != null && other.Args != null && this.Args.ContentEqual(other.Args))
            ;
        }
        
        /// <inheritdoc />
        public override int GetHashCode() {
            // The hash combines MessageId and Severity, which Equals also compares. Args is left
            // out because Equals compares its contents, not the list object.
            return (this.MessageId, this.Severity).GetHashCode();
        }
        
        /// <inheritdoc />
        public override string ToString() {
            // A null Args prints as empty brackets, the same as an empty list. Items are joined
            // with " ,", so ["a","b"] prints as "Args = [a ,b]".
            return $"{{" + 
                $" {nameof(this.MessageId)} = {this.MessageId}," +
                $" {nameof(this.Severity)} = {this.Severity}," +
                $" {nameof(this.Args)} = [{(string.Join(" ," , this.Args ?? Enumerable.Empty<string>()))}]" +
                $" }}";
        }
        
        /// <summary>Initializes the type OverlayMessage</summary>
        [System.Text.Json.Serialization.JsonConstructor]
        public OverlayMessage()
        {
        }
        
        /// <summary>Initializes the type OverlayMessage
        ///
        /// Defines a new OverlayMessage.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <param name="messageId">The message id.</param>
        /// <param name="severity">The severity.</param>
        public OverlayMessage(System.Collections.Generic.List<string> args, OverlayMessageId messageId, OverlayMessageSeverity severity)
        {
            // The parameters come in alphabetical order (args, messageId, severity), not property
            // order. Callers passing them by position must follow the signature.
            this.MessageId = messageId;
            this.Severity = severity;
            this.Args = args;
        }

        /// <summary>The message id.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("messageId")]
        public OverlayMessageId MessageId { get; init; }

        /// <summary>The severity.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("severity")]
        public OverlayMessageSeverity Severity { get; init; }

        /// <summary>The arguments. Can be null.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("args")]
        public System.Collections.Generic.List<string>? Args { get; init; }

    
    }

}

namespace LocalService.Controllers
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalRPublicName("settings.overlay")]
    public partial class OverlayMessageBoxSettings : System.IEquatable<OverlayMessageBoxSettings> {
        
        /// <inheritdoc />
        public override bool Equals(object other)
        {
            // Any object that is not an OverlayMessageBoxSettings, including null, becomes null
            // through the "as" cast and compares unequal.
            return this.Equals(other as OverlayMessageBoxSettings);
        }
        
        /// <summary>Indicates whether the current object is equal to another object of the same type.</summary>
        /// <param name="other">An object to compare with this object.</param>
        public bool Equals(OverlayMessageBoxSettings? other)
        {
            // A null argument is never equal, so the property reads below can assume other is set.
            if (other == null)
            {
                return false;
            }
        
            // Same instance: skip the field comparison.
            if (object.ReferenceEquals(other, this))
            {
                return true;
            }
        
            // Equal only when the enable flag and both dimensions match exactly.
            return 
                this.Enable.Equals(other.Enable) &&
                 this.Width.Equals(other.Width) && 
                     this.Height.Equals(other.Height)
            ;
        }
        
        /// <inheritdoc />
        public override int GetHashCode() {
            // The hash uses the same three fields as Equals, so equal settings hash alike.
            return (this.Enable, this.Width, this.Height).GetHashCode();
        }
        
        /// <inheritdoc />
        public override string ToString() {
            // Example output: "{ Enable = True, Width = 640, Height = 48 }".
            return $"{{" + 
                $" {nameof(this.Enable)} = {this.Enable}," +
                $" {nameof(this.Width)} = {this.Width}," +
                $" {nameof(this.Height)} = {this.Height}" +
                $" }}";
        }
        
        /// <summary>Initializes the type OverlayMessageBoxSettings</summary>
        [System.Text.Json.Serialization.JsonConstructor]
        public OverlayMessageBoxSettings()
        {
        }
        
        /// <summary>Initializes the type OverlayMessageBoxSettings
        ///
        /// Defines the settings for the overlay message.
        /// </summary>
        /// <param name="enable">Whether the overlay message box is enabled or not.</param>
        /// <param name="height">The height of the message box.</param>
        /// <param name="width">The width of the message box.</param>
        public OverlayMessageBoxSettings(bool enable, int height, int width)
        {
            // The parameter order is enable, height, width, with height before width. Passing the
            // two ints by position in width-then-height order swaps them silently, because both
            // are int.
            this.Enable = enable;
            this.Width = width;
            // Neither this constructor nor the init setters enforce the Range limits on Width (128
            // to 1280) and Height (8 to 720). Only MVC model validation checks them, for example
            // when a body is bound. A default-constructed instance holds 0 for both, which lies
            // outside both ranges.
            this.Height = height;
        }

        /// <summary>Whether the overlay message box is enabled or not.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("enable")]
        public bool Enable { get; init; }

        /// <summary>The width of the message box.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("width")]
        [System.ComponentModel.DataAnnotations.Range(128, 1280)]
        public int Width { get; init; }

        /// <summary>The height of the message box.</summary>
        [System.Text.Json.Serialization.JsonPropertyName("height")]
        [System.ComponentModel.DataAnnotations.Range(8, 720)]
        public int Height { get; init; }

    
    }

}

#pragma warning restore 1591

namespace LocalService.Controllers {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("NSwag", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [Route("local")]
    public abstract partial class SettingsControllerBase : ControllerBase
    {
        /// <summary>Gets whether the OSD is visible.</summary>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("device/settings/osd", Name = "IsOsdVisible")]
        public abstract Task<ActionResult<bool>> IsOsdVisible(System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Shows the OSD.</summary>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("device/settings/osd", Name = "ShowOSD")]
        public abstract Task<IActionResult> ShowOSD(System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Hides the OSD.</summary>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpDelete]
        [Microsoft.AspNetCore.Mvc.Route("device/settings/osd", Name = "HideOSD")]
        public abstract Task<IActionResult> HideOSD(System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Gets the current overlay message box settings.</summary>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("device/settings/overlay", Name = "GetOverlayMessageBoxSettings")]
        public abstract Task<ActionResult<LocalService.Controllers.OverlayMessageBoxSettings>> GetOverlayMessageBoxSettings(System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Sets the current overlay message box settings.</summary>
        /// <param name="body">The settings to use.</param>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("device/settings/overlay", Name = "SetOverlayMessageBoxSettings")]
        public abstract Task<IActionResult> SetOverlayMessageBoxSettings([Microsoft.AspNetCore.Mvc.FromBody] LocalService.Controllers.OverlayMessageBoxSettings body, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Clears the current overlay message box settings to its defaults.</summary>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpDelete]
        [Microsoft.AspNetCore.Mvc.Route("device/settings/overlay", Name = "ClearOverlayMessageBoxSettings")]
        public abstract Task<IActionResult> ClearOverlayMessageBoxSettings(System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Gets the current overlay message.</summary>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("device/settings/overlay/message", Name = "GetOverlayMessage")]
        public abstract Task<ActionResult<LocalService.Controllers.OverlayMessage>> GetOverlayMessage(System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Sets the overlay message.</summary>
        /// <param name="body">The overlay message and parameters.</param>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPut]
        [Microsoft.AspNetCore.Mvc.Route("device/settings/overlay/message", Name = "SetOverlayMessage")]
        public abstract Task<IActionResult> SetOverlayMessage([Microsoft.AspNetCore.Mvc.FromBody] LocalService.Controllers.OverlayMessage body, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Clears the current overlay message.</summary>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpDelete]
        [Microsoft.AspNetCore.Mvc.Route("device/settings/overlay/message", Name = "ClearOverlayMessage")]
        public abstract Task<IActionResult> ClearOverlayMessage(System.Threading.CancellationToken cancellationToken = default);

    }

}
namespace LocalService.Controllers {

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("NSwag", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [Route("local")]
    public abstract partial class SignalControllerBase : ControllerBase
    {
        /// <summary>Processes a license being added or removed from the system.</summary>
        /// <returns/>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [Microsoft.AspNetCore.Mvc.Route("device/signal/license", Name = "ProcessLicenseChanged")]
        public abstract Task<IActionResult> ProcessLicenseChanged(System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Processes a device which is about to reboot</summary>
        /// <returns/>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpPost]
        [Microsoft.AspNetCore.Mvc.Route("device/signal/rebooting", Name = "ProcessRebooting")]
        public abstract Task<IActionResult> ProcessRebooting(System.Threading.CancellationToken cancellationToken = default);

    }

}
namespace LocalService.Controllers {

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("NSwag", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [Route("local")]
    public abstract partial class Mgmt_Device_InformationControllerBase : ControllerBase
    {
        /// <summary>Gets information about the device.</summary>
        /// <returns>Success</returns>
        /// <exception cref="Microsoft.AspNetCore.Http.BadHttpRequestException">A server side error occurred.</exception>
        [Microsoft.AspNetCore.Mvc.HttpGet]
        [Microsoft.AspNetCore.Mvc.Route("device/mgmt/information", Name = "GetDeviceInformationForMgmt")]
        public abstract Task<ActionResult<LocalService.Controllers.DeviceInformationForMgmt>> GetDeviceInformationForMgmt(System.Threading.CancellationToken cancellationToken = default);

    }

}

#pragma warning restore 472
#pragma warning restore 612
#pragma warning restore 1573
#pragma warning restore 1591
#pragma warning restore 8073
#pragma warning restore 3016
#pragma warning restore 8603
