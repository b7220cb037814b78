
namespace AppService.TimeSettings
{
    /// <summary>
    /// Used to store time settings.
    /// </summary>
    public record TimeSettingsData
    {
        /// <summary>
        /// Device time settings.
        /// </summary>
        private readonly DeviceTimeSettings deviceTimeSettings=new DeviceTimeSettings();

        /// <summary>
        /// PTP settings
        /// </summary>
        private readonly GlobalPtpSettings ptpSettings=new GlobalPtpSettings() { IsEnabled=false,Settings=null };

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public TimeSettingsData()
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        protected TimeSettingsData(TimeSettingsData original)
        {
            // Field values are assigned as they are, so a with copy holds the same nested settings
            // unless an init replaces them.
            deviceTimeSettings = original.deviceTimeSettings;
            ptpSettings = original.ptpSettings;
        }

        /// <summary>
        /// Gets or inits device time settings.
        /// </summary>
        public DeviceTimeSettings DeviceTimeSettings
        {
            get => deviceTimeSettings;
            init => deviceTimeSettings=value;
        }
        /// <summary>
        /// Gets or inits PTP settings.
        /// </summary>
        public GlobalPtpSettings PtpSettings
        {
            // Unless initialized otherwise, PTP is disabled and Settings is null, so readers of
            // Settings can meet null.
            get => ptpSettings;
            init => ptpSettings=value;
        }
    }
}
