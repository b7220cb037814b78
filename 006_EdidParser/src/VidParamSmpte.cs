/*
 * Looks up fixed 2048x1080 timings in a built-in table and copies the chosen row into a
 * VidParamTiming. GetVidParam scans SmpteTable in order. It skips rows that fail the non-zero
 * width, height and vertical-rate filters and picks the index-th row that passes. ConvertVidParam
 * then clears the target and writes each timing value. It derives the horizontal rate from the
 * values it just wrote, decodes the attribute bits and tags the result as the Smpte family.
 */
namespace EdidParser;

public class VidParamSmpte
{
    /// <summary>
    /// One table row holds the active size, refresh rate, pixel clock in kHz, porch and sync
    /// widths, and attribute bits that use the masks in VidParamTiming.EVidParamAttribute.
    /// </summary>
    public struct SSmpteVidParam
    {
        public uint Index;
        public uint HActive;
        public uint VActive;
        public uint VRateHz;
        public uint PixClockKHz;                     // Clock rate in KHz
        public uint HFPorch;                         // SMPTE to support 32-bit fields
        public uint HSync;                           // SMPTE to support 32-bit fields
        public uint HBPorch;                         // SMPTE to support 32-bit fields
        public uint VFPorch;                         // Periods in Horizontal so support 32-bit fields
        public uint VSync;                           // Periods in Horizontal so support 32-bit fields
        public uint VBPorch;                         // Periods in Horizontal so support 32-bit fields
        public uint Attributes;

        public SSmpteVidParam(uint index, uint hActive, uint vActive, uint vRateHz, uint pixClockKHz, uint hFPorch,
            uint hSync, uint hBPorch, uint vFPorch, uint vSync, uint vBPorch, uint attributes)
        {
            Index = index;
            HActive = hActive;
            VActive = vActive;
            VRateHz = vRateHz;
            PixClockKHz = pixClockKHz;
            HFPorch = hFPorch;
            HSync = hSync;
            HBPorch = hBPorch;
            VFPorch = vFPorch;
            VSync = vSync;
            VBPorch = vBPorch;
            Attributes = attributes;
        }
    };

    /// <summary>
    /// Returns true only when the index-th row that passes the filters exists, and a zero filter
    /// matches every row. The row's own Index field is never read, so index counts positions among
    /// matching rows. Example: vRateInHz 50 leaves only row 3, so index 0 returns true and index 1
    /// returns false. With all filters zero, index 9 returns row 10.
    /// </summary>
    public static bool GetVidParam(uint index, VidParamTiming vidParam,
        uint hActive = 0, uint vActive = 0, uint vRateInHz = 0)
    {
        bool error;
        uint mode;

        var table = SmpteTable;

        var maxMode = (uint)table.Length;

        uint realIndex;
        realIndex = 0;
        mode = 0;

        error = false;
        // Once the requested row is reached the flag ends the scan, so later rows are never
        // converted.
        while (!error && mode < maxMode)
        {
            var es = table[mode];

            if (hActive != 0 && hActive != es.HActive)
            {
                mode++;
                continue;
            }

            if (vActive != 0 && vActive != es.VActive)
            {
                mode++;
                continue;
            }

            if (vRateInHz != 0 && vRateInHz != es.VRateHz)
            {
                mode++;
                continue;
            }


            // realIndex only advances for rows that passed every filter. When vidParam is null the
            // match is still reported, but nothing is written.
            if (realIndex == index)
            {
                error = true;
                if (vidParam != null)
                {
                    ConvertVidParam(ref es, vidParam);
                }
            }
            realIndex++;


            mode++;
        }

        return error;
    }

