/*
 * Looks up CEA-861 video timings in a fixed table and copies a chosen row into a VidParamTiming.
 * Rows are found in two ways. GetVidParam filters by active size, refresh rate and scan type, then
 * picks the n-th match. GetVidParamFromVic and IsVicSupported go through GetVicTableIndex, which
 * finds the first row whose VIC code equals the one asked for. Both paths hand the row to
 * ConvertVidParam, which clears the target, writes the timings, derives the horizontal rate and
 * decodes the Attributes bit flags into interlace and sync polarity. The table is never written
 * after initialisation, so calls need no set-up and can come in any order.
 */
namespace EdidParser;
public class VidParamCea
{
    /// <summary>
    /// CEA-861F Table 3 -- Video Identification Code (VIC) Timing Formats
    /// (Table 8 -- VIC Formats for TV)
    /// Fields may be 0 if unknown or non-applicable:
    /// htx, hactive   units: pixels
    /// vrate          units: Hz
    /// pix_clk        units kHz
    /// h(v)FPorch     units: pixels
    /// h(v)Sync       units: pixels
    /// Polarity: 0 - Negative, 1 - Positive
    /// </summary>
    public enum EScanType
    {
        /// <summary>
        /// Invalid
        /// </summary>
        Invalid = -1,

        /// <summary>
        /// The progressive
        /// </summary>
        Progressive = 1,

        /// <summary>
        /// The interlaced
        /// </summary>
        Interlaced  = 2
    }

    /// <summary>
    /// Cea861 Vid Param Structure
    /// </summary>
    private struct SCeaVidParam
    {
        /// <summary>
        /// Key matched exactly by GetVicTableIndex. That search stops at the first equal code, so a
        /// row repeating an earlier row's code can only be reached through GetVidParam's filtered
        /// walk.
        /// </summary>
        public uint Cea861VicCode;
        public uint HActive;
        public uint VActive;
        /// <summary>
        /// Whole hertz only, and GetVidParam compares it with ==. A caller filtering by rate must
        /// pass the exact integer stored in the row.
        /// </summary>
        public uint VRateHz;
        /// <summary>
        /// For VIC 1, for example, the totals give (640+16+96+48) × (480+10+2+33) × 60 = 800 × 525
        /// × 60 = 25,200,000 Hz, which matches the stored 25200 kHz. This is a quick check a
        /// maintainer can apply when adding a row.
        /// </summary>
        public uint PixClockKHz;
        public uint HFPorch;
        public uint HSync;
        public uint HBPorch;
        public uint VFPorch;
        public uint VSync;
        public uint VBPorch;
        /// <summary>
        /// Bit flags read with masks in this class: 1 marks interlaced scan, 4 a positive
        /// horizontal sync and 8 a positive vertical sync; no other bit is read. For example, 13 =
        /// 8 + 4 + 1 gives interlaced with both polarities positive, 12 gives progressive with both
        /// positive, and 0 gives progressive with both negative.
        /// </summary>
        public uint Attributes;
        /// <summary>
        /// Parameters are positional in the same order as the table columns, so a new row must list
        /// its values in exactly this order. Every argument is uint, so a swapped pair compiles
        /// without any warning.
        /// </summary>
        public SCeaVidParam(uint cea861VicCode, uint hActive, uint vActive, uint vRateInHz, uint pixClockInKHz,
            uint hFPorch, uint hSync, uint hBPorch, uint vFPorch, uint vSync, uint vBPorch, uint attributes)
        {
            this.Cea861VicCode  = cea861VicCode;
            this.HActive        = hActive;
            this.VActive        = vActive;
            this.VRateHz        = vRateInHz;
            this.PixClockKHz    = pixClockInKHz;
            this.HFPorch        = hFPorch;
            this.HSync          = hSync;
            this.HBPorch        = hBPorch;
            this.VFPorch        = vFPorch;
            this.VSync          = vSync;
            this.VBPorch        = vBPorch;
            this.Attributes     = attributes;
        }
    };

