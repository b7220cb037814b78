
namespace AppService.PrivacySettings
{
    /// <summary>
    /// Used to store global privacy settings;
    /// </summary>
    public record PrivacySettingsData
    {
        // Additional setting
        private readonly bool additionalSetting=true;

        public PrivacySettingsData()
        {
        }

        /// <summary>
        /// A with expression runs this copy constructor before any init setters, so the copy keeps
        /// the original's value unless one is given.
        /// </summary>
        protected PrivacySettingsData(PrivacySettingsData original)
        {
            additionalSetting = original.additionalSetting;
        }

        /// <summary>
        /// Get/init additional setting
        /// </summary>
        public bool AdditionalSetting
        {
            get => additionalSetting;
            init => additionalSetting=value;
        }
    }
}
