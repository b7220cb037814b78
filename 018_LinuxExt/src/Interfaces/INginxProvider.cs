/*
 * Declares read access to the web server's default and current certificate and key paths and its
 * listening state, plus two setters whose bool reports success.
 */
namespace LinuxExt.Interfaces;

/// <summary>
/// The web server's listening addresses and certificate.
/// </summary>
public interface INginxProvider
{
    string DefaultRsaCertificatePath { get; }

    string DefaultRsaKeyPath { get; }

    string DefaultEcCertificatePath { get; }

    string DefaultEcKeyPath { get; }

    string CurrentCertificatePath { get; }

    string CurrentPrivateKeyPath { get; }

    List<string> LatestExclusiveAddresses { get; }

    bool IsServiceRunning { get; }

    bool SetListeningAddresses(List<string> addrList);

    bool SetWebServerCertificate(string certPath, string keyPath);
}
