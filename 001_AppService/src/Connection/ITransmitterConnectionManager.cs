/*
 * Defines the transmitter-side connection contract. Connect returns an outcome with an optional
 * result. Heartbeat and disconnect calls each take a connection token and a keep-alive token,
 * either of which may be null. The sharing interface exposes sharing settings, status and a USB
 * stream event, and the main interface also inherits the manager, event-source and
 * connected-status contracts.
 */
using AppService.Managers;

using InternalTypes.Device;
using InternalTypes.Streaming;

using SignalR.Events;

using System;
using System.Threading.Tasks;

namespace AppService.Connection
{
	public interface ITransmitterConnectionManager : IManager<OperationOutcome>, IInternalDataEventSource, ITransmitterConnectionSharingManager, IConnectedStatus
	{
		Task<(OperationOutcome outcome, ConnectResult? connectionToken)> Connect(ConnectRequest connectionRequest);
		/// <summary>
		/// Streaming status comes back next to the outcome as a nullable bool, so it can be absent.
		/// </summary>
		Task<(OperationOutcome outcome, bool? streamingStatus)> HandleHeartbeat(string? connectionToken, string? keepAliveToken);
		Task<OperationOutcome> Disconnect(string? connectionToken, string? keepAliveToken);
	}

	public interface ITransmitterConnectionSharingManager
	{
		event EventHandler<StreamStatusBase>? UsbStreamStatusChanged;
		ConnectionSharing ConnectionSharing { get; }
		ConnectionStatus ConnectionStatus { get; }
		Task<OperationOutcome> SetConnectionSharingAsync(ConnectionSharing newSharing);
	}
}
