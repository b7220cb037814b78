/*
 * Copies a name and the display fields of an X509Certificate2 into a plain object marked with a
 * SignalR public name: subject, issuer, version, validity window, thumbprint, serial number and
 * certificate PEM. Listeners receive values only and no certificate object.
 */
using System.Security.Cryptography.X509Certificates;
using SignalR;
using SignalR.Attributes;
using SignalR.Events;

namespace AppService.Certificates;

using System;

[SignalRPublicName("internal.settings.certificate")]
public class NamedX509Certificate2
{
    public NamedX509Certificate2(string name, X509Certificate2 certificate)
    {
        Name = name;
        Subject = certificate.Subject;
        Issuer = certificate.Issuer;
        Version = certificate.Version;
        ValidDate = certificate.NotBefore;
        ExpiryDate = certificate.NotAfter;
        ThumbPrint = certificate.Thumbprint;
        SerialNumber = certificate.SerialNumber;
        // ExportCertificatePem writes only the public certificate, so any private key held by the
        // source stays out of this object.
        Pem = certificate.ExportCertificatePem();
    }

    public string Name { get; init; }

    public string Subject { get; init; }

    public string Issuer { get; init; }

    public int Version { get; init; }

    public DateTime ValidDate { get; init; }

    public DateTime ExpiryDate { get; init; }

    public string ThumbPrint { get; init; }

    public string SerialNumber { get; init; }

    public string Pem { get; init; }
}
