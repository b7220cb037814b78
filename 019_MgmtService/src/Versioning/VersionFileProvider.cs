using System;
using System.IO;
using LinuxExt.Info;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace MgmtService.Versioning
{
    /// <summary>
    /// Writes the version file only when it is absent. An existing file is kept as is, even if its
    /// PackageVersion differs.
    /// </summary>
    public class VersionFileProvider
    {
        private const string VersionRootPath = "/data/updater/";
        private const string VersionFile = "version.json";

        private readonly ILogger logger;
        
        private readonly IStaticInfo infos;

        public VersionFileProvider(ILogger<VersionFileProvider> logger, IStaticInfo staticInfo)
        {
            this.logger = logger;
            this.infos = staticInfo;
        }

        /// <summary>
        /// Checks and create a version file in "/data/updater/version.json" if it doesn't exist.
        /// </summary>
        /// <returns>Returns true if the package version is known (whether or not the file had to be written), otherwise false.</returns>
        public bool CreateVersionFile()
        {
            // A whitespace-only package version counts as unknown, like null or empty.
            if (!string.IsNullOrWhiteSpace(infos.PackageVersion))
            {
                VersionFileContent versionToWrite = new VersionFileContent() { Version = 1, PackageVersion = infos.PackageVersion };

                string versionFilePath = Path.Combine(VersionRootPath, VersionFile);

                if (!File.Exists(versionFilePath))
                {
                    // The write result is ignored. The method still returns true when writing
                    // failed.
                    TryWriteVersionFile(versionFilePath, versionToWrite);
                }

                return true;
            }
            else
            {
                logger.LogError("Couldn't create version file {VersionFilePath}: Package version was null or empty.", VersionRootPath);
                return false;
            }
        }

        /// <summary>
        /// Tries to save the given version to <paramref name="filepath"/>, overwriting whatever it already contains.
        /// </summary>
        /// <returns>True if the version file was successfully written, otherwise False.</returns>
        private bool TryWriteVersionFile(string filepath, VersionFileContent version)
        {
            try
            {
                // FileMode.Create truncates any existing content. FileShare.Read lets readers open
                // the file while it is being written.
                using (FileStream fs = new FileStream(filepath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                using (StreamWriter writer = new StreamWriter(fs))
                {
                    JsonSerializer serializer = new JsonSerializer
                    {
                        TypeNameHandling = TypeNameHandling.Auto,
                        Formatting = Formatting.Indented
                    };

                    serializer.Serialize(writer, version);

                    logger.LogTrace("Written version file '{Path}'", filepath);

                    // The writer is flushed on disposal after this return. A flush failure there
                    // is still caught below and yields false.
                    return true;
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Error occurred when attempting to save to version file {Path}", filepath);
                return false;
            }
        }
    }
}
