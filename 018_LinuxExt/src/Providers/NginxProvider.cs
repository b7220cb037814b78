/*
 * Manages an nginx web server's TLS certificate and listen addresses by rewriting its small
 * include files and then reloading the service through systemctl. The constructor finds default
 * certificate and key files, then reads the certificate include file to learn which certificate
 * and key are active and hashes their contents. SetWebServerCertificate compares new paths and
 * content hashes against that recorded state and, on change, rewrites the include file behind a
 * backup, validates it with nginx -t, and restores the backup on failure. SetListeningAddresses
 * regenerates both listen files from an address list and reloads nginx only when their text
 * changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using Microsoft.Extensions.Logging;
using System.Diagnostics.CodeAnalysis;
using LinuxExt.FileOperation;
using LinuxExt.Interfaces;

namespace LinuxExt.Providers;

public class NginxProvider : INginxProvider
{
    /// <summary>
    /// Directory scanned by GetDefaultClientCertificates for the default certificate and key files.
    /// </summary>
    const string SolvitraCertificatesPath = "/run/certs";
    const string NginxSslCertificateLineIdentifier = "ssl_certificate";
    const string NginxSslCertificateKeyLineIdentifier = "ssl_certificate_key";

    /// <summary>
    /// Include file holding the ssl_certificate and ssl_certificate_key directives;
    /// SetWebServerCertificate keeps a temporary backup of it next to it, with the suffix .old.
    /// </summary>
    const string NginxCertConfPath = "/rw/config/nginx/cert.conf";
    /// <summary>
    /// Both listen files are fully regenerated by SetListeningAddresses, so any hand edits to them
    /// are replaced.
    /// </summary>
    const string NginxListenHttpConfPath = "/var/volatile/nginx/listen-80.conf";
    const string NginxListenHttpsConfPath = "/var/volatile/nginx/listen-443.conf";
    private readonly ILogger logger;
    private readonly ILinuxProcessControlProvider processProvider;

    /// <summary>
    /// The active certificate and key paths and content hashes, filled from the config file at
    /// construction and replaced only after a successful certificate update;
    /// SetWebServerCertificate compares against them to skip no-op changes.
    /// </summary>
    string currentCertificatePath;
    int  currentCertificateHash;
    string currentKeyPath;
    int  currentKeyHash;

    List<string> latestExclusiveAddresses = new();
    public string DefaultRsaCertificatePath { get; }
    public string DefaultRsaKeyPath { get; }
    public string DefaultEcCertificatePath { get; }
    public string DefaultEcKeyPath { get; }
    public string CurrentCertificatePath => currentCertificatePath;
    public string CurrentPrivateKeyPath => currentKeyPath;
    /// <summary>
    /// Returns a copy so callers cannot change the stored list.
    /// </summary>
    public List<string> LatestExclusiveAddresses => new( latestExclusiveAddresses );

    private readonly IFileSystemOperationProvider fileSystemOperationProvider;

    public NginxProvider(ILoggerFactory loggerFactory, ILinuxProcessControlProvider processProvider, IFileSystemOperationProvider fileSystemOperationProvider)
    {
        // The Linux check picks real certificate files; on other platforms the paths point into a
        // development folder under the working directory, where the EC defaults reuse the same
        // server.crt and server.key as the RSA ones.
        logger = loggerFactory.CreateLogger<NginxProvider>();
        this.processProvider = processProvider;
        this.fileSystemOperationProvider = fileSystemOperationProvider;
        var defaultCertificate = GetDefaultClientCertificates();
        DefaultRsaCertificatePath = this.fileSystemOperationProvider.OperatingSystem.IsOsPlatformLinux() ? defaultCertificate.rsaCertificate : Path.Combine(this.fileSystemOperationProvider.Directory.GetCurrentDirectory(), "windows-dev-config", "nginx", "server.crt");
        DefaultRsaKeyPath = this.fileSystemOperationProvider.OperatingSystem.IsOsPlatformLinux() ? defaultCertificate.rsaKey : Path.Combine(this.fileSystemOperationProvider.Directory.GetCurrentDirectory(), "windows-dev-config", "nginx", "server.key");
        DefaultEcCertificatePath = this.fileSystemOperationProvider.OperatingSystem.IsOsPlatformLinux() ? defaultCertificate.ecCertificate : Path.Combine(this.fileSystemOperationProvider.Directory.GetCurrentDirectory(), "windows-dev-config", "nginx", "server.crt");
        DefaultEcKeyPath = this.fileSystemOperationProvider.OperatingSystem.IsOsPlatformLinux() ? defaultCertificate.ecKey : Path.Combine(this.fileSystemOperationProvider.Directory.GetCurrentDirectory(), "windows-dev-config", "nginx", "server.key");

        // RSA defaults stand in as the current paths; if InitializeCurrentCertificate cannot read
        // the config file they stay in place with both hashes left at 0.
        currentCertificatePath = DefaultRsaCertificatePath;
        currentKeyPath = DefaultRsaKeyPath;
        InitializeCurrentCertificate();
    }

    public bool IsServiceRunning
    {
        get
        {
            // Waits for systemctl status to finish and treats the service as running only when its
            // captured output contains the exact text "Active: active (running)".
            processProvider.Execute("systemctl", "status nginx", ProcessStartType.Wait, out string outputMsg, true, out _);
            return outputMsg.Contains("Active: active (running)");
        }
    }

    public bool SetListeningAddresses(List<string> addrList)
    {
        // On non-Linux platforms both listen files must already exist; on Linux they are created
        // by the writes below if missing.
        if (!fileSystemOperationProvider.OperatingSystem.IsOsPlatformLinux())
        {
            if (!fileSystemOperationProvider.File.Exists(NginxListenHttpConfPath) || !fileSystemOperationProvider.File.Exists(NginxListenHttpsConfPath))
            {
                logger.LogError("Could not find listen config files {HttpConfigFile} {httpsConfigFile}", NginxListenHttpConfPath, NginxListenHttpsConfPath);
                return false;
            }
        }


        string listenHttpConfig = string.Empty;
        string listenHttpsConfig = string.Empty;

        foreach ( string addr in addrList )
        {
            string squareAddr = addr.Contains( ':' ) ? "[" + addr + "]" : addr;
            string switchAddr = addr.Contains( ':' ) ? "on" : "off";

            listenHttpConfig += $"listen {squareAddr}:80 ipv6only={switchAddr};\n";
            listenHttpsConfig += $"listen {squareAddr}:443 ssl ipv6only={switchAddr};\n";
        }
        bool hasChanged = false;
        try
        {
            // A missing file reads as empty, so an empty address list with no files on disk counts
            // as unchanged and triggers no reload.
            string oldHttpConf = fileSystemOperationProvider.File.Exists(NginxListenHttpConfPath) ? fileSystemOperationProvider.File.ReadAllText(NginxListenHttpConfPath) : string.Empty;
            string oldHttpsConf = fileSystemOperationProvider.File.Exists(NginxListenHttpsConfPath) ? fileSystemOperationProvider.File.ReadAllText(NginxListenHttpsConfPath) : string.Empty;

            // Both files are rewritten together when either differs, keeping the HTTP and HTTPS
            // listen sets in step.
            if (oldHttpConf != listenHttpConfig || oldHttpsConf != listenHttpsConfig )
            {
                fileSystemOperationProvider.File.WriteAllText(NginxListenHttpConfPath, listenHttpConfig);
                fileSystemOperationProvider.File.WriteAllText(NginxListenHttpsConfPath, listenHttpsConfig);
                hasChanged = true;
            }

            // Recorded even when nothing changed; the caller's list object itself is stored, not a
            // copy.
            latestExclusiveAddresses = addrList;
        }
        catch (Exception e) when (e is FileNotFoundException || e is IOException || e is SecurityException)
        {
            logger.LogError(e, "Could not update nginx listen config files {Path} and {Path2}", NginxListenHttpConfPath, NginxListenHttpsConfPath);
            return false;
        }

        // Reload happens outside the try block, so a reload failure is only logged and the method
        // still returns true.
        if (hasChanged)
        {
            ReloadNginx();
        }

        return true;
    }

    /// <summary>
    /// Set custom certificate to use for the web server interactions.
    /// </summary>
    /// <param name="certPath">The certificate path.</param>
    /// <param name="keyPath">The private key path.</param>
    /// <returns>True if updated certificate was set, false otherwise.</returns>
    public bool SetWebServerCertificate(string certPath, string keyPath)
    {
        bool success = true;
        if (!fileSystemOperationProvider.File.Exists(certPath))
        {
            logger.LogError("Certificate file not found at {Path}", certPath);
            return false;
        }
        if (!fileSystemOperationProvider.File.Exists(keyPath))
        {
            logger.LogError("Certificate private key file not found at {Path}", keyPath);
            return false;
        }

        // Content hashes come from string.GetHashCode, which .NET randomizes per process, so they
        // are only comparable with hashes taken in the same run, as the stored fields are.
        int newCertHash = fileSystemOperationProvider.File.ReadAllText(certPath).GetHashCode();
        int newKeyHash = fileSystemOperationProvider.File.ReadAllText(keyPath).GetHashCode();
        // Same paths and same file contents mean nginx already serves this pair, so the method
        // succeeds without touching the config or reloading.
        if (certPath == currentCertificatePath && newCertHash == currentCertificateHash && keyPath == currentKeyPath && newKeyHash == currentKeyHash)
        {
            logger.LogInformation("Current and new certificate and private key are the same. Nothing to change.");
            return true;
        }
        // Backup taken before editing so a failed rewrite or failed validation can be rolled back;
        // an existing backup is overwritten.
        fileSystemOperationProvider.File.Copy(NginxCertConfPath, "/rw/config/nginx/cert.conf.old", true);
        // Stays -1 when the file was not updated, so the rollback check below fires in that case
        // too.
        int exitCode = -1;
        bool isUpdated = SetCertificateInConfigFile(NginxCertConfPath, certPath, keyPath);
        if (isUpdated)
        {
            // nginx -t validates the whole configuration, including the rewritten include file,
            // without applying it; stderr carries the reason on failure.
            exitCode = processProvider.Execute("nginx", "-t", ProcessStartType.Wait, out _, true, out string stdErrMsg);
            if (exitCode != 0)
            {
                logger.LogError("Error occurred while applying the nginx config file: {Error}", stdErrMsg);
            }
        }
        else
        {
            logger.LogError("Error occurred while updating the nginx config file.");
        }

        if (!isUpdated || exitCode != 0)
        {
            fileSystemOperationProvider.File.Copy("/rw/config/nginx/cert.conf.old", NginxCertConfPath, true);
            success = false;
        }
        else
        {
            logger.LogInformation("Successfully updated the nginx config file.");
        }

        // The backup is removed on both success and rollback paths.
        fileSystemOperationProvider.File.Delete("/rw/config/nginx/cert.conf.old");

        // Recorded state and the reload change only on success, so after a rollback the earlier
        // certificate remains current.
        if (success)
        {
            currentCertificatePath = certPath;
            currentCertificateHash = newCertHash;
            currentKeyPath = keyPath;
            currentKeyHash = newKeyHash;
            ReloadNginx();
        }

        return success;
    }

    private void InitializeCurrentCertificate()
    {
        // NotNullWhen(true) on the out values makes the .Value reads safe inside this branch.
        if (GetCertificateInfoInConfigFile(NginxCertConfPath, out string? certPath, out int? certHash, out string? keyPath, out int? keyHash))
        {
            currentCertificatePath = certPath;
            currentCertificateHash = certHash.Value;
            currentKeyPath = keyPath;
            currentKeyHash = keyHash.Value;
        }
        else
        {
            logger.LogError("Could not initialize the current certificate path.");
        }
    }

    /// <summary>
    /// Update the certificate and key path in the nginx config file.
    /// </summary>
    /// <param name="configFilePath">The config file path.</param>
    /// <param name="certPath">The new certificate path.</param>
    /// <param name="keyPath">The new private key path.</param>
    /// <returns>True if updated, false otherwise.</returns>
    private bool SetCertificateInConfigFile(string configFilePath, string certPath, string keyPath)
    {
        if (!fileSystemOperationProvider.File.Exists(configFilePath))
        {
            logger.LogError("Nginx config file not found at {Path}", configFilePath);
            return false;
        }

        try
        {
            string certificateIdentifier = NginxSslCertificateLineIdentifier;
            string privateKeyIdentifier = NginxSslCertificateKeyLineIdentifier;
            // Accumulates the rewritten file; empty lines are dropped and every kept line is
            // trimmed, so the file's blank lines and indentation are lost.
            var sb = string.Empty;
            bool hasCertificate = false;
            bool hasPrivateKey = false;

            string[] lines = fileSystemOperationProvider.File.ReadAllLines(configFilePath);
            foreach(string line1 in lines)
            {
                string line = line1;
                if (!string.IsNullOrEmpty(line))
                {
                    // The key identifier is tested first because "ssl_certificate_key" also
                    // contains "ssl_certificate"; reversed, the key line would be rewritten as a
                    // certificate line.
                    if (line.Contains(privateKeyIdentifier))
                    {
                        // The whole line is replaced, so any other text on a matching line, such
                        // as a trailing comment, is discarded.
                        line = $"{privateKeyIdentifier} \"{keyPath}\";";
                        hasPrivateKey = true;
                    }
                    else if (line.Contains(certificateIdentifier))
                    {
                        line = $"{certificateIdentifier} \"{certPath}\";";
                        hasCertificate = true;
                    }
                    sb += line.Trim() + Environment.NewLine;
                }
            }

            // The file is written only when both directives were found, otherwise it is left
            // untouched.
            if (!hasCertificate)
            {
                logger.LogWarning("Unable to find {CertificateLine} attribute in nginx config file {Filename}", certificateIdentifier, configFilePath);
                return false;
            }

            if (!hasPrivateKey)
            {
                logger.LogWarning("Unable to find {PrivateKeyLine} attribute in nginx config file {Filename}", privateKeyIdentifier, configFilePath);
                return false;
            }
            fileSystemOperationProvider.File.WriteAllText(configFilePath, sb);

            // Reaching here means at least two lines were kept, so the text is not empty and the
            // result is true.
            return !string.IsNullOrEmpty(sb);
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Unknown exception.");
            return false;
        }
    }

    /// <summary>
    /// Get certificate and key path defined in the nginx config file.
    /// </summary>
    /// <param name="configFilePath">The config file path.</param>
    /// <param name="certPath">[out] The configured certificate path.</param>
    /// <param name="certHash">[out] The configured certificate hash.</param>
    /// <param name="keyPath">[out] The configured private key path.</param>
    /// <param name="keyHash">[out] The configured private key hash.</param>
    /// <returns>True if certificate infos were found.</returns>
    private bool GetCertificateInfoInConfigFile(string configFilePath, [NotNullWhen(true)] out string? certPath, [NotNullWhen(true)] out int? certHash, [NotNullWhen(true)] out string? keyPath, [NotNullWhen(true)] out int? keyHash)
    {
        // Outs are set to null first so every false return leaves them null.
        certPath = null;
        certHash = null;
        keyPath = null;
        keyHash = null;

        if (fileSystemOperationProvider.File.Exists(configFilePath))
        {
            try
            {
                string[] confLines = fileSystemOperationProvider.File.ReadAllLines(configFilePath);
                return GetCertificateInfoInConfigLines(confLines, out certPath, out certHash, out keyPath, out keyHash);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Unknown exception.");
            }
        }
        else
        {
            logger.LogError("Config file not found at {Path}", configFilePath);
        }

        return false;
    }

    /// <summary>
    /// Get certificate and key path defined in the nginx config lines.
    /// </summary>
    /// <param name="configLines">The config file lines.</param>
    /// <param name="certPath">[out] The configured certificate path.</param>
    /// <param name="certHash">[out] The configured certificate hash.</param>
    /// <param name="keyPath">[out] The configured private key path.</param>
    /// <param name="keyHash">[out] The configured private key hash.</param>
    /// <returns>True if certificate infos were found.</returns>
    private bool GetCertificateInfoInConfigLines(string[] configLines, [NotNullWhen(true)] out string? certPath, [NotNullWhen(true)] out int? certHash, [NotNullWhen(true)] out string? keyPath, [NotNullWhen(true)] out int? keyHash)
    {
        certPath = null;
        certHash = null;
        keyPath = null;
        keyHash = null;

        try
        {
            string certificateIdentifier = NginxSslCertificateLineIdentifier;
            string privateKeyIdentifier = NginxSslCertificateKeyLineIdentifier;
            bool hasCertificatePath = false;
            bool hasPrivateKeyPath = false;

            foreach (string line in configLines)
            {
                if (!string.IsNullOrEmpty(line))
                {
                    // Same ordering as in SetCertificateInConfigFile, so key lines are not read as
                    // certificate lines.
                    if (line.Contains(privateKeyIdentifier))
                    {
                        // The path is taken by deleting the identifier, semicolons and quotes and
                        // trimming; e.g. ssl_certificate_key "/run/certs/a.key"; gives
                        // /run/certs/a.key. If several lines match, the last one wins.
                        string privateKey = line.Replace(privateKeyIdentifier, string.Empty).Replace(";", string.Empty).Replace("\"", string.Empty).Trim();
                        keyPath = privateKey;
                        if (fileSystemOperationProvider.File.Exists(privateKey))
                        {
                            keyHash = fileSystemOperationProvider.File.ReadAllText(privateKey).GetHashCode();
                        }
                        else
                        {
                            // A missing file still counts as found, with hash 0, so the method can
                            // return true with a path that does not exist.
                            keyHash = 0;
                            logger.LogError("Private key file not found at {Path}", privateKey);
                        }

                        hasPrivateKeyPath = true;
                    }
                    else if (line.Contains(certificateIdentifier))
                    {
                        string certificate = line.Replace(certificateIdentifier, string.Empty).Replace(";", string.Empty).Replace("\"", string.Empty).Trim();
                        certPath = certificate;
                        if (fileSystemOperationProvider.File.Exists(certificate))
                        {
                            certHash = fileSystemOperationProvider.File.ReadAllText(certificate).GetHashCode();
                        }
                        else
                        {
                            certHash = 0;
                            logger.LogError("Certificate file not found at {Path}", certificate);
                        }

                        hasCertificatePath = true;
                    }
                }
            }

            if (!hasCertificatePath)
            {
                logger.LogError("Unable to find attribute {Attribute} in config settings.", certificateIdentifier);
            }

            if (!hasPrivateKeyPath)
            {
                logger.LogError("Unable to find attribute {Attribute} in config settings.", privateKeyIdentifier);
            }

            // Both directives are required; a single missing one makes the whole lookup fail even
            // though the found path is set in its out value.
            return hasCertificatePath && hasPrivateKeyPath;
        }
        catch (Exception exception)
        {
            logger.LogError(exception, "Unknown exception.");
        }

        return false;
    }

    private void ReloadNginx()
    {
        // reload-or-restart reloads a running nginx or starts it otherwise; a nonzero exit code is
        // only logged and not returned.
        int exitCode = this.processProvider.Execute("systemctl", "reload-or-restart nginx", ProcessStartType.Wait, out _, true, out string stdErrMsg);
        if (exitCode != 0)
        {
            logger.LogError("Error occurred while reloading nginx: {Error}", stdErrMsg);
        }
    }

    private (string rsaCertificate, string rsaKey, string ecCertificate, string ecKey) GetDefaultClientCertificates()
    {
        string defRsaCertPath = string.Empty;
        string defRsaKeyPath = string.Empty;
        string defEcCertPath = string.Empty;
        string defEcKeyPath = string.Empty;

        // Windows yields four empty strings without touching the file system.
        if (fileSystemOperationProvider.OperatingSystem.IsOsPlatformWindows())
        {
            return (defRsaCertPath, defRsaKeyPath, defEcCertPath, defEcKeyPath);
        }

        var certificateEntries = fileSystemOperationProvider.Directory.EnumerateFiles(SolvitraCertificatesPath);
        foreach (string path in certificateEntries)
        {
            // Only files whose full path starts with the fixed name prefix inside the certificate
            // directory are considered.
            if (path.StartsWith(Path.Combine(SolvitraCertificatesPath, "MatroxDeviceServer")))
            {
                // ".ec.pem" and ".ec.key" are tested before ".pem" and ".key" because EC file
                // names also end with those shorter suffixes; e.g. "x.ec.pem" would otherwise be
                // taken as the RSA certificate. With several matches, the last one enumerated
                // wins, and any kind not found stays an empty string.
                if (path.EndsWith(".ec.pem"))
                {
                    defEcCertPath = path;
                }
                else if (path.EndsWith(".ec.key"))
                {
                    defEcKeyPath = path;
                }
                else if (path.EndsWith(".pem"))
                {
                    defRsaCertPath = path;
                }
                else if (path.EndsWith(".key"))
                {
                    defRsaKeyPath = path;
                }
            }
        }

        return (defRsaCertPath, defRsaKeyPath, defEcCertPath, defEcKeyPath);
    }
}
