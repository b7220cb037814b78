/*
 * Converts native network port states and speed enum values into plain values: whether a port
 * counts as disconnected, and its link speed in megabits per second. The extension methods share
 * no state and can be called in any order; each falls back to false or -1 for any value it does
 * not list.
 */
namespace ConvertIP.NativeMethods;

internal static class NativeMethodsExtensions
{
	/// <summary>
	/// Unsupported SFP modules, unrecoverable errors and undefined states count as disconnected
	/// along with a plain disconnect; every other state, including unlisted ones, returns false.
	/// </summary>
	public static bool IsDisconnected(this NativeMethods.NetworkPortState state)
	{
		switch (state)
		{
			case NativeMethods.NetworkPortState.NETWORK_PORT_SFP_UNSUPPORTED:
			case NativeMethods.NetworkPortState.NETWORK_PORT_DISCONNECTED:
			case NativeMethods.NetworkPortState.NETWORK_PORT_UNRECOVERABLE_ERR:
			case NativeMethods.NetworkPortState.NETWORK_PORT_UNDEFINED:
				{
					return true;
				}

			default:
				{
					return false;
				}
		}
	}

	/// <summary>
	/// Any state without a listed speed, such as a disconnected port, yields -1, so callers must
	/// check for it before using the number; for example, RJ45_1G and SFP_1G both give 1000.
	/// </summary>
	public static int GetLinkSpeed(this NativeMethods.NetworkPortState state)
	{
		switch (state)
		{
			case NativeMethods.NetworkPortState.NETWORK_PORT_RJ45_10M:
				{
					return 10;
				}

			case NativeMethods.NetworkPortState.NETWORK_PORT_RJ45_100M:
				{
					return 100;
				}

			case NativeMethods.NetworkPortState.NETWORK_PORT_RJ45_1G:
			case NativeMethods.NetworkPortState.NETWORK_PORT_SFP_1G:
				{
					return 1000;
				}

			case NativeMethods.NetworkPortState.NETWORK_PORT_RJ45_2G5:
				{
					return 2500;
				}

			case NativeMethods.NetworkPortState.NETWORK_PORT_SFP_10G:
				{
					return 10000;
				}

			case NativeMethods.NetworkPortState.NETWORK_PORT_SFP_25G:
				{
					return 25000;
				}

			default:
				{
					return -1;
				}
		}
	}

	/// <summary>
	/// Uses the same megabit scale as the port-state overload, so 2G5 maps to 2500; unlisted speeds
	/// return -1.
	/// </summary>
	public static int GetLinkSpeed(this NativeMethods.Cip_NetworkSpeed speed)
	{
		switch (speed)
		{
			case NativeMethods.Cip_NetworkSpeed.NETWORK_SPEED_1G:
				{
					return 1000;
				}

			case NativeMethods.Cip_NetworkSpeed.NETWORK_SPEED_2G5:
				{
					return 2500;
				}

			case NativeMethods.Cip_NetworkSpeed.NETWORK_SPEED_10G:
				{
					return 10000;
				}

			case NativeMethods.Cip_NetworkSpeed.NETWORK_SPEED_25G:
				{
					return 25000;
				}

			default:
				{
					return -1;
				}
		}
	}
}
