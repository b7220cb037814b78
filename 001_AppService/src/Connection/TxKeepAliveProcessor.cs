/*
 * Tracks transmit-side keep-alives through a shared manager keyed by a (connection token,
 * keep-alive token) pair. AddKeepAlive registers an entry under a fresh token and returns that
 * token, and heartbeats and removals must pass the same pair back to find it. When the manager
 * reports expiry, the handler stored with the entry is called with both tokens.
 */
using System;
using AppService.Managers;
using InternalTypes.Device;
using KeepAlive.Interfaces;

namespace AppService.Connection
{
    public class TxKeepAliveProcessor : ITxKeepAliveProcessor
    {
        private readonly Microsoft.Extensions.Logging.ILogger logger;
        private readonly IKeepAliveManager<(string, string), TxKeepAliveInfo> keepAliveManager;

        public TxKeepAliveProcessor(
            Microsoft.Extensions.Logging.ILoggerFactory loggerFactory,
            IKeepAliveManager<(string, string), TxKeepAliveInfo> keepAliveManager
        )
        {
            logger = loggerFactory.CreateLogger<TxKeepAliveProcessor>();
            this.keepAliveManager = keepAliveManager;
        }

        public (OperationOutcome, string) AddKeepAlive(string connectionToken, ITxKeepAliveProcessor.ConnectionExpiredHandler handler)
        {
            // A new GUID on each call lets one connection hold several keep-alives at once. Only
            // the GUID is returned, since the caller already has the connection token.
            var keepAliveId = (connectionToken, Guid.NewGuid().ToString());
            var info = new TxKeepAliveInfo(handler);
            if (keepAliveManager.StartKeepAlive(keepAliveId, info, KeepAliveExpiredHandler))
            {
                return (OperationOutcome.SUCCESS, keepAliveId.Item2);
            }

            return (OperationOutcome.KEEPALIVE_FAILED, string.Empty);
        }

        public OperationOutcome OnHeartbeatReceived(string connectionToken, string keepAliveToken)
        {
            var keepAliveId = (connectionToken, keepAliveToken);
            return keepAliveManager.KeepAlive(keepAliveId) ? OperationOutcome.Success : OperationOutcome.UnknownConnection;
        }
        public OperationOutcome RemoveKeepAlive(string connectionToken, string keepAliveToken)
        {
            var keepAliveId = (connectionToken, keepAliveToken);
            return keepAliveManager.StopKeepAlive(keepAliveId) ? OperationOutcome.SUCCESS : OperationOutcome.KEEPALIVE_NOT_FOUND;
        }

        private void KeepAliveExpiredHandler((string connectionToken, string keepAliveToken) id, TxKeepAliveInfo info)
        {
            // Forwards the expiry to the handler given to AddKeepAlive, splitting the tuple key
            // into its two tokens.
            info.Handler(id.connectionToken, id.keepAliveToken);
        }
    }
}
