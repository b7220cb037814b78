/*
 * Holds a fixed table of DMT display modes with their porches, sync widths, pixel clocks and
 * attribute bits, and looks entries up by filter and position. GetVidParam walks the table in
 * order and skips entries that fail the width, height, rate and reduced-blanking filters. It
 * counts the remaining entries until it reaches the requested index. ConvertVidParam then copies
 * that entry into a VidParamTiming, decoding the attribute bits into sync polarity, interlace and
 * family type. A caller can list every matching mode by asking for index 0, 1, 2 and so on until
 * the call returns false.
 */
using System;

namespace EdidParser
{
    public class VidParamDmt
    {
        /// <summary>
        /// These flags are tested by mask-and-compare, and table values combine them. For example,
        /// 12 = 4 | 8 means both syncs are positive, and 132 = 128 | 4 means reduced with a
        /// positive horizontal sync. 13 = 1 | 4 | 8 means interlaced with both syncs positive, and
        /// 0 means both syncs are negative.
        /// </summary>
        private const uint VIDMOD_ATTRIB_INTERLACE = 1;
        private const uint VIDMOD_ATTRIB_H_SYNC_POSITIVE = 4;
        private const uint VIDMOD_ATTRIB_V_SYNC_POSITIVE = 8;
        private const uint VIDMOD_ATTRIB_REDUCED = 128;

        /// <summary>
        /// AllMode accepts every entry, NormalMode only entries without the reduced bit, and RbMode
        /// only those with it. Invalid satisfies none of the tests in GetVidParam, so a lookup with
        /// it always returns false.
        /// </summary>
        public enum EModeListType
        {
            Invalid,
            AllMode,
            NormalMode,
            RbMode
        }

        /// <summary>
        /// One table row holds the active size, the refresh rate in Hz, the pixel clock in kHz, the
        /// horizontal and vertical front porch, sync and back porch, and the attribute bits. The
        /// horizontal total is HActive + HFPorch + HSync + HBPorch, so 640x480 at 60 Hz gives 800
        /// pixels by 525 lines.
        /// </summary>
        public struct SDmtVidParam
        {
            public uint HActive;
            public uint VActive;
            public uint VRateHz;
            /// <summary>
            /// Pixel clock in kHz, e.g. 25175 for 25.175 MHz.
            /// </summary>
            public uint PixClockKHz;
            public uint HFPorch;
            public uint HSync;
            public uint HBPorch;
            public uint VFPorch;
            public uint VSync;
            public uint VBPorch;
            /// <summary>
            /// Holds a combination of the VIDMOD_ATTRIB_ bits.
            /// </summary>
            public uint Attributes;

            /// <summary>
            /// Arguments come in field order, which is also the column order of the table below.
            /// </summary>
            public SDmtVidParam(uint hActive, uint vActive, uint vRate_Hz, uint pixClockKHz, uint hFPorch,
                    uint hSync, uint hBPorch, uint vFPorch, uint vSync, uint vBPorch, uint attributes)
            {
                HActive = hActive;
                VActive = vActive;
                VRateHz = vRate_Hz;
                PixClockKHz = pixClockKHz;
                HFPorch = hFPorch;
                HSync = hSync;
                HBPorch = hBPorch;
                VFPorch = vFPorch;
                VSync = vSync;
                VBPorch = vBPorch;
                Attributes = attributes;
            }
        }

