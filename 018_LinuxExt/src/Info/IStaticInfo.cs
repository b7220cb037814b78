namespace LinuxExt.Info;

/// <summary>
/// Product and production data of the device, read once at start.
/// </summary>
public interface IStaticInfo
{
    string SerialNumber { get; }

    DateTimeOffset ManufactureTime { get; }

    string PackageVersion { get; }

    string ProductSku { get; }

    int ProductId { get; }

    string ProductName { get; }

    string ProductFamily { get; }

    string PCBRevision { get; }

    ushort VendorId { get; }

    ushort DeviceId { get; }

    ushort SubVendorId { get; }

    ushort SubDeviceId { get; }

    ushort RevisionId { get; }

    DateTimeOffset UpSince { get; }
}
