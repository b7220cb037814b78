/*
 * Records acceptance of the license agreement as a marker file that is written empty through an
 * injected file-system abstraction. Acceptance is read back by checking whether that file exists.
 * An interlocked flag lets only one write run at a time.
 */
using System.Threading;
using LinuxExt.FileOperation;
using Microsoft.Extensions.Logging;

namespace MgmtService.Agreement
{
    public class AgreementManager : IAgreementManager
    {
        private static readonly string SoftwareLicenseFilepath = "/data/swla-agreed";
        private readonly IFileSystemOperationProvider fileSystemOperation;
        private readonly ILogger logger;
        private int fileCreationOperationInProcess;

        public AgreementManager(ILoggerFactory loggerFactory, IFileSystemOperationProvider fileSystemOperation)
        {
            logger = loggerFactory.CreateLogger(GetType());
            this.fileSystemOperation = fileSystemOperation;
        }

        public bool IsUserAgreementAccepted => fileSystemOperation.File.Exists(SoftwareLicenseFilepath);

        public bool MarkLicenseAgreementAsAccepted()
        {
            // Exchange returns the previous value, so a caller that arrives while another write is
            // running sees 1 and gets false at once instead of waiting.
            if (Interlocked.Exchange(ref fileCreationOperationInProcess, 1) == 1)
            {
                logger.LogError("A file creation related operation is already in progress.");
                return false;
            }

            try
            {
                // Only the file's existence matters, so its content is empty.
                fileSystemOperation.File.WriteAllText(SoftwareLicenseFilepath, string.Empty);
            }
            catch (System.IO.IOException e)
            {
                logger.LogError(e, "Error writing user agreement acceptation file.");
                return false;
            }
            finally
            {
                // This runs after success, after an IOException and after any other exception, so
                // a failed write does not block later calls.
                fileCreationOperationInProcess = 0;
            }

            return true;
        }
    }
}