    /// <summary>
    /// CEA Vid Param Table
    /// </summary>
    private static readonly SCeaVidParam[] Cea861FTable = {

            new SCeaVidParam( 1,       640,       480,       60,   25200,    16,    96,   48, 10,  2,  33,      0),
            new SCeaVidParam( 2,       720,       480,       60,   27027,    16,    62,   60,  9,  6,  30,      0),
            new SCeaVidParam( 3,       720,       480,       60,   27027,    16,    62,   60,  9,  6,  30,      0),
            new SCeaVidParam( 4,      1280,       720,       60,   74250,   110,    40,  220,  5,  5,  20,     12),
            new SCeaVidParam( 5,      1920,      1080,       30,   74250,    88,    44,  148,  2,  5,  15,     13),
            new SCeaVidParam(14,      1440,       480,       60,   54054,    32,   124,  120,  9,  6,  30,      0),
            new SCeaVidParam(15,      1440,       480,       60,   54054,    32,   124,  120,  9,  6,  30,      0),
            new SCeaVidParam(16,      1920,      1080,       60,  148500,    88,    44,  148,  4,  5,  36,     12),
            new SCeaVidParam(17,       720,       576,       50,   27000,    12,    64,   68,  5,  5,  39,      0),
            new SCeaVidParam(18,       720,       576,       50,   27000,    12,    64,   68,  5,  5,  39,      0),
            new SCeaVidParam(19,      1280,       720,       50,   74250,   440,    40,  220,  5,  5,  20,     12),
            new SCeaVidParam(20,      1920,      1080,       25,   74250,   528,    44,  148,  2,  5,  15,     13),
            new SCeaVidParam(29,      1440,       576,       50,   54000,    24,   128,  136,  5,  5,  39,     0),
            new SCeaVidParam(30,      1440,       576,       50,   54000,    24,   128,  136,  5,  5,  39,     0),
            new SCeaVidParam(31,      1920,      1080,       50,  148500,   528,    44,  148,  4,  5,  36,     12),
            new SCeaVidParam(32,      1920,      1080,       24,   74250,   638,    44,  148,  4,  5,  36,     12),
            new SCeaVidParam(33,      1920,      1080,       25,   74250,   528,    44,  148,  4,  5,  36,     12),
            new SCeaVidParam(34,      1920,      1080,       30,   74250,    88,    44,  148,  4,  5,  36,     12),
            new SCeaVidParam(35,      2880,       480,       60,  108000,    64,   248,  240,  9,  6,  30,      0),
            new SCeaVidParam(36,      2880,       480,       60,  108000,    64,   248,  240,  9,  6,  30,      0),
            new SCeaVidParam(37,      2880,       576,       50,  108000,    48,   256,  272,  5,  5,  39,      0),
            new SCeaVidParam(38,      2880,       576,       50,  108000,    48,   256,  272,  5,  5,  39,      0),
            new SCeaVidParam(39,      1920,      1080,       50,   72000,    32,   168,  184, 23,  5,  57,      5),
            new SCeaVidParam(40,      1920,      1080,      100,  148500,   528,    44,  148,  2,  5,  15,     13),
            new SCeaVidParam(41,      1280,       720,      100,  148500,   440,    40,  220,  5,  5,  20,     12),
            new SCeaVidParam(42,       720,       576,      100,   54000,    12,    64,   68,  5,  5,  39,      0),
            new SCeaVidParam(43,       720,       576,      100,   54000,    12,    64,   68,  5,  5,  39,      0),
            new SCeaVidParam(46,      1920,      1080,      120,  148500,    88,    44,  148,  2,  5,  15,     13),
            new SCeaVidParam(47,      1280,       720,      120,  148500,   110,    40,  220,  5,  5,  20,     12),
            new SCeaVidParam(48,       720,       480,      120,   54000,    16,    62,   60,  9,  6,  30,      0),
            new SCeaVidParam(49,       720,       480,      120,   54000,    16,    62,   60,  9,  6,  30,      0),
            new SCeaVidParam(52,       720,       576,      200,  108000,    12,    64,   68,  5,  5,  39,      0),
            new SCeaVidParam(53,       720,       576,      200,  108000,    12,    64,   68,  5,  5,  39,      0),
            new SCeaVidParam(56,       720,       480,      240,  108000,    16,    62,   60,  9,  6,  30,      0),
            new SCeaVidParam(57,       720,       480,      240,  108000,    16,    62,   60,  9,  6,  30,      0),
            new SCeaVidParam(60,      1280,       720,       24,   59400,  1760,    40,  220,  5,  5,  20,     12),
            new SCeaVidParam(61,      1280,       720,       25,   74250,  2420,    40,  220,  5,  5,  20,     12),
            new SCeaVidParam(62,      1280,       720,       30,   74250,  1760,    40,  220,  5,  5,  20,     12),
            new SCeaVidParam(63,      1920,      1080,      120,  297000,    88,    44,  148,  4,  5,  36,     12),
            new SCeaVidParam(64,      1920,      1080,      100,  297000,   528,    44,  148,  4,  5,  36,     12),
            new SCeaVidParam(65,      1280,       720,       24,   59400,  1760,    40,  220,  5,  5,  20,     12),
            new SCeaVidParam(66,      1280,       720,       25,   74250,  2420,    40,  220,  5,  5,  20,     12),
            new SCeaVidParam(67,      1280,       720,       30,   74250,  1760,    40,  220,  5,  5,  20,     12),
            new SCeaVidParam(68,      1280,       720,       50,   74250,   440,    40,  220,  5,  5,  20,     12),
            new SCeaVidParam(69,      1280,       720,       60,   74250,   110,    40,  220,  5,  5,  20,     12),
            new SCeaVidParam(70,      1280,       720,      100,  148500,   440,    40,  220,  5,  5,  20,     12),
            new SCeaVidParam(71,      1280,       720,      120,  148500,   110,    40,  220,  5,  5,  20,     12),
            new SCeaVidParam(72,      1920,      1080,       24,   74250,   638,    44,  148,  4,  5,  36,     12),
            new SCeaVidParam(73,      1920,      1080,       25,   74250,   528,    44,  148,  4,  5,  36,     12),
            new SCeaVidParam(74,      1920,      1080,       30,   74250,    88,    44,  148,  4,  5,  36,     12),
            new SCeaVidParam(75,      1920,      1080,       50,  148500,   528,    44,  148,  4,  5,  36,     12),
            new SCeaVidParam(76,      1920,      1080,       60,  148500,    88,    44,  148,  4,  5,  36,     12),
            new SCeaVidParam(77,      1920,      1080,      100,  297000,   528,    44,  148,  4,  5,  36,     12),
            new SCeaVidParam(78,      1920,      1080,      120,  297000,    88,    44,  148,  4,  5,  36,     12),
            new SCeaVidParam(79,      1680,       720,       24,   59400,  1360,    40,  220,  5,  5,   20,     12),
            new SCeaVidParam(80,      1680,       720,       25,   59400,  1228,    40,  220,  5,  5,   20,     12),
            new SCeaVidParam(81,      1680,       720,       30,   59400,   700,    40,  220,  5,  5,   20,     12),
            new SCeaVidParam(82,      1680,       720,       50,   82500,   260,    40,  220,  5,  5,   20,     12),
            new SCeaVidParam(83,      1680,       720,       60,   99000,   260,    40,  220,  5,  5,   20,     12),
            new SCeaVidParam(84,      1680,       720,      100,  165000,    60,    40,  220,  5,  5,   95,     12),
            new SCeaVidParam(85,      1680,       720,      120,  198000,    60,    40,  220,  5,  5,   95,     12),
            new SCeaVidParam(86,      2560,      1080,       24,   99000,   998,    44,  148,  4,  5,   11,     12),
            new SCeaVidParam(87,      2560,      1080,       25,   90000,   448,    44,  148,  4,  5,   36,     12),
            new SCeaVidParam(88,      2560,      1080,       30,  118800,   768,    44,  148,  4,  5,   36,     12),
            new SCeaVidParam(89,      2560,      1080,       50,  185625,   548,    44,  148,  4,  5,   36,     12),
            new SCeaVidParam(90,      2560,      1080,       60,  198000,   248,    44,  148,  4,  5,   11,     12),
            new SCeaVidParam(91,      2560,      1080,      100,  371250,   218,    44,  148,  4,  5,  161,     12),
            new SCeaVidParam(92,      2560,      1080,      120,  495000,   548,    44,  148,  4,  5,  161,     12),
            new SCeaVidParam(93,      3840,      2160,       24,  297000,  1276,    88,  296,  8, 10,   72,     12),
            new SCeaVidParam(94,      3840,      2160,       25,  297000,  1056,    88,  296,  8, 10,   72,     12),
            new SCeaVidParam(95,      3840,      2160,       30,  297000,   176,    88,  296,  8, 10,   72,     12),
            new SCeaVidParam(96,      3840,      2160,       50,  594000,  1056,    88,  296,  8, 10,   72,     12),
            new SCeaVidParam(97,      3840,      2160,       60,  594000,   176,    88,  296,  8, 10,   72,     12),
            new SCeaVidParam(98,      4096,      2160,       24,  297000,  1020,    88,  296,  8, 10,   72,     12),
            new SCeaVidParam(99,      4096,      2160,       25,  297000,   968,    88,  128,  8, 10,   72,     12),
            new SCeaVidParam(100,     4096,      2160,       30,  297000,    88,    88,  128,  8, 10,   72,     12),
            new SCeaVidParam(101,     4096,      2160,       50,  594000,   968,    88,  128,  8, 10,   72,     12),
            new SCeaVidParam(102,     4096,      2160,       60,  594000,    88,    88,  128,  8, 10,   72,     12),
            new SCeaVidParam(103,     3840,      2160,       24,  297000,  1276,    88,  296,  8, 10,   72,     12),
            new SCeaVidParam(104,     3840,      2160,       25,  297000,  1056,    88,  296,  8, 10,   72,     12),
            new SCeaVidParam(105,     3840,      2160,       30,  297000,   176,    88,  296,  8, 10,   72,     12),
            new SCeaVidParam(106,     3840,      2160,       50,  594000,  1056,    88,  296,  8, 10,   72,     12),
            new SCeaVidParam(107,     3840,      2160,       60,  594000,   176,    88,  296,  8, 10,   72,     12),
            new SCeaVidParam(1002,     720,       480,       59,   27000,    16,    62,   60,     9,  6,   30,      0),
            new SCeaVidParam(1004,    1280,       720,       59,   74175,   110,    40,  220,     5,  5,   20,     12),
            new SCeaVidParam(1005,    1920,      1080,       29,   74175,    88,    44,  148,     2,  5,   15,     13),
            new SCeaVidParam(1014,    1440,       480,       59,   53946,    32,   124,  120,     9,  6,   30,      0),
            new SCeaVidParam(1015,    1440,       480,       59,   53946,    32,   124,  120,     9,  6,   30,      0),
            new SCeaVidParam(1016,    1920,      1080,       59,  148351,    88,    44,  148,     4,  5,   36,     12),
            new SCeaVidParam(1032,    1920,      1080,       23,   74175,   638,    44,  148,     4,  5,   36,     12),
            new SCeaVidParam(1034,    1920,      1080,       29,   74175,    88,    44,  148,     4,  5,   36,     12),
            new SCeaVidParam(1035,    2880,       480,       59,  107892,    64,   248,  240,     9,  6,   30,      0),
            new SCeaVidParam(1036,    2880,       480,       59,  107892,    64,   248,  240,     9,  6,   30,      0),
            new SCeaVidParam(1046,    1920,      1080,      119,  148351,    88,    44,  148,     2,  5,   15,     13),
            new SCeaVidParam(1047,    1280,       720,      119,  148351,   110,    40,  220,     5,  5,   20,     12),
            new SCeaVidParam(1048,     720,       480,      119,   53946,    16,    62,   60,     9,  6,   30,      0),
            new SCeaVidParam(1049,     720,       480,      119,   53946,    16,    62,   60,     9,  6,   30,      0),
            new SCeaVidParam(1056,     720,       480,      239,  107892,    16,    62,   60,     9,  6,   30,      0),
            new SCeaVidParam(1057,     720,       480,      239,  107892,    16,    62,   60,     9,  6,   30,      0),
            new SCeaVidParam(1060,    1280,       720,        23,  59340,  1760,    40,  220,     5,  5,   20,     12),
            new SCeaVidParam(1062,    1280,       720,        29,  74175,  1760,    40,  220,     5,  5,   20,     12),
            new SCeaVidParam(1063,    1920,      1080,       119, 296703,    88,    44,  148,     4,  5,   36,     12),
            new SCeaVidParam(1065,    1280,       720,        23,  59340,  1760,    40,  220,     5,  5,   20,     12),
            new SCeaVidParam(1067,    1280,       720,        29,  74175,  1760,    40,  220,     5,  5,   20,     12),
            new SCeaVidParam(1069,    1280,       720,        59,  74175,   110,    40,  220,     5,  5,   20,     12),
            new SCeaVidParam(1071,    1280,       720,       119, 148351,   110,    40,  220,     5,  5,   20,     12),
            new SCeaVidParam(1072,    1920,      1080,        23,  74175,   638,    44,  148,     4,  5,   36,     12),
            new SCeaVidParam(1074,    1920,      1080,        29,  74175,    88,    44,  148,     4,  5,   36,     12),
            new SCeaVidParam(1076,    1920,      1080,        59, 148351,    88,    44,  148,     4,  5,   36,     12),
            new SCeaVidParam(1078,    1920,      1080,       119, 296703,    88,    44,  148,     4,  5,   36,     12),
            new SCeaVidParam(1079,    1680,       720,        23,  59340,  1360,    40,  220,     5,  5,   20,     12),
            new SCeaVidParam(1081,    1680,       720,        29,  59340,   700,    40,  220,     5,  5,   20,     12),
            new SCeaVidParam(1083,    1680,       720,        59,  98901,   260,    40,  220,     5,  5,   20,     12),
            new SCeaVidParam(1085,    1680,       720,       119, 197802,    60,    40,  220,     5,  5,   95,     12),
            new SCeaVidParam(1086,    2560,      1080,        23,  98901,   998,    44,  148,     4,  5,   11,     12),
            new SCeaVidParam(1088,    2560,      1080,        29, 118681,   768,    44,  148,     4,  5,   36,     12),
            new SCeaVidParam(1090,    2560,      1080,        59, 197802,   248,    44,  148,     4,  5,   11,     12),
            new SCeaVidParam(1092,    2560,      1080,       119, 494505,   548,    44,  148,     4,  5,  161,     12),
            new SCeaVidParam(1093,    3840,      2160,        23, 296703,  1276,    88,  296,     8, 10,   72,     12),
            new SCeaVidParam(1095,    3840,      2160,        29, 296703,   176,    88,  296,     8, 10,   72,     12),
            new SCeaVidParam(1097,    3840,      2160,        59, 593406,   176,    88,  296,     8, 10,   72,     12),
            new SCeaVidParam(1098,    4096,      2160,        23, 296703,  1020,    88,  296,     8, 10,   72,     12),
            new SCeaVidParam(1100,    4096,      2160,        29, 296703,    88,    88,  128,     8, 10,   72,     12),
            new SCeaVidParam(1102,    4096,      2160,        59, 593406,    88,    88,  128,     8, 10,   72,     12),
            new SCeaVidParam(1103,    3840,      2160,        23, 296703,  1276,    88,  296,     8, 10,   72,     12),
            new SCeaVidParam(1105,    3840,      2160,        29, 296703,   176,    88,  296,     8, 10,   72,     12),
            new SCeaVidParam(1107,    3840,      2160,        59, 593406,   176,    88,  296,     8, 10,   72,     12),

    };
    /// <summary>
    /// Gets the video parameter
    /// </summary>
    /// <param name="index">The index</param>
    /// <param name="vidParam">The vid param</param>
    /// <param name="hActive">The h active</param>
    /// <param name="vActive">The v active</param>
    /// <param name="vRateInHz">The v rate in hz</param>
    /// <param name="scanType">The scan type</param>
    /// <returns>A bool</returns>
    public static bool GetVidParam(uint index, VidParamTiming? vidParam, uint hActive = 0, uint vActive = 0,
    uint vRateInHz = 0, EScanType scanType = EScanType.Invalid)
    {
        uint maxIndex = (uint)Cea861FTable.Length;
        uint counter = 0;
        // counter steps over every row, while ptr counts only the rows that passed all filters.
        // index is therefore a zero-based position among matches, not a position in the table.
        uint ptr = 0;
        bool rv = false;
        // The loop ends once the row at match position index is found, because rv becomes true. If
        // fewer than index + 1 rows match, it runs to the end of the table and returns false.
        while (!rv && counter < maxIndex)
        {
            // SCeaVidParam is a struct, so this local is a copy and ConvertVidParam receives
            // another copy; nothing in this method can alter the shared table.
            SCeaVidParam ceaVidParam = Cea861FTable[counter];
            // Scan type comes from bit 1 of Attributes, the same bit ConvertVidParam passes to
            // SetInterlaced, so the filter and the written result agree.
            EScanType ceaScanType = EScanType.Progressive;
            if ((ceaVidParam.Attributes & 1u) == 1u)
            {
                ceaScanType = EScanType.Interlaced;
            }
            // A filter value of zero, or Invalid for scanType, acts as a wildcard, so a call with
            // only index set walks the whole table in order. Example: hActive 1280 and vActive
            // 720, with the rest at defaults, match the rows for VICs 4, 19, 41, 47 and so on in
            // table order, so index 1 yields VIC 19.
            if (hActive == 0 || hActive == ceaVidParam.HActive)
            {
                if (vActive == 0 || vActive == ceaVidParam.VActive)
                {
                    if (vRateInHz == 0 || vRateInHz == ceaVidParam.VRateHz)
                    {
                        // Example: scanType Interlaced with vRateInHz 50 matches only the VIC 39
                        // row, whose Attributes value 5 has bit 1 set. Index 0 returns that row
                        // and index 1 returns false.
                        if (scanType == EScanType.Invalid || scanType == ceaScanType)
                        {
                            if (ptr == index)
                            {
                                rv = true;
                                // vidParam may be null, and the call then only reports whether a
                                // match exists at that position. A caller can count matches by
                                // raising index until false comes back. When nothing matches, the
                                // passed object is left untouched, unlike in GetVidParamFromVic,
                                // which clears it first.
                                if (vidParam != null)
                                {
                                    ConvertVidParam(ceaVidParam, vidParam);
                                }
                            }

                            // ptr advances for every matching row, including the one just
                            // selected. The loop condition is rechecked straight after, so that
                            // extra increment is never used.
                            ptr++;
                        }
                    }
                }
            }
            counter++;
        }
        // True means vidParam, if one was given, now holds the index-th match; false means fewer
        // matches exist.
        return rv;
    }
    /// <summary>
    /// Determines whether vic supported
    /// </summary>
    /// <param name="cea861Vic">The cea861 vic</param>
    /// <returns>A bool</returns>
    public static bool IsVicSupported(uint cea861Vic)
    {
        // uint.MaxValue is GetVicTableIndex's not-found marker. Table positions are far below it,
        // so it can't collide with a real row.
        return GetVicTableIndex(cea861Vic) != uint.MaxValue;
    }
    /// <summary>
    /// Gets the video parameter from vic
    /// </summary>
    /// <param name="cea861Vic">The cea861 vic</param>
    /// <param name="vidParam">The vid param</param>
    /// <returns>A bool</returns>
    public static bool GetVidParamFromVic(uint cea861Vic, VidParamTiming? vidParam)
    {
        // A null target is rejected before any lookup, so unlike GetVidParam this method can't be
        // used just to probe a code; IsVicSupported covers that case.
        if (vidParam == null)
        {
            return false;
        }
        // Clearing before the lookup means an unknown VIC still leaves the caller's object reset,
        // so timings from a previous call never survive a false return.
        vidParam.ClearData();

        uint vicIndex = GetVicTableIndex(cea861Vic);
        if (vicIndex == uint.MaxValue)
        {
            return false;
        }

        // vicIndex is known to be a real position here, so the indexer stays in range.
        SCeaVidParam ceaVidParam = Cea861FTable[vicIndex];
        ConvertVidParam(ceaVidParam, vidParam);

        // Reached only after the target has been rewritten from the found row.
        return true;
    }