        /// <summary>
        /// Entry order matters because lookups count matches by position. For 1280x768 at 60 Hz
        /// under AllMode, index 0 is the 68,250 kHz reduced row and index 1 the 79,500 kHz normal
        /// one. Under NormalMode, index 0 gives the normal row. For 1366x768 at 60 Hz the normal
        /// row comes before the reduced one.
        /// </summary>
        public static readonly SDmtVidParam[] DmtTableV10Rev11 = new SDmtVidParam[]
        {
            new SDmtVidParam   (640,  350,  85,   31500,  32 ,  64,  96,  32, 3,  60,   4),
            new SDmtVidParam   (640,  400,  85,   31500,  32 ,  64,  96,  1 , 3,  41,   8),
            new SDmtVidParam   (720,  400,  85,   35500,  36 ,  72,  108, 1 , 3,  42,   8),
            new SDmtVidParam   (640,  480,  60,   25175,  16 ,  96,  48,  10, 2,  33,   0),
            new SDmtVidParam   (640,  480,  72,   31500,  24 ,  40,  128, 9 , 3,  28,   0),
            new SDmtVidParam   (640,  480,  75,   31500,  16 ,  64,  120, 1 , 3,  16,   0),
            new SDmtVidParam   (640,  480,  85,   36000,  56 ,  56,  80,  1 , 3,  25,   0),
            new SDmtVidParam   (800,  600,  56,   36000,  24 ,  72,  128, 1 , 2,  22,   12),
            new SDmtVidParam   (800,  600,  60,   40000,  40 ,  128, 88,  1 , 4,  23,   12),
            new SDmtVidParam   (800,  600,  72,   50000,  56 ,  120, 64,  37, 6,  23,   12),
            new SDmtVidParam   (800,  600,  75,   49500,  16 ,  80,  160, 1 , 3,  21,   12),
            new SDmtVidParam   (800,  600,  85,   56250,  32 ,  64,  152, 1 , 3,  27,   12),
            new SDmtVidParam   (800,  600,  120,  73250,  48 ,  32,  80,  3 , 4,  29,   132),
            new SDmtVidParam   (848,  480,  60,   33750,  16 ,  112, 112, 6 , 8,  23,   12),
            new SDmtVidParam   (1024, 768,  43,   44900,  8 ,  176,  56,  0 , 4,  20,   13),
            new SDmtVidParam   (1024, 768,  60,   65000,  24 ,  136, 160, 3 , 6,  29,   0),
            new SDmtVidParam   (1024, 768,  70,   75000,  24 ,  136, 144, 3 , 6,  29,   0),
            new SDmtVidParam   (1024, 768,  75,   78750,  16 ,  96,  176, 1 , 3,  28,   12),
            new SDmtVidParam   (1024, 768,  85,   94500,  48 ,  96,  208, 1 , 3,  36,   12),
            new SDmtVidParam   (1024, 768,  120,  115500, 48 ,  32,  80,  3 , 4,  38,   132),
            new SDmtVidParam   (1152, 864,  75,   108000, 64 ,  128, 256, 1 , 3,  32,   12),
            new SDmtVidParam   (1280, 768,  60,   68250,  48 ,  32,  80,  3 , 7,  12,   132),
            new SDmtVidParam   (1280, 768,  60,   79500,  64 ,  128, 192, 3 , 7,  20,   8),
            new SDmtVidParam   (1280, 768,  75,   102250, 80 ,  128, 208, 3 , 7,  27,   8),
            new SDmtVidParam   (1280, 768,  85,   117500, 80 ,  136, 216, 3 , 7,  31,   8),
            new SDmtVidParam   (1280, 768,  120,  140250, 48 ,  32,  80,  3 , 7,  35,   132),
            new SDmtVidParam   (1280, 800,  60,   71000,  48 ,  32,  80,  3 , 6,  14,   132),
            new SDmtVidParam   (1280, 800,  60,   83500,  72 ,  128, 200, 3 , 6,  22,   8),
            new SDmtVidParam   (1280, 800,  75,   106500, 80 ,  128, 208, 3 , 6,  29,   8),
            new SDmtVidParam   (1280, 800,  85,   122500, 80 ,  136, 216, 3 , 6,  34,   8),
            new SDmtVidParam   (1280, 800,  120,  146250, 48 ,  32,  80,  3 , 6,  38,   132),
            new SDmtVidParam   (1280, 960,  60,   108000, 96 ,  112, 312, 1 , 3,  36,   12),
            new SDmtVidParam   (1280, 960,  85,   148500, 64 ,  160, 224, 1 , 3,  47,   12),
            new SDmtVidParam   (1280, 960,  120,  175500, 48 ,  32,  80,  3 , 4,  50,   132),
            new SDmtVidParam   (1280, 1024, 60,   108000, 48 ,  112, 248, 1 , 3,  38,   12),
            new SDmtVidParam   (1280, 1024, 75,   135000, 16 ,  144, 248, 1 , 3,  38,   12),
            new SDmtVidParam   (1280, 1024, 85,   157500, 64 ,  160, 224, 1 , 3,  44,   12),
            new SDmtVidParam   (1280, 1024, 120,  187250, 48 ,  32,  80,  3 , 7,  50,   132),
            new SDmtVidParam   (1360, 768 , 60,   85500,  64 ,  112, 256, 3 , 6,  18,   12),
            new SDmtVidParam   (1360, 768 , 120,  148250, 48 ,  32,  80,  3 , 5,  37,   132),
            new SDmtVidParam   (1400, 1050, 60,   101000, 48 ,  32,  80,  3 , 4,  23,   132),
            new SDmtVidParam   (1400, 1050, 60,   121750, 88 ,  144, 232, 3 , 4,  32,   8),
            new SDmtVidParam   (1400, 1050, 75,   156000, 104 , 144, 248, 3 , 4,  42,   8),
            new SDmtVidParam   (1400, 1050, 85,   179500, 104 , 152, 256, 3 , 4,  48,   8),
            new SDmtVidParam   (1400, 1050, 120,  208000, 48 ,  32,  80,  3 , 4,  55,   132),
            new SDmtVidParam   (1440, 900 , 60,   88750,  48 ,  32,  80,  3 , 6,  17,   132),
            new SDmtVidParam   (1440, 900 , 60,   106500, 80 ,  152, 232, 3 , 6,  25,   8),
            new SDmtVidParam   (1440, 900 , 75,   136750, 96 ,  152, 248, 3 , 6,  33,   8),
            new SDmtVidParam   (1440, 900 , 85,   157000, 104 , 152, 256, 3 , 6,  39,   8),
            new SDmtVidParam   (1440, 900 , 120,  182750, 48 ,  32,  80,  3 , 6,  44,   132),
            new SDmtVidParam   (1600, 1200, 60,   162000, 64 ,  192, 304, 1 , 3,  46,   12),
            new SDmtVidParam   (1600, 1200, 65,   175500, 64 ,  192, 304, 1 , 3,  46,   12),
            new SDmtVidParam   (1600, 1200, 70,   189000, 64 ,  192, 304, 1 , 3,  46,   12),
            new SDmtVidParam   (1600, 1200, 75,   202500, 64 ,  192, 304, 1 , 3,  46,   12),
            new SDmtVidParam   (1600, 1200, 85,   229500, 64 ,  192, 304, 1 , 3,  46,   12),
            new SDmtVidParam   (1600, 1200, 120,  268250, 48 ,  32,  80,  3 , 4,  64,   132),
            new SDmtVidParam   (1680, 1050, 60,   119000, 48 ,  32,  80,  3 , 6,  21,   132),
            new SDmtVidParam   (1680, 1050, 60,   146250, 104 , 176, 280, 3 , 6,  30,   8),
            new SDmtVidParam   (1680, 1050, 75,   187000, 120 , 176, 296, 3 , 6,  40,   8),
            new SDmtVidParam   (1680, 1050, 85,   214750, 128 , 176, 304, 3 , 6,  46,   8),
            new SDmtVidParam   (1680, 1050, 120,  254500, 48 ,  32,  80,  3 , 6,  53,   132),
            new SDmtVidParam   (1792, 1344, 60,   204750, 128 , 200, 328, 1 , 3,  46,   8),
            new SDmtVidParam   (1792, 1344, 75,   261000, 96 ,  216, 352, 1 , 3,  69,   8),
            new SDmtVidParam   (1792, 1344, 120,  333250, 48 ,  32,  80,  3 , 4,  72,   132),
            new SDmtVidParam   (1856, 1392, 60,   218250, 96 ,  224, 352, 1 , 3,  43,   8),
            new SDmtVidParam   (1856, 1392, 75,   288000, 128 , 224, 352, 1 , 3,  104,  8),
            new SDmtVidParam   (1856, 1392, 120,  356500, 48 ,  32,  80,  3 , 4,  75,   132),
            new SDmtVidParam   (1920, 1200, 60,   154000, 48 ,  32,  80,  3 , 6,  26,   132),
            new SDmtVidParam   (1920, 1200, 60,   193250, 136 , 200, 336, 3 , 6,  36,   8),
            new SDmtVidParam   (1920, 1200, 75,   245250, 136 , 208, 344, 3 , 6,  46,   8),
            new SDmtVidParam   (1920, 1200, 85,   281250, 144 , 208, 352, 3 , 6,  53,   8),
            new SDmtVidParam   (1920, 1200, 120,  317000, 48 ,  32,  80,  3 , 6,  62,   132),
            new SDmtVidParam   (1920, 1440, 60,   234000, 128 , 208, 344, 1 , 3,  56,   8),
            new SDmtVidParam   (1920, 1440, 75,   297000, 144 , 224, 352, 1 , 3,  56,   8),
            new SDmtVidParam   (1920, 1440, 120,  380500, 48 ,  32,  80,  3 , 4,  78,   132),
            new SDmtVidParam   (2560, 1600, 60,   268500, 48 ,  32,  80,  3 , 6,  37,   132),
            new SDmtVidParam   (2560, 1600, 60,   348500, 192 , 280, 472, 3 , 6,  49,   8),
            new SDmtVidParam   (2560, 1600, 75,   443250, 208 , 280, 488, 3 , 6,  63,   8),
            new SDmtVidParam   (2560, 1600, 85,   505250, 208 , 280, 488, 3 , 6,  73,   8),
            new SDmtVidParam   (2560, 1600, 120,  552750, 48 ,  32,  80,  3 , 6,  85,   132),

            /*** DMT Timings from Specification v1.0, Revision 12***/
            new SDmtVidParam (1366, 768, 60 , 85500 , 70 , 143 , 213 , 3 , 3 , 24 , 12),
            new SDmtVidParam (1920, 1080, 60 , 148500 , 88 , 44 , 148 , 4 , 5 , 36 , 12),
            new SDmtVidParam (1280, 720, 60 , 74250 , 110 , 40 , 220 , 5 , 5 , 20 , 12),
            new SDmtVidParam (1366, 768, 60 , 72000 , 14 , 56 , 64 , 1 , 3 , 28 , 140),
            new SDmtVidParam (1600, 900, 60 , 108000 , 24 , 80 , 96 , 1 , 3 , 96 , 140),
            new SDmtVidParam (2048, 1152, 60 , 156750 , 48 , 32 , 80 , 3 , 5 , 25 , 140),
            new SDmtVidParam (4096, 2160, 60 , 556744, 8, 32, 40, 48, 8, 6, 132),
            new SDmtVidParam (4096 , 2160 , 59 , 556188 , 8 , 32 , 40 , 48 , 8 , 6 , 132),
        };

