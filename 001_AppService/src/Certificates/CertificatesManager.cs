/*
 * Keeps an in-memory catalogue of PEM certificates kept on disk: user certificates with optional
 * private keys, certificate authorities, and the certificate nginx currently serves. Public async
 * methods wrap each request in an entry object and pass it to EnqueueItem, and ProcessConsumption
 * later hands the entry to the matching Process method. That method updates files, the CA or nginx
 * provider and the two dictionaries, then completes the entry's task. InitializeManagerAsync must
 * run before requests are useful, because it fills both dictionaries from their directories and
 * registers the two default web server certificates. Each successful change raises an internal
 * data-changed event under one of three keys.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;

using InternalTypes;
using InternalTypes.Device;

using AppService.Managers;
using SignalR;
using SignalR.Attributes;
using SignalR.Events;
using LinuxExt.FileOperation;
using LinuxExt.Interfaces;
using LinuxExt.Types;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;
using System.Collections;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;

namespace AppService.Certificates
{
    /// <summary>
    /// Changes are not applied directly by the public methods; they travel through EnqueueItem to
    /// ProcessConsumption, which owns all writes to the dictionaries and to webServerCertificate
    /// after construction.
    /// </summary>
    public class CertificatesManager : ManagerBase<object, DeviceEventsPriority, ManagerEntry<OperationOutcome>, OperationOutcome>, ICertificatesManager
    {
        /// <summary>
        /// Reserved names for the two default web server certificates. ProcessAddCertificate
        /// refuses a user certificate with either name, and ProcessRemoveCertificate refuses to
        /// delete them.
        /// </summary>
        private const string WebServerCertificateRsaDefaultName = "Default RSA";
        private const string WebServerCertificateEcDefaultName = "Default EC";

        /// <summary>
        /// Event keys that tell listeners which collection changed: stored certificates,
        /// certificate authorities, or the web server certificate.
        /// </summary>
        private const string LocalStorageSignalRKey = "internal.settings.certificates.store";
        private const string CertificateAuthoritySignalRKey = "internal.settings.certificates.authorities";
        private const string WebServerSignalRKey = "internal.settings.certificates.webserver";

        /// <summary>
        /// The limit applies to authorities and private-key certificates combined, and it includes
        /// the two defaults that InitWebServerCertificate registers. With both defaults present and
        /// no authorities, 19 more user certificates fit.
        /// </summary>
        private const ushort MaxCertificateCount = 21;
        private readonly IFileSystemOperationProvider filesystemProvider;
        private readonly ICertificateAuthorityProvider caProvider;
        private readonly INginxProvider nginxProvider;
        private NamedX509Certificate2 webServerCertificate;
        /// <summary>
        /// Not readonly because the constructor redirects it to a development folder on non-Linux
        /// hosts; the authorities directory is not redirected.
        /// </summary>
        private string certificatesDirectory = "/rw/certificates";
        private readonly string certificatesAuthoritiesDirectory = "/rw/certificates/authorities";

        /// <summary>
        /// Keyed by certificate name, which is also the base name of its .crt file. keyPath is null
        /// when the certificate was stored without a private key.
        /// </summary>
        private readonly Dictionary<string, (NamedX509Certificate2 certificate, string certificatePath, string keyPath)> privateKeyCertificatesByName = new Dictionary<string, (NamedX509Certificate2 certificate, string certificatePath, string keyPath)>();
        /// <summary>
        /// Keyed by authority name, which is the base name of the .crt file in the authorities
        /// directory.
        /// </summary>
        private readonly Dictionary<string, (NamedX509Certificate2 certificate, string certificatePath)> certificatAuthoritiesByName = new Dictionary<string, (NamedX509Certificate2 certificate, string certificatePath)>();

        /// <summary>
        /// On Linux this creates both storage directories if they are missing and loads the pair
        /// nginx currently serves. Elsewhere it loads a pair from windows-dev-config/nginx under
        /// the working directory and stores user certificates in its user-certificates subfolder.
        /// </summary>
        public CertificatesManager(ILoggerFactory loggerFactory, IFileSystemOperationProvider filesystemProvider, ICertificateAuthorityProvider caProvider, INginxProvider nginxProvider)
            : base(new DeviceQueue(loggerFactory), loggerFactory)
        {
            this.filesystemProvider = filesystemProvider;
            this.caProvider = caProvider;
            this.nginxProvider = nginxProvider;

            if (filesystemProvider.OperatingSystem.IsOsPlatformLinux())
            {
                // Load currently linked certificate
                if (!filesystemProvider.Directory.Exists(certificatesDirectory)) {
                    filesystemProvider.Directory.CreateDirectory(certificatesDirectory);
                }

                if (!filesystemProvider.Directory.Exists(certificatesAuthoritiesDirectory)) {
                    filesystemProvider.Directory.CreateDirectory(certificatesAuthoritiesDirectory);
                }

                // Neither the reads nor CreateFromPem are guarded here, so an unreadable or
                // malformed current pair makes construction fail.
                string webServerCert = filesystemProvider.File.ReadAllText(nginxProvider.CurrentCertificatePath);
                string webServerKey = filesystemProvider.File.ReadAllText(nginxProvider.CurrentPrivateKeyPath);
                // Provisionally named Default RSA whatever file nginx uses;
                // InitWebServerCertificate later works out the real name and replaces this object.
                this.webServerCertificate = new NamedX509Certificate2(WebServerCertificateRsaDefaultName, X509Certificate2.CreateFromPem(webServerCert, webServerKey));
            }
            else
            {
                string devConfigPath = Path.Combine(filesystemProvider.Directory.GetCurrentDirectory(), "windows-dev-config", "nginx");
                this.webServerCertificate = new NamedX509Certificate2(WebServerCertificateRsaDefaultName, X509Certificate2.CreateFromPemFile(Path.Combine(devConfigPath, "server.crt"), Path.Combine(devConfigPath, "server.key")));
                this.certificatesDirectory = Path.Combine(devConfigPath, "user-certificates");
            }
        }

        /// <summary>
        /// Each access builds a new dictionary holding only the certificate summaries, so callers
        /// cannot change the internal map or see file paths.
        /// </summary>
        public Dictionary<string, NamedX509Certificate2> CertificateAuthorities => this.certificatAuthoritiesByName.Select(key => key).ToDictionary(key => key.Key, value => value.Value.certificate);

        public NamedX509Certificate2 WebServerCertificate => this.webServerCertificate;

        /// <summary>
        /// Includes the two default entries once initialization has run. Because a fresh copy is
        /// built on each access, every TryGetCertificate call copies the whole map.
        /// </summary>
        public Dictionary<string, NamedX509Certificate2> Certificates => this.privateKeyCertificatesByName.Select(key => key).ToDictionary(key => key.Key, value => value.Value.certificate);

        protected override string ManagerTag => "[Certificates]";
        /// <summary>
        /// Runs its body only while InitDone is false; a repeated call returns Generic without
        /// doing anything. Authorities and the web server certificate are loaded only after user
        /// certificates load successfully, and an authority failure takes priority over the web
        /// server result. The observer event fires and InitDone is set whatever the outcome.
        /// </summary>
        public override Task<OperationOutcome> InitializeManagerAsync()
        {
            OperationOutcome outcome = OperationOutcome.Generic;
            if (!this.InitDone)
            {
                outcome = InitCertificateList(isCA: false);

                if (outcome.IsSuccess())
                {
                    OperationOutcome caCertificatesOutcome = InitCertificateList(isCA: true);
                    // Runs after the user list is loaded, so its default entries overwrite any
                    // stored file that is also named Default RSA or Default EC.
                    OperationOutcome webserverOutcome = InitWebServerCertificate();

                    if (caCertificatesOutcome.IsFailure())
                    {
                        outcome = caCertificatesOutcome;
                    }
                    else
                    {
                        outcome = webserverOutcome;
                    }
                }
                FireFirstEventToInitializeObserver();
                InitDone = true;
            }

            return Task.FromResult(outcome);
        }
        /// <summary>
        /// Goes through the Certificates copy, so the default certificates can be found as well.
        /// </summary>
        public bool TryGetCertificate(string name, [NotNullWhen(true)] out NamedX509Certificate2? infos)
        {
            return this.Certificates.TryGetValue(name, out infos);
        }

        /// <summary>
        /// The returned task completes only when ProcessConsumption handles the entry and sets its
        /// result. A null privatekey stores the certificate without a key.
        /// </summary>
        public Task<OperationOutcome> AddCertificateAsync(string name, string certificateTextContent, string? privatekey = null)
        {
            return EnqueueItem(new AddCertificateEntry() { Name = name, CertificateTextContent = certificateTextContent, PrivateKey = privatekey }, DeviceEventsPriority.DeviceChange);
        }

        public Task<OperationOutcome> RemoveCertificateAsync(string name)
        {
            return EnqueueItem(new RemoveCertificateEntry() { Name = name }, DeviceEventsPriority.DeviceChange);
        }

        public Task<OperationOutcome> AddCertificateAuthorityAsync(string name, string certificate)
        {
            return EnqueueItem(new AddAuthorityEntry() { Name = name, Certificate = certificate }, DeviceEventsPriority.DeviceChange);
        }

        public Task<OperationOutcome> RemoveCertificateAuthorityAsync(string name)
        {
            return EnqueueItem(new RemoveAuthorityEntry() { Name = name }, DeviceEventsPriority.DeviceChange);
        }

        public Task<OperationOutcome> SetWebserverCertificateAsync(string name)
        {
            return EnqueueItem(new SetWebserverEntry() { Name = name }, DeviceEventsPriority.DeviceChange);
        }
        protected override object InitBaseObject() => new object();

        /// <summary>
        /// Each case runs the matching Process method and sets that outcome on the entry's
        /// completion source, which resumes the caller awaiting the public method. A null or
        /// unknown entry is only logged and gets no result. An exception from a Process method is
        /// not caught here, so SetResult is skipped for that entry.
        /// </summary>
        protected override void ProcessConsumption(ReactiveQueueEntry<ManagerEntry<OperationOutcome>>? entry)
        {
            switch (entry?.Value)
            {
                case AddCertificateEntry addCertificateRequest:
                    {
                        OperationOutcome outcome = ProcessAddCertificate(addCertificateRequest.Name, addCertificateRequest.CertificateTextContent, addCertificateRequest.PrivateKey, isCA: false);
                        addCertificateRequest.TaskCompletionSource.SetResult(outcome);
                        break;
                    }
                case RemoveCertificateEntry removeCertificateRequest:
                    {
                        OperationOutcome outcome = ProcessRemoveCertificate(removeCertificateRequest.Name);
                        removeCertificateRequest.TaskCompletionSource.SetResult(outcome);
                        break;
                    }
                case AddAuthorityEntry addAuthorityRequest:
                    {
                        // Authorities reuse the certificate path with isCA set and no key, which
                        // switches directory, dictionary, event key and the OS store step.
                        OperationOutcome outcome = ProcessAddCertificate(addAuthorityRequest.Name, addAuthorityRequest.Certificate, privatekey: null, isCA: true);
                        addAuthorityRequest.TaskCompletionSource.SetResult(outcome);
                        break;
                    }
                case RemoveAuthorityEntry removeAuthorityRequest:
                    {
                        OperationOutcome outcome = ProcessRemoveCertificateAuthority(removeAuthorityRequest.Name);
                        removeAuthorityRequest.TaskCompletionSource.SetResult(outcome);
                        break;
                    }
                case SetWebserverEntry setWebserverRequest:
                    {
                        OperationOutcome outcome =  ProcessSetWebserverCertificate(setWebserverRequest.Name);
                        setWebserverRequest.TaskCompletionSource.SetResult(outcome);
                        break;
                    }
                default:
                    Logger.LogError("{Manager} Unknown action request {QueueEntryType} - no processing done !", ManagerTag, entry?.Value?.GetType().Name ?? "null");
                    return;
            }
        }
        /// <summary>
        /// Steps run in a fixed order: capacity check, reserved-name and duplicate checks, PEM
        /// parsing, filename check, file writes, dictionary update, authority store update for CAs,
        /// then the event. An existing name is replaced rather than rejected. The capacity check
        /// comes first, so even a replacement is refused once the total reaches the limit.
        /// </summary>
        private OperationOutcome ProcessAddCertificate(string name, string certificate, string? privatekey, bool isCA)
        {
            string certificateType = isCA ? "certificate authority" : "private key certificate";

            // Ensure we can store another certificate on the device
            if (certificatAuthoritiesByName.Count + privateKeyCertificatesByName.Count >= MaxCertificateCount)
            {
                Logger.LogError($"{ManagerTag} Reached maximum number of allowed certificates on the device.");
                return OperationOutcome.MaximumNumberReached;
            }

            if (!isCA)
            {
                if (name == WebServerCertificateRsaDefaultName || name == WebServerCertificateEcDefaultName)
                {
                    Logger.LogError($"{ManagerTag} Certificate name is reserved.");
                    return OperationOutcome.ProtectedEntry;
                }

                if (privateKeyCertificatesByName.ContainsKey(name))
                {
                    Logger.LogInformation($"{ManagerTag} Certificate {{CertificateName}} already exists. Replacing existing certificate with the one provided.", name);
                }
            }
            else
            {
                if (certificatAuthoritiesByName.ContainsKey(name))
                {
                    Logger.LogInformation($"{ManagerTag} Certificate Authority {{CertificateName}} already exists. Replacing existing certificate authority with the one provided.", name);
                }
            }

            // STEP 1: generate certificate from passed in content and parse it for meta data
            X509Certificate2? cert;
            NamedX509Certificate2 namedCert;
            try
            {
                // Parsing with a key pairs the key with the certificate. Malformed PEM or a key
                // that does not match throws CryptographicException, which is caught below.
                cert = privatekey == null ? X509Certificate2.CreateFromPem(certificate) : X509Certificate2.CreateFromPem(certificate, privatekey);
                namedCert = new NamedX509Certificate2(name, cert);
            }
            catch (CryptographicException e)
            {
                Logger.LogError(e, $"{ManagerTag} Error while parsing certificate. N.B. Certificates must use the the RFC 7468 PEM-encoded format.");
                return OperationOutcome.CertificateInvalid;
            }

            // STEP 2: save certificate to file system
            if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                Logger.LogError($"{ManagerTag} Invalid filename for {{certificateType}}.", certificateType);
                return OperationOutcome.CertificateInvalid;
            }

            // If not CA store in the general user certificates
            string directory = isCA ? certificatesAuthoritiesDirectory : certificatesDirectory;
            // For a name of web this gives web.crt in the chosen directory, the same path
            // InitCertificateList rebuilds at startup.
            string certificatePath = Path.Combine(directory , name + ".crt");
            string? keyPath = null;

            try
            {
                filesystemProvider.File.WriteAllText(certificatePath, certificate);

                if (privatekey != null)
                {
                    // Keys are written next to user certificates with the same base name, because
                    // InitCertificateList looks there for a matching .key when it pairs files at
                    // startup.
                    keyPath = Path.Combine(certificatesDirectory, name + ".key");
                    filesystemProvider.File.WriteAllText(keyPath, privatekey);
                }
                else if (!isCA && filesystemProvider.File.Exists(Path.Combine(certificatesDirectory, name + ".key")))
                {
                    // A certificate supplied without a key must not be paired with a key left by
                    // an earlier certificate of the same name.
                    filesystemProvider.File.Delete(Path.Combine(certificatesDirectory, name + ".key"));
                }
            }
            catch (CryptographicException e)
            {
                Logger.LogError(e, $"{ManagerTag} Error while writing {{certificateType}} content.", certificateType);
                return OperationOutcome.CertificateInvalid;
            }

            // STEP 3: update internal struct
            if (!isCA)
            {
                // Indexer assignment adds a new entry or replaces one with the same name. keyPath
                // stays null when no key was supplied.
                privateKeyCertificatesByName[name] = (namedCert, certificatePath, keyPath);
            }
            else
            {
                // The dictionary and file are updated before the OS store call, so when that call
                // fails the authority remains cached and on disk while DeviceProcedureError is
                // returned.
                certificatAuthoritiesByName[name] = (certificate: namedCert, certificatePath);

                // STEP 4: update local certificate store
                if (caProvider.AddCertificateAuthority(certificatePath) != LinuxError.LinuxOk)
                {
                    Logger.LogError($"{ManagerTag} Encountered an error when trying to add certificate to the certificate authorities.");
                    return OperationOutcome.DeviceProcedureError;
                }
            }

            // STEP 5: signalR event
            SignalInternalDataChanged(this, DataOperation.Add, (object)namedCert, null, isCA ? CertificateAuthoritySignalRKey : LocalStorageSignalRKey);

            // Reached only after the data-changed event has carried the new summary under the key
            // for its collection.
            Logger.LogInformation($"{ManagerTag} Added {{certificateType}} {{CertificateName}} to local storage.", certificateType, name);
            return OperationOutcome.Success;
        }

        /// <summary>
        /// Refuses the defaults, names that are not cached, certificates whose .crt file is gone,
        /// and the certificate nginx currently serves. Otherwise it deletes the .crt file, deletes
        /// the .key file if one was recorded, drops the entry and raises a Remove event.
        /// </summary>
        private OperationOutcome ProcessRemoveCertificate(string name)
        {
            if (name == WebServerCertificateRsaDefaultName || name == WebServerCertificateEcDefaultName)
            {
                Logger.LogError($"{ManagerTag} Default certificates cannot be removed from the device.");
                return OperationOutcome.ProtectedEntry;
            }

            // STEP 1: Load current certificates to ensure we can find the certificate
            if (!privateKeyCertificatesByName.TryGetValue(name, out (NamedX509Certificate2 certificate, string certificatePath, string? keyPath) tuple))
            {
                Logger.LogError($"{ManagerTag} Certificate {{CertificateName}} not found in cache.", name);
                return OperationOutcome.FileNotFound;
            }
            // A cached entry whose file has disappeared is left in the dictionary, and
            // FileNotFound is returned.
            if (!filesystemProvider.File.Exists(tuple.certificatePath))
            {
                Logger.LogError($"{ManagerTag} Certificate {{CertificateName}} does not exist.", name);
                return OperationOutcome.FileNotFound;
            }

            // STEP 2: Check that certificate is not in use
            if (nginxProvider.CurrentCertificatePath == tuple.certificatePath)
            {
                // Matching is an exact comparison between the cached path and nginx's current
                // certificate path.
                Logger.LogError($"{ManagerTag} Certificate {{CertificateName}} cannot be removed as it is configured as the web server certificate.", name);
                return OperationOutcome.ProtectedEntry;
            }

            // STEP 3: remove certificate from FS
            filesystemProvider.File.Delete(tuple.certificatePath);
            // Certificates stored without a key have no key file to delete.
            if (tuple.keyPath != null)
            {
                filesystemProvider.File.Delete(tuple.keyPath);
            }

            //STEP 4: update internal structs and SignalR
            privateKeyCertificatesByName.Remove(name);

            // The removed summary travels as the old value, with no new value.
            SignalInternalDataChanged(this, DataOperation.Remove, null, (object)tuple.certificate, LocalStorageSignalRKey);

            Logger.LogInformation($"{ManagerTag} Removed certificate {{CertificateName}} from local storage.", name);
            return OperationOutcome.Success;
        }

        /// <summary>
        /// Finds the OS store entry whose path ends with the authority's file name. For
        /// /rw/certificates/authorities/corp.crt that is corp.crt; if no entry matches, an empty
        /// path is passed to the provider. The local file and cache entry are removed only after
        /// the provider reports LinuxOk.
        /// </summary>
        private OperationOutcome ProcessRemoveCertificateAuthority(string name)
        {
            //STEP 1: find existing file
            if (!certificatAuthoritiesByName.TryGetValue(name, out (NamedX509Certificate2 certificate, string certificatePath) infos))
            {
                Logger.LogWarning($"{ManagerTag} Certificate {{CertificateName}} not found.", name);
                return OperationOutcome.FileNotFound;
            }
            if (!filesystemProvider.File.Exists(infos.certificatePath))
            {
                Logger.LogError($"{ManagerTag} Certificate {{CertificateName}} does not exist.", name);
                return OperationOutcome.FileNotFound;
            }
            string fileName = Path.GetFileName(infos.certificatePath);
            string caPath = caProvider.CertificateAuthorityPaths.FirstOrDefault(x => x.EndsWith(fileName)) ?? string.Empty;

            // STEP 2:  Remove certificate authority from OS
            if (caProvider.RemoveCertificateAuthority(caPath) != LinuxError.LinuxOk)
            {
                Logger.LogError($"{ManagerTag} Encountered an error when trying to remove certificate from the certificate authorities.");
                return OperationOutcome.DeviceProcedureError;
            }

            //STEP 3: delete certificate on drive
            filesystemProvider.File.Delete(infos.certificatePath);

            //STEP 4: update internal structs and SignalR
            certificatAuthoritiesByName.Remove(name);

            SignalInternalDataChanged(this, DataOperation.Remove, null, infos.certificate, CertificateAuthoritySignalRKey);

            return OperationOutcome.Success;
        }

        
        /// <summary>
        /// Needs a cached certificate that is not already in use and has a key path.
        /// webServerCertificate and the event change only after nginx accepts the new pair.
        /// Reselecting the current certificate returns Generic rather than Success.
        /// </summary>
        private OperationOutcome ProcessSetWebserverCertificate(string name)
        {
            // Case 1: certificate not found
            if (!privateKeyCertificatesByName.TryGetValue(name, out (NamedX509Certificate2 certificate, string certificatePath, string? keyPath) infos))
            {
                Logger.LogError($"{ManagerTag} Unable to retrieve certificate with name {{CertificateName}}.", name);
                return OperationOutcome.FileNotFound;
            }

            // Case 2: certificate is already the one in use --> no update needed
            if (infos.certificatePath == nginxProvider.CurrentCertificatePath)
            {
                Logger.LogWarning($"{ManagerTag} Certificate {{CertificateName}} is already set as web server certificate.", name);
                return OperationOutcome.Generic;
            }

            // Step 3: ensure we have a private key
            if (infos.keyPath == null)
            {
                Logger.LogError($"{ManagerTag} Certificate {{CertificateName}} does not have a private key.", name);
                return OperationOutcome.ProtectedEntry; // Not really a protected entry but this ressembled the best of the operation outcome.
            }

            // Step 4: update certificate on OS.
            if (!nginxProvider.SetWebServerCertificate(infos.certificatePath, infos.keyPath))
            {
                Logger.LogError($"{ManagerTag} Encountered an error when trying to set the web server certificate.");
                return OperationOutcome.DeviceProcedureError;
            }
            // Kept after the provider call so that a refused change leaves the reported web server
            // certificate as it was.
            webServerCertificate = infos.certificate;

            //STEP 4: update internal structs and SignalR
            SignalInternalDataChanged(this, DataOperation.Add, infos.certificate, null, WebServerSignalRKey);

            Logger.LogInformation($"{ManagerTag} Set certificate {{CertificateName}} as web server certificate.", name);
            return OperationOutcome.Success;
        }

        /// <summary>
        /// Initialize the certificate authority or private key certificates from the file system.
        /// </summary>
        /// <param name="isCA">If true, initializes certificate authorities. If false, initializes private key or public certificates.</param>
        /// <returns>An OperationOutcome indicating the success or failure of the initialization process.</returns>
        private OperationOutcome InitCertificateList(bool isCA)
        {
            // Determine certificate directory based on the flag
            string directory = isCA ? certificatesAuthoritiesDirectory : certificatesDirectory;

            // Define the file extension to identify certificates and keys
            string suffix = ".crt";

            // List certificates in the directory with the specified suffix
            IEnumerable<string> certificates = filesystemProvider.Directory.EnumerateFiles(directory)
                                                                            .Where(x => x.EndsWith(suffix))
                                                                            .Select(f =>
                                                                            {
                                                                                // For /rw/certificates/web.crt the file name is
                                                                                // web.crt, and dropping the 4-character suffix
                                                                                // leaves the name web.
                                                                                string file = Path.GetFileName(f);
                                                                                int offset = suffix.Length;
                                                                                return file[..^offset];
                                                                            });

            // Iterate through found certificates
            foreach (string certficateName in certificates)
            {
                // Reading and parsing in this loop are not guarded, so one unreadable or malformed
                // file throws and stops initialization.
                X509Certificate2 cert;

                // Build the full certificate file path
                string certificatePath = Path.Combine(directory, certficateName+suffix);
                string certificate = filesystemProvider.File.ReadAllText(certificatePath);

                // Determine how to create the X509Certificate2 based on isCA
                if (isCA) // Public CA Certificate
                {
                    cert = X509Certificate2.CreateFromPem(certificate);
                    // Authorities are parsed as public certificates only; no key file is looked
                    // for.
                    certificatAuthoritiesByName[certficateName] = (certificate: new NamedX509Certificate2(certficateName, cert), certificatePath: certificatePath);
                }
                else // Private Key Certificate
                {
                    string? keyPath = null;

                    // Check for a corresponding private key file
                    if (filesystemProvider.File.Exists(Path.Combine(certificatesDirectory, certficateName + ".key")))
                    {
                        // A key file with the same base name is paired with the certificate. A key
                        // that does not match the certificate throws during CreateFromPem.
                        keyPath = Path.Combine(certificatesDirectory, certficateName + ".key");
                        string privateKey = filesystemProvider.File.ReadAllText(keyPath);
                        cert = X509Certificate2.CreateFromPem(certificate, privateKey);
                    }
                    else // If no private key, create the certificate without it
                    {
                        // Stored with a null keyPath, so ProcessSetWebserverCertificate will not
                        // accept it as the web server certificate.
                        cert = X509Certificate2.CreateFromPem(certificate);
                    }

                    // Indexer assignment lets a later file replace an earlier entry with the same
                    // name.
                    privateKeyCertificatesByName[certficateName] = (certificate: new NamedX509Certificate2(certficateName, cert), certificatePath: certificatePath, keyPath: keyPath);

                }
            }
            // Reached only when every file has loaded; failures surface as exceptions rather than
            // as an outcome.
            return OperationOutcome.Success;
        }
        
        /// <summary>
        /// Initializes the web server certificate and private key and default certificates if not already set. 
        /// </summary>
        /// <returns>An OperationOutcome indicating the success or failure of the initialization process.</returns>
        private OperationOutcome InitWebServerCertificate()
        {
            // Default paths map to the reserved names. Any other current path takes its file base
            // name, so a current web.crt is named web, the same key InitCertificateList gives that
            // file.
            string webServerCertificateName = nginxProvider.CurrentCertificatePath == nginxProvider.DefaultRsaCertificatePath ? WebServerCertificateRsaDefaultName 
                                            : (nginxProvider.CurrentCertificatePath == nginxProvider.DefaultEcCertificatePath ? WebServerCertificateEcDefaultName : Path.GetFileNameWithoutExtension(nginxProvider.CurrentCertificatePath));

            string cert = filesystemProvider.File.ReadAllText(nginxProvider.CurrentCertificatePath);
            string key = filesystemProvider.File.ReadAllText(nginxProvider.CurrentPrivateKeyPath);
            // Replaces the provisional summary from the constructor, which was always named
            // Default RSA.
            webServerCertificate = new NamedX509Certificate2(webServerCertificateName, X509Certificate2.CreateFromPem(cert, key));
            
            string rsaCert = filesystemProvider.File.ReadAllText(nginxProvider.DefaultRsaCertificatePath);
            string rsaKey = filesystemProvider.File.ReadAllText(nginxProvider.DefaultRsaKeyPath);

            string ecCert = filesystemProvider.File.ReadAllText(nginxProvider.DefaultEcCertificatePath);
            string ecKey = filesystemProvider.File.ReadAllText(nginxProvider.DefaultEcKeyPath);

            // Both default pairs must exist and parse; otherwise this throws and initialization
            // stops.
            NamedX509Certificate2 rsaCertificate = new NamedX509Certificate2(WebServerCertificateRsaDefaultName, X509Certificate2.CreateFromPem(rsaCert, rsaKey));
            NamedX509Certificate2 ecCertificate = new NamedX509Certificate2(WebServerCertificateEcDefaultName, X509Certificate2.CreateFromPem(ecCert, ecKey));

            // Registering the defaults with their real paths lets them be selected again as the
            // web server certificate, while the reserved names keep them from being added over or
            // removed.
            privateKeyCertificatesByName[WebServerCertificateRsaDefaultName] = (certificate: rsaCertificate, certificatePath: nginxProvider.DefaultRsaCertificatePath, keyPath: nginxProvider.DefaultRsaKeyPath);
            privateKeyCertificatesByName[WebServerCertificateEcDefaultName] = (certificate: ecCertificate, certificatePath: nginxProvider.DefaultEcCertificatePath, keyPath: nginxProvider.DefaultEcKeyPath);

            return OperationOutcome.Success;
        }


        /// <summary>
        /// Request for ProcessAddCertificate; the completion source used for the reply comes from
        /// ManagerEntry.
        /// </summary>
        private class AddCertificateEntry : ManagerEntry<OperationOutcome>
        {
            public required string Name { get; init; }
            public required string CertificateTextContent { get; init; }
            /// <summary>
            /// Holds null when AddCertificateAsync is called without a key, and
            /// ProcessAddCertificate treats that as a certificate stored without a key.
            /// </summary>
            public required string PrivateKey { get; init; }
        }

        private class RemoveCertificateEntry : ManagerEntry<OperationOutcome>
        {
            public required string Name { get; init; }
        }
        /// <summary>
        /// Request for an authority; it carries no key because authorities are stored as public
        /// certificates only.
        /// </summary>
        private class AddAuthorityEntry : ManagerEntry<OperationOutcome>
        {
            public required string Name { get; init; }
            public required string Certificate { get; init; }
        }

        private class RemoveAuthorityEntry : ManagerEntry<OperationOutcome>
        {
            public required string Name { get; init; }
        }
        private class SetWebserverEntry : ManagerEntry<OperationOutcome>
        {
            public required string Name { get; init; }
        }
    }
}
