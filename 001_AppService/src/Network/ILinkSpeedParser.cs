/*
 * Tries to read an interface's link speed; speed is non-null when it returns true.
 */
using System.Diagnostics.CodeAnalysis;

namespace AppService.Network;

public interface ILinkSpeedParser
{
    bool TryGetLinkSpeedFromEthTool(string interfaceName, [NotNullWhen(true)] out int? speed);
}
