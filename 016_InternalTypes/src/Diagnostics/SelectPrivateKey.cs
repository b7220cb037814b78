/*
 * Numbers key and certificate slots implicitly from 1 in declaration order: manufacturer items,
 * then customer and trusted RSA items, then customer and trusted ECDSA items, then one cloud-auth
 * private key.
 */
namespace InternalTypes.Diagnostics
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
      /// <summary>
      /// The trusted RSA alternates sit between the RSA and ECDSA groups, so adding a member
      /// anywhere above shifts every value after it.
      /// </summary>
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
      ServerCloudAuthPrivateKey0,
      /// <summary>
      /// CertificatCount takes the next value, 30. Because numbering starts at 1, it is one more
      /// than the 29 slots above it.
      /// </summary>
      CertificatCount,
   }
}
