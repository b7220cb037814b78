/*
 * Copies a named certificate's descriptive fields (name, validity dates, issuer, serial number,
 * subject, thumbprint and version) into the public CertificateStatus object.
 */
using AppService.Certificates;

namespace AppService.Controllers.PublicDataAdapters.Certificates
{
    public static class CertificateExtensions
    {
        public static CertificateStatus ToPublicStatus(this NamedX509Certificate2 cert)
        {
            return new CertificateStatus()
            {
                Name = cert.Name,
                ValidDate = cert.ValidDate,
                ExpiryDate = cert.ExpiryDate,
                Issuer = cert.Issuer,
                SerialNumber = cert.SerialNumber,
                Subject = cert.Subject,
                ThumbPrint = cert.ThumbPrint,
                Version = cert.Version
            };
        }
    }
}
