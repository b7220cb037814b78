/*
 * Reports whether a connection is active and lists the devices currently connected.
 */
using InternalTypes.Streaming;

using System.Collections.Generic;

namespace AppService.Connection
{
	public interface IConnectedStatus
	{
		bool IsConnected { get; }
		List<ConnectedDevice> AllConnectedDevices { get; }
	}
}
