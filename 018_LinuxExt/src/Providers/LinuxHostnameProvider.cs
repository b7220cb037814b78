/*
 * Reads the device hostname once, at construction, by running hostname and caches it; changes go
 * through hostnamectl, and the cache is updated only when that command exits with 0. A new name is
 * checked first: any character other than a letter, digit, '-' or '.' rejects it.
 */
namespace LinuxExt.Providers
{
    using System.Linq;
    using LinuxExt.Interfaces;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Linux hostname provider.
    /// </summary>
    public class LinuxHostnameProvider : ILinuxHostnameProvider
    {
        private readonly ILogger logger;
        private readonly ILinuxProcessControlProvider linuxProcess;

        /// <summary>
        /// Initializes a new instance of the <see cref="LinuxHostnameProvider"/> class.
        /// </summary>
        /// <param name="logger">File logger.</param>
        /// <param name="processProvider">Linux process provider.</param>
        public LinuxHostnameProvider(ILogger<LinuxHostnameProvider> logger, ILinuxProcessControlProvider processProvider)
        {
            this.logger = logger;
            this.linuxProcess = processProvider;
            this.CurrentHostname = this.GetCurrentHostname();
        }

        /// <inheritdoc/>
        public string CurrentHostname { get; private set; }

        /// <inheritdoc/>
        public bool SetHostname(string newHostname)
        {
            // A null name skips the check, and an empty one passes it. char.IsLetterOrDigit also
            // accepts non-ASCII letters. For example, "my_host" is rejected because of the '_'.
            if (newHostname != null && newHostname.Any(c => !char.IsLetterOrDigit(c) && c != '-' && c != '.'))
            {
                this.logger.LogWarning("Rejected invalid device hostname {NewHostname}.", newHostname);
                return false;
            }

            string _, __;
            // A failed hostnamectl call leaves CurrentHostname unchanged and is reported as such.
            if (this.linuxProcess.Execute(
                "hostnamectl",
                "hostname " + newHostname,
                ProcessStartType.Wait,
                out _,
                true,
                out __) != 0)
            {
                this.logger.LogWarning("Failed to set device hostname to {NewHostname}.", newHostname);
                return false;
            }

            this.CurrentHostname = newHostname;
            this.logger.LogInformation("Set new device hostname to {NewHostname}.", newHostname);

            return true;
        }

        private string GetCurrentHostname()
        {
            string rawHostname, _;
            this.linuxProcess.Execute(
                "hostname",
                string.Empty,
                ProcessStartType.Wait,
                out rawHostname,
                false,
                out _);

            // The exit code is ignored here. Trim removes the line break that Execute appends to
            // each captured output line, so "box1\n" becomes "box1".
            return rawHostname.Trim();
        }
    }
}
