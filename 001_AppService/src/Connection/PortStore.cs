/*
 * Hands out ports from two fixed ranges and takes them back for reuse. The constructor puts every
 * port into a FIFO queue once and copies them into a set of valid ports. Obtain takes ports from
 * the queue's front, and Release returns valid ports to its back. Both touch the queue only under
 * one lock.
 */
using FrameworkExt;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;

namespace AppService.Connection
{
    internal class PortStore : IPortStore
    {
        /// <summary>
        /// Upper bounds are exclusive, so the ranges are 12346 to 12751 (406 ports) and 13401 to
        /// 13718 (318 ports).
        /// </summary>
        private const int FirstRangeLowerBoundOfPort = 12346;

        private const int FirstRangeUpperBoundOfPort = 12752;

        private const int SecondRangeLowerBoundOfPort = 13401;

        private const int SecondRangeUpperBoundOfPort = 13719;
        private readonly object syncLockUnassignedPorts = new();

        private readonly ILogger logger;

        private readonly Queue<int> unassignedPorts;

        private readonly HashSet<int> validPorts;

        public PortStore(ILoggerFactory loggerFactory)
        {
            logger = loggerFactory.CreateLogger<PortStore>();

            // 406 + 318 = 724, exactly the number of ports enqueued below.
            const int sizeOfHashSet = FirstRangeUpperBoundOfPort - FirstRangeLowerBoundOfPort
                                      + SecondRangeUpperBoundOfPort - SecondRangeLowerBoundOfPort;

            unassignedPorts = new Queue<int>(sizeOfHashSet);

            for (var i = FirstRangeLowerBoundOfPort; i < FirstRangeUpperBoundOfPort; i++)
            {
                unassignedPorts.Enqueue(i);
            }

            for (var i = SecondRangeLowerBoundOfPort; i < SecondRangeUpperBoundOfPort; i++)
            {
                unassignedPorts.Enqueue(i);
            }

            // Never changed after this line, so it is read without the lock.
            validPorts = new HashSet<int>(unassignedPorts);
        }

        public int Obtain()
        {
            lock (syncLockUnassignedPorts)
            {
                // Once all 724 ports are out, each call throws until a port is released.
                if (!unassignedPorts.Any())
                {
                    logger.LogCritical("Unable to obtain a port, all ports of the range have been obtained.");
                    throw new ResourceExhaustedException("Unassigned port not available.");
                }

                var result = unassignedPorts.Dequeue();
                
                return result;
            }
        }

        public void Release(int port)
        {
            if (!validPorts.Contains(port))
            {
                logger.LogError("The port {PortNumber} is not a valid port.", port);
                return;
            }

            lock (syncLockUnassignedPorts)
            {
                // A port is queued at most once, so a repeated release is only logged. A released
                // port is handed out again only after all the ports ahead of it.
                if (!unassignedPorts.Contains(port))
                {
                    unassignedPorts.Enqueue(port);
                    return;
                }

                logger.LogInformation("The port {PortNumber} is already released.", port);
            }
        }

        /// <summary>
        /// Checks only range membership, not whether the port is currently obtained.
        /// </summary>
        public bool IsValid(int port)
        {
            return validPorts.Contains(port);
        }
    }
}
