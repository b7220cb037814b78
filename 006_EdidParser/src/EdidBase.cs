/*
 * Decodes a 128-byte EDID 1.x base block into monitor identity, feature flags and display timing
 * modes. SetEdidBuffer checks the header and copies the bytes into a private SEdid structure. The
 * accessors read that structure, so they need a successful SetEdidBuffer first: construction and
 * ClearEdidBuffer leave its arrays null. Established, standard and detailed timings are each
 * fetched by index, and their Count methods call the matching getter with rising indices until it
 * fails. Timing entries become VidParamTiming objects through a VidParamDmt lookup, with
 * VidParamGtf used for some established modes and as the fallback for standard timings. Strings,
 * range limits and extra standard timings are found by scanning the four 18-byte descriptor slots
 * for a type tag.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace EdidParser
{
    /// <summary>
    /// Holds one parsed base block plus its size. Derived classes can override the virtual getters,
    /// but the Count methods and SetEdidBuffer call the non-virtual Base variants, so such
    /// overrides do not change what those methods count or clear.
    /// </summary>
    internal class EdidBase
    {
        /// <summary>
        /// Values 250 to 255 are the tag found in byte 3 of a descriptor slot whose header matches
        /// the descriptor signature and flag. DetailedTiming is what IsDescriptorMonitorOfType
        /// reports for any slot whose header does not match, as well as for a matching slot tagged
        /// 1.
        /// </summary>
        public enum DetailedDescType
        {
            DetailedTiming = 1,       // Detailed, preferred display properties (e.g. 1600x1200@75Hz)
            MonitorSerialNumber = 255,       // Monitor serial number in ASCII text
            String = 254,       // The name of the manufacturer, in ASCII text
            MonitorRangeLimits = 253,
            //
            // Limits for horizontal and vertical sync frequencies 
            // and maximum pixel bandwidth
            //
            MonitorName = 252,       // Monitor name in 7 bits ASCII test format
            ExtraColorData = 251,       // Color properties that go beyond the minimum required by EDID
            ExtraStandardTiming = 250,       // Display timings that go beyond Established and Standard Timings
        }

        /// <summary>
        /// Each value is a bit in the 24-bit mask that GetEstablishedFromId builds from the three
        /// established-timing bytes: byte 0 supplies bits 0-7, byte 1 bits 8-15 and byte 2 bits
        /// 16-23. Manufacturer1152x870at75 is bit 23, the top bit of the third byte.
        /// </summary>
        [Flags]
        public enum EstablishedTiming
        {
            None = 0,                       // No supported established timing modes
            I800x600at60 = 0x00000001,    // Do not change, it must fit with Established timing field value
            I800x600at56 = 0x00000002,    // Do not change, it must fit with Established timing field value
            I640x480at75 = 0x00000004,    // Do not change, it must fit with Established timing field value
            I640x480at72 = 0x00000008,    // Do not change, it must fit with Established timing field value
            I640x480at67 = 0x00000010,    // Do not change, it must fit with Established timing field value
            I640x480at60 = 0x00000020,    // Do not change, it must fit with Established timing field value
            I720x400at70 = 0x00000080,    // Do not change, it must fit with Established timing field value
            I720x400at88 = 0x00000040,    // Do not change, it must fit with Established timing field value
            II1280x1024at75 = 0x00000100,    // Do not change, it must fit with Established timing field value
            II1024x768at75 = 0x00000200,    // Do not change, it must fit with Established timing field value
            II1024x768at70 = 0x00000400,    // Do not change, it must fit with Established timing field value
            II1024x768at60 = 0x00000800,    // Do not change, it must fit with Established timing field value
            II1024x768at87i = 0x00001000,    // Do not change, it must fit with Established timing field value
            II832x624at75 = 0x00002000,    // Do not change, it must fit with Established timing field value
            II800x600at75 = 0x00004000,    // Do not change, it must fit with Established timing field value
            II800x600at72 = 0x00008000,    // Do not change, it must fit with Established timing field value
            Manufacturer1152x870at75 = 0x00800000     // Do not change, it must fit with Established timing field value
        }

        //
        // Size of EDID 1.X timing sub structures
        // 

        public const int DetailedDescriptorHeaderSize = 3; // how many bytes identifies an EDID 1.X generic header

        /// <summary>
        /// How many max extra standard timing modes can be included in one descriptor.
        /// </summary>
        public const int DetailedDescriptorExtraStdTimingMaxNumber = 6;

        //
        // Miscellaneous 
        // 
        public const uint DefaultSizeOfMSC = 128;   // Default MSC size. MSC data can be 128, 256, 384 and 512 bytes. 

        // Private data
        protected enum EEdidVersion1
        {
            /// <summary>
            /// 17 matches the number of named EstablishedTiming modes and the length of
            /// establishedSeachOrder, so GetEstablished indexes that array directly with it.
            /// </summary>
            EstablishedMaxIndex = 17,         // MAX_EST_TIMING in thunk layer
            /// <summary>
            /// Eight entries of two bytes each fill the 16-byte StdTiming array.
            /// </summary>
            StandardMaxIndex = 8,          // MAX_STD_TIMING in thunk layer
            /// <summary>
            /// Four slots of DetailedDescriptorSize bytes fill the 72-byte DetailedTiming array (4
            /// x 18 = 72), and descriptor offsets are always slot x 18: 0, 18, 36 or 54.
            /// </summary>
            DetailedMaxIndex = 4,          // MAX_DET_TIMING in thunk layer
            DetailedDescriptorSize = 18,         // 18 bytes 
            ManufactureYearBase = 1990,       // Base year for manufacturing year
        }

        /// <summary>
        /// 13 is the text area of an 18-byte descriptor once its 5-byte header (DetailedDescHeader)
        /// is removed: 18 - 5 = 13.
        /// </summary>
        public const int Edid1XStringMaxLength = 13;         // maximum size of ASCII strings that can be
                                                             // included in ASCII text (serial number, etc...)

        public const int EdidStringTerminator = 0x0A;       // All EDID ASCII chain end with LF
        public const int EdidStringSeparator = 0x09;        // Separator used in some EDID ASCII chain (mainly to separate extra info and OEM name)

        /// <summary>
        /// Overlay of the first five bytes of a descriptor slot: three signature bytes, the type
        /// tag at offset 3 and a flag byte at offset 4. Marshal.SizeOf of this struct is what the
        /// descriptor scans read and what GetExtraStdTiming skips before the timing pairs.
        /// </summary>
        [StructLayout( LayoutKind.Explicit, Size = 5 )]
        public struct DetailedDescHeader
        {
            [FieldOffset( 0 )]
            private byte signature0;
            [FieldOffset( 1 )]
            private byte signature1;
            [FieldOffset( 2 )]
            private byte signature2;
            [FieldOffset( 3 )]
            private byte descriptorType;
            [FieldOffset( 4 )]
            private byte flag;

            /// <summary>
            /// The getter builds a new three-byte array on every call, so changing the returned
            /// array does not alter the struct. The setter reads elements 0 to 2, so it needs an
            /// array of at least three bytes.
            /// </summary>
            public byte[] Signature
            {
                get => new byte[] { signature0, signature1, signature2 };
                set
                {
                    signature0 = value[0];
                    signature1 = value[1];
                    signature2 = value[2];
                }
            }

            public byte DescriptorType { get => descriptorType; set => descriptorType = value; }

            public byte Flag { get => flag; set => flag = value; }
        }

        /// <summary>
        /// Two-byte view of one standard timing entry, laid out so that ByteArrayToStandardArray
        /// can reinterpret each byte pair of the raw data in place. Byte 0 encodes the width, and
        /// byte 1 packs the aspect ratio in its top two bits and the refresh offset in the low six.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout( System.Runtime.InteropServices.LayoutKind.Explicit, Size = 2 )]
        public struct SStandard  // Do not change this struct as the thunk layer relies on it.
        {
            public const int DescriptorSize = 2; // Size of structure
            public const int InvalidValue = 0x01; // Invalid structure value for either horizontal or refresh
            public const int AspectRatio1x1or16x10 = 0x00; // Binary value of '00' defined per VESA EEDID 1.3 spec. Ratio is 1x1 for EEDID 1.3 or 16:10 for 1.4.
            public const int AspectRatio4x3 = 0x01; // Binary value of '01' defined per VESA EEDID 1.3 spec. Ratio is 4:3.
            public const int AspectRatio5x4 = 0x02; // Binary value of '10' defined per VESA EEDID 1.3 spec. Ratio is 5:4.
            public const int AspectRatio16x9 = 0x03; // Binary value of '11' defined per VESA EEDID 1.3 spec. Ratio is 16:9.
            public const int RefreshBaseValue = 60;// boost in EDID refresh value.
            /// <summary>
            /// Width is (HorizontalActive + HActiveAdd) * HActiveMultiplicator. For example, a raw
            /// byte of 97 gives (97 + 31) * 8 = 1024 pixels.
            /// </summary>
            public const int HActiveMultiplicator = 8;
            public const int HActiveAdd = 31;

            /// <summary>
            /// A raw value of 0 or InvalidValue marks an unused slot, and GetStandardTiming rejects
            /// such a slot before decoding it.
            /// </summary>
            [FieldOffset( 0 )]
            public byte HorizontalActive;
            [FieldOffset( 1 )]
            private readonly byte packedField;

            /// <summary>
            /// Low six bits of byte 1, range 0 to 63, which GetStandardTiming adds to
            /// RefreshBaseValue. For example, 0xD9 gives 25, so 85 Hz.
            /// </summary>
            public readonly byte RefreshRate => (byte)(packedField & 0b0011_1111);

            /// <summary>
            /// Top two bits of byte 1, shifted down to 0..3 so they compare directly with the
            /// AspectRatio constants. For example, 0xD9 gives 3, which is 16:9.
            /// </summary>
            public readonly byte AspectRatio => (byte)((packedField & 0b1100_0000) >> 6);
        }

        /// <summary>
        /// One row of the override table: when a standard timing's two raw bytes equal ByteCode1
        /// and ByteCode2, GetStandardTiming uses OverrideHeight and OverrideModeType instead of the
        /// height computed from the aspect ratio.
        /// </summary>
        [StructLayout( LayoutKind.Sequential, Pack = 1 )]
        public struct EdidStandardByteCodeOverride
        {
            public byte ByteCode1;
            public byte ByteCode2;
            public uint OverrideHeight;
            public VidParamDmt.EModeListType OverrideModeType;
            public EdidStandardByteCodeOverride( byte byteCode1, byte byteCode2, uint overrideHeight, VidParamDmt.EModeListType overrideModeType )
            {
                ByteCode1 = byteCode1;
                ByteCode2 = byteCode2;
                OverrideHeight = overrideHeight;
                OverrideModeType = overrideModeType;
            }

        };




        #region EDID
        /// <summary>
        /// Byte-for-byte layout of the base block, packed with no gaps: header 0-7, vendor/product
        /// 8-17, version 18-19, basic info 20-24, color 25-34, established 35-37, standard 38-53,
        /// descriptors 54-125, extension byte 126 and checksum 127. SetEdidBuffer fills it by
        /// marshalling, and IsChecksumValid and GetEdidBuffer turn it back into bytes.
        /// </summary>
        [StructLayout( System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1, Size = 126 )]
        protected struct SEdid
        {
            [System.Runtime.InteropServices.MarshalAs( UnmanagedType.ByValArray, SizeConst = 8 )]
            public byte[] Header; // EDID header = { 0, 255, 255, 255, 255, 255, 255, 0 }.
            [System.Runtime.InteropServices.MarshalAs( UnmanagedType.ByValArray, SizeConst = 10 )]
            public byte[] VendProdID; // Vendor Product ID.
            [System.Runtime.InteropServices.MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
            public byte[] EdidVer; // EDID version.
            [System.Runtime.InteropServices.MarshalAs( UnmanagedType.ByValArray, SizeConst = 5 )]
            public byte[] BasicInfo; // Basic EDID information design features.
            [System.Runtime.InteropServices.MarshalAs( UnmanagedType.ByValArray, SizeConst = 10 )]
            public byte[] ColorCharact; // Chromacity chord locations.
            [System.Runtime.InteropServices.MarshalAs( UnmanagedType.ByValArray, SizeConst = 3 )]
            public byte[] EstabTiming; // Established timing bitmap.
            [System.Runtime.InteropServices.MarshalAs( UnmanagedType.ByValArray, SizeConst = 16 )]
            public byte[] StdTiming; // Standard timing information.
            [System.Runtime.InteropServices.MarshalAs( UnmanagedType.ByValArray, SizeConst = 72 )]
            public byte[] DetailedTiming; // Space for four descriptor blocks.
            public byte ExtensionFlag; // Extension flag.
            public byte Checksum; // Checksum.
            /// <summary>
            /// The array lengths here equal the SizeConst values above. Marshalling back to bytes
            /// expects each array to have exactly that length.
            /// </summary>
            public SEdid()
            {
                // init to 0
                ExtensionFlag = 0;
                Checksum = 0;
                Header = new byte[8];
                VendProdID = new byte[10];
                EdidVer = new byte[2];
                BasicInfo = new byte[5];
                ColorCharact = new byte[10];
                EstabTiming = new byte[3];
                StdTiming = new byte[16];
                DetailedTiming = new byte[72];
            }
        }

        #endregion

        #region General DetailedDescriptor

        /// <summary>
        /// One-byte view of the feature-support byte (BasicInfo[4]). Each property isolates its
        /// bits and shifts them down: bit 0 GTF, bit 1 preferred mode, bit 2 standard color space,
        /// bits 3-4 display type, bit 5 active-off, bit 6 suspend and bit 7 standby.
        /// </summary>
        [StructLayout( System.Runtime.InteropServices.LayoutKind.Explicit, Size = 1 )]
        protected readonly struct SEdid1FeatureSupport
        {
            [FieldOffset( 0 )]
            private readonly int packedFields;

            public int IsGtfSupported => (packedFields & 0b0000_0001);

            public int IsPreferredModeSupported => ((packedFields & 0b0000_0010) >> 1);

            public int IsStandardDefColorSpaceSupported => ((packedFields & 0b0000_0100) >> 2);

            public int DisplayType => ((packedFields & 0b0001_1000) >> 3);

            public int IsActiveOff => ((packedFields & 0b0010_0000) >> 5);

            //
            // Power management features supported
            //
            public int IsSuspendSupported => ((packedFields & 0b0100_0000) >> 6);
            public int IsStanbySupported => ((packedFields & 0b1000_0000) >> 7);
        }

        /// <summary>
        /// Full 18-byte view of a text descriptor: a 5-byte header identical to DetailedDescHeader,
        /// followed by 13 text bytes at offsets 5 to 17. GetMonitorName, GetMonitorString and
        /// GetMonitorSerialNumber marshal a slot into this struct.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout( System.Runtime.InteropServices.LayoutKind.Explicit, Size = 18 )]
        protected struct SEdidString
        {
            [FieldOffset( 0 )]
            private byte signature0;
            [FieldOffset( 1 )]
            private byte signature1;
            [FieldOffset( 2 )]
            private byte signature2;
            [FieldOffset( 3 )]
            private byte descriptorType;
            [FieldOffset( 4 )]
            private byte flag;
            [FieldOffset( 5 )]
            private byte edid1String0;
            [FieldOffset( 6 )]
            private byte edid1String1;
            [FieldOffset( 7 )]
            private byte edid1String2;
            [FieldOffset( 8 )]
            private byte edid1String3;
            [FieldOffset( 9 )]
            private byte edid1String4;
            [FieldOffset( 10 )]
            private byte edid1String5;
            [FieldOffset( 11 )]
            private byte edid1String6;
            [FieldOffset( 12 )]
            private byte edid1String7;
            [FieldOffset( 13 )]
            private byte edid1String8;
            [FieldOffset( 14 )]
            private byte edid1String9;
            [FieldOffset( 15 )]
            private byte edid1String10;
            [FieldOffset( 16 )]
            private byte edid1String11;
            [FieldOffset( 17 )]
            private byte edid1String12;

            public byte[] Signature
            {
                get => new byte[] { this.signature0, this.signature1, this.signature2 };
                set
                {
                    this.signature0 = value[0];
                    this.signature1 = value[1];
                    this.signature2 = value[2];

                }
            }
            public byte DescriptorType { get => this.descriptorType; set => this.descriptorType = value; }
            public byte Flag { get => this.flag; set => this.flag = value; }
            /// <summary>
            /// The getter copies the 13 text bytes into a new array on each call. The setter reads
            /// elements 0 to 12, so it needs at least Edid1XStringMaxLength elements.
            /// </summary>
            public byte[] Edid1String
            {
                get => new byte[]
                {
                    this.edid1String0, this.edid1String1, this.edid1String2, this.edid1String3,
                    this.edid1String4, this.edid1String5, this.edid1String6, this.edid1String7,
                    this.edid1String8, this.edid1String9, this.edid1String10, this.edid1String11,
                    this.edid1String12
                };
                set
                {
                    this.edid1String0 = value[0];
                    this.edid1String1 = value[1];
                    this.edid1String2 = value[2];
                    this.edid1String3 = value[3];
                    this.edid1String4 = value[4];
                    this.edid1String5 = value[5];
                    this.edid1String6 = value[6];
                    this.edid1String7 = value[7];
                    this.edid1String8 = value[8];
                    this.edid1String9 = value[9];
                    this.edid1String10 = value[10];
                    this.edid1String11 = value[11];
                    this.edid1String12 = value[12];
                }
            }

        }



        //
        // Range Limitation structure definition
        //
        // 

        [System.Runtime.InteropServices.StructLayout( System.Runtime.InteropServices.LayoutKind.Explicit, Size = 18 )]
        protected struct Edid1RangeLimitsRaw
        {
            /// <summary>
            /// Edid1RangeLimitsRaw overlays a range-limits descriptor slot byte for byte. Offsets 5
            /// to 9 hold the rate limits and the pixel clock, which GetMonitorRangeLimits copies
            /// out. Offsets 10 to 17 hold the secondary timing-formula fields, which
            /// GetMonitorRangeLimits does not read.
            /// </summary>
            [FieldOffset( 0 )]
            public byte Signature0;
            [FieldOffset( 1 )]
            public byte Signature1;
            [FieldOffset( 2 )]
            public byte Signature2;
            [FieldOffset( 3 )]
            public byte DescriptorType;
            [FieldOffset( 4 )]
            public byte Flag;
            [FieldOffset( 5 )]
            public byte VRateMin;
            [FieldOffset( 6 )]
            public byte VRateMax;
            [FieldOffset( 7 )]
            public byte HRateMin;
            [FieldOffset( 8 )]
            public byte HRateMax;
            [FieldOffset( 9 )]
            public byte MaxPixelClock;
            [FieldOffset( 10 )]
            public byte SecTimingFormulaSup;
            [FieldOffset( 11 )]
            public byte Unused;
            [FieldOffset( 12 )]
            public byte StartFreqSecCurve;
            [FieldOffset( 13 )]
            public byte CValue;
            /// <summary>
            /// MValue spans two bytes, offsets 14 and 15, so KValue starts at offset 16.
            /// </summary>
            [FieldOffset( 14 )]
            public short MValue;
            [FieldOffset( 16 )]
            public byte KValue;
            [FieldOffset( 17 )]
            public byte JValue;

            public byte[] Signature { get => new byte[] { this.Signature0, this.Signature1, this.Signature2 }; set
                    {
                        this.Signature0 = value[0];
                        this.Signature1 = value[1];
                        this.Signature2 = value[2];
                    }
                }

        }

        /// <summary>
        /// Widened, unsigned form of the secondary formula fields from Edid1RangeLimitsRaw.
        /// </summary>
        [StructLayout( LayoutKind.Sequential, Pack = 1 )]
        public struct SGtfSecFormulaParams
        {
            public uint StartFreqSecCurve;
            public uint CValue;
            public uint MValue;
            public uint KValue;
            public uint JValue;
        }

        /// <summary>
        /// Filled by GetMonitorRangeLimits, which copies the four rate bytes unchanged, scales the
        /// pixel clock and always sets MinimumPixelClock to 0.
        /// </summary>
        [StructLayout( LayoutKind.Sequential, Pack = 1 )]
        public struct SRangeLimits
        {
            public uint VerticalRateMin;
            public uint VerticalRateMax;
            public uint HorizontalRateMin;
            public uint HorizontalRateMax;
            public uint MinimumPixelClock;
            public uint MaximumPixelClock;
        }

        #endregion

        /// <summary>
        /// Working copy of an extra-standard-timing descriptor. GetExtraStdTiming uses only its
        /// Standard array, which it replaces with the six entries decoded from the descriptor body.
        /// </summary>
        private struct SStandardTiming
        {
            public EdidBase.SStandard?[] Standard;
            public byte Unused;
            public byte[] Signature;
            public byte DescriptorType; // must be EDID1_DESC_IS_STANDARD_TIMING is no error
            public byte Flag; // must be 0 is no error

            public enum EDetailedDescType
            {
                DetailedTiming = 0x01,
                MonitorSerialNumber = 0xFF,
                String = 0xFE,
                MonitorRangeLimits = 0xFD,
                MonitorName = 0xFC,
                ExtraColorData = 0xFB,
                ExtraStdTiming = 0xFA
            }
            /// <summary>
            /// Static initializer reads the length of EdidV1DetailedDescHeaderSignature, which is
            /// DetailedDescriptorHeaderSize (3) bytes.
            /// </summary>
            public static int DetailedDescriptorHeaderSize = EdidV1DetailedDescHeaderSignature.Length;
            public static int DetailedDescriptorExtraStdTimingMaxCount = 6; // only for one descriptor 

            /// <summary>
            /// Allocates six empty entries and a three-byte signature. An entry left null is
            /// rejected by GetStandardTiming.
            /// </summary>
            public SStandardTiming()
            {
                Unused = 0;
                DescriptorType = 0;
                Flag = 0;
                Standard = new EdidBase.SStandard?[DetailedDescriptorExtraStdTimingMaxCount];
                Signature = new byte[DetailedDescriptorHeaderSize];
            }
        };


        /// <summary>
        /// ClearEdidBuffer is virtual and runs here, before any derived constructor body. After it
        /// the SEdid arrays are null until SetEdidBuffer succeeds.
        /// </summary>
        public EdidBase()
        {
            ClearEdidBuffer();
            // Fixes the order in which GetEstablished counts supported modes: from lower to higher
            // resolution, not the bit order of the mask. Index 0 of GetEstablished is therefore
            // the first supported mode in this list.
            establishedSeachOrder[0] = EstablishedTiming.I720x400at70;
            establishedSeachOrder[1] = EstablishedTiming.I720x400at88;
            establishedSeachOrder[2] = EstablishedTiming.I640x480at60;
            establishedSeachOrder[3] = EstablishedTiming.I640x480at67;
            establishedSeachOrder[4] = EstablishedTiming.I640x480at72;
            establishedSeachOrder[5] = EstablishedTiming.I640x480at75;
            establishedSeachOrder[6] = EstablishedTiming.I800x600at56;
            establishedSeachOrder[7] = EstablishedTiming.I800x600at60;
            establishedSeachOrder[8] = EstablishedTiming.II800x600at72;
            establishedSeachOrder[9] = EstablishedTiming.II800x600at75;
            establishedSeachOrder[10] = EstablishedTiming.II832x624at75;
            establishedSeachOrder[11] = EstablishedTiming.II1024x768at87i;
            establishedSeachOrder[12] = EstablishedTiming.II1024x768at60;
            establishedSeachOrder[13] = EstablishedTiming.II1024x768at70;
            establishedSeachOrder[14] = EstablishedTiming.II1024x768at75;
            establishedSeachOrder[15] = EstablishedTiming.II1280x1024at75;
            establishedSeachOrder[16] = EstablishedTiming.Manufacturer1152x870at75;
        }

        /// <summary>
        /// Expected first eight bytes of a base block, compared byte by byte by IsHeaderValid.
        /// </summary>
        private static readonly byte[] EdidV1Header = { 0x00, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };
        /// <summary>
        /// Reference signature for the first three bytes of a descriptor slot. A slot whose bytes
        /// differ is treated as a detailed timing.
        /// </summary>
        private static readonly byte[] EdidV1DetailedDescHeaderSignature = new byte[EdidBase.DetailedDescriptorHeaderSize];

        /// <summary>
        /// Reference value for byte 4 of a descriptor slot, compared in IsDescriptorMonitorOfType
        /// after the signature.
        /// </summary>
        private static readonly byte[] EdidV1DetailedDescHeaderFlag = new byte[1];

        /// <summary>
        /// Raw standard-timing byte pairs whose height or mode list does not follow from the aspect
        /// ratio. Example: (59, 217) decodes to width (59 + 31) * 8 = 720, aspect 16:9 and refresh
        /// 25 + 60 = 85. The 16:9 rule would give 720 * 9 / 16 = 405, but the row forces height
        /// 400. The row (169, 192) keeps height 900 but switches to RbMode.
        /// </summary>
        private static readonly EdidStandardByteCodeOverride[] StdByteCodeOverrides = new EdidStandardByteCodeOverride[]
            {
                new(49, 217, 350, VidParamDmt.EModeListType.AllMode),
				new(59, 217, 400, VidParamDmt.EModeListType.AllMode),
				new(75, 192, 480, VidParamDmt.EModeListType.AllMode),
				new(139, 192, 768, VidParamDmt.EModeListType.AllMode),
				new(139, 252, 768, VidParamDmt.EModeListType.AllMode),
				new(129, 0, 800, VidParamDmt.EModeListType.NormalMode),
				new(144, 64, 1050, VidParamDmt.EModeListType.NormalMode),
				new(149, 0, 900, VidParamDmt.EModeListType.NormalMode),
				new(179, 0, 1050, VidParamDmt.EModeListType.NormalMode),
				new(169, 192, 900, VidParamDmt.EModeListType.RbMode),
            };

        /// <summary>
        /// The whole parsed block. It is replaced in one step by SetEdidBuffer, and its arrays are
        /// set to null by either clear method.
        /// </summary>
        private EdidBase.SEdid edidData;
        /// <summary>
        /// Marshalled size of SEdid after a successful SetEdidBuffer, and 0 after a clear. GetSize
        /// and BaseGetSize return it, and IsChecksumValid uses it as the checksum length.
        /// </summary>
        private uint edidBaseSize;


        /// <summary>
        /// Highest formula index IsGtfSupported accepts in its debug assertion.
        /// </summary>
        private const int GtfMaxFormulaIndex = 2;


        #region Base layer region

        /// <summary>
        /// Counts how many leading 128-byte blocks contain at least one non-zero byte, stopping at
        /// the first all-zero block. Returns 0 for a null or empty buffer and for a size that is
        /// not a multiple of 128. Example: a 384-byte buffer whose blocks are data, zeros, data
        /// returns 128, because the scan stops at the second block.
        /// </summary>
        public static uint GetEdidSizeFromData( uint edidBufferSize, ref byte[] edidBuffer )
        {
            uint ret = 0;

            if ((edidBufferSize == 0) || (edidBuffer == null)) {
                return 0;
            }

            // Each block is read in full by the inner loop, so a size that is not a multiple of
            // 128 is rejected here. Without this check the last read could run past a short
            // buffer.
            if ((edidBufferSize % EdidBase.DefaultSizeOfMSC) != 0) {
                // MSC is at least 128bytes and its size should be multiple of 128!
                return 0;
            }

            bool done = false;
            // Ends either when a block is all zero (done) or when every block has been examined.
            for (uint index = 0; (!done) && (index < edidBufferSize); index += EdidBase.DefaultSizeOfMSC) {
                bool blockValid = false;
                // Stops at the first non-zero byte, so a block only needs one such byte to count.
                for (uint blockIndex = 0; (!blockValid) && (blockIndex < EdidBase.DefaultSizeOfMSC); blockIndex++) {
                    if (edidBuffer[index + blockIndex] != 0) {
                        blockValid = true;
                    }
                }
                if (blockValid) {
                    ret += EdidBase.DefaultSizeOfMSC;
                }
                else {
                    done = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Virtual version of BaseClearEdidBuffer. It leaves the arrays null, so accessors that
        /// index them cannot be used until the next successful SetEdidBuffer.
        /// </summary>
        public virtual bool ClearEdidBuffer()
        {
            edidData.BasicInfo = null;
            edidData.Checksum = 0;
            edidData.ColorCharact = null;
            edidData.DetailedTiming = null;
            edidData.EdidVer = null;
            edidData.EstabTiming = null;
            edidData.ExtensionFlag = 0;
            edidData.Header = null;
            edidData.StdTiming = null;
            edidData.VendProdID = null;

            edidBaseSize = 0;

            return true;
        }

        /// <summary>
        /// Accepts the block only when the size reaches the marshalled size of SEdid and the first
        /// eight bytes match EdidV1Header. Only that many bytes are copied; any extension blocks
        /// after them are ignored. Every failure path returns false after the stored block has
        /// already been cleared, so a rejected buffer also discards the previous data.
        /// </summary>
        public virtual bool SetEdidBuffer( ref byte[] edidData, uint edidDataSize )
        {
            // The private BaseClearEdidBuffer runs here instead of the virtual ClearEdidBuffer, so
            // an override of the latter is not called while loading.
            if (BaseClearEdidBuffer() == false) {
                return false;
            }

            // Check buffer size
            if ((long)edidDataSize < Marshal.SizeOf( this.edidData )) {
                return false;
            }

            // Check that header is valid
            if (!IsHeaderValid( ref edidData, edidDataSize )) {
                return false;
            }

            // Set core data
            this.edidData = MarshallHelper.ByteArrayToStructure<SEdid>( MarshallHelper.SubArray( edidData, 0, Marshal.SizeOf( this.edidData ) ) );
            // The size is recorded only after the copy succeeds. Because a failed load leaves it
            // at 0, GetSize reports 0 in that case.
            edidBaseSize = (uint)Marshal.SizeOf( this.edidData );

            return true;
        }



        /// <summary>
        /// Returns the extension byte only for version 1 and block index 0. Any other version or
        /// index returns 0.
        /// </summary>
        public uint GetExtBlockType( uint uiBlockIndex = 0 )
        {
            uint uiFlag = 0;

            // We do not have the new extension flag type in release 1.0 (i.e. 0xFF)
            if (this.GetVersion() != 1) {
                return uiFlag;
            }

            // Release 1 only support one ext. block (i.e. no CEA ext, no MSC ext)
            if (uiBlockIndex != 0) {
                return uiFlag;
            }

            uiFlag = this.GetExtensionFlag();

            return uiFlag;
        }



        /// <summary>
        /// Finds the index-th mode in establishedSeachOrder that GetEstablishedFromId accepts,
        /// filling vidParam along the way. The last successful call is the one that matches.
        /// Example: with only 640x480@60 and 800x600@60 supported, index 0 yields 640x480@60 and
        /// index 1 yields 800x600@60. An index of 17 or more fails immediately.
        /// </summary>
        public virtual bool GetEstablished( uint index, VidParamTiming vidParam, bool getVesaCompliantOnly = true )
        {
            bool bRes = false;
            uint uiCount = 0;

            // A mode counts only when its bit is set and the conversion succeeds. With
            // getVesaCompliantOnly true, the GTF-only modes and the interlaced mode are skipped,
            // so the same index can map to different modes depending on the flag.
            if (index < (uint)EEdidVersion1.EstablishedMaxIndex) {
                for (uint i = 0; (i < (uint)EEdidVersion1.EstablishedMaxIndex) && !bRes; i++) {
                    if (GetEstablishedFromId( establishedSeachOrder[i], vidParam, getVesaCompliantOnly )) {
                        if (uiCount == index) {
                            bRes = true;
                        }
                        else {
                            uiCount++;
                        }
                    }
                }
            }

            return bRes;
        }



        /// <summary>
        /// Reports false when the mode's bit is clear in the 24-bit mask. Otherwise it converts the
        /// mode to vidParam, through a VidParamDmt lookup for the listed modes or through
        /// VidParamGtf for the modes that bVESACompliantOnly excludes.
        /// </summary>
        public bool GetEstablishedFromId( EstablishedTiming eEstablishedIndex, VidParamTiming poVidParam, bool bVESACompliantOnly = true )
        {
            bool bRes = false;

            // Example: established bytes {0x21, 0x08, 0x00} form mask 0x000821, which sets
            // I800x600at60 (0x1), I640x480at60 (0x20) and II1024x768at60 (0x800). A None argument
            // ANDs to 0 and returns false here.
            if ((((int)edidData.EstabTiming[0] | ((int)edidData.EstabTiming[1] << 8) | ((int)edidData.EstabTiming[2] << 16)) & (int)eEstablishedIndex) != 0) {
                // This timing mode is supported by the monitor
                switch (eEstablishedIndex) {
                    case EstablishedTiming.None:
                        bRes = false;
                        break;
                    case EstablishedTiming.I800x600at60:
                        bRes = VidParamDmt.GetVidParam( 0, poVidParam, 800, 600, 60, VidParamDmt.EModeListType.AllMode );
                        break;
                    case EstablishedTiming.I800x600at56:
                        bRes = VidParamDmt.GetVidParam( 0, poVidParam, 800, 600, 56, VidParamDmt.EModeListType.AllMode );
                        break;
                    case EstablishedTiming.I640x480at75:
                        bRes = VidParamDmt.GetVidParam( 0, poVidParam, 640, 480, 75, VidParamDmt.EModeListType.AllMode );
                        break;
                    case EstablishedTiming.I640x480at72:
                        bRes = VidParamDmt.GetVidParam( 0, poVidParam, 640, 480, 72, VidParamDmt.EModeListType.AllMode );
                        break;
                    case EstablishedTiming.I640x480at67:
                        {
                            if (bVESACompliantOnly) {
                                bRes = false;
                            }
                            else {
                                bRes = VidParamGtf.GetVidParam( 640, 480, 67, poVidParam );
                            }
                            break;
                        }
                    case EstablishedTiming.I640x480at60:
                        {
                            bRes = VidParamDmt.GetVidParam( 0, poVidParam, 640, 480, 60, VidParamDmt.EModeListType.AllMode );
                            break;
                        }
                    case EstablishedTiming.I720x400at70:
                        {
                            if (bVESACompliantOnly) {
                                bRes = false;
                            }
                            else {
                                bRes = VidParamGtf.GetVidParam( 720, 400, 70, poVidParam );
                            }
                            break;
                        }
                    case EstablishedTiming.I720x400at88:
                        {
                            if (bVESACompliantOnly) {
                                bRes = false;
                            }
                            else {
                                bRes = VidParamGtf.GetVidParam( 720, 400, 88, poVidParam );
                            }
                            break;
                        }
                    case EstablishedTiming.II1280x1024at75:
                        {
                            bRes = VidParamDmt.GetVidParam( 0, poVidParam, 1280, 1024, 75, VidParamDmt.EModeListType.AllMode );
                            break;
                        }
                    case EstablishedTiming.II1024x768at75:
                        {
                            bRes = VidParamDmt.GetVidParam( 0, poVidParam, 1024, 768, 75, VidParamDmt.EModeListType.AllMode );
                            break;
                        }
                    case EstablishedTiming.II1024x768at70:
                        {
                            bRes = VidParamDmt.GetVidParam( 0, poVidParam, 1024, 768, 70, VidParamDmt.EModeListType.AllMode );
                            break;
                        }
                    case EstablishedTiming.II1024x768at60:
                        {
                            bRes = VidParamDmt.GetVidParam( 0, poVidParam, 1024, 768, 60, VidParamDmt.EModeListType.AllMode );
                            break;
                        }
                    // This mode goes through the DMT list with a refresh argument of 43 rather
                    // than 87, and only when bVESACompliantOnly is false.
                    case EstablishedTiming.II1024x768at87i:
                        {
                            if (bVESACompliantOnly) {
                                bRes = false;
                            }
                            else {
                                bRes = VidParamDmt.GetVidParam( 0, poVidParam, 1024, 768, 43, VidParamDmt.EModeListType.AllMode );
                            }
                            break;
                        }
                    case EstablishedTiming.II832x624at75:
                        {
                            if (bVESACompliantOnly) {
                                bRes = false;
                            }
                            else {
                                bRes = VidParamGtf.GetVidParam( 832, 624, 75, poVidParam );
                            }
                            break;
                        }
                    case EstablishedTiming.II800x600at75:
                        {
                            bRes = VidParamDmt.GetVidParam( 0, poVidParam, 800, 600, 75, VidParamDmt.EModeListType.AllMode );
                            break;
                        }
                    case EstablishedTiming.II800x600at72:
                        {
                            bRes = VidParamDmt.GetVidParam( 0, poVidParam, 800, 600, 72, VidParamDmt.EModeListType.AllMode );
                            break;
                        }
                    case EstablishedTiming.Manufacturer1152x870at75:
                        {
                            if (bVESACompliantOnly) {
                                bRes = false;
                            }
                            else {
                                bRes = VidParamGtf.GetVidParam( 1152, 870, 75, poVidParam );
                            }
                            break;
                        }
                    default:
                        bRes = false;
                        break;
                }
            }
            return bRes;
        }

        /// <summary>
        /// Keeps asking for the next index with a null vidParam until GetEstablished fails, so the
        /// count is the number of consecutive indices that convert successfully.
        /// </summary>
        public virtual uint GetEstablishedCount( bool getVesaCompliantOnly = true )
        {
            uint ret = 0;

            for (VidParamTiming vidParam = null; GetEstablished( ret, vidParam, getVesaCompliantOnly ); ret++) ;

            return ret;
        }

        /// <summary>
        /// Decodes the index-th two-byte entry of the standard timing area through
        /// GetStandardTiming. Indices of 8 or more fail. isNative is set to false only when the
        /// caller passes a non-null value; a null value stays null.
        /// </summary>
        public virtual bool GetStandard( uint index, VidParamTiming vidParam, ref bool? isNative )
        {
            bool res = false;
            if (index < (uint)EEdidVersion1.StandardMaxIndex) {
                var std = ByteArrayToStandardArray( edidData.StdTiming )[index];
                res = GetStandardTiming( ref std, vidParam );
            }
            if (isNative != null) {
                isNative = false;
            }

            return res;
        }

        /// <summary>
        /// Non-virtual copy of GetStandard, so that GetStandardCount does not depend on any
        /// override.
        /// </summary>
        public bool BaseGetStandard( uint index, VidParamTiming vidParam, ref bool? isNative )
        {
            bool res = false;
            if (index < (uint)EEdidVersion1.StandardMaxIndex) {
                var std = ByteArrayToStandardArray( edidData.StdTiming )[index];
                res = GetStandardTiming( ref std, vidParam );
            }
            if (isNative != null) {
                isNative = false;
            }

            return res;
        }

        /// <summary>
        /// Counting stops at the first entry that fails to decode. An unused entry in the middle
        /// therefore hides every valid entry after it from the count.
        /// </summary>
        public virtual uint GetStandardCount()
        {
            uint ret = 0;
            VidParamTiming vidParam = null;
            bool? isNative = null;

            for (; BaseGetStandard( ret, vidParam, ref isNative ); ret++) ;

            return ret;
        }

        /// <summary>
        /// Detailed timings are numbered by occurrence among the four slots, not by slot position.
        /// Example: slots [timing, serial, name, timing] give index 0 at offset 0 and index 1 at
        /// offset 54. Index 2 fails because no third matching slot exists.
        /// </summary>
        public virtual bool GetDetailed( uint index, VidParamTiming vidParam )
        {
            if (index >= (uint)EEdidVersion1.DetailedMaxIndex) {
                return false;
            }
            uint offset = GetEdidDescriptorOffset( DetailedDescType.DetailedTiming, index );
            if (offset == uint.MaxValue) {
                return false;
            }

            // Hands the 18 bytes of the chosen slot to EdidUtils for conversion into vidParam.
            EdidUtils.SEdidDetailedRaw? sDetailedRaw = MarshallHelper.ByteArrayToStructure<EdidUtils.SEdidDetailedRaw>( MarshallHelper.SubArray( edidData.DetailedTiming, (int)offset, 18 ) );
            if (!sDetailedRaw.HasValue) {
                return false;
            }

            var detailedRaw = sDetailedRaw.Value;
            return EdidUtils.ConvertDetailedDescriptorToVidParam( ref detailedRaw, ref vidParam );
        }

        public virtual bool BaseGetDetailed( uint index, VidParamTiming vidParam )
        {
            if (index >= (uint)EEdidVersion1.DetailedMaxIndex) {
                return false;
            }
            uint offset = GetEdidDescriptorOffset( DetailedDescType.DetailedTiming, index );
            if (offset == uint.MaxValue) {
                return false;
            }

            EdidUtils.SEdidDetailedRaw? sDetailedRaw = MarshallHelper.ByteArrayToStructure<EdidUtils.SEdidDetailedRaw>( MarshallHelper.SubArray( edidData.DetailedTiming, (int)offset, 18 ) );
            if (!sDetailedRaw.HasValue) {
                return false;
            }

            var detailedRaw = sDetailedRaw.Value;
            return EdidUtils.ConvertDetailedDescriptorToVidParam( ref detailedRaw, ref vidParam );
        }

        /// <summary>
        /// Uses BaseGetDetailed, so an override of GetDetailed does not change the count.
        /// </summary>
        public virtual uint GetDetailedCount()
        {
            uint ret = 0;

            for (VidParamTiming vidParam = null; BaseGetDetailed( ret, vidParam ); ret++) ;

            return ret;
        }

        /// <summary>
        /// Copies the text of the first serial-number descriptor into serialNumber, using the same
        /// rules as GetMonitorName. Returns false when no such descriptor exists or when its text
        /// is empty before the terminator.
        /// </summary>
        public bool GetMonitorSerialNumber( ref byte[] serialNumber, uint bufferSize )
        {
            bool success = false;

            uint offset = GetEdidDescriptorOffset( DetailedDescType.MonitorSerialNumber );
            if (offset != uint.MaxValue) {
                // Marshal.SizeOf<SEdidString>() is 18, so the whole slot is read.
                var sEdidString = MarshallHelper.ByteArrayToStructure<SEdidString>( MarshallHelper.SubArray( edidData.DetailedTiming, (int)offset, Marshal.SizeOf<SEdidString>() ) );
                var res = sEdidString.Edid1String;
                success = (GetASCIIStringFromDescriptor(ref res, Edid1XStringMaxLength, ref serialNumber, bufferSize) != 0);
                sEdidString.Edid1String = res;
            }

            return success;
        }

        public bool GetMonitorString( ref byte[] monitorName, uint bufferSize )
        {
            bool success = false;

            uint offset = GetEdidDescriptorOffset( DetailedDescType.String );
            if (offset != uint.MaxValue) {
                var sEdidString = MarshallHelper.ByteArrayToStructure<SEdidString>( MarshallHelper.SubArray( edidData.DetailedTiming, (int)offset, Marshal.SizeOf<SEdidString>() ) );
                var res = sEdidString.Edid1String;
                success = (GetASCIIStringFromDescriptor( ref res, Edid1XStringMaxLength, ref monitorName, bufferSize ) != 0);
                sEdidString.Edid1String = res;
            }

            return success;
        }

        /// <summary>
        /// Reads the first range-limits descriptor. The four rate bytes are stored unchanged, and
        /// false is returned when no such descriptor exists, leaving rangeLimits untouched.
        /// </summary>
        public bool GetMonitorRangeLimits(ref SRangeLimits rangeLimits)
        {
            uint offset = GetEdidDescriptorOffset(DetailedDescType.MonitorRangeLimits);
            if (offset == uint.MaxValue)
            {
                return false;
            }

            var sizeOfEdidRangeLimits = Marshal.SizeOf<Edid1RangeLimitsRaw>();
            var edidRangeLimits = MarshallHelper.ByteArrayToStructure<Edid1RangeLimitsRaw>(MarshallHelper.SubArray(edidData.DetailedTiming, (int)offset, sizeOfEdidRangeLimits));
            rangeLimits.VerticalRateMin = edidRangeLimits.VRateMin;
            rangeLimits.VerticalRateMax = edidRangeLimits.VRateMax;
            rangeLimits.HorizontalRateMin = edidRangeLimits.HRateMin;
            rangeLimits.HorizontalRateMax = edidRangeLimits.HRateMax;
            // The pixel clock byte counts steps of 10 MHz, so multiplying by 10 * 1000 gives kHz.
            // Example: 16 becomes 160000.
            rangeLimits.MaximumPixelClock = edidRangeLimits.MaxPixelClock * 10u * 1000u;
            // The descriptor carries no minimum clock, so MinimumPixelClock is always set to 0.
            rangeLimits.MinimumPixelClock = 0;
            return true;
        }

        /// <summary>
        /// Copies the first monitor-name descriptor's text into name. The buffer is zero-filled for
        /// bufferSize bytes, then characters are copied until LF, tab, 13 characters or bufferSize.
        /// Returns true only if at least one character was copied.
        /// </summary>
        public bool GetMonitorName( ref byte[] name, uint bufferSize )
        {
            uint offset = GetEdidDescriptorOffset( DetailedDescType.MonitorName );
            if (offset == uint.MaxValue) {
                return false;
            }

            var sEdidString = MarshallHelper.ByteArrayToStructure<SEdidString>( MarshallHelper.SubArray( edidData.DetailedTiming, (int)offset, Marshal.SizeOf<SEdidString>() ) );

            var res = sEdidString.Edid1String;
            var bRes = GetASCIIStringFromDescriptor( ref res, Edid1XStringMaxLength, ref name, bufferSize ) != 0;
            sEdidString.Edid1String = res;
            return bRes;
        }

        /// <summary>
        /// Treats every extra-standard-timing descriptor as six consecutive entries of a flat list.
        /// The quotient selects which such descriptor (by occurrence) to use, and the remainder
        /// selects the entry within it. Example: index 7 selects the second descriptor, entry 1.
        /// </summary>
        public bool GetExtraStdTiming( uint index, VidParamTiming vidParam )
        {
            uint uiCount = index / (uint)SStandardTiming.DetailedDescriptorExtraStdTimingMaxCount;
            uint offset = GetEdidDescriptorOffset( DetailedDescType.ExtraStandardTiming, uiCount );
            if (offset == uint.MaxValue) {
                return false;
            }

            uint uiSearchIndex = index % (uint)SStandardTiming.DetailedDescriptorExtraStdTimingMaxCount;
            if (uiSearchIndex >= (uint)EEdidVersion1.StandardMaxIndex) {
                return false;
            }

            EdidBase.SStandardTiming sStandardEx = new EdidBase.SStandardTiming();
            // The six two-byte entries start right after the 5-byte header: 6 x 2 = 12 bytes at
            // slot offsets 5 to 16.
            sStandardEx.Standard = ByteArrayToStandardArray( MarshallHelper.SubArray( edidData.DetailedTiming, (int)offset + Marshal.SizeOf<DetailedDescHeader>(), DetailedDescriptorExtraStdTimingMaxNumber * EdidBase.SStandard.DescriptorSize ) );

            return GetStandardTiming( ref sStandardEx.Standard[uiSearchIndex], vidParam );
        }

        /// <summary>
        /// Looks up a display name for the three-letter manufacturer ID in a local table, ending at
        /// the empty sentinel entry. On a match it replaces manufacturerName with a new array
        /// holding the name's UTF-8 bytes, with no trailing zero, and returns their count. It
        /// returns 0 when there is no match or the buffer is null.
        /// </summary>
        public uint GetManufacturerName( ref byte[] manufacturerName )
        {
            uint count = 0;

            var ManufTable = new (string szManufID, string szManufName)[]
            {
                new("MTX", "Matrox Electronic Systems Ltd."),
				new("AOC", "AOC International (U.S.A.), Ltd."),
				new("API", "Acer"),
				new("APP", "Apple Computer, Inc."),
				new("ACI", "ASUSTek Computer Inc."),
				new("AST", "AST"),
				new("MAX", "Maxdata Computer Gmbh"),
				new("BNQ", "BenQ Corporation"),
				new("BRG", "Bridge Information Co., Ltd"),
				new("CPQ", "Compaq"),
				new("CTX", "CTX - Chuntex Electronic"),
				new("CPC", "Daewoo"),
				new("DWE", "Daewoo"),
				new("DEC", "DEC"),
				new("DEL", "Dell Computer Corp."),
				new("DPC", "Delta Electronics, Inc."),
				new("ECS", "ELITEGROUP Computer Systems"),
				new("EIZ", "EIZO NANAO"),
				new("ENC", "EIZO NANAO"),
				new("NAN", "EIZO NANAO"),
				new("ELS", "Elsa AG"),
				new("CCP", "EPSON"),
				new("EHJ", "EPSON"),
				new("SEC", "EPSON"),
				new("FPA", "FUJITSU"),
				new("FUJ", "FUJITSU"),
				new("FCM", "Funai Electric Company of Taiwan"),
				new("GWY", "Gateway"),
				new("HSL", "Hansol Electronics"),
				new("HIT", "Hitachi"),
				new("HTC", "Hitachi"),
				new("HWP", "Hewlett Packard"),
				new("HEI", "Hyundai Electronics Industries Co., Ltd"),
				new("IBM", "IBM"),
				new("ICL", "Fujitsu ICL"),
				new("IVM", "Iiyama"),
				new("IOD", "I-O DATA DEVICE, INC."),
				new("KDS", "Korea Data Systems"),
				new("GSM", "LG"),
				new("MAG", "MAG"),
				new("MIR", "Miro Computer Products AG"),
				new("MTC", "MITAC"),
				new("MEL", "NEC-MITSUBISHI ELECTRIC VISUAL SYSTEMS"),
				new("MDD", "MODIS"),
				new("NEC", "NEC"),
				new("ADI", "ADI"),
				new("NOK", "NOKIA"),
				new("OKI", "OKI"),
				new("PBN", "Packard Bell"),
				new("MEI", "Panasonic"),
				new("PHL", "Philips Consumer Electronics Co."),
				new("PLB", "PLB Monitor, Inc."),
				new("PGS", "Princeton Graphic Systems"),
				new("PTS", "Proview Technology Corp."),
				new("REL", "Relisys"),
				new("SAM", "Samsung"),
				new("SDI", "Samsung"),
				new("STN", "SAMTRON"),
				new("SIB", "SANYO"),
				new("SGX", "Silicon Graphics"),
				new("SML", "Smile International Corp."),
				new("SNY", "SONY Corporation"),
				new("SPT", "Sceptre Corporation"),
				new("STC", "Sampo"),
				new("TAT", "Tatung"),
				new("TAX", "Taxan"),
				new("TEA", "TEAC"),
				new("TOS", "Toshiba"),
				new("TTK", "TOTOKU"),
				new("TRL", "Royal Information Company"),
				new("TVM", "TVM"),
				new("UNM", "Unisys"),
				new("OQI", "ViewSonic"),
				new("VSC", "ViewSonic"),
				new("SHP", "Sharp"),
				new("FIM", "FIMI"),
				new("NDI", "National Display"),
				new("WKC", "Wide/Image System"),
				new("DYS", "Dooyang"),
				new("CTL", "Chilin"),
				new("BDS", "Barco"),
				new("PHL", "Philips Consumer Electronics Co."),
				new("PPM", "Clinton"),
				new("NEC", "NEC-MITSUBISHI ELECTRIC VISUAL SYSTEMS"),
				new("HYC", "Iheeyong"),
				new(string.Empty, string.Empty)
            };

            // Reset buffer
            if (manufacturerName == null) {
                return 0;
            }

            // Needs a non-null array of at least one element. When no name matches, the caller is
            // left with this single leading zero.
            manufacturerName[0] = 0;

            // Four bytes are needed because GetManufacturerID writes three letters and a
            // terminating zero.
            byte[] manufId = new byte[3 + 1]; // manufacturer ID
            if (GetManufacturerID( ref manufId, (3 + 1) ) == 0) {
                return 0;
            }

            bool success = false;
            uint index = 0;
            // The search stops at the first match, so for an ID listed twice only the earlier
            // entry's name is ever returned.
            while (!success && (ManufTable[index].szManufID != string.Empty)) {
                // sizeof(Char) is 2, so t holds three bytes, enough for the three ID letters. The
                // bytes are copied up to the first zero; any unused positions stay zero and then
                // cannot equal a three-letter ID.
                byte[] t = new byte[(uint)sizeof(Char) + 1];
                int i;
                for (i = 0; (i < t.Length) && (manufId[i] != 0); i++) ;
                Array.Copy( manufId, t, i );
                if (Encoding.UTF8.GetString( t ).Equals( ManufTable[index].szManufID )) {
                    manufacturerName = Encoding.UTF8.GetBytes( ManufTable[index].szManufName );
                    success = true;
                }
                else {
                    index++;
                }
            }

            // index still points at the matched entry here, because the loop increments it only on
            // a mismatch.
            if (success) {
                count = (uint)Encoding.UTF8.GetByteCount( ManufTable[index].szManufName );
            }

            return count;
        }

        /// <summary>
        /// First version byte. GetExtBlockType and IsPreferredModeAvailable require it to be 1.
        /// </summary>
        public uint GetVersion()
        {
            return edidData.EdidVer[0];
        }

        /// <summary>
        /// Second version byte. It chooses between the 1:1 and 16:10 meanings of aspect code 0 in
        /// GetStandardTiming.
        /// </summary>
        public uint GetRevision()
        {
            return edidData.EdidVer[1];
        }

        public uint GetExtensionFlag()
        {
            return edidData.ExtensionFlag;
        }

        /// <summary>
        /// Marshalled size of the base block after a successful load, 0 otherwise.
        /// </summary>
        public virtual uint GetSize()
        {
            return edidBaseSize;
        }

        public uint BaseGetSize()
        {
            return edidBaseSize;
        }


        /// <summary>
        /// Vendor bytes 4 to 7 read as a little-endian 32-bit number. Example: {0x78, 0x56, 0x34,
        /// 0x12} gives 0x12345678.
        /// </summary>
        public uint GetSerialNumber() => (uint)(this.edidData.VendProdID[4] & 0xFF)
               | ((uint)(this.edidData.VendProdID[5] & 0xFF) << 8)
               | ((uint)(this.edidData.VendProdID[6] & 0xFF) << 16)
               | ((uint)(this.edidData.VendProdID[7] & 0xFF) << 24);

        /// <summary>
        /// Converts the stored structure back to bytes and checks them over BaseGetSize bytes, so a
        /// cleared block, whose size is 0, is checked over zero bytes.
        /// </summary>
        public virtual bool IsChecksumValid()
        {
            byte[] data = MarshallHelper.StructureToByteArray( ref edidData );
            return EdidUtils.Is8BitsChecksumValid( BaseGetSize(), ref data );
        }

        /// <summary>
        /// Writes the three letters and a zero into manufacturerID and returns 3, or returns 0 and
        /// writes nothing when bufferSize is below 4. The first two vendor bytes form a big-endian
        /// 16-bit value holding three 5-bit codes in bits 14-10, 9-5 and 4-0.
        /// </summary>
        public uint GetManufacturerID( ref byte[] manufacturerID, uint bufferSize )
        {
            uint size = 0;

            if (bufferSize >= (3 + 1)) {
                // Manufacturer ID in edid are a 5 bit TLA. 
                ushort shortId = (ushort)((this.edidData.VendProdID[0] << 8) | this.edidData.VendProdID[1]);
                // Code 1 maps to 'A' and 26 to 'Z', and a code of 0 gives '@'. Example: bytes
                // 0x04, 0x43 give 0x0443, split into codes 1, 2 and 3, so "ABC".
                manufacturerID[0] = (byte)(((shortId >> 10) & 0x1F) - 1 + 'A');
                size++;
                manufacturerID[1] = (byte)(((shortId >> 5) & 0x1F) - 1 + 'A');
                size++;
                manufacturerID[2] = (byte)(((shortId) & 0x1F) - 1 + 'A');
                size++;
                manufacturerID[3] = 0;
            }

            return size;
        }

        /// <summary>
        /// Vendor bytes 2 and 3 in little-endian order. Example: 0x34, 0x12 give 0x1234.
        /// </summary>
        public uint GetProductCode()
        {
            return (((uint)this.edidData.VendProdID[3]) << 8) | this.edidData.VendProdID[2];
        }

        /// <summary>
        /// Builds a seven-character ID: the three manufacturer letters followed by the product code
        /// as four uppercase hex digits, with a zero after them. Needs bufferSize of at least 8 and
        /// returns 7, or returns 0 when the buffer is smaller.
        /// </summary>
        public int GetMonitorID( ref byte[] monitorID, uint bufferSize )
        {
            int size = 0;

            if (bufferSize >= (3 + 4 + 1)) {
                // Manufacturer ID:
                byte[] manufacturerID = new byte[3 + 1];
                GetManufacturerID( ref manufacturerID, (uint)manufacturerID.Length );
                monitorID[0] = manufacturerID[0];
                monitorID[1] = manufacturerID[1];
                monitorID[2] = manufacturerID[2];

                // Product Code:
                uint shortMonId = (GetProductCode() & 0xF000) >> 12;
                // Adding 55 turns 10..15 into 'A'..'F' (10 + 55 = 65). Example: letters "ABC" with
                // product code 0x12AF give "ABC12AF".
                monitorID[3] = (byte)(shortMonId <= 9 ? shortMonId + '0' : shortMonId + 55);
                shortMonId = (GetProductCode() & 0x0F00) >> 8;
                monitorID[4] = (byte)(shortMonId <= 9 ? shortMonId + '0' : shortMonId + 55);
                shortMonId = (GetProductCode() & 0x00F0) >> 4;
                monitorID[5] = (byte)(shortMonId <= 9 ? shortMonId + '0' : shortMonId + 55);
                shortMonId = (GetProductCode() & 0x000F);
                monitorID[6] = (byte)(shortMonId <= 9 ? shortMonId + '0' : shortMonId + 55);

                monitorID[7] = 0;

                size = 3 + 4;
            }

            return size;
        }

        /// <summary>
        /// Packs vendor bytes 0 to 3 big-endian into an int, so a first byte of 0x80 or more makes
        /// the result negative. Example: 0x04, 0x43, 0x34, 0x12 give 0x04433412.
        /// </summary>
        public int GetMonitorID()
        {
            int returnedid = 0;
            returnedid = this.edidData.VendProdID[0] << 24;
            returnedid |= this.edidData.VendProdID[1] << 16;
            returnedid |= this.edidData.VendProdID[2] << 8;
            returnedid |= this.edidData.VendProdID[3];
            return returnedid;
        }

        /// <summary>
        /// Raw week byte, returned without any range check.
        /// </summary>
        public uint GetManufactureWeek() => this.edidData.VendProdID[8];

        /// <summary>
        /// Raw year byte plus ManufactureYearBase. Because the byte ranges over 0..255, the result
        /// ranges over 1990..2245.
        /// </summary>
        public uint GetManufactureYear() => (uint)(this.edidData.VendProdID[9] + (int)EEdidVersion1.ManufactureYearBase);

        /// <summary>
        /// Bit 7 of the first basic-info byte selects the digital interpretation of the rest of
        /// that byte.
        /// </summary>
        public bool IsDigital() => ((this.edidData.BasicInfo[0] & 0x80) != 0);

        /// <summary>
        /// Bit 0 of the same byte is tested only for digital inputs. An analog input always returns
        /// false.
        /// </summary>
        public bool IsDFP1x()
        {
            bool isDFP = false;

            if (this.IsDigital()) {
                isDFP = ((this.edidData.BasicInfo[0] & 0x01) != 0);
            }

            return isDFP;
        }

        /// <summary>
        /// Only formula index 0 is backed by data: it reads bit 0 of the feature-support byte.
        /// Other indices return false, and debug builds additionally assert that the index is no
        /// more than 2.
        /// </summary>
        public bool IsGtfSupported( uint formulaIndex )
        {
            bool bRes = false;

            if (formulaIndex == 0) {
                bRes = Convert.ToBoolean( MarshallHelper.ByteArrayToStructure<SEdid1FeatureSupport>( new byte[] { this.edidData.BasicInfo[4] } ).IsGtfSupported );
            }
            else {
                System.Diagnostics.Debug.Assert( formulaIndex <= GtfMaxFormulaIndex );
            }

            return bRes;
        }

        public bool IsPreferredModeAvailable()
        {
            bool retValue = false;

            // For version 1, revision 3 or later returns true without reading the feature byte.
            // Earlier revisions read bit 1 of BasicInfo[4].
            if ((this.GetVersion() == 1) && (this.GetRevision() >= 3)) {
                // Preferred timing mode is mandatory from version 1.3
                retValue = true;
            }
            else {
                retValue = Convert.ToBoolean( MarshallHelper.ByteArrayToStructure<SEdid1FeatureSupport>( new byte[] { this.edidData.BasicInfo[4] } ).IsPreferredModeSupported );
            }

            return retValue;
        }

        /// <summary>
        /// Requires the stored header to match EdidV1Header and the checksum to pass. The size
        /// argument is the marshalled structure size, which covers the eight-byte length test.
        /// </summary>
        public bool IsValid()
        {
            bool retVal = false;

            if (IsHeaderValid( ref this.edidData.Header, (uint)Marshal.SizeOf( this.edidData ) ) == true) {
                retVal = this.IsChecksumValid();
            }

            return retVal;
        }

        /// <summary>
        /// The preferred mode is taken as the first detailed timing, through the virtual
        /// GetDetailed, so an override changes what is returned here.
        /// </summary>
        public bool GetPreferredMode( VidParamTiming vidParam )
        {
            bool bRes = false;

            if (IsPreferredModeAvailable()) {
                bRes = GetDetailed( 0, vidParam );
            }

            return bRes;
        }

        /// <summary>
        /// When buffer is non-null and bufferSize is positive, buffer is replaced by a new array
        /// holding the whole serialized structure. The return value is the smaller of bufferSize
        /// and GetSize(). A null buffer or zero size returns 0 and leaves buffer unchanged.
        /// </summary>
        public virtual uint GetEdidBuffer( uint bufferSize, ref byte[] buffer )
        {
            uint resLength = 0;

            if (buffer != null && bufferSize > 0) {
                uint size = GetSize();
                resLength = Math.Min( bufferSize, size );

                // Copy Edid to the buffer
                buffer = MarshallHelper.StructureToByteArray( ref edidData );
            }

            return resLength;
        }



        #endregion



        /// <summary>
        /// Filled by the constructor, which must run before GetEstablished reads it. 17 matches
        /// EEdidVersion1.EstablishedMaxIndex.
        /// </summary>
        private readonly EstablishedTiming[] establishedSeachOrder = new EstablishedTiming[17];

        #region Edid Detailed descriptor

        /// <summary>
        /// A slot is of the requested type when its signature and flag match the reference values
        /// and its tag equals the type. A slot that fails the signature or flag test counts only as
        /// DetailedTiming. Example: a slot starting with a non-signature byte matches
        /// DetailedTiming but never MonitorName.
        /// </summary>
        private static bool IsDescriptorMonitorOfType( ref DetailedDescHeader descriptor, DetailedDescType type )
        {
            // Signature reads build a new array each time, but the loop stops at the first
            // mismatching byte.
            bool valid = true;
            bool result = false;

            // Check signature (only 3 bytes as 4th byte is defined by descriptor)
            for (uint i = 0; valid && (i < DetailedDescriptorHeaderSize); ++i) {
                if (descriptor.Signature[i] != EdidV1DetailedDescHeaderSignature[i]) {
                    valid = false;
                }
            }

            // Check flags
            if (valid) {
                // Byte 4 must also match before the tag is trusted.
                valid = (descriptor.Flag == EdidV1DetailedDescHeaderFlag[0]);
            }

            // Check descriptor value
            if (valid) {
                if (descriptor.DescriptorType == (byte)type) {
                    result = true;
                }
            }
            else if (type == DetailedDescType.DetailedTiming) {
                // Any slot that is not a descriptor with the reference header is taken as a timing
                // block.
                result = true;
            }

            return result;
        }


        /// <summary>
        /// Zero-fills asciiString for asciiStringLength bytes, then copies at most
        /// min(edidStringLength, asciiStringLength) bytes, stopping at LF or tab. Returns the
        /// number copied. Example: "ABC" followed by LF with a 16-byte buffer returns 3, leaving
        /// zeros after the text. A 2-byte buffer returns 2 with no zero after. A null edidString
        /// returns 0 and leaves asciiString untouched.
        /// </summary>
        private static uint GetASCIIStringFromDescriptor( ref byte[] edidString, uint edidStringLength, ref byte[] asciiString, uint asciiStringLength )
        {
            // asciiString must have been allocated at least for edidStringLength to avoid memory overflow;
            uint size = Math.Min( edidStringLength, asciiStringLength );
            // Copying starts at index 0 and stops at the first stop byte, so stringLength is also
            // the index of that byte.
            uint stringLength = 0;

            if (edidString != null) {
                uint i;
                // Find and copy string
                for (i = 0; i < asciiStringLength; i++) {
                    // asciiString must hold at least asciiStringLength elements; otherwise this
                    // loop indexes past its end.
                    asciiString[i] = 0;
                }

                i = 0;
                for (bool done = false; !done && (i < size); i++) {
                    if ((edidString[i] != EdidStringTerminator) && (edidString[i] != EdidStringSeparator)) {
                        asciiString[i] = edidString[i];
                        stringLength++;
                    }
                    else {
                        done = true;
                    }
                }
            }

            return stringLength; // Return string length does not include NULL termination
        }


        // Check if header is valid
        private static bool IsHeaderValid( ref byte[] edidData, uint edidDataSize )
        {
            // A null or short buffer returns false at once. Otherwise only the first eight bytes
            // are compared, and the first mismatch ends the loop.
            bool bRet = (edidData != null) && (edidDataSize >= (ulong)EdidV1Header.Length);

            if ((edidData != null) && (edidDataSize >= (ulong)EdidV1Header.Length)) {
                for (int iIndex = 0; iIndex < EdidV1Header.Length; iIndex++) {
                    if (EdidV1Header[iIndex] != edidData[iIndex])
                    {
                        bRet = false;
                        break;
                    }
                }
            }

            return bRet;
        }


        #endregion




        #region functions from .cpp not moved

        /// <summary>
        /// Returns the header of a slot by position, with no type filtering: index 0 to 3 reads
        /// from byte offset index x 18, and any larger index returns null.
        /// </summary>
        DetailedDescHeader? GetEdidDescriptor( uint index )
        {
            DetailedDescHeader? headerRet = null;
            if (index < (uint)EEdidVersion1.DetailedMaxIndex) {
                headerRet = MarshallHelper.ByteArrayToStructure<DetailedDescHeader>( MarshallHelper.SubArray( edidData.DetailedTiming,
                   (int)(index * (uint)EEdidVersion1.DetailedDescriptorSize), edidData.DetailedTiming.Length - (int)(index * (uint)EEdidVersion1.DetailedDescriptorSize) ) );
            }

            return headerRet;
        }

        /// <summary>
        /// Finds the index-th slot of the given type, counted by occurrence in slot order, and
        /// returns a copy of its header. It returns null when fewer slots match.
        /// </summary>
        private DetailedDescHeader? GetEdidDescriptor( DetailedDescType type, uint index = 0 )
        {
            DetailedDescHeader? letRet = null;
            uint descIndex;
            uint foundIndex = 0;

            for (descIndex = 0; (descIndex < (uint)EEdidVersion1.DetailedMaxIndex) && letRet == null; descIndex++) {
                DetailedDescHeader let = MarshallHelper.ByteArrayToStructure<DetailedDescHeader>( MarshallHelper.SubArray( edidData.DetailedTiming, (int)(descIndex * (uint)EEdidVersion1.DetailedDescriptorSize),
                Marshal.SizeOf<DetailedDescHeader>() ) );
                if (IsDescriptorMonitorOfType( ref let, type )) {
                    if (foundIndex == index) {
                        letRet = let;
                    }
                    else {
                        foundIndex++;
                    }
                }
            }

            return letRet;
        }


        /// <summary>
        /// Same occurrence search, but it returns the slot's byte offset inside DetailedTiming (0,
        /// 18, 36 or 54), or uint.MaxValue when not found. Callers compare against uint.MaxValue
        /// before slicing.
        /// </summary>
        private uint GetEdidDescriptorOffset( DetailedDescType type, uint index = 0 )
        {
            DetailedDescHeader? let = null;
            uint uiOffset = 0;
            uint descIndex;
            uint foundIndex = 0;

            for (descIndex = 0; (descIndex < (uint)EEdidVersion1.DetailedMaxIndex) && let == null; descIndex++) {
                var loc_let = MarshallHelper.ByteArrayToStructure<DetailedDescHeader>( MarshallHelper.SubArray( edidData.DetailedTiming, (int)(descIndex * (uint)EEdidVersion1.DetailedDescriptorSize),
                    Marshal.SizeOf<DetailedDescHeader>() ) );
                if (IsDescriptorMonitorOfType( ref loc_let, type )) {
                    if (foundIndex == index) {
                        // The first match with the requested occurrence number returns right away,
                        // so later slots are never examined.
                        uiOffset = descIndex * (uint)EEdidVersion1.DetailedDescriptorSize;
                        return uiOffset;
                    }

                    foundIndex++;
                }
            }

            // Also reached for any index of 4 or more, because at most four slots can match.
            return uint.MaxValue;
        }

        /// <summary>
        /// Private twin of ClearEdidBuffer. SetEdidBuffer relies on it so that its reset does not
        /// depend on an override.
        /// </summary>
        private bool BaseClearEdidBuffer()
        {
            edidData.BasicInfo = null;
            edidData.Checksum = 0;
            edidData.ColorCharact = null;
            edidData.DetailedTiming = null;
            edidData.EdidVer = null;
            edidData.EstabTiming = null;
            edidData.ExtensionFlag = 0;
            edidData.Header = null;
            edidData.StdTiming = null;
            edidData.VendProdID = null;

            edidBaseSize = 0;

            return true;
        }

        /// <summary>
        /// Reinterprets consecutive byte pairs as SStandard entries. 16 bytes give eight entries
        /// and 12 bytes give six, and an odd last byte is dropped. Taking &amp;bytes[0] requires a
        /// non-null, non-empty array. Every element is assigned, so no entry is null.
        /// </summary>
        private static unsafe EdidBase.SStandard?[] ByteArrayToStandardArray( byte[] bytes )
        {
            EdidBase.SStandard?[] standards = new EdidBase.SStandard?[bytes.Length / 2];

            fixed (byte *tmpArray = &bytes[0]) {
                for (int i = 0; i < standards.Length; i++) {
                    standards[i] = ((EdidBase.SStandard*)tmpArray)[i];
                }
            }

            return standards;
        }

        /// <summary>
        /// Decodes one standard timing into vidParam. Null, 0x01 and 0x00 first bytes fail. The
        /// width comes from the first byte, and the refresh from the low six bits of the second.
        /// The height comes from an override row when the two raw bytes match one, otherwise from
        /// the aspect ratio. The DMT list is tried first and GTF second.
        /// </summary>
        private bool GetStandardTiming( ref EdidBase.SStandard? standard, VidParamTiming vidParam )
        {
            if (standard == null) {
                return false;
            }

            if (standard.Value.HorizontalActive == EdidBase.SStandard.InvalidValue) {
                return false;
            }

            if (standard.Value.HorizontalActive == 0) {
                return false;
            }

            uint numOverrides = (uint)StdByteCodeOverrides.Length;
            uint ovToPerform = 0;
            bool foundOverride = false;
            // Example: a first byte of 0x81 (129) gives (129 + 31) * 8 = 1280.
            uint horizontalActive = ((uint)standard.Value.HorizontalActive + EdidBase.SStandard.HActiveAdd) * EdidBase.SStandard.HActiveMultiplicator;
            // Example: a second byte of 0x00 gives refresh 0 + 60 = 60 Hz.
            uint refreshRate = (uint)standard.Value.RefreshRate + EdidBase.SStandard.RefreshBaseValue;
            VidParamDmt.EModeListType modeType = VidParamDmt.EModeListType.NormalMode;

            uint height = 0;

            // Rows are checked in table order, and the first row whose two bytes match wins.
            while (!foundOverride && ovToPerform < numOverrides) {
                // Rebuilding aspect << 6 | refresh reproduces the raw second byte exactly, so the
                // comparison is against the encoded value. Example: aspect 3 and refresh 25 give
                // 192 + 25 = 217.
                uint searchedHActive = (uint)standard.Value.AspectRatio << 6 | standard.Value.RefreshRate;
                if (StdByteCodeOverrides[ovToPerform].ByteCode1 == standard.Value.HorizontalActive
                    && StdByteCodeOverrides[ovToPerform].ByteCode2 == searchedHActive) {
                    height = StdByteCodeOverrides[ovToPerform].OverrideHeight;
                    modeType = StdByteCodeOverrides[ovToPerform].OverrideModeType;
                    foundOverride = true;
                }
                ovToPerform++;
            }

            // Integer division truncates. Example: width 1024 with 4:3 gives 768, and width 1360
            // with 16:9 gives 765.
            if (!foundOverride) {
                switch (standard.Value.AspectRatio) {
                    case EdidBase.SStandard.AspectRatio1x1or16x10:
                        // Aspect code 0 means 1:1 before revision 3, where height equals width,
                        // and 16:10 from revision 3 on. Example: width 1280 gives 1280 at revision
                        // 2 and 800 at revision 3.
                        if (GetRevision() < 3) {
                            height = horizontalActive; // 1x1 => h = w;
                        }
                        else {
                            height = (horizontalActive * 10) / 16; // 16x10 => h = w * 10/16;
                        }
                        break;
                    case EdidBase.SStandard.AspectRatio4x3:
                        height = horizontalActive * 3 / 4;
                        break;
                    case EdidBase.SStandard.AspectRatio5x4:
                        height = horizontalActive * 4 / 5;
                        break;
                    case EdidBase.SStandard.AspectRatio16x9:
                        height = horizontalActive * 9 / 16;
                        break;
                    default:
                        break;
                }
            }

            // When no override matched, the mode type stays NormalMode. If the DMT lookup finds
            // nothing, the same width, height and refresh are passed to the GTF calculation.
            bool success = VidParamDmt.GetVidParam( 0, vidParam, horizontalActive, height, refreshRate, modeType );
            if (!success) {
                success = VidParamGtf.GetVidParam( horizontalActive, height, refreshRate, vidParam );
            }

            return success;
        }

        #endregion

    }




}
