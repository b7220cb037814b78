using System;

using System.Text.Json;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace AppService.Controllers
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalR.Attributes.SignalRPublicNameAttribute("settings.locale.keyboardlayout")]
    public class KeyboardLayout : System.IEquatable<KeyboardLayout>
    {

        [System.Text.Json.Serialization.JsonPropertyName("code")]
        [System.ComponentModel.DataAnnotations.Required]
        public KeyboardCode Code { get; init; } = new KeyboardCode();

        [System.Text.Json.Serialization.JsonConstructor]
        public KeyboardLayout()
        {
        }

        public KeyboardLayout(KeyboardCode code, string description, string shortDescription)
        {
            Code = code;
            Description = description;
            ShortDescription = shortDescription;
        }

        [System.Text.Json.Serialization.JsonPropertyName("description")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Description { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("shortDescription")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string ShortDescription { get; init; }

        public override bool Equals(object other)
        {
            return Equals(other as KeyboardLayout);
        }
        public bool Equals(KeyboardLayout other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(other, this))
                return true;

            return
                object.Equals(Code, other.Code)
                    &&
                (Description == other.Description)
                    &&
                (ShortDescription == other.ShortDescription);

        }

        public override int GetHashCode()
        {
            return (Code, Description, ShortDescription).GetHashCode();
        }

        public override string ToString()
        {
            return "{ " + $"{nameof(Code)} = {Code}{nameof(ShortDescription)} = {ShortDescription}, {nameof(Description)} = {Description}" + " }";
        }
    }
}
