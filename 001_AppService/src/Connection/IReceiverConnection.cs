/*
 * Separates the readable side of a receiver connection from its writable side. The readable side
 * raises events on state, status and USB stream changes, and exposes settings and device
 * connection info by uuid. The writable side replaces or deletes the connection settings
 * asynchronously.
 */
using InternalTypes.Device;
using InternalTypes.Streaming;

using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace AppService.Connection
{
	public interface IReceiverConnectionGetters
	{
		event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;
		event EventHandler<ConnectionStatus>? ConnectionStatusChanged;
		event EventHandler<StreamStatusBase>? UsbStreamStatusChanged;
		ConnectionSettings ConnectionSettings { get; }
		ReadOnlyDictionary<string, DeviceConnectionInfo> DeviceConnectionInfos { get; }
		/// <summary>
		/// NotNullWhen(true) means infos is non-null only when this returns true.
		/// </summary>
		bool TryGetDeviceConnectionInfo(string uuid, [NotNullWhen(returnValue: true)] out DeviceConnectionInfo? infos);
	}

	public interface IReceiverConnectionSetters
	{
		Task<OperationOutcome> SetConnectionSettingsAsync(ConnectionSettings newSettings);
		Task<OperationOutcome> DeleteConnectionSettingsAsync();
	}
}
