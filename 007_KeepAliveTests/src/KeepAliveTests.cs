/*
 * xUnit tests for the generic KeepAlive timer. One theory checks which pairs of initial and
 * subsequent intervals the constructor rejects. The other builds a valid KeepAlive whose timeout
 * callback sets a flag and signals a ManualResetEvent, then waits for that signal.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading;
using Xunit;

namespace KeepAlive.Tests
{
    public class KeepAliveTests
    {
        readonly ILoggerFactory loggerFactory = null;

        public KeepAliveTests()
        {
            // xUnit creates a new class instance per test, so each test gets its own
            // console-logging factory.
            loggerFactory = LoggerFactory.Create(builder => { builder.AddConsole(); });
        }

        /// <summary>
        /// Together with the valid cases below, this data expects any subsequent interval of 0 or
        /// -1 to be rejected, even when the initial interval is positive.
        /// </summary>
        [Theory]
        [InlineData(-1, -1)]
        [InlineData(-1, 0)]
        [InlineData(0, -1)]
        [InlineData(0, 0)]
        [InlineData(1000, -1)]
        [InlineData(1000, 0)]
        public void CreateKeepAlive_ThrowsOnInvalidIntervals(int initialTimespanMilliseconds, int timespanMilliseconds)
        {
            Assert.Throws<ArgumentOutOfRangeException>(
                () => new KeepAlive<string, TestKeepAliveInfo>(loggerFactory,
                    "instanceId",
                    TimeSpan.FromMilliseconds(initialTimespanMilliseconds),
                    TimeSpan.FromMilliseconds(timespanMilliseconds),
                    new TestKeepAliveInfo("x", "y"),
                    TimeoutReachedHandlerNoOp));
        }

        [Theory]
        [InlineData(0, 1)]
        [InlineData(0, 5)]
        [InlineData(-1, 1)]
        [InlineData(-1, 5)]
        public void TimerExpiredHandlerInvoked(int initialTimerInterval, int subsequentTimerInterval)
        {
            bool handlerInvoked = false;
            ManualResetEvent timerExpired = new ManualResetEvent(false);

            using (var keepAlive = new KeepAlive<string, TestKeepAliveInfo>(loggerFactory,
                        "instanceId",
                        TimeSpan.FromMilliseconds(initialTimerInterval),
                        TimeSpan.FromMilliseconds(subsequentTimerInterval),
                        new TestKeepAliveInfo("x", "y"),
                        (id, info) =>
                        {
                            handlerInvoked = true;
                            timerExpired.Set();
                        }))
            {
                // Timeout.Infinite is -1, so an infinite initial interval is not expected to fire
                // by itself; ResetTimer arms the timer before the wait.
                if (initialTimerInterval == Timeout.Infinite)
                {
                    keepAlive.ResetTimer();
                }

                // No need to loop. The total wait here is > than the two timers.
                _ = timerExpired.WaitOne(TimeSpan.FromSeconds(2));

                // WaitOne's result is discarded; the flag set by the callback decides the test.
                Assert.True(handlerInvoked);
            }

            // Disposed after the using block has disposed keepAlive, so the event outlives the
            // object whose callback sets it.
            timerExpired.Dispose();
        }

        /// <summary>
        /// Passed where the constructor is expected to throw, so the callback body never matters.
        /// </summary>
        private static void TimeoutReachedHandlerNoOp(string id, TestKeepAliveInfo info)
        {

        }
    }
}
