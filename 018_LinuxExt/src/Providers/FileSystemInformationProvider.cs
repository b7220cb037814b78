namespace LinuxExt.Providers
{
    using System;
    using LinuxExt.Interfaces;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// File system information provider.
    /// </summary>
    public class FileSystemInformationProvider : IFileSystemInformationProvider
    {
        private const string ScriptPath = "/usr/local/bin/fsencrypted.sh";
        private readonly ILogger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileSystemInformationProvider"/> class.
        /// </summary>
        /// <param name="logger">File system information provider logger.</param>
        /// <param name="processProvider">Linux informatoin provider.</param>
        public FileSystemInformationProvider(ILogger<FileSystemInformationProvider> logger, ILinuxProcessControlProvider processProvider)
        {
            this.logger = logger;
            string standardOutput;
            string standardError;
            // The check runs once, in the constructor, and its exit code is ignored; only the
            // printed value decides.
            int exitCode = processProvider.Execute(FileSystemInformationProvider.ScriptPath, string.Empty, ProcessStartType.Wait, out standardOutput, true, out standardError);
            // The default stays true when the script prints nothing or non-numeric text, because
            // the parse below throws before the assignment. Output "1" gives encrypted, "0" or "2"
            // gives not encrypted.
            this.IsFilesystemEncrypted = true; // By default assume that we are always encrypted, else factory reset will wet / (root) directory
            try
            {
                this.IsFilesystemEncrypted = int.Parse(standardOutput) == 1;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "[FileSystemInformation] Error parsing string output: {output}", standardOutput);
            }

            this.logger.LogTrace("[FileSystemInformation] Filesystem is {EncryptionState}", this.IsFilesystemEncrypted ? "Encrypted" : "Not Encrypted");
        }

        /// <inheritdoc/>
        public bool IsFilesystemEncrypted { get; private set; }
    }
}
