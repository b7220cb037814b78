/*
 * Keeps one KeepAlive timer per id in a concurrent dictionary: StartKeepAlive creates and adds it,
 * KeepAlive resets it and StopKeepAlive removes and disposes it. The manager never removes a
 * timed-out entry itself, so until StopKeepAlive is called, KeepAlive returns false for that id
 * and StartKeepAlive cannot reuse it.
 */
using System.Collections.Concurrent;
using KeepAlive.Interfaces;
using Microsoft.Extensions.Logging;

namespace KeepAlive
{
    public sealed class KeepAliveManager<TId, TInfo> : IKeepAliveManager<TId, TInfo>
    {
        /// <summary>
        /// Timeout when the caller gives none: three missed 5 s heartbeats.
        /// </summary>
        public static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(15);

        private readonly ILoggerFactory loggerFactory;
        private readonly ILogger logger;
        private readonly ConcurrentDictionary<TId, KeepAlive<TId, TInfo>> keepAlives = new();

        public KeepAliveManager(ILoggerFactory loggerFactory)
        {
            this.loggerFactory = loggerFactory;
            logger = loggerFactory.CreateLogger<KeepAliveManager<TId, TInfo>>();
        }

        public bool StartKeepAlive(TId id, TInfo info, KeepAliveTimeoutHandler<TId, TInfo> handler, TimeSpan? dueTime = null, TimeSpan? interval = null)
        {
            // The interval defaults to DefaultTimeout and the first timeout to that interval; e.g.
            // interval 10 s with no dueTime first runs out after 10 s, then every 10 s.
            var timeout = interval ?? DefaultTimeout;
            KeepAlive<TId, TInfo> keepAlive;
            try
            {
                keepAlive = new KeepAlive<TId, TInfo>(loggerFactory, id, dueTime ?? timeout, timeout, info, handler);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                // A zero or negative interval makes the KeepAlive constructor throw; the caller
                // gets false instead.
                logger.LogWarning(ex, "Keep-alive {Id} not started.", id);
                return false;
            }

            // The timer is already running here, so a duplicate id's new timer must be disposed.
            if (!keepAlives.TryAdd(id, keepAlive))
            {
                keepAlive.Dispose();
                return false;
            }

            return true;
        }

        public bool KeepAlive(TId id)
        {
            return keepAlives.TryGetValue(id, out var keepAlive) && keepAlive.ResetTimer();
        }

        public bool StopKeepAlive(TId id)
        {
            if (!keepAlives.TryRemove(id, out var keepAlive))
            {
                return false;
            }

            // Dispose waits for a handler call in progress, unless it is called from that handler.
            keepAlive.Dispose();
            return true;
        }
    }
}
