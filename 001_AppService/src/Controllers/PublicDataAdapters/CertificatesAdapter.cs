/*
 * Passes certificate operations from controllers to the certificate manager and turns internal
 * certificates into public CertificateStatus values with ToPublicStatus. No public copy is cached:
 * each read property builds a new dictionary from the manager's current collections. Upload
 * methods decode byte payloads as UTF-8 text before handing them on. Manager change events whose
 * payload is a (string id, NamedX509Certificate2) tuple are passed on as PublicDataChanged, with
 * "internal." removed from the id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using AppService.Certificates;
using AppService.Controllers.PublicDataAdapters.Certificates;
using FrameworkExt;
using InternalTypes.Device;
using Microsoft.Extensions.Logging;
using SignalR.Events;

namespace AppService.Controllers.PublicDataAdapters
{
    public class CertificatesAdapter : ICertificatesAdapter, IPublicDataEventSource
    {
        private static string AdapterTag => "[Adapter/Certificates]";
        private readonly ILogger logger;
        private readonly ICertificatesManager certificatesManager;
        /// <summary>
        /// Only the two TryGet methods take this lock; the properties and the async operations do
        /// not.
        /// </summary>
        private readonly object adapterLock = new();

        public CertificatesAdapter(ILoggerFactory loggerFactory, ICertificatesManager certificatesManager)
        {
            logger = loggerFactory.CreateLogger<CertificatesAdapter>();
            this.certificatesManager = certificatesManager;
            // Only subscribes here; unlike the other adapters, nothing is cached at construction.
            this.certificatesManager.InternalDataChanged += HandleInternalDataChanged;
        }

        public event EventHandler<EventArgs<(DataOperation, object?)>>? PublicDataChanged;

        public Dictionary<string, CertificateStatus> CertificateAuthorities
        {
            get
            {
                // A new dictionary on each get, with the same keys and converted values, so
                // changing it does not affect the manager.
                return certificatesManager.CertificateAuthorities.ToDictionary(
                    x => x.Key,
                    y => y.Value.ToPublicStatus());
            }
        }

        /// <summary>
        /// Converted on every read; the result is not stored.
        /// </summary>
        public CertificateStatus? WebServerCertificate => certificatesManager.WebServerCertificate.ToPublicStatus();

        public Dictionary<string, CertificateStatus> Certificates
        {
            get
            {
                return certificatesManager.Certificates.ToDictionary(x => x.Key, y => y.Value.ToPublicStatus());
            }
        }

        public bool TryGetCertificate(string name, [NotNullWhen(true)] out CertificateStatus? infos)
        {
            lock (this.adapterLock)
            {
                // Set first so the out value is null whenever the manager does not find the name.
                infos = null;

                if (this.certificatesManager.TryGetCertificate(name, out var cert))
                {
                    infos = cert.ToPublicStatus();
                }

                // A certificate whose conversion gives null also reports false.
                return infos != null;
            }
        }

        public bool TryGetCertificateContent(string name, [NotNullWhen(true)] out string? content)
        {
            lock (this.adapterLock)
            {
                content = null;
                // Looks up the manager's Certificates dictionary directly instead of calling
                // TryGetCertificate, and returns the raw Pem text; a null Pem reports false.
                if (this.certificatesManager.Certificates.TryGetValue(name, out var cert))
                {
                    content = cert.Pem;
                }

                return content != null;
            }
        }

        public Task<OperationOutcome> AddUserCertificateAsync(string name, byte[] certificate, byte[]? privatekey)
        {
            // Encoding.UTF8.GetString replaces invalid byte sequences with U+FFFD instead of
            // throwing, so malformed input reaches the manager as text.
            var certString = Encoding.UTF8.GetString(certificate);

            string? keyString = null;

            // If no key is given, null is passed on, so the manager receives only the certificate.
            if (privatekey != null)
            {
                keyString = Encoding.UTF8.GetString(privatekey);
            }

            return certificatesManager.AddCertificateAsync(name, certString, keyString);
        }

        public Task<OperationOutcome> RemoveCertificateAuthorityAsync(string name)
        {
            return certificatesManager.RemoveCertificateAuthorityAsync(name);
        }

        public Task<OperationOutcome> RemoveUserCertificateAsync(string name)
        {
            return certificatesManager.RemoveCertificateAsync(name);
        }

        public Task<OperationOutcome> AddCertificateAuthorityAsync(string name, byte[] certificate)
        {
            var certString = Encoding.UTF8.GetString(certificate);
            return certificatesManager.AddCertificateAuthorityAsync(name, certString);
        }

        public Task<OperationOutcome> SetWebserverCertificateAsync(string name)
        {
            return certificatesManager.SetWebserverCertificateAsync(name);
        }

        private void HandleInternalDataChanged(object? sender, EventArgs<(DataOperation Op, object? data)> args)
        {
            var (op, data) = args.Value;
            if (data == null)
            {
                logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
                return;
            }

            // The payload must be a two-element tuple holding a string id and a
            // NamedX509Certificate2; any other payload is dropped without a log.
            if (data is ITuple { Length: 2 } i && i[0] is string certId && i[1] is NamedX509Certificate2 cert)
            {
                // Replace removes every occurrence, not only a leading one; for example
                // "internal.web" becomes "web".
                var name = certId.Replace("internal.", string.Empty);
                var publicCert = cert.ToPublicStatus();
                // The op is passed on unchanged, and the payload becomes a (name, status) tuple.
                PublicDataChanged?.Invoke(this, new EventArgs<(DataOperation, object?)>((op, (name, publicCert))));
            }
        }
    }
}