    /// <summary>
    /// ClearData runs first, so fields this method never sets, such as the 4:2:0 and 3D flags, go
    /// back to their defaults.
    /// </summary>
    private static void ConvertVidParam(ref SSmpteVidParam smpteVidParam,
        VidParamTiming vidParam)
    {
        vidParam.ClearData();
        vidParam.SetHorizontalActive(smpteVidParam.HActive);
        vidParam.SetHorizontalFrontPorch(smpteVidParam.HFPorch);
        vidParam.SetHorizontalSync(smpteVidParam.HSync);
        vidParam.SetHorizontalBackPorch(smpteVidParam.HBPorch);

        vidParam.SetVerticalActive(smpteVidParam.VActive);
        vidParam.SetVerticalFrontPorch(smpteVidParam.VFPorch);
        vidParam.SetVerticalSync(smpteVidParam.VSync);
        vidParam.SetVerticalBackPorch(smpteVidParam.VBPorch);

        vidParam.SetPixelClockInKiloHz(smpteVidParam.PixClockKHz);
        vidParam.SetVerticalRateInHz(smpteVidParam.VRateHz);
        // This must come after the horizontal and pixel clock setters, because
        // ComputeHorizontalRateInHz reads those values back. For row 1 with zero overscan,
        // 148500000 Hz is divided by 2048+24+44+84 = 2200 pixels.
        vidParam.SetHorizontalRateInHz(vidParam.ComputeHorizontalRateInHz());


        // Every row stores 12, which is 0x04 | 0x08, so each converted row gets positive
        // horizontal and vertical sync and is not interlaced.
        var positiveHSync = ((smpteVidParam.Attributes & (uint)VidParamTiming.EVidParamAttribute.PositiveHSyncMask) ==
                             (uint)VidParamTiming.EVidParamAttribute.PositiveHSyncMask);
        vidParam.SetHorizontalPolarityPositive(positiveHSync);

        var positiveVSync = ((smpteVidParam.Attributes & (uint)VidParamTiming.EVidParamAttribute.PositiveVSyncMask) ==
                             (uint)VidParamTiming.EVidParamAttribute.PositiveVSyncMask);
        vidParam.SetVerticalPolarityPositive(positiveVSync);

        var isInterlaced = ((smpteVidParam.Attributes & (uint)VidParamTiming.EVidParamAttribute.InterlacedMask) ==
                            (uint)VidParamTiming.EVidParamAttribute.InterlacedMask);
        vidParam.SetInterlaced(isInterlaced);

        vidParam.SetVideoFamilyType(VidParamTiming.EVidParamType.Smpte);
    }

    /// <summary>
    /// Rows are searched in array order, so reordering them changes which row a given index
    /// returns.
    /// </summary>
    public static readonly SSmpteVidParam[] SmpteTable = new[]
    {
        //       #   HA    VA   VR    PC   HF  HS  HB  VF  VS  VB  HSync VSync Att
        //       =   ==    ==   ==    ==   ==  ==  ==  ==  ==  ==
        new SSmpteVidParam(1, 2048, 1080, 60, 148500, 24, 044, 084, 04, 05, 036, 12)
        ,
        new SSmpteVidParam(2, 2048, 1080, 59, 148350, 24, 044, 084, 04, 05, 036, 12)
        ,
        new SSmpteVidParam(3, 2048, 1080, 50, 148500, 24, 044, 524, 04, 05, 036, 12)
        ,
        new SSmpteVidParam(4, 2048, 1080, 48, 148500, 24, 044, 634, 04, 05, 036, 12)
        ,
        new SSmpteVidParam(5, 2048, 1080, 47, 148350, 24, 044, 634, 04, 05, 036, 12)
        ,
        new SSmpteVidParam(6, 2048, 1080, 30, 74250, 24, 044, 084, 04, 05, 036, 12)
        ,
        new SSmpteVidParam(7, 2048, 1080, 29, 74175, 24, 044, 084, 04, 05, 036, 12)
        ,
        new SSmpteVidParam(8, 2048, 1080, 25, 74250, 24, 044, 524, 04, 05, 036, 12)
        ,
        new SSmpteVidParam(9, 2048, 1080, 24, 74250, 24, 044, 634, 04, 05, 036, 12)
        ,
        new SSmpteVidParam(10, 2048, 1080, 23, 74175, 24, 044, 634, 04, 05, 036, 12)
    };
}
