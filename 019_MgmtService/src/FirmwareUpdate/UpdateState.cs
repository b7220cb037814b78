#nullable enable

namespace MgmtService.FirmwareUpdate
{
    /// <summary>
    /// Represents state of firmware update process.
    ///
    /// Same structure as with package being signalled.
    /// </summary>
    sealed class UpdateState
    {
        /// <summary>
        /// Gets or sets the version of this instance of the update state
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// Gets or sets the text of the current state
        /// of the update.
        /// Field represents the completed stage of update.
        /// </summary>
        public string State { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the percentage completion out of 100
        /// that the <seealso cref="State"/> represents.
        /// </summary>
        public long CompletionPct { get; set; }

        /// <summary>
        /// Gets or sets the text of the current update in progress.
        /// </summary>
        public string CurrentComponent { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets whether the process should be rebooted after update.
        /// </summary>
        public bool NeedReboot { get; set; }
    }
}
