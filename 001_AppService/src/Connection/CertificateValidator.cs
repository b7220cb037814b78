using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace AppService.Connection
{
    public static class CertificateValidator
    {
        /// <summary>
        /// Accepts the certificate only when there are no policy errors at all. Any name mismatch,
        /// chain error or missing certificate rejects it.
        /// </summary>
        public static bool Validate(object sender, X509Certificate? certificate, X509Chain? chain, SslPolicyErrors sslPolicyErrors)
        {
            // If the certificate is a valid, signed certificate, return true.
            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
