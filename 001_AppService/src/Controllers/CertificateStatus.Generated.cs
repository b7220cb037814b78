using System;

using System.Text.Json;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace AppService.Controllers
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
    [SignalR.Attributes.SignalRPublicNameAttribute("status.certificate")]
    public class CertificateStatus : System.IEquatable<CertificateStatus>
    {

        [System.Text.Json.Serialization.JsonConstructor]
        public CertificateStatus()
        {
        }

        public CertificateStatus(System.DateTimeOffset expiryDate, string issuer, string name, string serialNumber, string subject, string thumbPrint, System.DateTimeOffset validDate, int version)
        {
            Name = name;
            Subject = subject;
            Issuer = issuer;
            Version = version;
            ValidDate = validDate;
            ExpiryDate = expiryDate;
            ThumbPrint = thumbPrint;
            SerialNumber = serialNumber;
        }

        [System.Text.Json.Serialization.JsonPropertyName("name")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Name { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("subject")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Subject { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("issuer")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string Issuer { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("version")]
        public int Version { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("validDate")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.DateTimeOffset ValidDate { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("expiryDate")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public System.DateTimeOffset ExpiryDate { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("thumbPrint")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string ThumbPrint { get; init; }

        [System.Text.Json.Serialization.JsonPropertyName("serialNumber")]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = true)]
        public string SerialNumber { get; init; }

        public override bool Equals(object other)
        {
            return Equals(other as CertificateStatus);
        }
        public bool Equals(CertificateStatus other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(other, this))
                return true;

            return
                (Name == other.Name)
                    &&
                (ValidDate == other.ValidDate || ValidDate.Equals(other.ValidDate))
                    &&
                (ExpiryDate == other.ExpiryDate || ExpiryDate.Equals(other.ExpiryDate))
                    &&
                (Issuer == other.Issuer)
                    &&
                (SerialNumber == other.SerialNumber)
                    &&
                (Subject == other.Subject)
                    &&
                (ThumbPrint == other.ThumbPrint)
                    &&
                (Version == other.Version || Version.Equals(other.Version));

        }

        public override int GetHashCode()
        {
            return (Name, ValidDate, ExpiryDate, Issuer, SerialNumber, Subject, ThumbPrint, Version).GetHashCode();
        }

        public override string ToString()
        {
            return "{ " + $"{nameof(Name)} = {Name}, {nameof(ValidDate)} = {ValidDate}, {nameof(ExpiryDate)} = {ExpiryDate}" +
                $", {nameof(Issuer)} = {Issuer}, {nameof(SerialNumber)} = {SerialNumber}, {nameof(Subject)} = {Subject}" +
                $", {nameof(ThumbPrint)} = {ThumbPrint}, {nameof(Version)} = {Version}" + " }";
        }
    }
}
