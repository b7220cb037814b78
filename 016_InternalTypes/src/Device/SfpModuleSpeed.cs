using SignalR.Attributes;

namespace InternalTypes.Device
{
   /// <summary>
   /// SignalR clients look up this enum by its public name, so the string must stay stable.
   /// </summary>
   [SignalRPublicName("internal.status.sfpmodulespeed")]
   public enum SfpModuleSpeed
   {
      /// <summary>
      /// default(SfpModuleSpeed) is Unknown, which matches neither speed.
      /// </summary>
      SFP_1GB = 1,
      SFP_10GB = 2,
      Speed25G = 3,
      Unknown = 0
   }
}
