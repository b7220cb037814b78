/*
 * Record holding one init-only connection-sharing setting, fixed once the object is created.
 */
namespace AppService.Connection;

public record TransmitterConnectionData
{
  public InternalTypes.Device.ConnectionSharing ConnectionSharing { get; init; }
}
