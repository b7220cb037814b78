/*
 * Identifies stored keys and certificates by slot, numbered from 1 in groups. The groups are
 * manufacturer RSA, manufacturer ECDSA, customer RSA, four trusted RSA alternates, customer ECDSA
 * and four trusted ECDSA alternates. The values follow implicitly, so inserting a member shifts
 * every later number.
 */
namespace ConvertIP.Types
{
    public enum SelectPrivateKey
    {
        ManufacturerRsaServerPrivateKey = 1,
        ManufacturerRsaServerCertificate,
        ManufacturerRsaClientPrivateKey,
        ManufacturerRsaClientCertificate,
        ManufacturerRsaCaCertificate,

        ManufacturerEcdsaServerPrivateKey,
        ManufacturerEcdsaServerCertificate,
        ManufacturerEcdsaClientPrivateKey,
        ManufacturerEcdsaClientCertificate,
        ManufacturerEcdsaCaCertificate,

        CustomerRsaServerPrivateKey,
        CustomerRsaServerCertificate,
        CustomerRsaClientPrivateKey,
        CustomerRsaClientCertificate,
        CustomerRsaCaCertificate,

        TrustedRsaCertificateAlt0,
        TrustedRsaCertificateAlt1,
        TrustedRsaCertificateAlt2,
        TrustedRsaCertificateAlt3,

        CustomerEcdsaServerPrivateKey,
        CustomerEcdsaServerCertificate,
        CustomerEcdsaClientPrivateKey,
        CustomerEcdsaClientCertificate,
        CustomerEcdsaCaCertificate,

        TrustedEcdsaCertificateAlt0,
        TrustedEcdsaCertificateAlt1,
        TrustedEcdsaCertificateAlt2,
        TrustedEcdsaCertificateAlt3,

        /// <summary>
        /// CertificatCount is 29, one above the last slot at 28, because numbering begins at 1
        /// rather than 0.
        /// </summary>
        CertificatCount
    }
}
