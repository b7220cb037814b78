/*
 * Receive-side keep-alive registry: each entry is keyed by a connection token and keep-alive token
 * pair, and carries the transmitter address, hostname, timer interval and a callback.
 */
using InternalTypes.Device;

namespace AppService.Managers;

public interface IRxKeepAliveProcessor
{
    /// <summary>
    /// Gets both tokens, so a handler shared by several entries can tell which one lost its
    /// connection.
    /// </summary>
    public delegate void ConnectionLostHandler(string connectionToken, string keepAliveToken);

    OperationOutcome AddKeepAlive(
        string connectionToken,
        string keepAliveToken,
        string transmitterAddress,
        string transmitterHostname,
        TimeSpan timerInterval,
        ConnectionLostHandler handler);

    OperationOutcome RemoveKeepAlive(string connectionToken, string keepAliveToken);
}
