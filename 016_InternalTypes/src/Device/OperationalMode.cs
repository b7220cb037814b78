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
      /// default(OperationalMode): not yet known, before the first status is read.
      /// </summary>
      Idle = 0,
      Rx = 1,
      Tx = 2,
      Transceiver = 3,
      Ice = 4,
      Stream = 5,
      Switch = 6,
      Primary = 7,
      OutputB = 8,

      /// <summary>
      /// Other names of Rx and Tx, declared after them so ToString() still gives Rx and Tx.
      /// </summary>
      Receiver = Rx,
      Reception = Rx,
      Transmitter = Tx,
      Transmission = Tx
   }
}
