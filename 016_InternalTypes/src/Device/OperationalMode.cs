using SignalR.Attributes;

namespace InternalTypes.Device
{
   /// <summary>
   /// The public name is the key used to expose this enum over SignalR, so renaming it breaks
   /// clients that look the enum up by that string.
   /// </summary>
   [SignalRPublicName("internal.status.operationalmode")]
   public enum OperationalMode
   {
      /// <summary>
      /// The enum has no zero member, so default(OperationalMode) is neither Rx nor Tx.
      /// </summary>
      Rx = 1,
      Tx = 2
   }
}
