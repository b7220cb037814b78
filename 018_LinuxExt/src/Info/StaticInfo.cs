/*
 * Reads fixed device identity data from three Linux files once, at construction, and exposes it
 * through read-only properties: a key=value version file, a binary file of tagged blocks, and a
 * JSON production record. Each Extract method is guarded by its own done flag under one shared
 * lock, and it sets that flag in a finally block, so a failed read is logged and not retried.
 * Binary payloads are marshalled into small sequential structs, and each usable value is merged
 * into an immutable record with a with-expression. When a file is missing or unreadable, or the
 * host isn't Linux, the properties fall back to defaults such as empty strings, zero or
 * DateTimeOffset.MinValue.
 */
using LinuxExt.Info;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LinuxExt.Info;

public class StaticInfo : IStaticInfo
{
    private readonly ILogger logger = null!;
    /// <summary>
    /// One lock serializes all three extractions; each extraction has its own flag below, checked
    /// before the lock and again inside it.
    /// </summary>
    private readonly object dataExtractedLock = new();
    private bool packageVersionFileDataExtracted;
    /// <summary>
    /// Captured in UTC when this instance is constructed, so UpSince reports the creation time of
    /// this object.
    /// </summary>
    private readonly DateTimeOffset upSinceTime;
    private PackageVersionFileData packageVersionFileData;
    /// <summary>
    /// Expected to hold a single VERSION=value pair.
    /// </summary>
    private static readonly string PackageVersionFilePath = "/serviceapp.version";
    /// <summary>
    /// Binary file made of records, each a 16-byte MetadataBlock header followed by its payload.
    /// </summary>
    private static readonly string LinuxPinsFilePath = "/run/media/mmcblk0p1/SYSTEM/PINS.BIN";
    /// <summary>
    /// JSON document deserialized into ProductionInfoFileData.
    /// </summary>
    private static readonly string ProductionInfoFilePath = "/data/updater/production-info.json";
    private bool pinsFileDataExtracted;
    /// <summary>
    /// Starts as the default record; only fields that validate in a HWIF block are filled in.
    /// </summary>
    private PinsFileData pinsFileData;
    private bool productionInfoFileDataExtracted;
    /// <summary>
    /// Stays default, with null strings and SkuId 0, if the file is absent or fails to deserialize.
    /// </summary>
    private ProductionInfoFileData productionInfoFileData;

    public StaticInfo(ILoggerFactory loggerFactory)
    {
        // The logger must exist before the extractors run, because each of them logs on failure.
        logger = loggerFactory.CreateLogger<StaticInfo>();
        upSinceTime = DateTimeOffset.UtcNow;
        // All three sources are read eagerly here, so every property below returns cached values
        // and never touches the file system.
        ExtractPinsFileData();
        ExtractPackageVersionFileData();
        ExtractProductionInfoData();

    }

    /// <summary>
    /// The production record's serial wins, the HWIF serial from the binary file is the fallback,
    /// then empty. Because the record is a struct, Serie is simply null when the JSON file was
    /// never loaded.
    /// </summary>
    public string SerialNumber => productionInfoFileData.Serie ?? pinsFileData.SerialNumber ?? string.Empty;
    /// <summary>
    /// MinValue marks a manufacturing date that was missing or had a zero day, month or year.
    /// </summary>
    public DateTimeOffset ManufactureTime => pinsFileData.ManufactureTime ?? DateTimeOffset.MinValue;

    public string PackageVersion => packageVersionFileData.ServiceAppVersion ?? string.Empty;

    public string ProductSku => pinsFileData.ProductSku ?? string.Empty;

    /// <summary>
    /// Zero when the production record was not loaded, since SkuId then keeps its default.
    /// </summary>
    public int ProductId => productionInfoFileData.SkuId;

    /// <summary>
    /// An id outside the lookup table, including 0, gets the switch's default entry.
    /// </summary>
    public string ProductName => GetProductNameFromSkuId(productionInfoFileData.SkuId) ?? string.Empty;

