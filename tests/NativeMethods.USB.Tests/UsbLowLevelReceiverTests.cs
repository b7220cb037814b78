/*
 * Starts the receiver's server on an interface and port with a zero pre-shared key, then checks
 * that the Ready event arrives through the registered event callback, carrying the receiver's id.
 */
using NativeMethods.USB;
using System.Collections.Concurrent;
using Xunit;

namespace NativeMethods.USB.Tests;

/// <summary>
/// The receiver-side USB manager (IpmxUsb) over the libIPMXUSBSender stand-in that the build puts
/// next to this assembly.
/// </summary>
public class UsbLowLevelReceiverTests
{
    [Fact]
    public void StartedServerRaisesReadyThroughTheRegisteredCallback()
    {
        var receiver = new UsbLowLevelReceiver();
        var events = new BlockingCollection<(RxMgrEvent Event, string Params)>();
        RxMgrCallback onEvent = (e, p) => events.Add((e, p));
        RxAcceptCallback onAccept = _ => UsbMgrCode.Ok;
        var psk = new ByteArray16();

        Assert.Equal(UsbMgrCode.Ok, receiver.RxMgr_StartServer("lan1", 7000, "RX-0001", onEvent, onAccept, ref psk, false));
        try
        {
            // The event is added by the callback, so TryTake waits up to 5 seconds for it.
            Assert.True(events.TryTake(out var raised, TimeSpan.FromSeconds(5)));
            Assert.Equal((RxMgrEvent.Ready, "RX-0001"), raised);
        }
        finally
        {
            receiver.RxMgr_StopServer();
            // Keeping both delegates reachable until after StopServer stops the garbage collector
            // from freeing them while native code may still call them.
            GC.KeepAlive(onEvent);
            GC.KeepAlive(onAccept);
        }
    }
}
