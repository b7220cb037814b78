/*
 * Lists connection lifecycle states. Values start at 1, so a default of 0 is not a named state.
 */
namespace AppService.Connection
{
	public enum ConnectionState
	{
		Connecting = 1,
		Connected,
		ConnectionError,
		Disconnecting,
		Disconnected
	};
}
