using System;

namespace InternalTypes.Nmos
{
   /// <summary>How Node interface is selected (by OS or service)</summary>
   public enum ConnectorAssignmentMethod
   {
      /// <summary>Not Specified</summary>
      Unknown = 0,
      /// <summary>Selected by OS</summary>
      Automatic = 1,
      /// <summary>Selected by Service</summary>
      Manual = 2
   }  // end of ConnectorAssignmentMethod
   /// <summary>
   /// The members have no explicit values, so UNKNOWN is 0 and V1_0 to V1_3 are 1 to 4 in order.
   /// New versions therefore belong at the end.
   /// </summary>
   public enum NmosApiVersion
   {
      UNKNOWN,
      V1_0,
      V1_1,
      V1_2,
      V1_3,
      v1_2 = V1_2,
      v1_3 = V1_3
   }

   /// <summary>
   /// The members are implicitly numbered from 0, so L16 is 0 and also the default value.
   /// Reordering the members changes the number behind each format.
   /// </summary>
   public enum NmosAudioFormat
   {
      NMOS_AUDIO_FMT_L16,
      NMOS_AUDIO_FMT_L20,
      NMOS_AUDIO_FMT_L24,
      NMOS_AUDIO_FMT_AES3_RAW,
   };

   /// <summary>
   /// Unknown is 0, so a protocol that was never set reads as Unknown.
   /// </summary>
   public enum NmosHttpProtocol
   {
      Unknown = 0,
      Http = 1,
      Https = 2,
      http = Http,
      https = Https
   }

   /// <summary>Specify means by which Node API endpoints are announced</summary>
   public enum NmosAnnouncementMethod
   {
      /// <summary>
      /// This enum is not marked Flags, so Mdns and DnsSd cannot be combined here.
      /// </summary>
      None = 0,
      Mdns = 1,
      DnsSd = 2,
      Manual = 3,
      MulticastDns = Mdns,
      Dns = DnsSd,
      Unicast_DNS = DnsSd
   };  // end of NmosAnnouncementMethod

   /// <summary>Method used for NMOS Registry discovery</summary>
   [Flags]
   public enum NmosRegistryDiscoveryMethod
   {
      /// <summary>
      /// Both is the OR of Mdns and DnsSd, which is 3. Manual is 4, so it can be combined with
      /// either method as a separate bit.
      /// </summary>
      Unknown = 0,
      Mdns = 1,
      DnsSd = 2,
      Both = Mdns | DnsSd,
      Manual = 4,
      SearchDomain = 8,
      Invalid = 16
   }  // end of RegistryDiscoveryMethod
}
