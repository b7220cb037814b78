/*
 * Splits certificate management into a read side and a write side. The getters expose named
 * certificate authorities, named certificates and an optional web server certificate. The setters
 * asynchronously add or remove these entries, or choose the web server certificate, and each
 * reports an OperationOutcome.
 */
using InternalTypes.Device;

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace AppService.Certificates
{
	public interface ICertificatesManagerGetters
	{
		Dictionary<string, NamedX509Certificate2> CertificateAuthorities { get; }
		NamedX509Certificate2? WebServerCertificate { get; }
		Dictionary<string, NamedX509Certificate2> Certificates { get; }
		/// <summary>
		/// Because of NotNullWhen(true), callers can use infos without a null check only when this
		/// returns true.
		/// </summary>
		bool TryGetCertificate(string name, [NotNullWhen(returnValue: true)] out NamedX509Certificate2? infos);
	}

	public interface ICertificatesManagerSetters
	{
		Task<OperationOutcome> AddCertificateAsync(string name, string certificateTextContent, string privatekey);
		Task<OperationOutcome> RemoveCertificateAsync(string name);
		Task<OperationOutcome> AddCertificateAuthorityAsync(string name, string certificate);
		Task<OperationOutcome> RemoveCertificateAuthorityAsync(string name);
		Task<OperationOutcome> SetWebserverCertificateAsync(string name);
	}
}
