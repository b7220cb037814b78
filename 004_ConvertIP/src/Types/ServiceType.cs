/*
 * Service identifiers run from WebServer at 1 to HDCP at 11, and Last is 12.
 */
namespace ConvertIP.Types
{
    public enum ServiceType
    {
        WebServer = 1,
        VideoStream,
        AudioStream,
        AncStream,
        AutoMode,
        SdpMode,
        NTP,
        PTP,
        NmosServer,
        NmosRegistryServer,
        HDCP,
        Last
    }
}
