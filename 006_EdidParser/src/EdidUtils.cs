using System.Runtime.InteropServices;

namespace EdidParser;

/// <summary>
/// Helpers shared by the base block and the extension blocks (VESA E-EDID 1.4).
/// </summary>
internal static class EdidUtils
{
    /// <summary>
    /// 18-byte Detailed Timing Descriptor (E-EDID 1.4, 3.10.2), as found in the base block and in
    /// CEA-861 extensions.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SEdidDetailedRaw
    {
        public ushort PixelClock;          // 10 kHz units, little endian
        public byte HActiveLow;
        public byte HBlankingLow;
        public byte HActiveBlankingHigh;   // bits 7-4: active bits 11-8, bits 3-0: blanking bits 11-8
        public byte VActiveLow;
        public byte VBlankingLow;
        public byte VActiveBlankingHigh;
        public byte HSyncOffsetLow;
        public byte HSyncWidthLow;
        public byte VSyncOffsetWidthLow;   // bits 7-4: offset bits 3-0, bits 3-0: width bits 3-0
        public byte SyncHigh;              // bits 9-8 of H offset, H width, bits 5-4 of V offset, V width
        public byte HImageSizeLow;
        public byte VImageSizeLow;
        public byte ImageSizeHigh;
        public byte HBorder;
        public byte VBorder;
        public byte Flags;                 // bit 7 interlaced, bits 6-5 stereo, bits 4-1 sync definition
    }

    /// <summary>
    /// True when the first size bytes add up to 0 modulo 256.
    /// </summary>
    public static bool Is8BitsChecksumValid(uint size, ref byte[] data)
    {
        if (data == null || size == 0 || size > data.Length)
        {
            return false;
        }

        byte sum = 0;
        for (int i = 0; i < size; i++)
        {
            sum += data[i];
        }

        return sum == 0;
    }

    /// <summary>
    /// Fills vidParam from a detailed timing descriptor; false when the descriptor has no clock
    /// or no active area. A null vidParam only reports whether the descriptor is a timing.
    /// </summary>
    public static bool ConvertDetailedDescriptorToVidParam(ref SEdidDetailedRaw detailedRaw, ref VidParamTiming vidParam)
    {
        uint hActive = detailedRaw.HActiveLow | ((uint)(detailedRaw.HActiveBlankingHigh >> 4) << 8);
        uint hBlanking = detailedRaw.HBlankingLow | ((uint)(detailedRaw.HActiveBlankingHigh & 0x0F) << 8);
        uint vActive = detailedRaw.VActiveLow | ((uint)(detailedRaw.VActiveBlankingHigh >> 4) << 8);
        uint vBlanking = detailedRaw.VBlankingLow | ((uint)(detailedRaw.VActiveBlankingHigh & 0x0F) << 8);
        if (detailedRaw.PixelClock == 0 || hActive == 0 || vActive == 0)
        {
            return false;
        }

        if (vidParam is null)
        {
            return true;
        }

        uint hSyncOffset = detailedRaw.HSyncOffsetLow | ((uint)(detailedRaw.SyncHigh >> 6) << 8);
        uint hSyncWidth = detailedRaw.HSyncWidthLow | ((uint)((detailedRaw.SyncHigh >> 4) & 0x03) << 8);
        uint vSyncOffset = (uint)(detailedRaw.VSyncOffsetWidthLow >> 4) | ((uint)((detailedRaw.SyncHigh >> 2) & 0x03) << 4);
        uint vSyncWidth = (uint)(detailedRaw.VSyncOffsetWidthLow & 0x0F) | ((uint)(detailedRaw.SyncHigh & 0x03) << 4);
        bool interlaced = (detailedRaw.Flags & 0x80) != 0;

        vidParam.ClearData();
        vidParam.SetPixelClockInKiloHz(detailedRaw.PixelClock * 10u);
        vidParam.SetInterlaced(interlaced);

        vidParam.SetHorizontalActive(hActive);
        vidParam.SetHorizontalFrontPorch(hSyncOffset);
        vidParam.SetHorizontalSync(hSyncWidth);
        vidParam.SetHorizontalBackPorch(hBlanking - hSyncOffset - hSyncWidth);

        // An interlaced descriptor gives the lines of one field; the timing objects hold the
        // frame's active lines with per-field blanking, as the CEA table does (1080i: 540 -> 1080).
        vidParam.SetVerticalActive(interlaced ? vActive * 2 : vActive);
        vidParam.SetVerticalFrontPorch(vSyncOffset);
        vidParam.SetVerticalSync(vSyncWidth);
        vidParam.SetVerticalBackPorch(vBlanking - vSyncOffset - vSyncWidth);

        // Sync definition: 11 = digital separate (bit 2 V, bit 1 H polarity), 10 = digital
        // composite (bit 1 H polarity); analog sync carries no polarity.
        uint syncType = (uint)(detailedRaw.Flags >> 3) & 0x03;
        vidParam.SetHorizontalPolarityPositive(syncType >= 2 && (detailedRaw.Flags & 0x02) != 0);
        vidParam.SetVerticalPolarityPositive(syncType == 3 && (detailedRaw.Flags & 0x04) != 0);
        vidParam.Set3D((detailedRaw.Flags & 0x60) != 0);

        vidParam.SetHorizontalRateInHz(vidParam.ComputeHorizontalRateInHz());
        vidParam.SetVerticalRateInHz(vidParam.ComputeVerticalRateInHz());
        vidParam.SetVideoFamilyType(VidParamTiming.EVidParamType.Ddc);
        return true;
    }
}
