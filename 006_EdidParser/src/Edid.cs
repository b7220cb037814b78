namespace EdidParser
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents a wrapper for EDID.
    /// </summary>
    internal class Edid : EdidBase
    {
        #region Edid instance variables
        /// <summary>
        /// member for edid data
        /// </summary>
        private List<byte> edidData = new List<byte>();

        private readonly List<EDIDExtBlock> extensionBlocks = new List<EDIDExtBlock>();
        #endregion

        #region Constructors and Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Edid"/> class.
        /// </summary>
        public Edid() : base()
        {
            // This starts every instance from the same empty state that SetEdidBuffer begins with.
            this.ClearEdidBuffer();
        }
        #endregion

        #region Equality determination methods
        /// <summary>
        /// Checks for equality
        /// </summary>
        /// <param name="first">Obj one.</param>
        /// <param name="second">Obj two.</param>
        /// <returns>Equality.</returns>
        public static bool operator == (Edid first, Edid second)
        {
            return object.Equals(first, second);
        }
        /// <summary>
        /// Checks for inequality
        /// </summary>
        /// <param name="first">Obj one.</param>
        /// <param name="second">Obj two.</param>
        /// <returns>Inequality.</returns>
        public static bool operator !=(Edid first, Edid second)
        {
            return !object.Equals(first, second);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object
        /// </summary>
        /// <param name="obj"> The object to evaluate for equivalence</param>
        /// <returns> true if the objects are equal; otherwise, false</returns>
        public override bool Equals(object obj)
        {
            // Any object that is not an Edid, including null, is never equal.
            if (obj == null || !(obj is Edid))
            {
                return false;
            }

            Edid edid = (Edid)obj;
            return this.edidData.SequenceEqual(edid.edidData);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns> A hash code for the current object.</returns>
        public override int GetHashCode()
        {
            int hash = 0;
            // rotate by 2 bits and add the byte's hashcode
            foreach (byte b in this.edidData)
            {
                // Each step rotates the running value left by 2 and adds the byte, so the same
                // bytes in a different order usually give a different hash.
                hash = ((hash << 2) | (hash >> 30)) + b.GetHashCode();
            }
            return hash;
        }
        #endregion

        #region Virtualized methods implementation (from EdidBase)

        /// <summary>
        /// Clears the EDID buffer.
        /// </summary>
        /// <returns>
        /// True if successful, otherwise false.
        /// </returns>
        public override bool ClearEdidBuffer()
        {
            // The base state is reset first, then the local data and extensions, so no parsed
            // block outlives a new buffer.
            base.ClearEdidBuffer();
            this.edidData.Clear();
            this.extensionBlocks.Clear();
            return true;
        }

        /// <summary>
        /// Parses the EDID.
        /// </summary>
        /// <param name="buffer">Buffer.</param>
        /// <param name="bufferSize">Size of the buffer.</param>
        /// <returns>
        /// True if successful, otherwise false.
        /// </returns>
        public override bool SetEdidBuffer(ref byte[] buffer, uint bufferSize)
        {
            // Clear current object
            this.ClearEdidBuffer();

            // Check the parameters and the EDID is not clear
            if (null != buffer && 0 != bufferSize)
            {
                // EDID is 128 byte aligned
                if (0 != (bufferSize % 128))
                {
                    // The size must be a multiple of 128. For example, 200 is rejected, while 256
                    // is accepted. The object has already been cleared at this point.
                    return false;
                }

                // Associate the edid data list with it.
                this.edidData = new List<byte>(buffer);

                // The base block is parsed before any extension. The extension flag and
                // base.GetSize() read below depend on it.
                if (!base.SetEdidBuffer(ref buffer, bufferSize))
                {
                    return false;
                }

                // Parse the buffer to find if there are some CEA/861 extension...
                // A CEA/861 extension appears if the buffer size is superior to the base EDID buffer size 
                // and if the extension flag is not 0
                if ((bufferSize > base.GetSize()) &&
                    0 < this.GetExtensionFlag())
                {
                    // Extension blocks start right after the base block and are 128 bytes each.
                    // For example, if base.GetSize() is 128 and bufferSize is 384, the loop runs
                    // with 256 and then 128 remaining, giving offsets 128 and 256. Any trailing
                    // bytes shorter than 128 are never reached, since bufferSize was already
                    // checked to be a multiple of 128.
                    for (uint remainingEdidDataSize = bufferSize - base.GetSize(); remainingEdidDataSize >= 128; remainingEdidDataSize -= 128)
                    {
                        // Calculate extension offset
                        uint extOffset = bufferSize - remainingEdidDataSize;

                        // Create an extension buffer and initialize it
                        byte[] extensionEdid = MarshallHelper.SubArray<byte>(buffer, (int)extOffset, buffer.Length - (int)extOffset);

                        // Create extension block (only one CEA/861 allowed)
                        EDIDExtBlock extensionBlock = EDIDExtBlock.CreateExtensionBlock(128, ref extensionEdid);

                        // Add it only if not null
                        if (null != extensionBlock)
                        {
                            this.extensionBlocks.Add(extensionBlock);
                        }
                    }
                }
            }
            else
            {
                // A null buffer or a zero size fails after the clear, leaving the object empty.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the EDID buffer and its size.
        /// </summary>
        /// <param name="bufferSize"> The buffer size.</param>
        /// <param name="buffer"> The optional buffer. </param>
        /// <returns> Size in byte. </returns>
        public override uint GetEdidBuffer(uint bufferSize, ref byte[] buffer)
        {
            uint retVal = 0;
            // Without a buffer, nothing is copied and 0 is returned.
            if (null != buffer)
            {
                // The copy is capped at both bufferSize and GetSize(). GetSize counts only the
                // base block and the extensions that parsed, so unparsed trailing bytes are never
                // copied.
                retVal = Math.Min(bufferSize, this.GetSize());
                MarshallHelper.SubArray<byte>(this.edidData.ToArray(), 0, (int)retVal).CopyTo(buffer, 0);
            }

            return retVal;
        }

        /// <summary>
        /// Returns size of the buffer.
        /// </summary>
        /// <returns> Size in byte. </returns>
        public override uint GetSize()
        {
            // The total is the base block plus each parsed extension. For example, one extension
            // gives 128 plus that block's size.
            uint retVal = base.GetSize();

            foreach (EDIDExtBlock ext in this.extensionBlocks)
            {
                retVal += ext.GetSize();
            }

            return retVal;
        }

        /// <summary>
        /// To check EDID validity
        /// </summary>
        /// <returns> True if EDID valid </returns>
        public override bool IsChecksumValid()
        {
            bool retVal = base.IsChecksumValid();

            // Check also extensions if there is any
            for (int i = 0; retVal && i < this.extensionBlocks.Count; retVal = this.extensionBlocks[i].IsChecksumValid(), i++)
            {
                // Check next extension
            }

            return retVal;
        }
        #endregion

        #region EdidBase virtual and Edid interface methods implementation

        /// <summary>
        /// Gets the EDID established modes
        /// </summary>
        /// <param name="isVesaCompliantOnly">Only get vesa standards.</param>
        /// <returns> Established modes</returns>
        public override uint GetEstablishedCount(bool isVesaCompliantOnly = true)
        {
            // Return the established count in the EDID (extension contains nothing)
            return base.GetEstablishedCount(isVesaCompliantOnly);
        }

        /// <summary>
        /// Gets the EDID established mode at index.
        /// </summary>
        /// <param name="index">Index of established mode.</param>
        /// <param name="videoParameters">Composed by vertical resolution, horizontal resolution, pixel clock, refresh rate.</param>
        /// <param name="isVesaCompliantOnly">Only get vesa standards.</param>
        /// <returns> True in case of success </returns>
        public override bool GetEstablished(uint index, VidParamTiming videoParameters, bool isVesaCompliantOnly = true)
        {
            // Return the established mode at given index given by the EDID (extension contains nothing)
            return base.GetEstablished(index, videoParameters, isVesaCompliantOnly);
        }

        /// <summary>
        /// Gets the standard count.
        /// </summary>
        /// <returns> Number of standard modes. </returns>
        public override uint GetStandardCount()
        {
            // Get base EDID standard
            uint retVal = base.GetStandardCount();

            // Get all standard from extension blocks
            foreach (EDIDExtBlock ext in this.extensionBlocks)
            {
                // This adds up in base-then-extension order, which GetStandard relies on when
                // mapping an index.
                retVal += ext.GetStandardCount();
            }

            return retVal;
        }

        /// <summary>
        /// Gets the EDID standard 
        /// </summary>
        /// <param name="index">Index of standard mode.</param>
        /// <param name="videoParameters">Composed by vertical resolution, horizontal resolution, pixel clock, refresh rate. This timing must be analyse, down scaled etc.</param>
        /// <param name="isNative">True, if the timing is the native one.</param>
        /// <returns>
        /// True in case of success
        /// </returns>
        public override bool GetStandard(uint index, VidParamTiming videoParameters, ref bool? isNative)
        {
            bool retVal = false;

            // Get the standards number in the EDID
            uint baseEDIDStandardsCount = base.GetStandardCount();

            // Check if the desired index is in the baseEDID 
            if (index < baseEDIDStandardsCount)
            {
                retVal = base.GetStandard(index, videoParameters, ref isNative);
            }
            else
            {
                // The desired standard is not in the EDID, must find it in extensions ...
                // Substract the baseEDID count to the index, in order to iterate through extension blocks from 0
                if (this.extensionBlocks.Count != 0)
                {

                    // Extension standards are numbered after the base ones, in the same order
                    // GetStandardCount sums them. For example, with 8 base standards and
                    // extensions holding 3 and 5, index 12 becomes 4. That is not below 3, so it
                    // drops to 1 and is read from the second extension.
                    uint currentExtensionStdIndex = index - baseEDIDStandardsCount;

                    // The loop ends as soon as one block returns a standard. If the index is
                    // beyond every block, it runs out and returns false.
                    for (int extensionBlockIndex = 0; !retVal && extensionBlockIndex != this.extensionBlocks.Count; extensionBlockIndex++)
                    {
                        // Null blocks are skipped without changing the running index. Only blocks
                        // that are not null add to the counts.
                        if (null != this.extensionBlocks[extensionBlockIndex] && currentExtensionStdIndex < this.extensionBlocks[extensionBlockIndex].GetStandardCount())
                        {
                            // requested index is in this extension, gets the standard desired and returns.
                            retVal = this.extensionBlocks[extensionBlockIndex].GetStandard(currentExtensionStdIndex, ref videoParameters, ref isNative);
                        }
                        else if (null != this.extensionBlocks[extensionBlockIndex])
                        {
                            // requested index is not in this extension, subtract this extension standards count to continue.
                            currentExtensionStdIndex -= this.extensionBlocks[extensionBlockIndex].GetStandardCount();
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gets the detailed Count.
        /// </summary>
        /// <returns> Number of detailed modes. </returns>
        public override uint GetDetailedCount()
        {
            // Get detailed timing from base EDID
            uint retVal = base.GetDetailedCount();

            // ... then from extensions
            foreach (EDIDExtBlock ext in this.extensionBlocks)
            {
                // This adds up in base-then-extension order, which GetDetailed relies on when
                // mapping an index.
                retVal += ext.GetDetailedCount();
            }

            return retVal;
        }

        /// <summary>
        /// Gets a detailed mode according to given index.
        /// </summary>
        /// <param name="index">Desired index of detailed mode.</param>
        /// <param name="videoParameters">Video parameters.</param>
        /// <returns> True in case of success. </returns>
        public override bool GetDetailed(uint index, VidParamTiming videoParameters)
        {
            // Get the desired mode
            bool retVal = false;
            uint baseEDIDDetailedCount = base.GetDetailedCount();
            if (index < baseEDIDDetailedCount)
            {
                retVal = base.GetDetailed(index, videoParameters);
            }
            else
            {
                // The desired detailed mode is not in the EDID, must find it in extensions ...
                if (this.extensionBlocks.Count != 0)
                {
                    // This uses the same index translation as GetStandard, in the order
                    // GetDetailedCount sums the blocks. For example, with 4 base detailed modes
                    // and one extension holding 2, index 5 maps to entry 1 of that extension.
                    uint currentExtensionDetIndex = index - baseEDIDDetailedCount;

                    for (int extensionBlockIndex = 0; !retVal && extensionBlockIndex != this.extensionBlocks.Count; extensionBlockIndex++)
                    {
                        if (null != this.extensionBlocks[extensionBlockIndex] && currentExtensionDetIndex < this.extensionBlocks[extensionBlockIndex].GetDetailedCount())
                        {
                            // requested index is in this extension, gets the detailed mode desired and returns.
                            retVal = this.extensionBlocks[extensionBlockIndex].GetDetailed(currentExtensionDetIndex, ref videoParameters);
                        }
                        else if (null != this.extensionBlocks[extensionBlockIndex])
                        {
                            // requested index is not in this extension, subtract this extension detailed count to continue.
                            currentExtensionDetIndex -= this.extensionBlocks[extensionBlockIndex].GetDetailedCount();
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Check if the display is part of a topology.
        /// </summary>
        /// <returns>True if it is.</returns>
        public bool IsDisplayPartOfTiledTopology()
        {
            bool retVal = false;

            // EDID only need a tiled displays Vendor Specific Data Block.
            // And since it is always only inside extension, check there.
            for (int extensionBlockIndex = 0; !retVal && extensionBlockIndex != this.extensionBlocks.Count; retVal = this.extensionBlocks[extensionBlockIndex].IsDisplayPartOfTiledTopology(), extensionBlockIndex++)
            {
                // Loop.
            }

            return retVal;
        }

        /// <summary>
        /// Gets tiled display capabilities.
        /// </summary>
        /// <param name="isSingleEnclosure">Display is single enclosure.</param>
        /// <param name="isBezelInfoAvailable">Bezel information available.</param>
        /// <param name="isPartialUseTileLocation">Partial use of tile location available.</param>
        /// <param name="isSingleUseTileLocation">Single use of tile location available.</param>
        /// <param name="isSingleScaled">Single scaled available.</param>
        /// <param name="isSingleCloned">Single cloned available.</param>
        /// <returns> True in case of success.</returns>
        public new bool GetTiledDisplayCapabilities(ref bool? isSingleEnclosure, ref bool? isBezelInfoAvailable, ref bool? isPartialUseTileLocation, ref bool? isSingleUseTileLocation, ref bool? isSingleScaled, ref bool? isSingleCloned)
        {
            bool retVal = false;

            // EDID only need a tiled displays Vendor Specific Data Block.
            // And since it is always only inside extension blocks, check there.
            for (int extensionBlockIndex = 0; !retVal && extensionBlockIndex != this.extensionBlocks.Count; retVal = this.extensionBlocks[extensionBlockIndex].GetTiledDisplayCapabilities(ref isSingleEnclosure, ref isBezelInfoAvailable, ref isPartialUseTileLocation, ref isSingleUseTileLocation, ref isSingleScaled, ref isSingleCloned), extensionBlockIndex++)
            {
                // Loop.
            }

            // When no block succeeds, every output is set to false. Callers then never see
            // leftover or partial values.
            if (!retVal)
            {
                isSingleEnclosure = false;
                isBezelInfoAvailable = false;
                isPartialUseTileLocation = false;
                isSingleUseTileLocation = false;
                isSingleScaled = false;
                isSingleCloned = false;
            }

            return retVal;
        }

        /// <summary>
        /// Gets tiled display topology.
        /// </summary>
        /// <param name="displayHorizontalLocationInTopology">Display horizontal location.</param>
        /// <param name="displayVerticalLocationInTopology">Display vertical location.</param>
        /// <param name="topologyHorizontalSize">Topology horizontal size.</param>
        /// <param name="topologyVerticalSize">Topology vertical size.</param>
        /// <param name="tileHorizontalSize">Tile horizontal size.</param>
        /// <param name="tileVerticalSize">Tile vertical size.</param>
        /// <returns>Return of the assessor.</returns>
        public new bool GetTopologyDescription(ref uint displayHorizontalLocationInTopology, ref uint displayVerticalLocationInTopology, ref uint topologyHorizontalSize, ref uint topologyVerticalSize, ref uint tileHorizontalSize, ref uint tileVerticalSize)
        {
            // Determine if display is part of topology.
            bool retVal = false;

            // EDID only need a tiled displays Vendor Specific Data Block.
            // And since it is always only inside extension blocks, check there.
            for (int extensionBlockIndex = 0; !retVal && extensionBlockIndex != this.extensionBlocks.Count; retVal = this.extensionBlocks[extensionBlockIndex].GetTopologyDescription(ref displayHorizontalLocationInTopology, ref displayVerticalLocationInTopology, ref topologyHorizontalSize, ref topologyVerticalSize, ref tileHorizontalSize, ref tileVerticalSize), extensionBlockIndex++)
            {
                // Loop.
            }

            // When no block describes a topology, all positions and sizes are zeroed so a failed
            // call gives a known state.
            if (!retVal)
            {
                displayHorizontalLocationInTopology = 0;
                displayVerticalLocationInTopology = 0;
                topologyHorizontalSize = 0;
                topologyVerticalSize = 0;
                tileHorizontalSize = 0;
                tileVerticalSize = 0;
            }

            return retVal;
        }
        #endregion
    }
}
