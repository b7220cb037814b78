/*
 * Builds a two-block EDID in memory, sets its checksums and checks what EdidParser reads from it.
 * It also checks that a broken header or a short buffer marks initialisation as failed and leaves
 * empty results.
 */
using System.Text;
using EdidParser;
using Xunit;

namespace EdidParserTests;

public class EdidParserTests
{
    // 1920x1080@60 detailed timing: 148.5 MHz, H 1920+280 (fp 88, sync 44), V 1080+45 (fp 4, sync 5), +H +V.
    private static readonly byte[] Dtd1080p60 =
        { 0x02, 0x3A, 0x80, 0x18, 0x71, 0x38, 0x2D, 0x40, 0x58, 0x2C, 0x45, 0x00, 0x13, 0x8E, 0x21, 0x00, 0x00, 0x1E };

    /// <summary>
    /// Base block ("DEL", product 0x1234, preferred 1080p60, name and serial descriptors) and a
    /// CEA-861 extension (video data block, HDMI VSDB with HDMI_VIC 1), both with valid checksums.
    /// </summary>
    private static byte[] BuildEdid()
    {
        // Two 128-byte blocks: the base block and one extension.
        var edid = new byte[256];
        // The fixed 8-byte header that the header case below breaks.
        new byte[] { 0x00, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 }.CopyTo(edid, 0);
        edid[8] = 0x10; edid[9] = 0xAC;                      // D-E-L, 5 bits each, big endian
        edid[10] = 0x34; edid[11] = 0x12;                    // product code
        BitConverter.GetBytes(87654321u).CopyTo(edid, 12);   // numeric serial
        edid[17] = 30; edid[18] = 1; edid[19] = 4;           // 2020, EDID 1.4
        edid[20] = 0xA5; edid[24] = 0x3A;
        for (int i = 38; i < 54; i++) edid[i] = 0x01;        // no standard timings
        // The four 18-byte descriptor slots start at 54, 72, 90 and 108, and the preferred mode
        // takes the first.
        Dtd1080p60.CopyTo(edid, 54);
        Descriptor(0xFC, "TEST MONITOR").CopyTo(edid, 72);
        Descriptor(0xFF, "SN0042").CopyTo(edid, 90);
        Descriptor(0x10, "").CopyTo(edid, 108);
        // Extension count: one block follows the base block.
        edid[126] = 1;
        byte[] cea = { 0x02, 0x03, 19, 0x71, 0x42, 0x90, 0x04,
                       0x6B, 0x03, 0x0C, 0x00, 0x10, 0x00, 0x00, 0x00, 0x20, 0x00, 0x20, 0x01 };
        cea.CopyTo(edid, 128);
        // Checksums are written last, after every other byte of their block is set; otherwise a
        // block's sum would no longer be zero modulo 256.
        edid[127] = Checksum(edid, 0);
        edid[255] = Checksum(edid, 128);
        return edid;
    }

    private static byte[] Descriptor(byte type, string text)
    {
        var d = new byte[18];
        d[3] = type;
        // Text ends with a newline and is padded with spaces to 13 bytes. Text over 12 characters
        // gives more than the 13 bytes free from offset 5, and CopyTo throws. For empty text only
        // the type byte is set.
        byte[] padded = Encoding.ASCII.GetBytes((text + "\n").PadRight(13));
        if (text.Length > 0) padded.CopyTo(d, 5);
        return d;
    }

    /// <summary>
    /// Makes a block's 128 bytes sum to zero modulo 256. If the first 127 bytes sum to 4660, then
    /// 4660 % 256 is 52 and the checksum is 204. A sum already divisible by 256 gives 256, which
    /// the cast turns into 0.
    /// </summary>
    private static byte Checksum(byte[] edid, int start) =>
        (byte)(256 - edid.Skip(start).Take(127).Sum(b => b) % 256);

    [Fact]
    public void Parses_identity_and_preferred_mode()
    {
        var parser = new EdidParser.EdidParser(BuildEdid());

        Assert.False(parser.InitializationFailed);
        Assert.Equal("Dell Computer Corp.", parser.ManufacturerName);
        Assert.Equal("TEST MONITOR", parser.ModelName);
        Assert.Equal("SN0042", parser.SerialNumber);
        VidParamTiming mode = parser.PreferredMode;
        Assert.Equal(1920u, mode.GetHorizontalActive());
        Assert.Equal(1080u, mode.GetVerticalActive());
        // 148.5 MHz over a total of 2200 by 1125 pixels gives 148500000 / 2475000 = 60 Hz.
        Assert.Equal(60u, mode.GetVerticalRateInHz());
        Assert.Equal(148500000u, mode.GetPixelClockInHz());
        // Back porch is blanking minus front porch and sync: 280 − 88 − 44 = 148 horizontally and
        // 45 − 4 − 5 = 36 vertically.
        Assert.Equal(148u, mode.GetHorizontalBackPorch());
        Assert.Equal(36u, mode.GetVerticalBackPorch());
    }

    [Theory]
    [InlineData("header")]
    [InlineData("length")]
    public void Rejects_malformed_buffer(string fault)
    {
        byte[] edid = BuildEdid();
        // The header case breaks the fixed header; the other case cuts the buffer to 200 bytes,
        // which leaves the extension block incomplete.
        if (fault == "header") edid[1] = 0x00;
        else edid = edid.Take(200).ToArray();

        var parser = new EdidParser.EdidParser(edid);

        Assert.True(parser.InitializationFailed);
        Assert.Equal(string.Empty, parser.ModelName);
        Assert.Equal(0u, parser.PreferredMode.GetHorizontalActive());
    }
}
