/*
 * Message types placed on the receiver connection manager's queue. Each entry completes with an
 * OperationOutcome and carries only the data its consumer reads, such as new settings or the token
 * pair of a lost connection.
 */
using AppService.Managers;
using InternalTypes.Device;

namespace AppService.Connection;

public partial class ReceiverConnectionManager
{

    protected class ConnectionInitializeEntry : ManagerEntry<OperationOutcome>
    {
    }

    protected class ConnectionSettingsChangeEntry : ManagerEntry<OperationOutcome>
    {
        public ConnectionSettingsChangeEntry(ConnectionSettings? newSettings)
        {
            // A null value asks the consumer to delete the stored settings instead of applying
            // them.
            ConnectionSettings = newSettings;
        }

        public ConnectionSettings? ConnectionSettings { get; init; }
    }

    protected class KeepAliveCleanUpEntry : ManagerEntry<OperationOutcome>
    {
        public KeepAliveCleanUpEntry(string connectionToken, string keepAliveToken)
        {
            ConnectionToken = connectionToken;
            KeepAliveToken = keepAliveToken;
        }

        public string ConnectionToken { get; init; }
        public string KeepAliveToken { get; init; }
    }

    protected class SourceAuthUpdateEntry : ManagerEntry<OperationOutcome>
    {
        public SourceAuthUpdateEntry() { }
    }

    protected class PeriodicProcessingEntry : ManagerEntry<OperationOutcome>
    {
    }
}
