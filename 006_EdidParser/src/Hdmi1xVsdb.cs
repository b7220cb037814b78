namespace EdidParser;

/// <summary>
/// HDMI 1.x Vendor-Specific Data Block of a CEA-861 extension (HDMI 1.4b, 8.3.2). The buffer
/// starts at the payload, just after the data block header byte: IEEE OUI 00-0C-03 (little
/// endian), source physical address, then the optional flag, TMDS, latency and HDMI video fields.
/// </summary>
internal class Hdmi1xVsdb
{
    private const uint HdmiIeeeOui = 0x000C03;
    private const uint MinLength = 5;
    private const uint LatencyFlagsOffset = 7;

    /// <summary>
    /// HDMI_VIC 1..4 as CEA-861 VICs: 3840x2160 at 30, 25 and 24 Hz, 4096x2160 at 24 Hz.
    /// </summary>
    private static readonly uint[] HdmiVicToCea861Vic = { 0, 95, 94, 93, 98 };

    private readonly List<uint> cea861Vics = new();

    public Hdmi1xVsdb(uint length, ref byte[] buffer)
    {
        if (!IsSupported(length, ref buffer) || length <= LatencyFlagsOffset)
        {
            return;
        }

        uint offset = LatencyFlagsOffset;
        byte flags = buffer[offset++];
        if ((flags & 0x80) != 0)
        {
            offset += 2; // Video_Latency, Audio_Latency
        }
        if ((flags & 0x40) != 0)
        {
            offset += 2; // Interlaced_Video_Latency, Interlaced_Audio_Latency
        }
        if ((flags & 0x20) == 0)
        {
            return; // HDMI_Video_present clear: no HDMI_VIC list
        }

        offset++; // 3D_present, 3D_Multi_present, Image_Size
        if (offset >= length)
        {
            return;
        }

        uint vicCount = (uint)buffer[offset++] >> 5; // HDMI_VIC_LEN; HDMI_3D_LEN follows the list
        for (uint i = 0; i < vicCount && offset + i < length; i++)
        {
            uint hdmiVic = buffer[offset + i];
            if (hdmiVic > 0 && hdmiVic < HdmiVicToCea861Vic.Length)
            {
                cea861Vics.Add(HdmiVicToCea861Vic[hdmiVic]);
            }
        }
    }

    public static bool IsSupported(uint length, ref byte[] buffer)
    {
        return buffer != null && length >= MinLength && buffer.Length >= length
               && (buffer[0] | (buffer[1] << 8) | (buffer[2] << 16)) == HdmiIeeeOui;
    }

    /// <summary>
    /// The CEA-861 VIC of the index-th known HDMI_VIC, or 0 past the end.
    /// </summary>
    public uint EnumCea861Vic(uint index)
    {
        return index < cea861Vics.Count ? cea861Vics[(int)index] : 0;
    }
}
