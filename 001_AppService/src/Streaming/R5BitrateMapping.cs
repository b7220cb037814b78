/*
 * Holds a fixed table of rate pairs and a direction flag for each supported combination of SFP
 * module speed, codec and video bandwidth level, and lists the levels a given speed and codec can
 * offer. The selection method reads only the table's keys, so adding or removing an entry changes
 * which levels are offered.
 */
using InternalTypes.Device;
using InternalTypes.Streaming;
using InternalTypes.VideoSettings;

namespace AppService.Streaming
{
    internal static class R5BitrateMapping
    {
        /// <summary>
        /// Each value is (lowRate, midRate, bidirectional); the Level_6 rows carry zero rates and
        /// false, yet they are still keys and so are still listed as levels.
        /// </summary>
        public static readonly Dictionary<(SfpModuleSpeed moduleSpeed, Codec codec, VideoBandwidthLevel level), (int lowRate, int midRate, bool bidirectional)> All = new()
        {
            { (SfpModuleSpeed.SFP_10GB, Codec.H264_HIGH_10, VideoBandwidthLevel.Level_3), (880, 880, true) },
            { (SfpModuleSpeed.SFP_10GB, Codec.H264_HIGH_10, VideoBandwidthLevel.Level_4), (1060, 2260, true) },

            { (SfpModuleSpeed.SFP_10GB, Codec.H265, VideoBandwidthLevel.Level_3), (880, 880, true) },
            { (SfpModuleSpeed.SFP_10GB, Codec.H265, VideoBandwidthLevel.Level_4), (1060, 2260, true) },
            { (SfpModuleSpeed.SFP_10GB, Codec.H265, VideoBandwidthLevel.Level_5), (1550, 6440, true) },
            { (SfpModuleSpeed.SFP_10GB, Codec.H265, VideoBandwidthLevel.Level_6), (0, 0, false) },

            { (SfpModuleSpeed.SFP_10GB, Codec.H264_HIGH_10, VideoBandwidthLevel.Level_6), (0, 0, false) },

            { (SfpModuleSpeed.Speed25G, Codec.H264_HIGH_10, VideoBandwidthLevel.Level_1), (105, 420, true) },
            { (SfpModuleSpeed.Speed25G, Codec.H264_HIGH_10, VideoBandwidthLevel.Level_2), (220, 650, true) },
            { (SfpModuleSpeed.Speed25G, Codec.H264_HIGH_10, VideoBandwidthLevel.Level_3), (880, 880, true) },

            { (SfpModuleSpeed.Speed25G, Codec.H265, VideoBandwidthLevel.Level_1), (135, 540, true) },
            { (SfpModuleSpeed.Speed25G, Codec.H265, VideoBandwidthLevel.Level_2), (220, 710, true) },
            { (SfpModuleSpeed.Speed25G, Codec.H265, VideoBandwidthLevel.Level_3), (880, 880, true) },
        };

        /// <summary>
        /// For SFP_10GB with H264_HIGH_10 the keys give Level_3, Level_4 and Level_6, with Auto
        /// appended last; a speed and codec pair with no rows yields only Auto.
        /// </summary>
        public static IList<VideoBandwidthLevel> GetVideoBandwidthLevelsForConfiguration(SfpModuleSpeed sfpModuleSpeed, Codec codec)
        {
            return All.Keys
                .Where(x => x.moduleSpeed == sfpModuleSpeed && x.codec == codec)
                .Select(y => y.level)
                .Append(VideoBandwidthLevel.Auto)
                .ToList();
        }
    }
}
