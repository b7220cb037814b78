/*
 * Hands out a single shared MockMulticastService: CreateInstance ignores the interface filter and
 * returns the same object every time, so a test holding that object can raise events seen by every
 * consumer.
 */
using Discovery.MulticastDns.Interfaces;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System;

namespace Discovery.MulticastDns.Internal
{
    internal class MockMulticastServiceFactory : IMulticastServiceFactory
    {
        private readonly MockMulticastService mockMulticastService;

        public MockMulticastServiceFactory() : this(new MockMulticastService())
        {
        }

        public MockMulticastServiceFactory(MockMulticastService mockMulticastService)
        {
            this.mockMulticastService = mockMulticastService;
        }

        public IMulticastService CreateInstance(Func<IEnumerable<NetworkInterface>, IEnumerable<NetworkInterface>>? filter = null) => mockMulticastService;
    }
}
