/*
 * Connection states run from 1 to 6, then skip to Streaming at 11.
 */
namespace ConvertIP.Types
{
    public enum StreamConnectionStatus
    {
        Unused = 1,
        NotConnected,
        Connected,
        NmosConnected,
        ConnectionFailed,
        DisconnectionFailed,
        Streaming = 11
    }
}