        /// <summary>
        /// Zero for hActive, vActive or vRateInHz means no filter on that field. The index is
        /// zero-based and counts only entries that pass every filter, in table order. For example,
        /// 1600 by 1200 with NormalMode and index 2 skips the 60 and 65 Hz rows and returns the 70
        /// Hz one.
        /// </summary>
        public static bool GetVidParam(UInt32 index, VidParamTiming vidParam, uint hActive = 0, uint vActive = 0,
                                       uint vRateInHz = 0, EModeListType modeListType = EModeListType.AllMode)
        {
            UInt32 dmtVidParamTableSize = (uint)DmtTableV10Rev11.Length;
            bool success = false;
            uint p256entry = 0;
            uint tableItemIndex = 0;

            // Stops at the first entry whose position matches, so later entries are not visited.
            while ((!success) && (p256entry < dmtVidParamTableSize))
            {
                SDmtVidParam dmtVidParam = DmtTableV10Rev11[p256entry];
                bool isVESAReducedMode = (dmtVidParam.Attributes & VIDMOD_ATTRIB_REDUCED) == VIDMOD_ATTRIB_REDUCED;

                if ((hActive == 0) || (hActive == dmtVidParam.HActive))
                {
                    if ((vActive == 0) || (vActive == dmtVidParam.VActive))
                    {
                        if ((vRateInHz == 0) || (vRateInHz == dmtVidParam.VRateHz))
                        {
                            // && binds tighter than ||, and & between two bools is a logical AND
                            // that evaluates both sides. The test therefore reads: AllMode, or
                            // NormalMode with a non-reduced entry, or RbMode with a reduced entry.
                            if ((modeListType == EModeListType.AllMode) ||
                                ((modeListType == EModeListType.NormalMode) && !isVESAReducedMode ||
                                modeListType == EModeListType.RbMode & isVESAReducedMode))
                            {
                                if (tableItemIndex == index)
                                {
                                    success = true;
                                    // With a null target, success is still reported but nothing is
                                    // written, which makes the call an existence check.
                                    if (vidParam != null)
                                    {
                                        ConvertVidParam(ref dmtVidParam, vidParam);
                                    }
                                }
                                // Counts every entry that passes the filters, including the
                                // matching one, so positions run 0, 1, 2 and so on across matches
                                // only.
                                tableItemIndex++;
                            }
                        }
                    }
                }
                p256entry++;
            }
            return success;
        }