    /// <summary>
    /// An unknown id gives an empty family.
    /// </summary>
    public string ProductFamily => GetProductFamilyFromSkuId(productionInfoFileData.SkuId) ?? string.Empty;

    /// <summary>
    /// Empty when the HWIF block's PCB field was all zero or no HWIF block was parsed.
    /// </summary>
    public string PCBRevision => pinsFileData.PcbRevision?.ToString() ?? string.Empty;

    /// <summary>
    /// The four vendor and device ids stay zero unless the HWIF block had at least one of them
    /// nonzero.
    /// </summary>
    public ushort VendorId => pinsFileData.VendorId;

    public ushort DeviceId => pinsFileData.DeviceId;

    public ushort SubVendorId => pinsFileData.SubVendorId;

    public ushort SubDeviceId => pinsFileData.SubDeviceId;

    /// <summary>
    /// A missing revisionid maps to 0; values above 65535 do not fit the ushort result.
    /// </summary>
    public ushort RevisionId => (ushort)(productionInfoFileData.RevisionId ?? 0);

    public DateTimeOffset UpSince => upSinceTime;

    /// <summary>
    /// Example: "VERSION = 2.4.1\n" splits on '=' with trimming into [VERSION, 2.4.1]. Any other
    /// shape is logged and leaves the version null, for instance a second '=' giving three parts or
    /// "VERSION=" giving one.
    /// </summary>
    private void ExtractPackageVersionFileData()
    {
        // The unlocked flag check skips the lock once extraction is done; non-Linux hosts skip
        // reading entirely.
        if (!packageVersionFileDataExtracted &&
           RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            lock (dataExtractedLock)
            {
                // Rechecked inside the lock so two concurrent callers cannot both parse the file.
                if (!packageVersionFileDataExtracted)
                {
                    try
                    {
                        if (File.Exists(PackageVersionFilePath))
                        {
                            string fileContent = File.ReadAllText(PackageVersionFilePath);
                            if (string.IsNullOrWhiteSpace(fileContent) is false)
                            {
                                // RemoveEmptyEntries drops the empty piece after a trailing '=',
                                // so "VERSION=" yields one part and fails the length check.
                                string[] rowParts = fileContent.Split('=', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                                if (rowParts.Length == 2 && rowParts[0] == "VERSION" && string.IsNullOrWhiteSpace(rowParts[1]) is false)
                                    packageVersionFileData = packageVersionFileData with { ServiceAppVersion = rowParts[1] };
                                else
                                    logger.LogError("Failed to retrieve package version of the device - failed to correctly parse '{FilePath}' system file.", PackageVersionFilePath);
                            }
                            else
                            {
                                logger.LogError("Failed to retrieve package version of the device - '{FilePath}' system file was empty.", PackageVersionFilePath);
                            }
                        }
                        else
                        {
                            logger.LogError("Missing system file '{FilePath}' - unable to retrieve package version details.", PackageVersionFilePath);
                        }
                    }
                    catch (Exception exc)
                    {
                        // Covers I/O and permission errors from the existence check or the read.
                        logger.LogError(exc, "Failed to retrieve package version of the device - Unexpected failure trying to read '{FilePath}' system file.", PackageVersionFilePath);
                    }
                    finally
                    {
                        // Set even on failure, so a bad file is reported once and never reread.
                        packageVersionFileDataExtracted = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Copies the span into a new array, pins it so the garbage collector cannot move it, and lets
    /// the marshaller build T from the raw bytes in native byte order before the handle is freed.
    /// Callers make sure the span holds at least Marshal.SizeOf&lt;T&gt;() bytes, because the
    /// marshaller reads that many bytes from the pointer without checking bounds.
    /// </summary>
    private static T ExtractBlockData<T>(ReadOnlySpan<byte> data)
    {
        // A span cannot be passed to GCHandle.Alloc, which takes an object, hence the ToArray
        // copy.
        GCHandle pinnedArray = GCHandle.Alloc(data.ToArray(), GCHandleType.Pinned);
        T res = Marshal.PtrToStructure<T>(pinnedArray.AddrOfPinnedObject());
        pinnedArray.Free();

        return res;
    }

    /// <summary>
    /// Walks the records in order and dispatches each payload by its signature. Example: a header
    /// at offset 0 that declares 56 data bytes puts the payload at bytes 16 to 71 and the next
    /// header at 72. Parsing stops at the first truncated header or payload, and values stored by
    /// earlier blocks are kept.
    /// </summary>
    private void ExtractPinsFileData()
    {
        if (!pinsFileDataExtracted &&
            RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            lock (dataExtractedLock)
            {
                if (!pinsFileDataExtracted)
                {
                    try
                    {
                        if (File.Exists(LinuxPinsFilePath))
                        {
                            byte[] rawBytes = File.ReadAllBytes(LinuxPinsFilePath);
                            int position = 0;
                            // The loop ends cleanly only when the last payload ends exactly at the
                            // file length.
                            while (position < rawBytes.Length)
                            {
                                const int metadataBlockLength = MetadataBlock.MetadataBlockLength;
                                int nextPostion = position + metadataBlockLength;
                                // The whole 16-byte header must fit before it is marshalled.
                                if (rawBytes.Length >= nextPostion)
                                {
                                    MetadataBlock metadata = ExtractMetadataBlock(rawBytes.AsSpan(position, metadataBlockLength));
                                    // End of this record's payload, which is also the next
                                    // header's offset.
                                    int dataNextPosition = nextPostion + (int)metadata.uiDataLength;
                                    // The declared payload must lie entirely inside the file.
                                    if (rawBytes.Length >= dataNextPosition)
                                    {
                                        Span<byte> resultData = new(rawBytes, nextPostion, (int)metadata.uiDataLength);
                                        switch (metadata.uiSignature)
                                        {
                                            case "PINS":
                                                ExtractPinsData(resultData);
                                                break;
                                            case "ENDP":
                                                ExtractEndpData(resultData);
                                                break;
                                            case "HWIF":
                                                ExtractHwifData(resultData);
                                                break;
                                            case "MACA":
                                                // The header's item count and item size are used
                                                // only for MACA payloads.
                                                ExtractMacaData(resultData, (int)metadata.uiNbItems, (int)metadata.uiItemSize);
                                                break;
                                            default:
                                                // Unknown records are skipped safely, because the
                                                // position still advances by their declared length.
                                                logger.LogWarning("Data of unknown signature {DataSignature} in '{FilePath}' system file - skipping.", metadata.uiSignature, LinuxPinsFilePath);
                                                break;
                                        }
                                        position = dataNextPosition;
                                    }
                                    else
                                    {
                                        logger.LogError("Failed to extract {DataSignature} data - PINS data is shorter than expected in '{FilePath}' system file", metadata.uiSignature, LinuxPinsFilePath);
                                        // Stops the walk, since the next header's offset cannot be
                                        // trusted.
                                        break;
                                    }
                                }
                                else
                                {
                                    logger.LogError("Failed to extract metadata - PINS data is shorter than expected in '{FilePath}' system file", LinuxPinsFilePath);
                                    break;
                                }
                            }

                            // Checked after the loop because only a HWIF block sets the serial,
                            // and the file may not contain one.
                            if (string.IsNullOrWhiteSpace(pinsFileData.SerialNumber))
                                logger.LogError("Failed to retrieve serial number of the device - serial number not found in '{FilePath}' system file.", LinuxPinsFilePath);
                        }
                        else
                        {
                            logger.LogError("Missing system file '{FilePath}' - unable to retrieve serial number details.", LinuxPinsFilePath);
                        }
                    }
                    catch (Exception exc)
                    {
                        // Also receives exceptions rethrown by the block extractors after their
                        // own logging, so such a failure is logged twice and ends parsing.
                        logger.LogError(exc, "Failed to retrieve serial number of the device - Unexpected failure trying to read '{FilePath}' system file.", LinuxPinsFilePath);
                    }
                    finally
                    {
                        pinsFileDataExtracted = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marshals the PINS payload as a StartBlock when it holds at least that struct's 8 bytes; a
    /// shorter payload is only traced.
    /// </summary>
    private void ExtractPinsData(ReadOnlySpan<byte> pinsBytes)
    {
        if (pinsBytes.Length >= Marshal.SizeOf<StartBlock>())
        {
            try
            {
                _ = ExtractBlockData<StartBlock>(pinsBytes);
            }
            catch (Exception exc)
            {
                logger.LogError(exc, "Unexpected failure to extract data from PINS block.");
                // Rethrown so the outer loop in ExtractPinsFileData stops parsing.
                throw;
            }
        }
        else
        {
            logger.LogTrace("Current data isn't a valid PINS block.");
        }
    }

    /// <summary>
    /// An ENDP payload needs at least the 4 bytes of EndBlock.
    /// </summary>
    private void ExtractEndpData(ReadOnlySpan<byte> endpBytes)
    {
        if (endpBytes.Length >= Marshal.SizeOf<EndBlock>())
        {
            try
            {
                _ = ExtractBlockData<EndBlock>(endpBytes);
            }
            catch (Exception exc)
            {
                logger.LogError(exc, "Unexpected failure to extract data from ENDP block.");
                throw;
            }
        }
        else
        {
            logger.LogTrace("Current data isn't a valid ENDP block.");
        }
    }

    /// <summary>
    /// Requires the header's item size to equal MacAddressBlock's 8 bytes, 6 address bytes plus 2
    /// reserved, and the payload to hold numMacAddr items. For example, 3 items need 24 bytes and
    /// are sliced at offsets 0, 8 and 16, while a count of 0 passes the check and reads nothing.
    /// </summary>
    private void ExtractMacaData(ReadOnlySpan<byte> macaBytes, int numMacAddr, int macAddressSize)
    {
        if (macAddressSize == Marshal.SizeOf<MacAddressBlock>() && macaBytes.Length >= numMacAddr * macAddressSize)
        {
            try
            {
                var macAddresses = new List<MacAddressBlock>();
                for (int i = 0; i < numMacAddr; i++)
                {
                    macAddresses.Add(ExtractBlockData<MacAddressBlock>(macaBytes.Slice(i * macAddressSize, macAddressSize)));
                }
            }
            catch (Exception exc)
            {
                logger.LogError(exc, "Unexpected failure to extract data from MACA block.");
                throw;
            }
        }
        else
        {
            logger.LogTrace("Current data isn't a valid MACA block.");
        }
    }

    /// <summary>
    /// The payload must hold the 56-byte HardwareInfoBlock: a 4-byte date, a 16-byte serial, four
    /// 2-byte ids, 4 bytes of PCB info, an 8-byte part list and a 16-byte SKU. Each field is
    /// validated on its own and copied into pinsFileData only when usable, so one bad field leaves
    /// the others intact.
    /// </summary>
    private void ExtractHwifData(ReadOnlySpan<byte> hwifBytes)
    {
        if (hwifBytes.Length >= Marshal.SizeOf<HardwareInfoBlock>())
        {
            try
            {
                HardwareInfoBlock ret = ExtractBlockData<HardwareInfoBlock>(hwifBytes);

                string serialNumber = ret.szSerialNumber;
                if (string.IsNullOrWhiteSpace(serialNumber) is false)
                    pinsFileData = pinsFileData with { SerialNumber = serialNumber };
                else
                    logger.LogError("Failed to retrieve serial number of the device - empty serial number in '{FilePath}' system file.", LinuxPinsFilePath);

                // The date counts as valid when day, month and year are all nonzero; it is stored
                // as midnight UTC of that day, with a zero offset.
                if (ret.uiMfgDate.IsValid())
                    pinsFileData = pinsFileData with
                    {
                        ManufactureTime = (DateTimeOffset)DateTime.SpecifyKind(new DateTime(
                            ret.uiMfgDate.Year,
                            ret.uiMfgDate.Month,
                            ret.uiMfgDate.Day),
                        DateTimeKind.Utc)
                    };
                else
                    logger.LogError("Failed to retrieve manufacturing time of the device - empty manufacturing date in '{FilePath}' system file.", LinuxPinsFilePath);

                if (string.IsNullOrWhiteSpace(ret.szProductSku) is false)
                    pinsFileData = pinsFileData with { ProductSku = ret.szProductSku };
                else
                    logger.LogError("Failed to retrieve product SKU of the device - empty product SKU in '{FilePath}' system file.", LinuxPinsFilePath);

                // The four ids are stored together, and only when at least one of them is nonzero.
                if (ret.uiVendorId > 0 || ret.uiDeviceId > 0 || ret.uiSubVendorId > 0 || ret.uiSubDeviceId > 0)
                    pinsFileData = pinsFileData with
                    {
                        VendorId = ret.uiVendorId,
                        DeviceId = ret.uiDeviceId,
                        SubVendorId = ret.uiSubVendorId,
                        SubDeviceId = ret.uiSubDeviceId,
                    };
                else
                    logger.LogError("Failed to retrieve vendor and product ID of the device - all vendor and product ID fields are zero in '{FilePath}' system file.", LinuxPinsFilePath);

                // Valid when any of PCB number, revision or sub-revision is nonzero.
                if (ret.uiPcbInfo.IsValid())
                    pinsFileData = pinsFileData with { PcbRevision = ret.uiPcbInfo };
                else
                    logger.LogError("Failed to retrieve PCB revision of the device - all PCB revision values are zero in '{FilePath}' system file.", LinuxPinsFilePath);
            }
            catch (Exception exc)
            {
                logger.LogError(exc, "Unexpected failure to extract data from hardware information block.");
                throw;
            }
        }
        else
        {
            logger.LogTrace("Current block isn't a valid HWIF block.");
        }
    }

    /// <summary>
    /// The caller checks that the span holds the full 16 bytes before calling; failures are logged
    /// here and rethrown to the file walk.
    /// </summary>
    private MetadataBlock ExtractMetadataBlock(ReadOnlySpan<byte> metadataBytes)
    {
        try
        {
            return ExtractBlockData<MetadataBlock>(metadataBytes);
        }
        catch (Exception exc)
        {
            logger.LogError(exc, "Unexpected failure to extract metadata block information.");
            throw;
        }
    }

    /// <summary>
    /// 16-byte record header: a 4-byte ANSI signature followed by three uints for payload length,
    /// item count and item size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    private struct MetadataBlock
    {
        /// <summary>
        /// Must equal the marshalled size of these four fields, since the walk advances by this
        /// constant.
        /// </summary>
        public const int MetadataBlockLength = 16;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string uiSignature;
        public uint uiDataLength;
        public uint uiNbItems;
        public uint uiItemSize;
    }

    /// <summary>
    /// Four bytes with the minor number first; ToString prints Major.Minor, so Minor 3 and Major 1
    /// print "1.3".
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    private struct PinsRevision
    {
        public byte Minor;
        public byte Major;
        public ushort Reserved;

        public override readonly string ToString()
        {
            return $"{Major}.{Minor}";
        }
    }

    /// <summary>
    /// Four bytes in the order day, month, then a 16-bit year; ToString zero-pads the year to 4
    /// digits and the month and day to 2.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    private struct LowLevelDate
    {
        public byte Day;
        public byte Month;
        public ushort Year;

        public readonly bool IsValid()
        {
            return Year != 0 && Month != 0 && Day != 0;
        }

        public override readonly string ToString()
        {
            return $"{Year:D4}-{Month:D2}-{Day:D2}";
        }
    }

    /// <summary>
    /// Four bytes in the order sub-revision, revision, then a 16-bit PCB number; ToString turns
    /// PcbNumber 12, Rev 3 and SubRev 1 into "0012-0301".
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    private struct PcbRevision
    {
        public byte SubRev;
        public byte Rev;
        public ushort PcbNumber;

        public readonly bool IsValid() => PcbNumber > 0 || Rev > 0 || SubRev > 0;

        public override readonly string ToString()
        {
            return $"{PcbNumber:D4}-{Rev:D2}{SubRev:D2}";
        }
    }

    /// <summary>
    /// Eight bytes: a PinsRevision followed by a LowLevelDate.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    private struct StartBlock
    {
        public PinsRevision uiStructRevision;
        public LowLevelDate uiReleaseDate;
    }

    /// <summary>
    /// Field order and sizes must match the HWIF payload byte for byte, because marshalling maps
    /// fields sequentially.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    private struct HardwareInfoBlock
    {
        public LowLevelDate uiMfgDate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string szSerialNumber;
        public ushort uiVendorId;
        public ushort uiDeviceId;
        public ushort uiSubVendorId;
        public ushort uiSubDeviceId;
        public PcbRevision uiPcbInfo;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string szPartListInfo;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string szProductSku;
    }

    /// <summary>
    /// Four-byte payload read as a single uint.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    private struct EndBlock
    {
        public uint uiCRC32;
    }

    /// <summary>
    /// Eight bytes per item: 6 address bytes followed by 2 reserved bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    private struct MacAddressBlock
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6, ArraySubType = UnmanagedType.U1)]
        public byte[] auiMacAddressPhy;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = UnmanagedType.U1)]
        public byte[] auiReserved;

        /// <summary>
        /// Prints the bytes in reverse order, so stored bytes 01 02 03 04 05 06 print as
        /// 06:05:04:03:02:01.
        /// </summary>
        public override readonly string ToString()
        {
            return $"{auiMacAddressPhy[5]:X2}:{auiMacAddressPhy[4]:X2}:{auiMacAddressPhy[3]:X2}:{auiMacAddressPhy[2]:X2}:{auiMacAddressPhy[1]:X2}:{auiMacAddressPhy[0]:X2}";
        }
    }

    /// <summary>
    /// Immutable accumulator updated through with-expressions; the nullable members tell a value
    /// that was never found apart from a real one, so the properties can apply their fallbacks.
    /// </summary>
    private readonly record struct PinsFileData()
    {
        public string? SerialNumber { get; init; }
        public DateTimeOffset? ManufactureTime {get;init;}
        public string? ProductSku { get; init; }
        public PcbRevision? PcbRevision { get; init; }
        public ushort VendorId { get; init; }
        public ushort DeviceId { get; init; }
        public ushort SubVendorId { get; init; }
        public ushort SubDeviceId { get; init; }

    }

    /// <summary>
    /// Holds the version text, which stays null until a VERSION line parses.
    /// </summary>
    private readonly record struct PackageVersionFileData()
    {
        public string? ServiceAppVersion { get; init; }
    }

    /// <summary>
    /// Maps SKU ids 1 to 24 to display names, and several ids share a name. Any other id, including
    /// 0 from an unloaded record, gets the default entry.
    /// </summary>
    public static string GetProductNameFromSkuId(int skuId)
    {
        return skuId switch
        {
            1 => "Matrox Shift IHS",
            2 => "Matrox Shift IP",
            3 => "Matrox Shift IHS",
            4 => "Matrox Vion EX",
            5 => "Matrox Vion NX",
            6 => "Matrox DDW QUAD",
            7 => "Matrox DDW DUAL",
            8 => "Matrox M7500",
            9 => "Matrox M7500-HDMI",
            10 => "Matrox M7500-SDI",
            11 => "Matrox Avio 2 N2150",
            12 => "Matrox Maevex E8100",
            13 => "Matrox Maevex D8122",
            14 => "Mura DVW-Q4K",
            15 => "Matrox Maevex E8100",
            16 => "Matrox Maevex D8122",
            17 => "Matrox Vion NX",
            18 => "Mura DVW-Q4K",
            19 => "Matrox Avio 2 N2155",
            20 => "Matrox Avio 2 N2100",
            21 => "Matrox Vion NX",
            22 => "Matrox Maevex E8112",
            23 => "Matrox Maevex E8122",
            24 => "Matrox Vion EX",
            _ => "Matrox"
        }; ;
    }

    /// <summary>
    /// Family table keyed by the same ids as the name table; ids 8 to 10 and unknown ids yield an
    /// empty string.
    /// </summary>
    public static string GetProductFamilyFromSkuId(int skuId)
    {
        return skuId switch
        {
            1 => "Vion",
            2 => "Vion",
            3 => "Vion",
            4 => "Vion",
            5 => "Vion",
            6 => "Mura",
            7 => "Mura",
            8 => string.Empty,
            9 => string.Empty,
            10 => string.Empty,
            11 => "Avio 2",
            12 => "Maevex",
            13 => "Maevex",
            14 => "Mura",
            15 => "Maevex",
            16 => "Maevex",
            17 => "Vion",
            18 => "Mura",
            19 => "Avio 2",
            20 => "Avio 2",
            21 => "Vion",
            22 => "Maevex",
            23 => "Maevex",
            24 => "Vion",
            _ => string.Empty
        }; ;
    }

    /// <summary>
    /// Shape of the production JSON, with each property bound to the JSON key in its attribute.
    /// Every property except revisionid is required, so a document missing one of them fails
    /// deserialization with a JsonException rather than giving partial data.
    /// </summary>
    private readonly record struct ProductionInfoFileData
    {
        [JsonPropertyName("version")]
        public required int Version { get; init; }
        [JsonPropertyName("serie")]
        public required string Serie { get; init; }
        [JsonPropertyName("sku")]
        public required string Sku { get; init; }
        [JsonPropertyName("lot")]
        public required string Lot { get; init; }
        [JsonPropertyName("date")]
        public required DateTimeOffset Date { get; init; }
        [JsonPropertyName("doc")]
        public required string Doc { get; init; }
        [JsonPropertyName("skuid")]
        public required int SkuId { get; init; }
        /// <summary>
        /// Optional; when the key is absent it stays null and RevisionId reports 0.
        /// </summary>
        [JsonPropertyName("revisionid")]
        public int? RevisionId { get; init; }
    }

    /// <summary>
    /// Deserializes the whole JSON file in one step, so the record is either replaced entirely or
    /// left at its default.
    /// </summary>
    private void ExtractProductionInfoData()
    {
        if (!productionInfoFileDataExtracted &&
            RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            lock (dataExtractedLock)
            {
                if (!productionInfoFileDataExtracted)
                {
                    try
                    {
                        if (File.Exists(ProductionInfoFilePath))
                        {
                            string fileContent = File.ReadAllText(ProductionInfoFilePath);
                            if (string.IsNullOrWhiteSpace(fileContent) is false)
                                productionInfoFileData = JsonSerializer.Deserialize<ProductionInfoFileData>(fileContent);
                            else
                                logger.LogError("Failed to retrieve production information of the device - '{FilePath}' system file was empty.", ProductionInfoFilePath);
                        }
                        else
                        {
                            logger.LogError("Missing system file '{FilePath}' - unable to retrieve production information.", ProductionInfoFilePath);
                        }
                    }
                    catch (JsonException exc)
                    {
                        logger.LogError(exc, "Failed to retrieve production information of the device - Deserialization exception when trying to parse file '{FilePath}'.", ProductionInfoFilePath);
                    }
                    catch (Exception exc)
                    {
                        logger.LogError(exc, "Failed to retrieve production information of the device - Unexpected failure trying to read '{FilePath}' system file.", ProductionInfoFilePath);
                    }
                    finally
                    {
                        // Set even on failure, so the file is read at most once.
                        productionInfoFileDataExtracted = true;
                    }
                }
            }
        }
    }
}