    /// <summary>
    /// Converts the vid param
    /// </summary>
    /// <param name="ceaVidParam">The cea vid param</param>
    /// <param name="vidParam">The vid param</param>
    private static void ConvertVidParam(SCeaVidParam ceaVidParam, VidParamTiming vidParam)
    {
        // Clearing first makes the result depend only on this row. Any VidParamTiming field not
        // set below is left as ClearData leaves it, not holding a value from an earlier
        // conversion.
        vidParam.ClearData();

        vidParam.SetHorizontalActive(ceaVidParam.HActive);
        vidParam.SetHorizontalFrontPorch(ceaVidParam.HFPorch);
        vidParam.SetHorizontalSync(ceaVidParam.HSync);
        vidParam.SetHorizontalBackPorch(ceaVidParam.HBPorch);

        vidParam.SetVerticalActive(ceaVidParam.VActive);
        vidParam.SetVerticalFrontPorch(ceaVidParam.VFPorch);
        vidParam.SetVerticalSync(ceaVidParam.VSync);
        vidParam.SetVerticalBackPorch(ceaVidParam.VBPorch);

        // Keep these setters ahead of the horizontal-rate step below. That step asks vidParam
        // itself to compute the rate, so it can only see values already written to the object.
        vidParam.SetPixelClockInKiloHz(ceaVidParam.PixClockKHz);
        vidParam.SetVerticalRateInHz(ceaVidParam.VRateHz);

        //Horizontal rate may be unknown for some of the variations
        vidParam.SetHorizontalRateInHz(vidParam.ComputeHorizontalRateInHz());

        // Bit 4 of Attributes sets horizontal polarity positive; when the bit is clear, negative
        // is set explicitly. Example: Attributes 5 (VIC 39) has bit 4 set but not bit 8, so
        // horizontal is positive and vertical negative.
        bool polar = ((ceaVidParam.Attributes & 4u) == 4u);
        vidParam.SetHorizontalPolarityPositive(polar);
        // The same local is reused for bit 8, the vertical sync polarity.
        polar = ((ceaVidParam.Attributes & 8u) == 8u);
        vidParam.SetVerticalPolarityPositive(polar);

        // Bit 1 is the same flag GetVidParam filters on when a scan type is given.
        bool interlaced = ((ceaVidParam.Attributes & 1u) == 1u);
        vidParam.SetInterlaced(interlaced);

        // Any video timing added to this table is a CEA video timing
        vidParam.SetVideoFamilyType(VidParamTiming.EVidParamType.Cea);
    }
    /// <summary>
    /// Gets the vic table index
    /// </summary>
    /// <param name="cea861Vic">The cea861 vic</param>
    /// <returns>The uint</returns>
    private static uint GetVicTableIndex(uint cea861Vic)
    {
        uint maxIndex = (uint)Cea861FTable.Length;
        uint foundIndex = uint.MaxValue;
        // The loop condition also tests foundIndex, so the search stops at the first row with an
        // equal code, and later rows with the same code are never returned. A code absent from the
        // table, such as 0 or 6, leaves uint.MaxValue.
        for (uint index = 0; foundIndex == uint.MaxValue && index < maxIndex; index++)
        {
            if (Cea861FTable[index].Cea861VicCode == cea861Vic)
            {
                foundIndex = index;
            }
        }
        // Both callers in this class compare the result with uint.MaxValue before using it as a
        // table position.
        return foundIndex;
    }
}
