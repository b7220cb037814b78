using LinuxExt.Types;

namespace LinuxExt.Interfaces;

/// <summary>
/// The certificate authorities that the host trusts.
/// </summary>
public interface ICertificateAuthorityProvider
{
    IEnumerable<string> CertificateAuthorityPaths { get; }

    LinuxError AddCertificateAuthority(string path);

    LinuxError RemoveCertificateAuthority(string path);
}
