/*
 * Runs one KeepAliveManager through a full cycle on the real clock: start, heartbeats, the timeout
 * callback, a refused late heartbeat and stop.
 */
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace KeepAlive.Tests
{
    public class KeepAliveManagerJobTests
    {
        /// <summary>
        /// The transmitter's job: heartbeats keep an id alive, a missed one calls the handler, a
        /// late heartbeat cannot revive it, and stopping removes it.
        /// </summary>
        [Fact]
        public void HeartbeatsKeepAlive_TimeoutCallsHandler_StopRemoves()
        {
            var manager = new KeepAliveManager<string, TestKeepAliveInfo>(NullLoggerFactory.Instance);
            var info = new TestKeepAliveInfo("x", "y");
            using var timedOut = new ManualResetEventSlim();
            (string, TestKeepAliveInfo) received = default;

            Assert.True(manager.StartKeepAlive("id", info, (id, i) => { received = (id, i); timedOut.Set(); }, interval: TimeSpan.FromSeconds(1)));
            // A second start for an id already registered is refused.
            Assert.False(manager.StartKeepAlive("id", info, (_, _) => { }));
            // Three beats 200 ms apart keep every gap well under the 1 s interval, so the handler
            // must not have fired yet.
            for (int i = 0; i < 3; i++)
            {
                Thread.Sleep(200);
                Assert.True(manager.KeepAlive("id"));
            }

            Assert.False(timedOut.IsSet);
            // Once the beats stop, the handler has to fire within 5 s and receive the id and info
            // it was started with.
            Assert.True(timedOut.Wait(TimeSpan.FromSeconds(5)));
            Assert.Equal(("id", info), received);
            Assert.False(manager.KeepAlive("id"));
            // After a timeout the id still has to be stopped, which succeeds once; the second stop
            // finds nothing.
            Assert.True(manager.StopKeepAlive("id"));
            Assert.False(manager.StopKeepAlive("id"));
            Assert.False(manager.KeepAlive("unknown"));
        }
    }
}
