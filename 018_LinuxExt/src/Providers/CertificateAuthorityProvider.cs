/*
 * Keeps extra certificate authorities as files in a directory on the writable partition and
 * rebuilds the trusted bundle after each change. Adding copies a file in, creating the directory
 * when absent; removing deletes a file by path; both then run update-ca-certificates against that
 * directory. Failures are logged and returned as LinuxError.
 */
using LinuxExt.FileOperation;
using LinuxExt.Interfaces;
using LinuxExt.Types;
using Microsoft.Extensions.Logging;

namespace LinuxExt.Providers;

/// <summary>
/// Adds and removes certificate authorities in the device's local store on the writable partition
/// (/rw/config/ca-certificates) and rebuilds the trusted bundle with update-ca-certificates.
/// </summary>
public class CertificateAuthorityProvider : ICertificateAuthorityProvider
{
    private const string LocalCertificateAuthoritiesPath = "/rw/config/ca-certificates";
    private const string UpdateCommand = "update-ca-certificates";
    private readonly ILogger logger;
    private readonly ILinuxProcessControlProvider processProvider;
    private readonly IFileSystemOperationProvider fileSystemOperationProvider;

    public CertificateAuthorityProvider(ILogger<CertificateAuthorityProvider> logger, ILinuxProcessControlProvider processProvider, IFileSystemOperationProvider fileSystemOperationProvider)
    {
        this.logger = logger;
        this.processProvider = processProvider;
        this.fileSystemOperationProvider = fileSystemOperationProvider;
    }

    /// <inheritdoc/>
    public IEnumerable<string> CertificateAuthorityPaths => fileSystemOperationProvider.Directory.Exists(LocalCertificateAuthoritiesPath)
        ? fileSystemOperationProvider.Directory.EnumerateFiles(LocalCertificateAuthoritiesPath)
        : Enumerable.Empty<string>();

    /// <inheritdoc/>
    public LinuxError AddCertificateAuthority(string path)
    {
        // Only IO, access and argument exceptions from creating the directory or copying are
        // turned into Failure; any other exception reaches the caller.
        try
        {
            if (!fileSystemOperationProvider.Directory.Exists(LocalCertificateAuthoritiesPath))
            {
                fileSystemOperationProvider.Directory.CreateDirectory(LocalCertificateAuthoritiesPath);
            }

            // The store keeps the file name, so the caller finds the entry again by it.
            fileSystemOperationProvider.File.Copy(path, Path.Combine(LocalCertificateAuthoritiesPath, Path.GetFileName(path)), true);
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
        {
            logger.LogError(e, "Failed to add the certificate authority {Path}.", path);
            return LinuxError.Failure;
        }

        // The bundle is rebuilt only after the copy succeeded; a failed copy returns Failure
        // without running the command.
        return UpdateStore();
    }

    /// <inheritdoc/>
    public LinuxError RemoveCertificateAuthority(string path)
    {
        // The path must name an existing file, such as one from CertificateAuthorityPaths; null,
        // empty or missing paths give Failure and leave the store untouched.
        if (string.IsNullOrEmpty(path) || !fileSystemOperationProvider.File.Exists(path))
        {
            logger.LogError("Certificate authority {Path} is not in the store.", path);
            return LinuxError.Failure;
        }

        // Exceptions from Delete are not caught here and reach the caller.
        fileSystemOperationProvider.File.Delete(path);
        return UpdateStore();
    }

    private LinuxError UpdateStore()
    {
        // Wait mode is needed because only then is the real exit code returned; other modes return
        // 0 once the process has started. Standard output is discarded and standard error kept for
        // the log.
        var exitCode = processProvider.Execute(UpdateCommand, "--localcertsdir " + LocalCertificateAuthoritiesPath, ProcessStartType.Wait, out _, true, out var error);
        if (exitCode != 0)
        {
            logger.LogError("{Command} failed with exit code {ExitCode}: {Error}", UpdateCommand, exitCode, error);
            return LinuxError.Failure;
        }

        return LinuxError.LinuxOk;
    }
}
