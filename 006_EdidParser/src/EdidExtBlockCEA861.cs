/*
 * Parses one 128-byte CTA/CEA-861 extension block into two lists of timings that callers read by
 * index. The constructor checks the buffer with IsSupported, copies its first 128 bytes into
 * edidExtBuffer, and then runs ExtractStandardTimings and ExtractDetailedTimings, which fill the
 * private lists. Both extractors locate their data through the GetDataBlockOffset overloads and
 * GetDetailedTimingsOffset, which return 0 to mean "no such block". GetStandard and GetDetailed
 * later turn the stored raw codes and descriptors into VidParamTiming objects through VidParamCea
 * and EdidUtils.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;


namespace EdidParser
{
    /// <summary>
    /// CEA-861 Standard EDID extension block parser
    /// </summary>
    public class EdidExtBlockCEA861 : EDIDExtBlock
    {
        /// <summary>
        /// Only this many bytes are copied, checksummed and parsed, even when the caller's buffer
        /// is longer.
        /// </summary>
        private const uint CeaExtDefaultSize = 128;

        /// <summary>
        /// CEA-861D EDID extension block offsets (other than header)
        /// </summary>
        private enum ECea861_Offsets : int
        {
            Tag = 0,
            Revision = 1,
            /// <summary>
            /// The byte at this offset holds the position where detailed descriptors begin. It also
            /// marks the end of the data block collection that starts at Data.
            /// </summary>
            DetailedDescriptor = 2,
            NativeTimingsCount = 3,
            Data = 4,
            Checksum = 127
        }

        /// <summary>
        /// CEA-861D EDID extension block revision
        /// </summary>
        private enum ECea861_Revisions : int
        {
            Rev1 = 1,
            Rev2 = 2,
            Rev3 = 3,

            MaxRevision = Rev3,
            /// <summary>
            /// Data blocks are only parsed when the revision byte is at least this value. Below it,
            /// GetDataBlockOffset finds nothing, so only detailed timings are extracted.
            /// </summary>
            CodeBlocksMin = Rev3
        }

        /// <summary>
        /// CEA-861D Native tags enumeration
        /// </summary>
        private enum ECea861_DataBlockTags : int
        {
            Reserved1 = 0x0,
            Audio = 0x1,               /* Audio Data Block. */
            Video = 0x2,              /* Video Data Block. */
            VendorSpecific = 0x3,               /* HDMI Vendor Specific Data Block */
            SpeakerAllocation = 0x4,     /* Speaker Allocation Data Block. */
            VesaDtc = 0x5,               /* VESA DTC Data block. */
            Reserved2 = 0x6,
            /// <summary>
            /// A block with this tag keeps its real type in its first payload byte. That byte is
            /// matched against ECea861_DataBlockExtTags.
            /// </summary>
            UseExtendedTag = 0x7
        }

        /// <summary>
        /// CEA-861D Extended tags enumeration
        /// </summary>
        private enum ECea861_DataBlockExtTags : int
        {
            /// <summary>
            /// These values are compared with the first payload byte of tag-7 blocks, not with the
            /// 3-bit header tag.
            /// </summary>
            VideoCapability         = 0x0,     /* Video Capability. */
            VendorSpecificVideo     = 0x1,     /* Vendor Specific Video. */
            VesaDispDev                = 0x2,     /* VESA Display Device. */
            VesaVideoTiming            = 0x3,     /* VESA Video Timings. */
            Colorimetry             = 0x5,     /* Colorimetry. */
            VideoFormatPref         = 0xD,     /* Video Format Preference. */
            YCbCr420                = 0xE,     /* YCbCr sampling 4:2:0. */
            YCbCr420Capability      = 0xF,     /* YCbCr sampling 4:2:0 Capability Map. */
            VendorSpecificAudio     = 0x11,    /* Vendor Specific Audio. */
            InfoFrame               = 0x20,    /* InfoFrame Data Block. */
        }


        /// <summary>
        /// Views one data block header byte. For example, 0x43 gives Tag (0x43 &amp; 0xE0) &gt;&gt;
        /// 5 = 2 (Video) and Length 0x43 &amp; 0x1F = 3 payload bytes.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 1)]
        private readonly struct SDataBlockHeader
        {
            /*
                BITFIELD     HexAccessor{
                  Length : 5
                  Tag : 3
                } Header
            */
            [FieldOffset(0)]
            private readonly byte packedField;

            public byte Length => (byte)(packedField & 0x1F);

            public byte Tag => (byte)((packedField & 0xe0) >> 5);
        }


        /// <summary>
        /// Stays Unknown when the constructor rejects the buffer, and becomes CEA otherwise.
        /// </summary>
        private readonly EType extentionType;
        private readonly uint revision;

        /// <summary>
        /// Holds detailed descriptors in buffer order. GetDetailed indexes this list directly.
        /// </summary>
        private readonly List<EdidUtils.SEdidDetailedRaw> detailedTimingRaw;
        /// <summary>
        /// Holds raw SVD bytes, not decoded VICs, with each value stored at most once in discovery
        /// order. GetStandard decodes them again on every call.
        /// </summary>
        private readonly List<uint> videoCodes;
        /// <summary>
        /// Holds the SVDs flagged for YCbCr 4:2:0. In GetStandard they are indexed after all
        /// entries of videoCodes.
        /// </summary>
        private readonly List<uint> videoCodes420;

        /// <summary>
        /// Holds the 128-byte working copy that every offset helper reads. It is empty when the
        /// input was rejected.
        /// </summary>
        private List<byte> edidExtBuffer;

        internal EdidExtBlockCEA861(uint bufferSize, ref byte[] bBuffer)
        {
            // The lists are created before validation, so a rejected object still answers with
            // size 0, zero counts and false lookups.
            edidExtBuffer = new List<byte>();
            extentionType = EType.Unknown;
            revision = 0;
            detailedTimingRaw = new List<EdidUtils.SEdidDetailedRaw>();
            videoCodes = new List<uint>();
            videoCodes420 = new List<uint>();

            if (!IsSupported(bufferSize, ref bBuffer))
            {
                return;
            }

            extentionType = EType.CEA;
            // The revision must be stored before extraction, because GetDataBlockOffset refuses to
            // walk data blocks for revisions below 3.
            revision = bBuffer[(int)EExtension_Offsets.Tag + 1];
            
            byte[] edidExtBufferTemp = new byte[CeaExtDefaultSize];
            // Only the first CeaExtDefaultSize bytes are kept. IsSupported has already ensured the
            // buffer holds at least that many.
            Array.Copy(bBuffer, edidExtBufferTemp, CeaExtDefaultSize);
            edidExtBuffer = edidExtBufferTemp.ToList<byte>();

            // Following methods both use the edidExtBuffer list that we just initialized.
            ExtractStandardTimings();
            // Runs after ExtractStandardTimings. Both only read edidExtBuffer, and each fills its
            // own list.
            ExtractDetailedTimings();
        }

        /// <summary>
        /// Determine if the CEA-861 EDID extension is supported
        /// </summary>
        /// <param name="bufferSize">count of bytes in the buffer</param>
        /// <param name="buffer">memory location</param>
        /// <returns>true: if the buffer contains valid CEA-861 EDID, false otherwise.</returns>
        public static bool IsSupported(uint bufferSize, ref byte[] buffer)
        {
            // Shorter buffers are rejected before any byte is indexed.
            if (bufferSize < CeaExtDefaultSize)
            {
                return false;
            }

            // Check if the extension tag is CEA
            if (buffer == null || buffer[(int)EExtension_Offsets.Tag] != (byte)EType.CEA)
            {
                return false;
            }

            // Check that the revision number is not above 3
            if (buffer[(int)EExtension_Offsets.Tag + 1] > (byte)ECea861_Revisions.Rev3)
            {
                // The byte right after the tag is the revision. Any value above 3 is rejected,
                // while 0 through 3 pass.
                return false;
            }

            // check for valid checksum
            if (!EdidUtils.Is8BitsChecksumValid(bufferSize, ref buffer))
            {
                // The checksum covers all bufferSize bytes passed in, not only the first 128.
                return false;
            }

            return true;
        }

        public override EType GetExtensionType()
        {
            return extentionType;
        }

        public uint GetRevision()
        {
            return revision;
        }

        public override uint GetSize()
        {
            return (uint)edidExtBuffer.Count;
        }

        public override bool IsChecksumValid()
        {
            bool checksumValid = false;
            // A rejected object has an empty buffer, so this returns false without computing
            // anything.
            if (edidExtBuffer.Count == CeaExtDefaultSize)
            {
                byte[] bufferBytes = edidExtBuffer.ToArray();
                checksumValid = EdidUtils.Is8BitsChecksumValid((uint)edidExtBuffer.Count, ref bufferBytes);
                // The list is rebuilt from the array that was passed by ref, so any change the
                // checksum helper makes to it is kept.
                edidExtBuffer = new List<byte>(bufferBytes);
            }

            return checksumValid;
        }

        public override uint GetStandardCount()
        {
            // Entries that appear in both lists are counted twice, once in each range of the index
            // space.
            return (uint)(videoCodes.Count + videoCodes420.Count);
        }

        public override bool GetStandard(uint index, ref VidParamTiming vidParam, ref bool? isNative)
        {
            // The index space is videoCodes followed by videoCodes420. For example, with 3 and 2
            // entries the count is 5, and index 4 reads videoCodes420[1].
            if (index >= GetStandardCount())
            {
                return false;
            }
            if (vidParam == null)
            {
                return false;
            }

            vidParam.ClearData();
            // isNative is only written when the caller passes a non-null value, so null means "not
            // interested".
            if (isNative.HasValue)
            {
                isNative = false;
            }

            uint svdCode = 0;
            bool is420Video = false;

            if (index < videoCodes.Count)
            {
                if (!ExtractSvdCodeInfo(videoCodes[(int)index], ref svdCode, ref isNative))
                {
                    return false;
                }
            }
            else
            {
                // The index is rebased into the 4:2:0 list. A timing found here gets the 4:2:0
                // color space flag.
                int indexFor420Codes = (int)index - videoCodes.Count;
                if ((indexFor420Codes >= 0) && (indexFor420Codes < videoCodes420.Count))
                {
                    if (!ExtractSvdCodeInfo(videoCodes420[indexFor420Codes], ref svdCode, ref isNative))
                    {
                        return false;
                    }
                    
                    is420Video = true;
                }
            }

            // A decode that yields VIC 0, such as a reserved code, is reported as not found.
            if (svdCode == 0)
            {
                return false;
            }

            bool bFound = VidParamCea.GetVidParamFromVic(svdCode, vidParam);
            // Applied even when the VIC lookup failed, so vidParam may carry only this flag when
            // false is returned.
            vidParam.Set420ColorSpace(is420Video);

            return bFound;
        }

        /// <summary>
        /// Retrieve the count of supported detailed timing descriptors.
        /// </summary>
        /// <returns>the count of supported detailed timing descriptors.</returns>
        public override uint GetDetailedCount()
        {
            return (uint)detailedTimingRaw.Count;

        }

        /// <summary>
        /// Retrieve the timing information of the supported detailed timing descriptors.
        /// </summary>
        /// <param name="index">index of the detailed timing descriptor.</param>
        /// <param name="vidParam">Video parameter timing object to be filled.</param>
        /// <returns>true if the detailed timing with the given index exist, false otherwise.</returns>
        public override bool GetDetailed(uint index, ref VidParamTiming vidParam)
        {
            if (index >= detailedTimingRaw.Count)
            {
                return false;
            }
            if (vidParam == null)
            {
                return false;
            }

            // vidParam is cleared first, so a failed conversion leaves no values from an earlier
            // call.
            vidParam.ClearData();
            EdidUtils.SEdidDetailedRaw sDetailedTiming = detailedTimingRaw[(int)index];
            return EdidUtils.ConvertDetailedDescriptorToVidParam(ref sDetailedTiming, ref vidParam);
        }



        // SVD Code definition based on Codeplex definitions.
        private static bool ExtractSvdCodeInfo(uint svdCode, ref uint vic, ref bool? isNative)
        {
            // Splits a raw SVD byte into a VIC and a native flag. For example, 0x90 (144) falls in
            // 129 to 192 and gives VIC 144 & 0x7F = 16 with native true, while 200 stays VIC 200.
            bool valid = false;
            uint extractedVic = 0;
            bool extractedNative = false;
            if (svdCode == 0)
            {
                // Reserved
            }
            else if (svdCode >= 1 && svdCode <= 64)
            {
                // CEA-861 Video Id Codes
                extractedVic = svdCode & 0x7F;
                extractedNative = false;
                valid = true;
            }
            else if (svdCode >= 65 && svdCode <= 127)
            {
                // Display manufacturer reserved
                extractedVic = svdCode & 0x7F;
                extractedNative = false;
                valid = true;
            }
            else if (svdCode == 128)
            {
                // Reserved
            }
            else if (svdCode >= 129 && svdCode <= 192)
            {
                // Native video resolution
                extractedVic = svdCode & 0x7F;
                extractedNative = true;
                valid = true;
            }
            else if (svdCode >= 193 && svdCode <= 253)
            {
                // CEA-861 Video Id Codes (the code is the VIC itself)
                extractedVic = svdCode;
                extractedNative = false;
                valid = true;
            }
            else if (svdCode == 254 || svdCode == 255)
            {
                // Reserved for future native video resolution
                // ignore this value
            }

            // vic is always written: it is 0 for reserved codes, which also return false.
            vic = extractedVic;
            if (isNative.HasValue)
            {
                isNative = extractedNative;
            }
            return valid;
        }

        private static bool IsSupportedSvd(uint svd)
        {
            uint vic = 0;
            // A null isNative tells ExtractSvdCodeInfo to skip the native flag.
            bool? isNative = null;
            if (!ExtractSvdCodeInfo(svd, ref vic, ref isNative))
            {
                return false;
            }

            if (vic == 0)
            {
                return false;
            }

            // An SVD counts as supported only if it decodes to a non-zero VIC that the VidParamCea
            // table knows.
            bool valid = VidParamCea.IsVicSupported(vic);

            if (!valid)
            {
                return false;
            }

        
            return true;
        }

        private uint ExtractStandardTimings()
        {
            // Collects every SVD seen, supported or not, in the order it appears. The 4:2:0
            // capability map bits index this list, so the blocks that fill it must be processed
            // before the map.
            List<uint> allSvds = new List<uint>();

            uint currentDataBlockIndex = 0;
            uint currentDataBlockLength = 0;

            // Enumerate video data blocks
            uint offset = GetDataBlockOffset(ECea861_DataBlockTags.Video, currentDataBlockIndex++, out currentDataBlockLength);
            while (offset != 0)
            {
                for (uint i = 0; i < currentDataBlockLength; i++)
                {
                    uint currentOffset = offset + i;
                    // Each payload byte of a Video data block is one SVD.
                    uint svd = edidExtBuffer[(int)currentOffset];
                    if (IsSupportedSvd(svd) && !videoCodes.Contains(svd))
                    {
                        videoCodes.Add(svd);
                    }

                    // Keep track of all SVDs to identify the modes added through YCbCr 4:2:0 video data block and YCbCr 4:2:0 capability map data block.
                    allSvds.Add(svd);
                }

                // move to the next block
                offset = GetDataBlockOffset(ECea861_DataBlockTags.Video, currentDataBlockIndex++, out currentDataBlockLength);
            }

            // Enumerate Vendor Specific (5.2.7 HDMI Vendor Specific Data Block) data blocks
            currentDataBlockIndex = 0;
            currentDataBlockLength = 0;
            offset = GetDataBlockOffset(ECea861_DataBlockTags.VendorSpecific, currentDataBlockIndex++, out currentDataBlockLength);
            while (offset != 0)
            {
                // The payload is copied from its offset to the end of the buffer into an array of
                // full buffer size, so dataBlock[0] is the first payload byte and the unused tail
                // stays zero.
                byte[] dataBlock = new byte[edidExtBuffer.Count];
                Array.Copy(edidExtBuffer.ToArray(), offset, dataBlock, 0, edidExtBuffer.Count - (int)offset);
                if (Hdmi1xVsdb.IsSupported(currentDataBlockLength, ref dataBlock))
                {
                    Hdmi1xVsdb hdmiVsdb = new Hdmi1xVsdb(currentDataBlockLength, ref dataBlock);

                    // Enumerate VSDB 1.4 VICs
                    uint vicEnumIdx = 0;
                    // Enumeration stops at the first 0 that EnumCea861Vic returns.
                    uint cea861Vic = hdmiVsdb.EnumCea861Vic(vicEnumIdx++);
                    while (cea861Vic != 0)
                    {
                        // These values are also appended to allSvds, so capability map bits can
                        // refer to them too.
                        allSvds.Add(cea861Vic);
                        if (IsSupportedSvd(cea861Vic) && !videoCodes.Contains(cea861Vic))
                        {
                            videoCodes.Add(cea861Vic);
                        }
                        cea861Vic = hdmiVsdb.EnumCea861Vic(vicEnumIdx++);
                    }
                }

                // move to the next block
                offset = GetDataBlockOffset(ECea861_DataBlockTags.VendorSpecific, currentDataBlockIndex++, out currentDataBlockLength);

            }

            // Enumerate vendor-specific video data blocks
            currentDataBlockIndex = 0;
            currentDataBlockLength = 0;
            // This uses the extended-tag overload, which searches tag-7 blocks whose first payload
            // byte matches VendorSpecificVideo.
            offset = GetDataBlockOffset(ECea861_DataBlockExtTags.VendorSpecificVideo, currentDataBlockIndex++, out currentDataBlockLength);
            while (offset != 0)
            {               
                
                byte[] dataBlock = new byte[edidExtBuffer.Count];
                Array.Copy(edidExtBuffer.ToArray(), offset, dataBlock, 0, edidExtBuffer.Count - (int)offset);
                    
                if (Hdmi1xVsdb.IsSupported(currentDataBlockLength, ref dataBlock))
                {
                    Hdmi1xVsdb hdmiVsdb = new Hdmi1xVsdb(currentDataBlockLength, ref dataBlock);

                    // Enumerate VSDB 1.4 VICs
                    uint vicEnumIdx = 0;
                    uint cea861Vic = hdmiVsdb.EnumCea861Vic(vicEnumIdx++);
                    while (cea861Vic != 0)
                    {
                        allSvds.Add(cea861Vic);
                        if (IsSupportedSvd(cea861Vic) && !videoCodes.Contains(cea861Vic))
                        {
                            videoCodes.Add(cea861Vic);
                        }
                        cea861Vic = hdmiVsdb.EnumCea861Vic(vicEnumIdx++);
                    }
                }
                
                // move to the next block
                offset = GetDataBlockOffset(ECea861_DataBlockExtTags.VendorSpecificVideo, currentDataBlockIndex++, out currentDataBlockLength);
            }


            // Enumerate YCbCr 4:2:0 capability maps
            currentDataBlockIndex = 0;
            currentDataBlockLength = 0;
            offset = GetDataBlockOffset(ECea861_DataBlockExtTags.YCbCr420Capability, currentDataBlockIndex++, out currentDataBlockLength);
            while (offset != 0)
            {
                // An empty capability map copies every supported code found so far into the 4:2:0
                // list. AddRange does not skip values already present.
                if (currentDataBlockLength == 0)
                {
                    // All supported video modes are added to the 4:2:0 video modes
                    videoCodes420.AddRange(videoCodes);
                }
                else
                {
                    uint kIndex = 0;
                    for (uint i = 0; i < currentDataBlockLength; i++)
                    {
                        uint currentOffset = offset + i;
                        // Bit k of payload byte i selects allSvds[i * 8 + k]. For example, a first
                        // byte of 0x05 selects allSvds[0] and allSvds[2].
                        uint bits = edidExtBuffer[(int)currentOffset];
                        for (uint k = 0; k < 8; k++)
                        {
                            if (((bits & (0x1 << (int)k))) >> (int)k == 0x1)
                            {
                                uint index = kIndex;
                                // Bits that point past the collected SVDs are ignored.
                                if (index < allSvds.Count)
                                {
                                    uint svd = allSvds[(int)index];
                                    if (IsSupportedSvd(svd) && !videoCodes420.Contains(svd))
                                    {
                                        videoCodes420.Add(svd);
                                    }
                                }
                            }
                            // The counter advances for every bit, set or not, so bit positions
                            // stay tied to SVD positions.
                            kIndex++;
                        }
                    }
                }
                
                // move to the next block
                offset = GetDataBlockOffset(ECea861_DataBlockExtTags.YCbCr420Capability, currentDataBlockIndex++, out currentDataBlockLength);

            }

            // Enumerate YCbCr 4:2:0 video data blocks
            currentDataBlockIndex = 0;
            currentDataBlockLength = 0;
            // SVDs listed in YCbCr 4:2:0 video data blocks go straight into the 4:2:0 list. They
            // are not added to allSvds.
            offset = GetDataBlockOffset(ECea861_DataBlockExtTags.YCbCr420, currentDataBlockIndex++, out currentDataBlockLength);
            while (offset != 0)
            {
                for (uint i = 0; i < currentDataBlockLength; i++)
                {
                    uint currentOffset = offset + i;
                    uint svd = edidExtBuffer[(int)currentOffset];
                    if (IsSupportedSvd(svd) && !videoCodes420.Contains(svd))
                    {
                        videoCodes420.Add(svd);
                    }
                }

                // move to the next block
                offset = GetDataBlockOffset(ECea861_DataBlockExtTags.YCbCr420, currentDataBlockIndex++, out currentDataBlockLength);
            }

            return GetStandardCount();
        }


        private uint ExtractDetailedTimings()
        {
            uint currentDataBlockIndex = 0;

            uint offset = GetDetailedTimingsOffset(currentDataBlockIndex++);
            while (offset != 0)
            {
                // The slice runs from the descriptor start to the buffer end, and the struct is
                // read from its first bytes.
                byte[] dataBlockBytes = MarshallHelper.SubArray<byte>(edidExtBuffer.ToArray(), (int)offset, (int)(edidExtBuffer.Count - offset));
                EdidUtils.SEdidDetailedRaw sEdidDetailedRaw = MarshallHelper.ByteArrayToStructure<EdidUtils.SEdidDetailedRaw>(dataBlockBytes);
                detailedTimingRaw.Add(sEdidDetailedRaw);

                // Enumeration ends when the offset helper returns 0: past the last slot, or at a
                // descriptor whose first two bytes are zero.
                offset = GetDetailedTimingsOffset(currentDataBlockIndex++);
            }

            return (uint)detailedTimingRaw.Count;
        }

        private uint GetDetailedTimingsOffset(uint detailedTimingIndex)
        {
            // Byte 2 gives the first descriptor's offset. The descriptor size is taken from the
            // marshalled struct layout.
            uint startOfDescriptor = edidExtBuffer[(int)ECea861_Offsets.DetailedDescriptor];
            uint detailedDescSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf<EdidUtils.SEdidDetailedRaw>(default(EdidUtils.SEdidDetailedRaw));
            // The subtraction of 1 keeps the checksum byte out of the available space. For
            // example, if byte 2 is 20 and the struct were 18 bytes, (128 - 20 - 1) / 18 = 5
            // slots.
            uint maxTimingsCount = (CeaExtDefaultSize - startOfDescriptor - 1) / detailedDescSize;
            if (detailedTimingIndex >= maxTimingsCount)
            {
                return 0;
            }
            uint startOfTiming = startOfDescriptor + (detailedTimingIndex * detailedDescSize);
            // A descriptor whose first two bytes are zero ends the list, so slots after it are
            // never read.
            if (edidExtBuffer[(int)startOfTiming] == 0x00 && edidExtBuffer[(int)startOfTiming + 1] == 0x00)
            {
                return 0;
            }

            return startOfTiming;
        }

        private uint GetDataBlockOffset(ECea861_DataBlockTags dataBlockTag, uint dataBlockIndex, out uint dataBlockLength)
        {
            uint offset = 0;
            dataBlockLength = 0;

            // Returning 0 also serves as "not found", because a real payload offset is always at
            // least 5.
            if (GetRevision() < (uint)ECea861_Revisions.CodeBlocksMin)
            {
                return 0;
            }

            uint headerEnd = edidExtBuffer[(int)ECea861_Offsets.DetailedDescriptor];  /* End of CEA header. */
            // An end offset of 4 or less leaves no room for data blocks.
            if (headerEnd <= (uint)ECea861_Offsets.Data) /* Ums.. No data blocks. */
            {
                return 0;
            }

            uint cbcOffset = (uint)ECea861_Offsets.Data;
            uint currentIndex = 0;
            // Walks the headers from offset 4 until the nth block with the requested tag is found
            // or headerEnd is reached. For example, 0x43 at offset 4 covers payload bytes 5 to 7,
            // and the next header is at 8.
            while (offset == 0 && cbcOffset < headerEnd)
            {
                byte[] bytes = MarshallHelper.SubArray<byte>(edidExtBuffer.ToArray(), (int)cbcOffset, 1);
                SDataBlockHeader currentBlockHeader = MarshallHelper.ByteArrayToStructure<SDataBlockHeader>(bytes);

                if (currentBlockHeader.Tag == (int)dataBlockTag)
                {
                    if (dataBlockIndex == currentIndex)
                    {
                        // The returned offset points past the header byte, at the first payload
                        // byte.
                        offset = cbcOffset + 1;
                        dataBlockLength = currentBlockHeader.Length;
                    }
                    currentIndex++;
                }
                // Each block occupies its header byte plus Length payload bytes, so this lands on
                // the next header.
                cbcOffset += (uint)(currentBlockHeader.Length + 1);

            }
            return offset;
        }

        private uint GetDataBlockOffset(ECea861_DataBlockExtTags dataBlockExtTag, uint dataBlockIndex, out uint dataBlockLength)
        {
            uint offset = 0;
            dataBlockLength = 0;

            uint extendedDataBlockIndex = 0;
            uint extendedBlockDataBlockLength = 0;

            uint currentIndex = 0;
            // Extended data blocks are found by walking tag-7 blocks with the native-tag overload
            // and testing each one's first payload byte.
            uint currentBlockOffset = GetDataBlockOffset(ECea861_DataBlockTags.UseExtendedTag, extendedDataBlockIndex++, out extendedBlockDataBlockLength);
            // The walk stops at the first tag-7 block with zero length, as well as when a match is
            // found or no tag-7 blocks remain.
            while (offset == 0 && currentBlockOffset != 0 && extendedBlockDataBlockLength > 0)
            {
                if (edidExtBuffer[(int)currentBlockOffset] == (byte)dataBlockExtTag)
                {
                    if (dataBlockIndex == currentIndex)
                    {
                        offset = currentBlockOffset + 1;
                        // The returned offset and length skip the extended tag byte. For example,
                        // a tag-7 block of length 4 yields 3 payload bytes starting one byte
                        // later.
                        dataBlockLength = extendedBlockDataBlockLength - 1;
                    }
                    currentIndex++;
                }
                currentBlockOffset = GetDataBlockOffset(ECea861_DataBlockTags.UseExtendedTag, extendedDataBlockIndex++, out extendedBlockDataBlockLength);
            }

            return offset;
        }
    }
}