        /// <summary>
        /// Clears the target, copies one table entry into it, then derives the horizontal rate and
        /// decodes the attribute bits. The struct is passed by ref so its 11 fields are not copied
        /// for the call; it is only read.
        /// </summary>
        private static void ConvertVidParam(ref SDmtVidParam dmtVidParam, VidParamTiming vidParam)
        {
            vidParam.ClearData();
            vidParam.SetHorizontalActive(dmtVidParam.HActive);
            vidParam.SetHorizontalFrontPorch(dmtVidParam.HFPorch);
            vidParam.SetHorizontalSync(dmtVidParam.HSync);
            vidParam.SetHorizontalBackPorch(dmtVidParam.HBPorch);
            vidParam.SetVerticalActive(dmtVidParam.VActive);
            vidParam.SetVerticalFrontPorch(dmtVidParam.VFPorch);
            vidParam.SetVerticalSync(dmtVidParam.VSync);
            vidParam.SetVerticalBackPorch(dmtVidParam.VBPorch);
            vidParam.SetPixelClockInKiloHz(dmtVidParam.PixClockKHz);
            vidParam.SetVerticalRateInHz(dmtVidParam.VRateHz);
            // Requested from the target only after every timing field and the pixel clock from
            // this entry have been set on it. The table has no horizontal-rate column, so this is
            // the only source of that value.
            var iHRateHz = vidParam.ComputeHorizontalRateInHz();
            vidParam.SetHorizontalRateInHz(iHRateHz);
            // Each flag is decoded by masking: 140 & 4 = 4 gives a positive horizontal sync, while
            // 8 & 4 = 0 gives a negative one.
            bool IsHsyncPositive = (dmtVidParam.Attributes & VIDMOD_ATTRIB_H_SYNC_POSITIVE) == VIDMOD_ATTRIB_H_SYNC_POSITIVE;
            vidParam.SetHorizontalPolarityPositive(IsHsyncPositive);
            bool IsVsyncPositive = (dmtVidParam.Attributes & VIDMOD_ATTRIB_V_SYNC_POSITIVE) == VIDMOD_ATTRIB_V_SYNC_POSITIVE;
            vidParam.SetVerticalPolarityPositive(IsVsyncPositive);
            bool isInterlaced = (dmtVidParam.Attributes & VIDMOD_ATTRIB_INTERLACE) == VIDMOD_ATTRIB_INTERLACE;
            vidParam.SetInterlaced(isInterlaced);

            // The reduced bit alone picks the family, so 132 becomes DmtRb and 12 becomes Dmt.
            bool isVESAReducedMode = (dmtVidParam.Attributes & VIDMOD_ATTRIB_REDUCED) == VIDMOD_ATTRIB_REDUCED;
            if (isVESAReducedMode)
            {
                vidParam.SetVideoFamilyType(VidParamTiming.EVidParamType.DmtRb);
            }
            else
            {
                vidParam.SetVideoFamilyType(VidParamTiming.EVidParamType.Dmt);
            }
        }

    }
}
