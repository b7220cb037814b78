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
      /// The enum has no zero member, so default(SfpModuleSpeed) matches neither speed.
      /// </summary>
      SFP_1GB = 1,
      SFP_10GB = 2
   }
}
