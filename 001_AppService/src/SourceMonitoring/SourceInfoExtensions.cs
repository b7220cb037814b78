/*
 * Converts between the discovery layer's Device and the controller-facing SourceInfo for
 * transmitter sources. Going outward, it keeps only the addresses where the device is currently
 * present. Coming back, every contact is treated as present.
 */
using System.Diagnostics.CodeAnalysis;
using Discovery;
using Discovery.Types;
using InternalTypes.Device;

namespace AppService.SourceMonitoring;

public static class SourceInfoExtensions
{
    [SuppressMessage("ReSharper", "ReplaceSwitchExpressionWithSwitchStatement",
        Justification = "Switch expression is expressive enough here.")]
    public static Controllers.SourceInfo ToDTO(this Device device, DeviceConnectionInfo? info = null)
    {
        // Only transmitters can be converted; any other DeviceType throws NotSupportedException,
        // so callers must filter devices first.
        var sourceType = device.DeviceType switch
        {
            DeviceType.Transmitter => Controllers.SourceType.Tx,
            _ => throw new NotSupportedException("Discovery.Types.Device is not a transmitter.")
        };

        var hostname = device.Hostname;
        var uuid = device.Uuid;
        var label = device.DeviceLabel;
        // Stays null when no connection info is passed, so the DTO can tell "unknown" apart from
        // "not connected".
        var isConnected = info?.IsConnected;
        // Addresses whose last status is not present are dropped, so a device seen at two
        // addresses but present at one yields a single contact.
        var sourceInfo = new Controllers.SourceInfo(device.IPAddressesAndLastPresenceStatus
            .Where(i => i.Value.IsPresent)
            .Select(i => new Controllers.SourceContactInfo(i.Key, i.Value.LastDetectionTime))
            .ToList(),
            label,
            hostname,
            isConnected,
            sourceType,
            uuid);
        return sourceInfo;
    }

    public static Device ToInternal(this Controllers.SourceInfo sourceInfo)
    {
        var uuid = sourceInfo.Uuid;
        var hostname = sourceInfo.HostName ?? string.Empty;
        var deviceLabel = sourceInfo.DeviceLabel ?? string.Empty;
        // Every contact becomes a present entry. A null LastContactTime makes Nullable.Value
        // throw, and a repeated ContactAddress makes ToDictionary throw ArgumentException.
        return new Device(hostname,
            sourceInfo.Contacts.ToDictionary(key => key.ContactAddress, value => (true, value.LastContactTime!.Value)),
            uuid,
            DeviceType.Transmitter,
            deviceLabel);
    }
}
