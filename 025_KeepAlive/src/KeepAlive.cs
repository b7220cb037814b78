using Microsoft.Extensions.Logging;

namespace KeepAlive
{
    /// <summary>
    /// Called with the keep-alive's id and info each time its timer runs out.
    /// </summary>
    public delegate void KeepAliveTimeoutHandler<TId, TInfo>(TId id, TInfo info);

    /// <summary>
    /// One keep-alive timer. It first runs out after the initial interval (Timeout.InfiniteTimeSpan
    /// waits for the first ResetTimer), then again each interval after the handler returns, so
    /// handler calls never overlap. ResetTimer pushes the next timeout one interval away, until the
    /// timer has run out once: an expired keep-alive cannot be revived. After Dispose returns no
    /// handler call is running or will start, unless Dispose is called from the handler itself.
    /// </summary>
    public sealed class KeepAlive<TId, TInfo> : IDisposable
    {
        [ThreadStatic]
        private static KeepAlive<TId, TInfo> inHandler;

        private readonly ILogger logger;
        private readonly TimeSpan interval;
        private readonly KeepAliveTimeoutHandler<TId, TInfo> handler;
        private readonly Timer timer;
        private readonly object sync = new();
        private bool expired;
        private bool disposed;

        public KeepAlive(ILoggerFactory loggerFactory, TId id, TimeSpan initialInterval, TimeSpan interval, TInfo info, KeepAliveTimeoutHandler<TId, TInfo> handler)
        {
            ArgumentOutOfRangeException.ThrowIfLessThanOrEqual(interval, TimeSpan.Zero);
            ArgumentNullException.ThrowIfNull(handler);
            logger = loggerFactory.CreateLogger<KeepAlive<TId, TInfo>>();
            Id = id;
            Info = info;
            this.interval = interval;
            this.handler = handler;
            // Armed only once the field is set, since a zero initial interval runs out at once.
            timer = new Timer(OnTimeout, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            timer.Change(initialInterval, Timeout.InfiniteTimeSpan);
        }

        public TId Id { get; }

        public TInfo Info { get; }

        /// <summary>
        /// Restarts the countdown with the full interval; false once expired or disposed.
        /// </summary>
        public bool ResetTimer()
        {
            lock (sync)
            {
                if (disposed || expired)
                {
                    return false;
                }

                return timer.Change(interval, Timeout.InfiniteTimeSpan);
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                if (disposed)
                {
                    return;
                }

                disposed = true;
            }

            if (inHandler == this)
            {
                timer.Dispose();
                return;
            }

            // Waits for a handler call in progress.
            using var done = new ManualResetEvent(false);
            if (timer.Dispose(done))
            {
                done.WaitOne();
            }
        }

        private void OnTimeout(object state)
        {
            lock (sync)
            {
                if (disposed)
                {
                    return;
                }

                expired = true;
            }

            logger.LogDebug("Keep-alive {Id} timed out.", Id);
            inHandler = this;
            try
            {
                handler(Id, Info);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Keep-alive {Id} timeout handler failed.", Id);
            }
            finally
            {
                inHandler = null;
            }

            lock (sync)
            {
                if (!disposed)
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
            }
        }
    }
}
