/*
 * Transmit-side keep-alives: AddKeepAlive returns an outcome plus a keep-alive token string, and
 * heartbeat and remove calls take the connection token with a keep-alive token.
 */
using InternalTypes.Device;

namespace AppService.Managers;

public interface ITxKeepAliveProcessor
{
    public delegate void ConnectionExpiredHandler(string connectionToken, string keepAliveToken);

    (OperationOutcome, string) AddKeepAlive(
        string connectionToken,
        ConnectionExpiredHandler handler);

    OperationOutcome OnHeartbeatReceived(string connectionToken, string keepAliveToken);

    OperationOutcome RemoveKeepAlive(
        string connectionToken,
        string keepAliveToken);
}
