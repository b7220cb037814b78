/*
 * Root of the netplan document, paired with a fixed netplan file path.
 */
namespace AppService.Network;

public sealed record NetplanConfiguration
{
    public const string NetplanConfigFilePath = "/etc/netplan/00-installer-config.yaml";

    public NetworkConfiguration Network { get; set; } = default!;
}
