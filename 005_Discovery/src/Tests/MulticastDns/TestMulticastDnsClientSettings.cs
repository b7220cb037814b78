/*
 * Runs an xUnit theory over rows from TestUpdateData, each giving initial settings, the arguments
 * to pass to Update, whether the Updated event should fire and the expected settings afterwards.
 * The test subscribes to Updated before calling Update, then compares both the flag and the
 * settings with Assert.Equal, which relies on the settings type's own equality.
 */
using InternalTypes.Discovery;
using System.Collections.Generic;
using Xunit;
using static Discovery.Tests.MulticastDns.TestMulticastDnsClientSettings.TestMulticastDnsClientSettingsDataSet;

namespace Discovery.Tests.MulticastDns
{
    public class TestMulticastDnsClientSettings
    {
        [Theory]
   [MemberData(nameof(TestUpdateData), MemberType = typeof(TestMulticastDnsClientSettingsDataSet))]
        public void TestUpdate(MulticastDnsDiscoveryClientSettings initialValue, (string, List<string>, bool) passedValue, bool expectedUpdatedEventCalled, MulticastDnsDiscoveryClientSettings expectedValue)
        {
            var updatedEventCalled = false;

            initialValue.Updated += (_, _) => updatedEventCalled = true;

            // A default tuple (null, null, false) means no call at all, so the first row checks
            // that Updated stays silent when Update is never invoked.
            if (passedValue is (var ser, var nics, var boo) && !(ser is null && nics is null && boo == default))
            {
                initialValue.Update(passedValue.Item1, passedValue.Item2, passedValue.Item3);
            }

            Assert.Equal(expectedUpdatedEventCalled, updatedEventCalled);
            Assert.Equal(expectedValue, initialValue);
        }

        public static class TestMulticastDnsClientSettingsDataSet
        {
            public static IEnumerable<object[]> TestUpdateData
            {
                get
                {
                    var list = new List<object[]>();
                    list.Add(new object[] { new MulticastDnsDiscoveryClientSettings(), default((string, List<string>, bool)), false, new MulticastDnsDiscoveryClientSettings() });
                   // Rows pair a change with an event and a repeat with none: setting ServiceName
                   // or adding interfaces "A", "B" fires Updated, while passing equal values does
                   // not.
                   list.Add(new object[] { new MulticastDnsDiscoveryClientSettings(), ("Test", new List<string>(), false), true, new MulticastDnsDiscoveryClientSettings { ServiceName="Test"} });
                    list.Add(new object[] { new MulticastDnsDiscoveryClientSettings { ServiceName="Test"}, ("Test", new List<string>(), false), false, new MulticastDnsDiscoveryClientSettings { ServiceName="Test"} });
                    list.Add(new object[] { new MulticastDnsDiscoveryClientSettings { ServiceName="Test"}, ("Test", new List<string>{"A", "B"}, false), true, new MulticastDnsDiscoveryClientSettings { ServiceName="Test", AllowedNetworkInterfaceNames = new List<string> { "A", "B" } } });
                    list.Add(new object[] { new MulticastDnsDiscoveryClientSettings { ServiceName="Test", AllowedNetworkInterfaceNames = new List<string> { "A", "B" } }, ("Test", new List<string>{"A", "B"}, false), false, new MulticastDnsDiscoveryClientSettings { ServiceName="Test", AllowedNetworkInterfaceNames = new List<string> { "A", "B" } } });
                    // Reordering the same interface names is expected not to fire Updated, yet the
                    // stored list must afterwards equal the new order "B", "A".
                    list.Add(new object[] { new MulticastDnsDiscoveryClientSettings { ServiceName="Test", AllowedNetworkInterfaceNames = new List<string> { "A", "B" } } , ("Test", new List<string> { "B", "A" }, false), false, new MulticastDnsDiscoveryClientSettings { ServiceName = "Test", AllowedNetworkInterfaceNames = new List<string>{ "B", "A" } } });


                    return list;
                }
            }
        }
    }
}
