using InternalTypes;

namespace AppService.Connection;

public record TransmitterConnectionData
{
  /// <summary>
  /// Init-only; when not set, this holds the enum's default value.
  /// </summary>
  public Device.ConnectionSharing ConnectionSharing { get; init; }
}
