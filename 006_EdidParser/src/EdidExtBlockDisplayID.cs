/*
 * Parses a DisplayID extension block from an EDID buffer and exposes its detailed timings and
 * tiled-display topology through the EDIDExtBlock overrides. The constructor first runs
 * IsSupported, copies the buffer, then walks the data blocks starting at byte 5. During the walk
 * it records the header and start offset of each Type I, Type II and tile topology block in two
 * dictionaries whose lists stay aligned by index. Only a walk that rejects no block reaches
 * ExtractDetailedTimings, which copies the raw timing descriptors into per-type lists. GetDetailed
 * converts one stored descriptor per call into a VidParamTiming, and the topology getters reread
 * bytes of the copied buffer at the first recorded tile topology offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using static EdidParser.EDIDExtBlock;

using Dis_Off = EdidParser.EdidExtBlockDisplayID.DisplayID_Offsets;
using Dis_TopOff = EdidParser.EdidExtBlockDisplayID.DisplayID_DataBlockTopologyOffset;

namespace EdidParser
{
  // http://www.vesa.org/wp-content/uploads/2020/02/DisplayID2.0R1_Ballot3.pdf

  public class EdidExtBlockDisplayID : EDIDExtBlock
  {
    /// <summary>
    /// Three-byte header that starts every data block: a tag, a packed byte whose low three bits
    /// are the block revision, and the payload length. The payload follows the header, so the next
    /// block begins at header offset + 3 + Length.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 3)]
    readonly struct SDataBlockHeader
    {
      [FieldOffset(0)]
      readonly byte tag;
      [FieldOffset(1)]
      readonly byte packedField1;
      [FieldOffset(2)]
      readonly byte length;

      public byte Tag => tag;
      /// <summary>
      /// Keeps bits 0-2 only, so the revision is 0 to 7; the walk compares this value against the
      /// per-tag limits.
      /// </summary>
      public byte Revision => (byte)(packedField1 & 0b111);
      public byte Reserved => (byte)((packedField1 & 0b1111_1000) >> 3);
      public byte Length => length;
    }

    /// <summary>
    /// Single capability byte of a tile topology block, read at offset 3 from that block's header,
    /// which is the first payload byte.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 1)]
    readonly struct SDisplayIdTopologyCapabilities
    {
      [FieldOffset(0)]
      readonly byte packedField1;

      /// <summary>
      /// Bits 0-2; GetTiledDisplayCapabilities maps the values 1, 2 and 3 to the location, scaled
      /// and cloned flags, and every other value to all three false.
      /// </summary>
      public byte SingleTileBehavior => (byte)((packedField1 & 0b000_00111));
      /// <summary>
      /// Bits 3-4 shifted down, giving 0 to 3; only the value 1 sets partialUseTileLocation to
      /// true.
      /// </summary>
      public byte PartialTileBehavior => (byte)(((uint)(packedField1 & 0b000_11000)) >> 3);
      public byte Reserved1 => (byte)(((uint)(packedField1 & 0b0010_0000)) >> 5);
      public byte BezelInfoAvailable => (byte)(((uint)(packedField1 & 0b0100_0000)) >> 6);
      public byte SingleEnclosure => (byte)(((uint)(packedField1 & 0b1000_0000)) >> 7);
    }

    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 20)]
    readonly struct SDisplayIdType1DetailedRaw
    {
      [FieldOffset(0)]
      readonly uint packedField1;
      [FieldOffset(4)]
      readonly uint packedField2;
      [FieldOffset(8)]
      readonly uint packedField3;
      [FieldOffset(12)]
      readonly uint packedField4;
      [FieldOffset(16)]
      readonly uint packedField5;

      /// <summary>
      /// Low 24 bits, bytes 0-2; the conversion turns (value + 1) into kHz by multiplying by 10.
      /// </summary>
      public uint PixelClock => (((uint)(packedField1 & 0x00FFFFFF)));
      public uint AspectRatio => (((uint)(packedField1 & 0b00000111_00000000_00000000_00000000)) >> 24);
      public uint Reserved => (((uint)(packedField1 & 0b00001000_00000000_00000000_00000000)) >> 27);
      public uint IsInterlaced => (((uint)(packedField1 & 0b00010000_00000000_00000000_00000000)) >> 28);
      public uint Stereo3D => (((uint)(packedField1 & 0b01100000_00000000_00000000_00000000)) >> 29);
      public uint HasPreferredDetailedTiming => (((uint)(packedField1 & 0b10000000_00000000_00000000_00000000)) >> 31);
      /// <summary>
      /// Each 16-bit horizontal and vertical field comes from one half of a word: the low half for
      /// active or offset, the high half for blanking or width.
      /// </summary>
      public uint HActive => ((packedField2 & 0x0000FFFF));
      public uint HBlanking => (((uint)(packedField2 & 0xFFFF0000)) >> 16);
      /// <summary>
      /// Sync offsets keep 15 bits because bit 15 of the same half holds the sync polarity.
      /// </summary>
      public uint HSyncOffset => ((packedField3 & 0x00007FFF));
      public uint HSyncPolarity => (((uint)(packedField3 & 0x00008000)) >> 15);
      public uint HSyncWidth => (((uint)(packedField3 & 0xFFFF0000)) >> 16);
      public uint VActive => ((packedField4 & 0x0000FFFF));
      public uint VBlanking => (((uint)(packedField4 & 0xFFFF0000)) >> 16);
      public uint VSyncOffset => ((packedField5 & 0x00007FFF));
      public uint VSyncPolarity => (((uint)(packedField5 & 0x00008000)) >> 15);
      public uint VSyncWidth => (((uint)(packedField5 & 0xFFFF0000)) >> 16);
    }

    /// <summary>
    /// One 11-byte Type II detailed timing. Horizontal values here count groups of 8 pixels;
    /// ConvertDetailedType2ToVidParam multiplies them back, while vertical values stay in lines.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 11)]
    readonly struct SDisplayIdType2DetailedRaw
    {
      [FieldOffset(0)]
      readonly byte pixelClock0;
      [FieldOffset(1)]
      readonly byte pixelClock1;
      [FieldOffset(2)]
      readonly byte pixelClock2;
      [FieldOffset(3)]
      readonly byte packedField1;
      [FieldOffset(4)]
      readonly byte uiHActiveLow;
      [FieldOffset(5)]
      readonly byte packedField2;

      [FieldOffset(6)]
      readonly byte packedField3;
      [FieldOffset(7)]
      readonly byte vActiveLow;
      [FieldOffset(8)]
      readonly byte packedField4;
      [FieldOffset(9)]
      readonly byte vBlanking;
      [FieldOffset(10)]
      readonly byte packedField5;
      /// <summary>
      /// The three pixel clock bytes, least significant first; ConvertDetailedType2ToVidParam joins
      /// them into one 24-bit value.
      /// </summary>
      public byte[] PixelClock => new byte[] { pixelClock0, pixelClock1, pixelClock2 };
      public byte Reserved1 => (byte)(packedField1 & 0b0000_0011);
      public byte VSyncPolarity => (byte)(((uint)(packedField1 & 0b0000_0100)) >> 2);
      public byte HSyncPolarity => (byte)(((uint)(packedField1 & 0b0000_1000)) >> 3);
      public byte IsInterlaced => (byte)(((uint)(packedField1 & 0b0001_0000)) >> 4);
      public byte Stereo3D => (byte)(((uint)(packedField1 & 0b0110_0000)) >> 5);
      public byte IsPreferredDetailedTiming => (byte)(((uint)(packedField1 & 0b1000_0000)) >> 7);
      public byte HActiveLow => uiHActiveLow;
      /// <summary>
      /// Only bit 0 of byte 5 belongs to the horizontal active count, making it a 9-bit value
      /// together with HActiveLow.
      /// </summary>
      public byte HActiveHigh => (byte)((packedField2 & 0b0000_0001));
      /// <summary>
      /// The upper seven bits of byte 5, so horizontal blanking ranges 0 to 127 groups of 8 pixels.
      /// </summary>
      public byte HBlanking => (byte)(((uint)(packedField2 & 0b1111_1110)) >> 1);
      public byte HSyncWidth => (byte)(packedField3 & 0b0000_1111);
      public byte HSyncOffset => (byte)(((uint)(packedField3 & 0b1111_0000)) >> 4);
      public byte VActiveLow => vActiveLow;
      /// <summary>
      /// Low nibble of byte 8, giving vertical active 12 bits together with VActiveLow.
      /// </summary>
      public byte VActiveHigh => (byte)(packedField4 & 0b0000_1111);
      public byte Reserved2 => (byte)(((uint)(packedField4 & 0b1111_0000)) >> 4);
      public byte VBlanking => vBlanking;
      public byte VSyncWidth => (byte)(packedField5 & 0b0000_1111);
      public byte VSyncOffset => (byte)(((uint)(packedField5 & 0b1111_0000)) >> 4);
    }

    /// <summary>
    /// MaxVersion and MaxRevision are aliases of V1 and Rev2; only Rev1 and Rev2 appear in the
    /// parsing checks.
    /// </summary>
    enum DisplayID_Revision : uint { V1 = 16, Rev1 = 0x1, Rev2 = 0x2, MaxVersion = V1, MaxRevision = Rev2 };

    /// <summary>
    /// Byte positions inside the extension block. FirstDataBlock is 5, which equals
    /// DisplayIDMandatorySize, so ExtLength + 5 marks the end of the data block area.
    /// </summary>
    internal enum DisplayID_Offsets : uint { Revision = 0x1, ExtLength = 2, ExtCount = 4, FirstDataBlock = 5 };

    /// <summary>
    /// Tag byte values of data blocks. Only TypeITimingDetailed, TypeIITimingDetailed and
    /// TileDisplayTopology are validated and stored; the walk ends as soon as it reads
    /// ProductIdentification (0x00).
    /// </summary>
    enum DisplayID_DataBlockTag : uint
    {
      ProductIdentification = 0x00,
      DisplayParameters = 0x01,
      ColorCharacteristics = 0x02,
      TypeITimingDetailed = 0x03,
      TypeIITimingDetailed = 0x04,
      TypeIIITimingShort = 0x05,
      TypeIVTimingDmtIdCode = 0x06,
      VesaTimingStandard = 0x07,
      CeaTimingStandard = 0x08,
      VideoTimingRangeLimits = 0x09,
      ProductSerialNumber = 0x0A,
      GeneralPurposeAsciiString = 0x0B,
      DisplayDeviceData = 0x0C,
      InterfacePowerSequencing = 0x0D,
      TransferCharacteristics = 0x0E,
      DisplayInterface = 0x0F,
      StereoDisplayInterface = 0x10,
      TileDisplayTopology = 0x12,
      VendorSpecific = 0x7F,
      Cea = 0x81
    }

    /// <summary>
    /// Byte offsets measured from the start of a tile topology block header, not from its payload;
    /// offset 3 is therefore the first payload byte.
    /// </summary>
    internal enum DisplayID_DataBlockTopologyOffset : uint { Capabilities = 3, SizeLsb = 4, LocationLsb = 5, LocationSizeMsb = 6, TileHSizeLsb = 7, TileHSizeMsb = 8, Tile_VSizeLsb = 9, TileVSizeMsb = 10 }

    /// <summary>
    /// Bytes before the first data block, added to the ExtLength byte to get the end of the data
    /// block section.
    /// </summary>
    private const uint DisplayIDMandatorySize = 5;

    /// <summary>
    /// Copy of the first bufferSize input bytes; every offset stored during the walk indexes into
    /// it, and the getters reread it on each call.
    /// </summary>
    private readonly List<byte> edidExtBuffer;
    private readonly EType type;
    private readonly uint revision;

    /// <summary>
    /// Headers per handled tag, in the order the walk met them.
    /// </summary>
    private readonly Dictionary<DisplayID_DataBlockTag, List<SDataBlockHeader>> dataBlockHeadersByTag = new(2);
    /// <summary>
    /// Header start offsets for the same tags. An offset is added only when the tag already has a
    /// header list, so index i here matches index i in dataBlockHeadersByTag.
    /// </summary>
    private readonly Dictionary<DisplayID_DataBlockTag, List<uint>> dataBlockOffsetsByTag = new(2);
    private readonly List<SDisplayIdType1DetailedRaw> type1DetailedRawEntries = new();
    private readonly List<SDisplayIdType2DetailedRaw> type2DetailedRawEntries = new();

    // Ctor
    // buffer size comes already validated
    internal EdidExtBlockDisplayID(uint bufferSize, ref byte[] buffer)
    {
      // On rejection the constructor returns before setting any field, so type, revision and the
      // buffer copy keep their default values and no timing is collected.
      if (!IsSupported(bufferSize, ref buffer))
      {
        return;
      }

      type = EType.DisplayID;
      // Byte 1 of the input, saved before the length check so GetRevision reports it even if the
      // later size test returns early.
      revision = buffer[(byte)Dis_Off.Revision];

      // Example: an ExtLength byte of 121 gives localSize 126, and the walk never reads a header
      // that would end past byte 126.
      var localSize = buffer[(byte)Dis_Off.ExtLength] + DisplayIDMandatorySize;
      if (bufferSize < localSize)
      {
        return;
      }

      // Only the first bufferSize bytes are kept. All later offsets, including those recorded
      // during the walk, index into this copy.
      edidExtBuffer = new List<byte>(MarshallHelper.SubArray<byte>(buffer, 0, (int)bufferSize));
      // The first header is read unconditionally at offset 5; IsSupported has already limited
      // ExtLength + 5 to at most ExtDefaultSize - 2.
      var dataBlockHeader = MarshallHelper.ByteArrayToStructure<SDataBlockHeader>(
        MarshallHelper.SubArray<byte>(edidExtBuffer.ToArray(), (int)Dis_Off.FirstDataBlock, Marshal.SizeOf<SDataBlockHeader>()));
      var dataBlockOffset = (uint)Dis_Off.FirstDataBlock;

      // A 0x00 tag stops the walk, so zero padding after the last block ends parsing without being
      // read as blocks.
      while (dataBlockHeader.Tag != (byte)DisplayID_DataBlockTag.ProductIdentification)
      {
        switch ((DisplayID_DataBlockTag)dataBlockHeader.Tag)
        {
          case DisplayID_DataBlockTag.TypeITimingDetailed:
            // a new block header is added when one already exists as there can be several
            if (dataBlockHeader.Revision >= (byte)DisplayID_Revision.Rev2)
            {
              return;
            }
            if (dataBlockHeader.Length == 0)
            {
              return;
            }
            // The payload must hold whole 20-byte descriptors; for example a Length of 40 gives
            // two timings, while 30 aborts parsing.
            if ((dataBlockHeader.Length % 20) != 0)
            {
              return;
            }
            if (dataBlockHeadersByTag.TryGetValue(DisplayID_DataBlockTag.TypeITimingDetailed, out var listTypeI))
            {
              listTypeI.Add(dataBlockHeader);
            }
            else
            {
              dataBlockHeadersByTag[DisplayID_DataBlockTag.TypeITimingDetailed] = new() { dataBlockHeader };
            }
            break;
          case DisplayID_DataBlockTag.TypeIITimingDetailed:
            // a new block header is added when one already exists as there can be several
            if (dataBlockHeader.Revision >= (byte)DisplayID_Revision.Rev1)
            {
              return;
            }
            if (dataBlockHeader.Length == 0)
            {
              return;
            }
            // Type II descriptors are 11 bytes each, so for example a Length of 22 gives two
            // timings.
            if ((dataBlockHeader.Length % 11) != 0)
            {
              return;
            }
            if (dataBlockHeadersByTag.TryGetValue(DisplayID_DataBlockTag.TypeIITimingDetailed, out var listTypeII))
            {
              listTypeII.Add(dataBlockHeader);
            }
            else
            {
              dataBlockHeadersByTag[DisplayID_DataBlockTag.TypeIITimingDetailed] = new() { dataBlockHeader };
            }
            break;
          case DisplayID_DataBlockTag.TileDisplayTopology:
            // A tile topology block is accepted only with revision 0 and a payload of exactly 22
            // bytes; the getters read offsets 3 to 10 of it.
            if (dataBlockHeader.Revision != 0)
            {
              return;
            }
            if (dataBlockHeader.Length != 22)
            {
              return;
            }
            if (dataBlockHeadersByTag.TryGetValue(DisplayID_DataBlockTag.TileDisplayTopology, out var listTileDisplayTypology))
            {
              listTileDisplayTypology.Add(dataBlockHeader);
            }
            else
            {
              dataBlockHeadersByTag[DisplayID_DataBlockTag.TileDisplayTopology] = new() { dataBlockHeader };
            }
            break;
          // Recognised tags that are not handled are skipped without being stored; the walk only
          // moves past them using their Length.
          case DisplayID_DataBlockTag.ProductIdentification:
          case DisplayID_DataBlockTag.DisplayParameters:
          case DisplayID_DataBlockTag.ColorCharacteristics:
          case DisplayID_DataBlockTag.TypeIIITimingShort:
          case DisplayID_DataBlockTag.TypeIVTimingDmtIdCode:
          case DisplayID_DataBlockTag.VesaTimingStandard:
          case DisplayID_DataBlockTag.CeaTimingStandard:
          case DisplayID_DataBlockTag.VideoTimingRangeLimits:
          case DisplayID_DataBlockTag.ProductSerialNumber:
          case DisplayID_DataBlockTag.GeneralPurposeAsciiString:
          case DisplayID_DataBlockTag.DisplayDeviceData:
          case DisplayID_DataBlockTag.InterfacePowerSequencing:
          case DisplayID_DataBlockTag.TransferCharacteristics:
          case DisplayID_DataBlockTag.DisplayInterface:
          case DisplayID_DataBlockTag.StereoDisplayInterface:
          case DisplayID_DataBlockTag.VendorSpecific:
          case DisplayID_DataBlockTag.Cea:
            break;
          // Unknown tags are skipped in the same way, so the walk tolerates tags outside the enum.
          default:
            break;
        }

        // Only the three stored tags have a key here, so the offset is recorded exactly when the
        // switch just added a header, which keeps both lists the same length.
        if (dataBlockHeadersByTag.ContainsKey((DisplayID_DataBlockTag)dataBlockHeader.Tag))
        {
          if (!dataBlockOffsetsByTag.TryGetValue((DisplayID_DataBlockTag)dataBlockHeader.Tag, out var offsets))
          {
            offsets = new();
            dataBlockOffsetsByTag[(DisplayID_DataBlockTag)dataBlockHeader.Tag] = offsets;
          }
          offsets.Add(dataBlockOffset);
        }

        // This test decides whether the walk stops here or reads another header. The next header
        // starts right after this block's payload and must lie within the declared section.
        dataBlockOffset += (uint)(dataBlockHeader.Length + Marshal.SizeOf<SDataBlockHeader>());
        // Example: the first header at 5 with Length 20 moves the offset to 28, and a further
        // header is read only if 28 + 3 is not beyond localSize.
        if (localSize < dataBlockOffset + Marshal.SizeOf<SDataBlockHeader>())
        {
          break;
        }
        dataBlockHeader = MarshallHelper.ByteArrayToStructure<SDataBlockHeader>(
          MarshallHelper.SubArray<byte>(edidExtBuffer.ToArray(), (int)dataBlockOffset, Marshal.SizeOf<SDataBlockHeader>()));
      }

      // parsing is successful, so we can collect data.
      ExtractDetailedTimings();
    }

    /// <summary>
    /// Checks, in this order, the minimum size, a non-null buffer, the DisplayID tag byte, the
    /// checksum over bufferSize bytes, the revision byte limit, the section length and finally a
    /// second checksum over the DisplayID section. The method returns false on the first check that
    /// fails.
    /// </summary>
    public static bool IsSupported(uint bufferSize, ref byte[] buffer)
    {
      if (bufferSize < ExtDefaultSize)
      {
        return false;
      }
      if (buffer == null)
      {
        return false;
      }

      if (buffer[(byte)EExtension_Offsets.Tag] != (byte)EType.DisplayID)
      {
        return false;
      }

      if (!EdidUtils.Is8BitsChecksumValid(bufferSize, ref buffer))
      {
        return false;
      }
      // Check DisplayID version
      if (buffer[(byte)Dis_Off.Revision] > 18)
      {
        return false;
      }

      // Check DisplayID length
      var lenTotalDataBlock = (uint)(buffer[(byte)Dis_Off.ExtLength] + DisplayIDMandatorySize);
      // Keeps ExtLength + 5 at most ExtDefaultSize - 2, so the section that starts at byte 1 stays
      // inside the default block size.
      if (lenTotalDataBlock > ExtDefaultSize - 2)
      {
        return false;
      }
      // Check DisplayID checksum
      var shortBlock = MarshallHelper.SubArray<byte>(buffer, 1, buffer.Length - 1);
      if (!EdidUtils.Is8BitsChecksumValid((uint)buffer[(byte)Dis_Off.ExtLength] + DisplayIDMandatorySize, ref shortBlock))
      {
        return false;
      }
      return true;
    }

    public override EType GetExtensionType()
    {
      return type;
    }

    public uint GetRevision()
    {
      return revision;
    }

    /// <summary>
    /// Equals the bufferSize passed to the constructor, since that is how many bytes were copied.
    /// </summary>
    public override uint GetSize()
    {
      return (uint)edidExtBuffer.Count;
    }

    /// <summary>
    /// Recomputes the checksum over the stored copy on every call instead of reusing the
    /// IsSupported result.
    /// </summary>
    public override bool IsChecksumValid()
    {
      var localBuffer = edidExtBuffer.ToArray();
      return EdidUtils.Is8BitsChecksumValid((uint)edidExtBuffer.Count, ref localBuffer);
    }

    /// <summary>
    /// Standard timings are not read from DisplayID blocks, so the count is always 0 and
    /// GetStandard always returns false.
    /// </summary>
    public override uint GetStandardCount()
    {
      return 0;
    }

    public override bool GetStandard(uint index, ref VidParamTiming vidParam, ref bool? isNative)
    {
      return false;
    }

    public override uint GetDetailedCount()
    {
      // Sum of both timing lists; GetDetailed accepts indexes from 0 to this count minus 1.
      return (uint)(type1DetailedRawEntries.Count + type2DetailedRawEntries.Count);
    }

    public override bool GetDetailed(uint index, ref VidParamTiming vidParam)
    {
      var getDetailedSuccessfull = false;
      if (index >= GetDetailedCount())
      {
        return false;
      }

      // Type I Timing Detailed
      if (index < type1DetailedRawEntries.Count)
      {
        SDisplayIdType1DetailedRaw? type1DetailedRaw = type1DetailedRawEntries.ElementAt((int)index);
        if (!ConvertDetailedType1ToVidParam(ref type1DetailedRaw, ref vidParam))
        {
          return false;
        }

        // As value type, update
        type1DetailedRawEntries.RemoveAt((int)index);
        type1DetailedRawEntries.Insert((int)index, (SDisplayIdType1DetailedRaw)type1DetailedRaw!);
        getDetailedSuccessfull = true;
      }
      // Type II Timing Detailed
      else if (((uint)(index - type1DetailedRawEntries.Count)) < type2DetailedRawEntries.Count)
      {
        var type2Index = (int)(index - type1DetailedRawEntries.Count);
        SDisplayIdType2DetailedRaw? type2DetailedRaw = type2DetailedRawEntries.ElementAt(type2Index);
        if (!ConvertDetailedType2ToVidParam(ref type2DetailedRaw, ref vidParam))
        {
          return false;
        }

        // As value type, update
        type2DetailedRawEntries.RemoveAt(type2Index);
        type2DetailedRawEntries.Insert(type2Index, (SDisplayIdType2DetailedRaw)type2DetailedRaw!);
        getDetailedSuccessfull = true;
      }
      return getDetailedSuccessfull;
    }

    /// <summary>
    /// True when at least one tile topology block passed validation during the walk, even if the
    /// walk was aborted later.
    /// </summary>
    public override bool IsDisplayPartOfTiledTopology()
    {
      var ret = false;
      if (dataBlockHeadersByTag.TryGetValue(DisplayID_DataBlockTag.TileDisplayTopology, out var listTileDisplayTopology)
          && listTileDisplayTopology.Count > 0)
      {
        ret = true;
      }

      return ret;
    }

    /// <summary>
    /// Fills only the arguments that are not null on entry, so a caller asks for a value by passing
    /// any non-null bool. The values come from the capability byte of the first tile topology
    /// block. Returns false and leaves every argument untouched when no such block was recorded.
    /// </summary>
    public override bool GetTiledDisplayCapabilities(ref bool? singleEnclosure, ref bool? bezelInfoAvailable,
      ref bool? partialUseTileLocation,
      ref bool? singleUseTileLocation, ref bool? singleScaled,
      ref bool? singleCloned)
    {
      var ret = false;
      if (dataBlockHeadersByTag.TryGetValue(DisplayID_DataBlockTag.TileDisplayTopology, out var listTileDisplayTopology))
      {
        if (listTileDisplayTopology.Count > 0)
        {
          // The capability byte is read relative to the position where this header was found
          // during the walk.
          var headerOffset = dataBlockOffsetsByTag[DisplayID_DataBlockTag.TileDisplayTopology][0];

          var tileTopologyCapabilities = MarshallHelper.ByteArrayToStructure<SDisplayIdTopologyCapabilities>(
            MarshallHelper.SubArray<byte>(edidExtBuffer.ToArray(), (int)(headerOffset + (uint)Dis_TopOff.Capabilities), Marshal.SizeOf<SDisplayIdTopologyCapabilities>()));

          if (singleEnclosure != null)
          {
            singleEnclosure = Convert.ToBoolean(tileTopologyCapabilities.SingleEnclosure);
          }

          if (bezelInfoAvailable != null)
          {
            bezelInfoAvailable = Convert.ToBoolean(tileTopologyCapabilities.BezelInfoAvailable);
          }

          if (partialUseTileLocation != null)
          {
            // intentionally forced here to TileLocation = 0b01
            partialUseTileLocation = tileTopologyCapabilities.PartialTileBehavior == 1;
          }

          // Compliance Ref: CTA 861.3-A,4.18.3.1 TILE TOPOLOGY SINGLE TILE BEHAVIOR
          switch (tileTopologyCapabilities.SingleTileBehavior)
          {
            case 1:
              if (singleUseTileLocation != null)
              {
                singleUseTileLocation = true;
              }
              if (singleScaled != null)
              {
                singleScaled = false;
              }
              if (singleCloned != null)
              {
                singleCloned = false;
              }
              break;
            case 2:
              if (singleUseTileLocation != null)
              {
                singleUseTileLocation = false;
              }
              if (singleScaled != null)
              {
                singleScaled = true;
              }
              if (singleCloned != null)
              {
                singleCloned = false;
              }
              break;
            case 3:
              if (singleUseTileLocation != null)
              {
                singleUseTileLocation = false;
              }
              if (singleScaled != null)
              {
                singleScaled = false;
              }
              if (singleCloned != null)
              {
                singleCloned = true;
              }
              break;
            default:
              if (singleUseTileLocation != null)
              {
                singleUseTileLocation = false;
              }
              if (singleScaled != null)
              {
                singleScaled = false;
              }
              if (singleCloned != null)
              {
                singleCloned = false;
              }
              break;
          }

          ret = true;
        }
      }
      return ret;
    }

    /// <summary>
    /// Decodes the location and size fields of the first recorded tile topology block. Each
    /// location or size field is split between a low nibble in one byte and two high bits in the
    /// shared LocationSizeMsb byte. Returns false and leaves the arguments unchanged when no block
    /// was recorded.
    /// </summary>
    public override bool GetTopologyDescription(ref uint displayHorizontalLocationInTopology,
      ref uint displayVerticalLocationInTopology, ref uint topologyHorizontalSize,
      ref uint topologyVerticalSize, ref uint tileHorizontalSize, ref uint tileVerticalSize)
    {
      var ret = false;
      if (dataBlockHeadersByTag.TryGetValue(DisplayID_DataBlockTag.TileDisplayTopology, out var listTileDisplayTopology)
          && listTileDisplayTopology.Count > 0)
      {
        var headerOffset = dataBlockOffsetsByTag[DisplayID_DataBlockTag.TileDisplayTopology][0];

        /* Display location in tiled topology */
        displayHorizontalLocationInTopology = (uint)(
          ((edidExtBuffer.ElementAt((int)(headerOffset + (uint)Dis_TopOff.LocationLsb)) & 0b1111_0000) >> 4)
          | ((edidExtBuffer.ElementAt((int)(headerOffset + (uint)Dis_TopOff.LocationSizeMsb)) & 0b0000_1100) << 2));
        // Vertical location uses the lower nibble of LocationLsb plus bits 0-1 of LocationSizeMsb
        // shifted into bits 4-5.
        displayVerticalLocationInTopology = (uint)(
          (edidExtBuffer.ElementAt((int)(headerOffset + (uint)Dis_TopOff.LocationLsb)) & 0b0000_1111)
          | ((edidExtBuffer.ElementAt((int)(headerOffset + (uint)Dis_TopOff.LocationSizeMsb)) & 0b0000_0011) << 4));
        /* Size(in tiles) of the entire collection of tiled displays */
        topologyHorizontalSize = (((uint)(edidExtBuffer.ElementAt((int)(headerOffset + (uint)Dis_TopOff.SizeLsb)) & 0b1111_0000) >> 4)
          | (uint)((edidExtBuffer[(int)(headerOffset + (uint)Dis_TopOff.LocationSizeMsb)] & 0b1100_0000) >> 2)
          ) + 1;
        // The vertical count takes the lower nibble of SizeLsb, ORs in the 0b0011_0000 bits of
        // LocationSizeMsb at their stored position, then adds 1.
        topologyVerticalSize = ((uint)(edidExtBuffer.ElementAt((int)(headerOffset + (uint)Dis_TopOff.SizeLsb)) & 0b0000_1111)
          | (uint)(edidExtBuffer.ElementAt((int)(headerOffset + (uint)Dis_TopOff.LocationSizeMsb)) & 0b0011_0000)) + 1;

        // 16-bit little-endian pixel count stored minus one. Example: an LSB of 0x7F and an MSB of
        // 0x07 give 0x077F + 1 = 1920.
        tileHorizontalSize = (edidExtBuffer.ElementAt((int)(headerOffset + (uint)Dis_TopOff.TileHSizeLsb)) +
                              ((uint)edidExtBuffer.ElementAt((int)(headerOffset + (uint)Dis_TopOff.TileHSizeMsb)) << 8) + 1);
        tileVerticalSize = (edidExtBuffer.ElementAt((int)(headerOffset + (uint)Dis_TopOff.Tile_VSizeLsb)) +
                            ((uint)edidExtBuffer.ElementAt((int)(headerOffset + (uint)Dis_TopOff.TileVSizeMsb)) << 8) + 1);
        ret = true;
      }
      return ret;
    }

    private static SDisplayIdType1DetailedRaw[]? ByteArrayToSDisplayIdType1DetailedRawArray(byte[]? bytes)
    {
      var ret = new SDisplayIdType1DetailedRaw[bytes!.Length / Marshal.SizeOf<SDisplayIdType1DetailedRaw>()];

      unsafe
      {
        fixed (byte* bptr = bytes)
        {
          var dptr = (SDisplayIdType1DetailedRaw*)bptr;

          for (int i = 0; i < ret.Length; i++)
          {
            ret[i] = dptr[i];
          }
        }
      }
      return ret;
    }

    /// <summary>
    /// Type II counterpart of the conversion above, with an 11-byte element size.
    /// </summary>
    private static SDisplayIdType2DetailedRaw[]? ByteArrayToSDisplayIdType2DetailedRawArray(byte[]? bytes)
    {
      var ret = new SDisplayIdType2DetailedRaw[bytes!.Length / Marshal.SizeOf<SDisplayIdType2DetailedRaw>()];

      unsafe
      {
        fixed (byte* bptr = bytes)
        {
          var dptr = (SDisplayIdType2DetailedRaw*)bptr;

          for (int i = 0; i < ret.Length; i++)
          {
            ret[i] = dptr[i];
          }
        }
      }
      return ret;
    }

    // Static helper functions
    static private bool ConvertDetailedType1ToVidParam(ref SDisplayIdType1DetailedRaw? type1DetailedRaw, ref VidParamTiming vidParam)
    {
      var ret = false;

      if (vidParam is null)
      {
        return false;
      }

      if (!type1DetailedRaw.HasValue)
      {
        return false;
      }

      if (type1DetailedRaw.Value.HActive == 0)
      {
        return ret;
      }

      if (type1DetailedRaw.Value.VActive == 0)
      {
        return ret;
      }

      if (type1DetailedRaw.Value.PixelClock == 0)
      {
        return ret;
      }

      vidParam.SetPixelClockInKiloHz((type1DetailedRaw.Value.PixelClock + 1) * 10); // In 10kHz units
      vidParam.SetInterlaced(Convert.ToBoolean(type1DetailedRaw.Value.IsInterlaced));

      vidParam.SetHorizontalActive(type1DetailedRaw.Value.HActive + 1);

      vidParam.SetHorizontalFrontPorch((type1DetailedRaw.Value.HSyncOffset + 1));
      vidParam.SetHorizontalSync(type1DetailedRaw.Value.HSyncWidth + 1);
      // The back porch is derived rather than stored, so the sync and front porch must be set
      // before this line reads them back.
      vidParam.SetHorizontalBackPorch((type1DetailedRaw.Value.HBlanking + 1) - vidParam.GetHorizontalSync() - vidParam.GetHorizontalFrontPorch());
      vidParam.SetHorizontalPolarityPositive(Convert.ToBoolean(type1DetailedRaw.Value.HSyncPolarity));

      vidParam.SetVerticalActive(type1DetailedRaw.Value.VActive + 1);
      vidParam.SetVerticalFrontPorch(type1DetailedRaw.Value.VSyncOffset + 1);
      vidParam.SetVerticalSync(type1DetailedRaw.Value.VSyncWidth + 1);
      vidParam.SetVerticalBackPorch((type1DetailedRaw.Value.VBlanking + 1) - vidParam.GetVerticalSync() - vidParam.GetVerticalFrontPorch());
      vidParam.SetVerticalPolarityPositive(Convert.ToBoolean(type1DetailedRaw.Value.VSyncPolarity));

      // The horizontal rate comes from the pixel clock and timings set above, and the vertical
      // rate from the horizontal rate, so both computations must run after every timing field is
      // set.
      var horizontalRateInHz = vidParam.ComputeHorizontalRateInHz();
      vidParam.SetHorizontalRateInHz(horizontalRateInHz);
      var verticalRateInHz = vidParam.ComputeVerticalRateInHz();
      vidParam.SetVerticalRateInHz(verticalRateInHz);

      vidParam.SetVideoFamilyType(VidParamTiming.EVidParamType.Ddc);
      ret = true;

      return ret;
    }

    static private bool ConvertDetailedType2ToVidParam(ref SDisplayIdType2DetailedRaw? type2DetailedRaw, ref VidParamTiming vidParam)
    {
      var ret = false;

      if (vidParam is null)
      {
        return ret;
      }

      if (!type2DetailedRaw.HasValue)
      {
        return false;
      }

      var hActive = (((uint)type2DetailedRaw.Value.HActiveLow) & 0xFF)
                    | (((uint)type2DetailedRaw.Value.HActiveHigh) & 0xFF) << 8;
      var vActive = (((uint)type2DetailedRaw.Value.VActiveLow) & 0xFF)
                    | (((uint)type2DetailedRaw.Value.VActiveHigh) & 0xFF) << 8;
      var pixelClock = ((((uint)type2DetailedRaw.Value.PixelClock[0]) & 0xFF)
                        | ((((uint)type2DetailedRaw.Value.PixelClock[1]) & 0xFF) << 8)
                        | ((((uint)type2DetailedRaw.Value.PixelClock[2]) & 0xFF) << 16));

      if (hActive == 0)
      {
        return ret;
      }

      if (vActive == 0)
      {
        return ret;
      }

      if (pixelClock == 0)
      {
        return ret;
      }

      vidParam.SetPixelClockInKiloHz((pixelClock + 1) * 10); // In 10kHz units

      vidParam.SetInterlaced(Convert.ToBoolean(type2DetailedRaw.Value.IsInterlaced));

      // Horizontal values count 8-pixel groups. Example: a raw HActive of 239 gives (239 + 1) * 8
      // = 1920 pixels, and blanking, sync and offset are scaled the same way before the back porch
      // is derived.
      vidParam.SetHorizontalActive((hActive + 1) * 8);

      vidParam.SetHorizontalFrontPorch((type2DetailedRaw.Value.HSyncOffset + 1u) * 8u);
      vidParam.SetHorizontalSync((type2DetailedRaw.Value.HSyncWidth + 1u) * 8u);
      vidParam.SetHorizontalBackPorch(((type2DetailedRaw.Value.HBlanking + 1u) * 8u) - vidParam.GetHorizontalSync() - vidParam.GetHorizontalFrontPorch());
      vidParam.SetHorizontalPolarityPositive(Convert.ToBoolean(type2DetailedRaw.Value.HSyncPolarity));

      // Vertical values are stored in lines, so only the minus-one encoding is undone, without
      // scaling.
      vidParam.SetVerticalActive(vActive + 1);
      vidParam.SetVerticalFrontPorch(type2DetailedRaw.Value.VSyncOffset + 1u);
      vidParam.SetVerticalSync(type2DetailedRaw.Value.VSyncWidth + 1u);
      vidParam.SetVerticalBackPorch((type2DetailedRaw.Value.VBlanking + 1u) - vidParam.GetVerticalSync() - vidParam.GetVerticalFrontPorch());
      vidParam.SetVerticalPolarityPositive(Convert.ToBoolean(type2DetailedRaw.Value.VSyncPolarity));

      var horizontalRateInHz = vidParam.ComputeHorizontalRateInHz();
      vidParam.SetHorizontalRateInHz(horizontalRateInHz);
      var verticalRateInHz = vidParam.ComputeVerticalRateInHz();
      vidParam.SetVerticalRateInHz(verticalRateInHz);

      vidParam.SetVideoFamilyType(VidParamTiming.EVidParamType.Ddc);
      ret = true;

      return ret;
    }

    private uint ExtractDetailedTimings()
    {
      uint ret = 0;

      // I
      if (dataBlockHeadersByTag.TryGetValue(DisplayID_DataBlockTag.TypeITimingDetailed, out var listTypeI))
      {
        for (byte i = 0; i < listTypeI.Count; i++)
        {
          SDataBlockHeader? dataBlockHeader = listTypeI.ElementAt(i);
          if (dataBlockHeader is null)
          {
            return 0;
          }

          var nbTimingsInBlock = dataBlockHeader.Value.Length / (uint)Marshal.SizeOf<SDisplayIdType1DetailedRaw>(); // According to standard, block is not padded to the end, so divide should be enough
          // The header at index i and the offset at index i describe the same block, because the
          // walk filled both lists in step.
          var headerOffset = dataBlockOffsetsByTag[DisplayID_DataBlockTag.TypeITimingDetailed][i];
          // Example: a Length of 40 gives 2 descriptors and a 40-byte slice starting at
          // headerOffset + 3.
          var subArrayCount = Marshal.SizeOf<SDisplayIdType1DetailedRaw>() * (int)nbTimingsInBlock;

          var type1DetailedRawArray = ByteArrayToSDisplayIdType1DetailedRawArray(
            MarshallHelper.SubArray<byte>(edidExtBuffer.ToArray(), (int)(headerOffset + Marshal.SizeOf<SDataBlockHeader>()),
              subArrayCount));

          for (byte j = 0; j < nbTimingsInBlock; j++)
          {
            type1DetailedRawEntries.Add((SDisplayIdType1DetailedRaw)type1DetailedRawArray![j]!);
          }

          ret += nbTimingsInBlock;
        }
      }

      // II
      if (dataBlockHeadersByTag.TryGetValue(DisplayID_DataBlockTag.TypeIITimingDetailed, out var listTypeII))
      {
        for (byte i = 0; i < listTypeII.Count; i++)
        {
          SDataBlockHeader? dataBlockHeader = listTypeII.ElementAt(i);
          if (dataBlockHeader is null)
          {
            return 0;
          }
          var nbTimingsInBlock = dataBlockHeader.Value.Length / (uint)Marshal.SizeOf<SDisplayIdType2DetailedRaw>(); // According to standard, block is not padded to the end, so divide should be enough
          var headerOffset = dataBlockOffsetsByTag[DisplayID_DataBlockTag.TypeIITimingDetailed][i];
          var subArrayCount = Marshal.SizeOf<SDisplayIdType2DetailedRaw>() * (int)nbTimingsInBlock;

          var type2DetailedRawArray = ByteArrayToSDisplayIdType2DetailedRawArray(
            MarshallHelper.SubArray<byte>(edidExtBuffer.ToArray(), (int)(headerOffset + Marshal.SizeOf<SDataBlockHeader>()),
              subArrayCount));

          for (byte j = 0; j < nbTimingsInBlock; j++)
          {
            type2DetailedRawEntries.Add((SDisplayIdType2DetailedRaw)type2DetailedRawArray![j]!);
          }

          ret += nbTimingsInBlock;
        }
      }

      return ret;
    }
  }
}
