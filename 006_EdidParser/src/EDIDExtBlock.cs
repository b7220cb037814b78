namespace EdidParser
{
    /// <summary>
    /// Base for parsed extension blocks. Subclasses report timings through the standard and
    /// detailed indexers, and the tiled-topology members default to "not tiled".
    /// </summary>
    public abstract class EDIDExtBlock
    {
        public enum EType : int
        {
            Unknown = 0x00,  /* Reserved value of extension tag - NOT in spec. */
            CEA = 0x02,  /* CTA extension document. */
            VTB = 0x10,  /* Video Timing Block. */
            DI = 0x40,  /* Display Information Extension. */
            LS = 0x50,  /* LS Extension. */
            DPVL = 0x60,  /* Digital Packet Video Link Extension. */
            DisplayID = 0x70,  /* DisplayID Extension. */
            Map = 0xF0, /* Extension block map. */
            Custom = 0xFF   /* Custom extension block defined by Display */
        }

        public EDIDExtBlock()
        {
        }

        /// <summary>
        /// Factory method to create the EDID extension block. The real object that would be 
        /// created is based on the extension tag found in the byte buffer.
        /// </summary>
        /// <param name="bufferSize">Size of the EDID extension block byte buffer.</param>
        /// <param name="buffer">EDID extension block byte buffer.</param>
        /// <returns>the EDID extension block object.</returns>
        public static EDIDExtBlock? CreateExtensionBlock(uint bufferSize, ref byte[] buffer)
        {
            EDIDExtBlock? pobEdidExtBlock;

            if (EdidExtBlockCEA861.IsSupported(bufferSize, ref buffer))
            {
                pobEdidExtBlock = new EdidExtBlockCEA861(bufferSize, ref buffer);
            }
            else if (EdidExtBlockDisplayID.IsSupported(bufferSize, ref buffer))
            {
                pobEdidExtBlock = new EdidExtBlockDisplayID(bufferSize, ref buffer);
            }
            else
            {
                return null;
            }

            return pobEdidExtBlock;
        }

        /// <summary>
        /// One EDID extension block is 128 bytes, with the tag at byte 0 and the checksum at byte
        /// 127.
        /// </summary>
        public const uint ExtDefaultSize = 128;

        public enum EExtension_Offsets : int
        {
            Tag = 0,
            Checksum = 127
        }


        public abstract EType GetExtensionType();

        /// <summary>
        /// Retrieve the size of the EDID extension block byte buffer.
        /// </summary>
        /// <returns>the size of the EDID extension block byte buffer.</returns>
        public abstract uint GetSize();

        /// <summary>
        /// Determine if the raw EDID extension block has a valid checksum.
        /// </summary>
        /// <returns>true if the EDID block has a valid checksum, false otherwise.</returns>
        public abstract bool IsChecksumValid();

        /// <summary>
        /// Retrieve the timing information for the native and non-native standard timings.
        /// </summary>
        /// <param name="uiIndex">index of the standard timing.</param>
        /// <param name="poVidParam">reference to a video parameter timing object to be filled.</param>
        /// <param name="pbNative">true: timing is native, false: otherwise.</param>
        /// <returns>true if the std timing with the given index exist, false otherwise.</returns>
        public abstract bool GetStandard(uint uiIndex, ref VidParamTiming poVidParam, ref bool? pbNative);

        /// <summary>
        /// Retrieve the count of supported standard timings.
        /// </summary>
        /// <returns>the count of supported standard timings.</returns>
        public abstract uint GetStandardCount();

        /// <summary>
        /// Retrieve the count of supported detailed timing descriptors.
        /// </summary>
        /// <returns>the count of supported detailed timing descriptors.</returns>
        public abstract uint GetDetailedCount();

        /// <summary>
        /// Retrieve the timing information of the supported detailed timing descriptors.
        /// </summary>
        /// <param name="uiIndex">index of the detailed timing descriptor.</param>
        /// <param name="poVidParam">reference to a video parameter timing object to be filled.</param>
        /// <returns>true if the detailed timing with the given index exist, false otherwise.</returns>
        public abstract bool GetDetailed(uint uiIndex, ref VidParamTiming poVidParam);

        /// <summary>
        /// Determine if the raw EDID belongs to a tiled topology block.
        /// </summary>
        /// <returns>true: if display is part of the tiled topology, false otherwise.</returns>
        public virtual bool IsDisplayPartOfTiledTopology() { return false; }

        /// <summary>
        /// Retrieve the tiled display capbilities descriptor data structure for a display configured in tiled mode
        /// </summary>
        /// <param name="singleEnclosure"></param>
        /// <param name="bezelInfoAvailable"></param>
        /// <param name="partialUseTileLocation"></param>
        /// <param name="singleUseTileLocation"></param>
        /// <param name="singleScaled"></param>
        /// <param name="singleCloned"></param>
        /// <returns>true: if retrieved successfully.</returns>
        public virtual bool GetTiledDisplayCapabilities(ref bool? singleEnclosure, ref bool? bezelInfoAvailable, ref bool? partialUseTileLocation, ref bool? singleUseTileLocation, ref bool? singleScaled, ref bool? singleCloned)
        {
            if (singleEnclosure.HasValue)
            {
                singleEnclosure = false;
            }
            if (bezelInfoAvailable.HasValue)
            {
                bezelInfoAvailable = false;
            }
            if (partialUseTileLocation.HasValue)
            {
                partialUseTileLocation = false;
            }
            if (singleUseTileLocation.HasValue)
            {
                singleUseTileLocation = false;
            }
            if (singleScaled.HasValue)
            {
                singleScaled = false;
            }
            if (singleCloned.HasValue)
            {
                singleCloned = false;
            }
            return false;
        }

        /// <summary>
        /// Retrieve the tiled display topology description data structure for a display configured in tiled mode
        /// </summary>
        /// <param name="displayHorizontalLocationInTopology"></param>
        /// <param name="displayVerticalLocationInTopology"></param>
        /// <param name="topologyHorizontalSize"></param>
        /// <param name="topologyVerticalSize"></param>
        /// <param name="tileHorizontalSize"></param>
        /// <param name="tileVerticalSize"></param>
        /// <returns>true: if retrieved successfully.</returns>
        public virtual bool GetTopologyDescription(ref uint displayHorizontalLocationInTopology, ref uint displayVerticalLocationInTopology, ref uint topologyHorizontalSize, ref uint topologyVerticalSize, ref uint tileHorizontalSize, ref uint tileVerticalSize)
        {
            displayHorizontalLocationInTopology = 0;
            displayVerticalLocationInTopology = 0;
            topologyHorizontalSize = 0;
            topologyVerticalSize = 0;
            tileHorizontalSize = 0;
            tileVerticalSize = 0;
            return false;
        }
    }
}
