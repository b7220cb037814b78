/*
 * Services are numbered implicitly from 1. Last follows them with value 14, one past the 13
 * services.
 */
namespace InternalTypes.Diagnostics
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
      ServiceWidevineAuth,
      ServiceWsapiSettings,
      Last

   }
}
