/*
 * Reads the current R5 diagnostic control, streaming, device status and other settings.
 */
using AppService.Diagnostics.R5;

namespace AppService.Diagnostics;

public interface IDiagnosticR5Getters
{
    ControlSettings ControlSettings { get; }

    StreamingConfig DiagData { get; }

    DeviceStatus DeviceStatus { get; }

    OtherSettings OtherSettings { get; }
}
