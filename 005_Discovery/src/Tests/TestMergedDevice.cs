/*
 * Exercises MergedDevice, which holds one Device record per discovery client and exposes
 * MostUpToDateDevice as a single device whose address table combines the addresses from all
 * clients. A theory seeds the constructor from a static data set and checks the merged result. Two
 * facts drive one object step by step through AddClientDeviceData and RemoveClientDeviceData and
 * assert the merged view after each call. Together the expectations fix the merge rule: addresses
 * from different clients are unioned, and when two clients report the same address the entry with
 * the later timestamp is kept. The discovery clients are MulticastDnsDiscoveryClient instances
 * built over MockMulticastServiceFactory, and each test disposes them once it is done.
 */
using Discovery.Interfaces;
using Discovery.MulticastDns;
using Discovery.MulticastDns.Internal;
using Discovery.Types;
using FrameworkExt;
using InternalTypes.Discovery;
using System;
using System.Collections.Generic;
using Xunit;

namespace Discovery.Tests
{
    
    /// <summary>
    /// Every expected value is a whole Device compared with Assert.Equal, so these tests depend on
    /// how Device defines equality over all its constructor values, including the address
    /// dictionary. A change to Device equality can make them pass or fail without any change to the
    /// merge logic.
    /// </summary>
    public class TestMergedDevice
    {
        /// <summary>
        /// Supplies rows for TestMostUpToDateDevice. Each object array must match that method's
        /// five parameters in order and type, or the row fails when xUnit binds it to the method.
        /// </summary>
        private static class TestMergedDeviceDataSet
        {
            /// <summary>
            /// The host name, uuid, type and friendly name are always "Test", Transmitter and
            /// "TEST-FRIENDLY-NAME", so across the rows only the address merge varies.
            /// </summary>
            public static IEnumerable<object[]> MostUpToDateDeviceTestDataSet
            {
                get
                {
                    return new List<object[]>(){
                        new object[] {
                            // param 1: host name.
                            "Test",
                            // param 2: uuid.
                            "Test",
                            // param 3: device type.
                            DeviceType.Transmitter,
                            // param 4: initial values
                            new Dictionary<IDeviceDiscoveryClient, Device>{
                            },
                            // expected output: expected output from MostUpToDateDevice
                            new Device("Test", new(), "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME")
                        },
                        new object[] {
                            // param 1: host name.
                            "Test",
                            // param 2: uuid.
                            "Test",
                            // param 3: device type.
                            DeviceType.Transmitter,
                            // param 4: initial values
                            new Dictionary<IDeviceDiscoveryClient, Device>{
                                {new MulticastDnsDiscoveryClient("TestClient",new MockMulticastServiceFactory(),new List<IDeviceDiscoveryClientSettings>{new MulticastDnsDiscoveryClientSettings()}),new Device("Test",new Dictionary<string, ValueTuple<bool, DateTimeOffset>>(){
                                    { "10.0.0.1",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-14 15:00")) }
                                },"Test", DeviceType.Transmitter,"TEST-FRIENDLY-NAME")}
                            },
                            new Device("Test", new Dictionary<string, ValueTuple<bool, DateTimeOffset>>{ { "10.0.0.1",new ValueTuple<bool,DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-14 15:00"))} },"Test",DeviceType.Transmitter,"TEST-FRIENDLY-NAME")
                        },
                        new object[] {
                            // param 1: host name.
                            "Test",
                            // param 2: uuid.
                            "Test",
                            // param 3: device type.
                            DeviceType.Transmitter,
                            // param 4: initial values
                            new Dictionary<IDeviceDiscoveryClient, Device>{
                                {new MulticastDnsDiscoveryClient("TestClient",new MockMulticastServiceFactory(),new List<IDeviceDiscoveryClientSettings>{new MulticastDnsDiscoveryClientSettings()}),new Device("Test",new Dictionary<string, ValueTuple<bool, DateTimeOffset>>(){
                                    { "10.0.0.1",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-14 15:00")) }
                                }, "Test", DeviceType.Transmitter,"TEST-FRIENDLY-NAME")},
                                {new MulticastDnsDiscoveryClient("TestClient",new MockMulticastServiceFactory(),new List<IDeviceDiscoveryClientSettings>{new MulticastDnsDiscoveryClientSettings()}),new Device("Test",new Dictionary<string, ValueTuple<bool, DateTimeOffset>>(){
                                    { "10.0.0.2",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-14 16:00")) }
                                },"Test", DeviceType.Transmitter,"TEST-FRIENDLY-NAME")},
                            },
                            new Device("Test", new Dictionary<string, ValueTuple<bool, DateTimeOffset>>{
                                { "10.0.0.1",new ValueTuple<bool,DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-14 15:00"))} ,
                                { "10.0.0.2",new ValueTuple<bool,DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-14 16:00"))} },"Test",DeviceType.Transmitter,"TEST-FRIENDLY-NAME")
                        },
                        new object[] {
                            // param 1: host name.
                            "Test",
                            // param 2: uuid.
                            "Test",
                            // param 3: device type.
                            DeviceType.Transmitter,
                            // param 4: initial values
                            new Dictionary<IDeviceDiscoveryClient, Device>{
                                {new MulticastDnsDiscoveryClient("TestClient",new MockMulticastServiceFactory(),new List<IDeviceDiscoveryClientSettings>{new MulticastDnsDiscoveryClientSettings()}),new Device("Test",new Dictionary<string, ValueTuple<bool, DateTimeOffset>>(){
                                    { "10.0.0.1",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-14 16:00")) },
                                    { "10.0.0.2",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-14 15:00")) }
                                },"Test", DeviceType.Transmitter,"TEST-FRIENDLY-NAME")},
                                {new MulticastDnsDiscoveryClient("TestClient",new MockMulticastServiceFactory(),new List<IDeviceDiscoveryClientSettings>{new MulticastDnsDiscoveryClientSettings()}),new Device("Test",new Dictionary<string, ValueTuple<bool, DateTimeOffset>>(){
                                    { "10.0.0.1",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-14 15:00")) },
                                    { "10.0.0.2",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-14 16:00")) }
                                },"Test", DeviceType.Transmitter,"TEST-FRIENDLY-NAME")},
                            },
                            new Device("Test",new Dictionary<string, ValueTuple<bool, DateTimeOffset>>{
                                { "10.0.0.1",new ValueTuple<bool,DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-14 16:00"))},
                                { "10.0.0.2",new ValueTuple<bool,DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-14 16:00"))}},"Test",DeviceType.Transmitter, "TEST-FRIENDLY-NAME")
                        },
                    };
                }
            }
        }

        /// <summary>
        /// Runs once per data set row. MemberType is needed because the data lives in the nested
        /// class, not on TestMergedDevice itself.
        /// </summary>
        [Theory]
        [MemberData(nameof(TestMergedDeviceDataSet.MostUpToDateDeviceTestDataSet), MemberType = typeof(TestMergedDeviceDataSet))]
        public void TestMostUpToDateDevice(string hostName, string uuid, DeviceType deviceType, Dictionary<IDeviceDiscoveryClient, Device> initialValues, Device? expectedOutput)
        {
            // Seeds the merged device straight from the row's client-to-device map, so the merged
            // view must already be computed without any AddClientDeviceData call.
            var unitUnderTest = new MergedDevice(hostName, uuid, deviceType, "TEST-FRIENDLY-NAME", initialValues);

            // For the empty-map row the expected value is a device with an empty address table,
            // not null.
            Assert.Equal(expectedOutput, unitUnderTest.MostUpToDateDevice);

            // Clients are disposed after the assertion through a ForEach extension, since the key
            // collection has no ForEach of its own. The pattern check below disposes only keys
            // that implement IDisposable, so the loop works for any client type in the map.
            initialValues.Keys.ForEach(i =>
            {
                if (i is IDisposable dispClient)
                    dispClient.Dispose();
            });
        }

        /// <summary>
        /// One merged device is carried through a sequence of updates from two clients. Each
        /// assertion depends on the state left by all the calls before it, so steps cannot be
        /// reordered or removed independently.
        /// </summary>
        [Fact]
        public void TestAddClientDeviceData()
        {
            // A null seed map is accepted and yields a device with no addresses.
            var unitUnderTest = new MergedDevice("Test", "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME", null);

            Assert.Equal(new Device("Test", new Dictionary<string, ValueTuple<bool, DateTimeOffset>>(), "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME"), unitUnderTest.MostUpToDateDevice);

            // The using declaration disposes client A at the end of the method, after every call
            // that uses it as a key.
            using var unitTestA = new MulticastDnsDiscoveryClient("TestClient", new MockMulticastServiceFactory(), new List<IDeviceDiscoveryClientSettings> { new MulticastDnsDiscoveryClientSettings() });

            // Add No Addresses to begin with.
            unitUnderTest.AddClientDeviceData(unitTestA, new Device("Test", new Dictionary<string, ValueTuple<bool, DateTimeOffset>>(), "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME"));

            // Reporting an empty address table for a client leaves the merged table empty, with no
            // placeholder entry.
            Assert.Equal(new Device("Test", new Dictionary<string, ValueTuple<bool, DateTimeOffset>>(), "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME"), unitUnderTest.MostUpToDateDevice);


            // Add first Address.
            unitUnderTest.AddClientDeviceData(unitTestA, new Device("Test", new Dictionary<string, ValueTuple<bool, DateTimeOffset>>()
            {
               { "IP1",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 10:00")) }
            }, "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME"));

            // A single address from one client passes through to the merged view unchanged.
            Assert.Equal(new Device("Test", new Dictionary<string, ValueTuple<bool, DateTimeOffset>>()
            {
               { "IP1",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 10:00")) }
            }, "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME"), unitUnderTest.MostUpToDateDevice);

            // Add first Address (UPDATED.)
            unitUnderTest.AddClientDeviceData(unitTestA, new Device("Test", new Dictionary<string, ValueTuple<bool, DateTimeOffset>>()
            {
               { "IP1",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) }
            }, "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME"));

            // A second report from the same client replaces its earlier entry: IP1 moves from
            // 10:00 to 11:00, and only one IP1 remains.
            Assert.Equal(new Device("Test", new Dictionary<string, ValueTuple<bool, DateTimeOffset>>()
            {
               { "IP1",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) }
            }, "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME"), unitUnderTest.MostUpToDateDevice);


            // Add second Address.
            unitUnderTest.AddClientDeviceData(unitTestA, new Device("Test", new Dictionary<string, ValueTuple<bool, DateTimeOffset>>()
            {
               { "IP1",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) },
               { "IP2",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) }
            }, "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME")) ;

            // IP2 now appears beside IP1 under the same client key.
            Assert.Equal(new Device("Test", new Dictionary<string, ValueTuple<bool, DateTimeOffset>>(){
               { "IP1",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) },
               { "IP2",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) }
            }, "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME"), unitUnderTest.MostUpToDateDevice);

            // Second Unit Test (New Client.)
            using var unitTestB = new MulticastDnsDiscoveryClient("TestClient", new MockMulticastServiceFactory(), new List<IDeviceDiscoveryClientSettings> { new MulticastDnsDiscoveryClientSettings() });

            // Client B is a separate key, so its IP3 is added alongside A's addresses instead of
            // replacing them.
            unitUnderTest.AddClientDeviceData(unitTestB, new Device("Test", new Dictionary<string, ValueTuple<bool, DateTimeOffset>>()
                {
                   { "IP3",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) }
                }, "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME"));

            // The merged view is a union across clients: IP1 and IP2 come from A, IP3 comes from
            // B, and all are stamped 11:00.
            Assert.Equal(new Device("Test", new Dictionary<string, ValueTuple<bool, DateTimeOffset>>()
                {
                    { "IP1",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) },
                    { "IP2",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) },
                    { "IP3",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) }
                }, "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME"), unitUnderTest.MostUpToDateDevice);

            // B now reports IP1 as false at 11:00, the same timestamp at which A holds IP1 as
            // true.
            unitUnderTest.AddClientDeviceData(unitTestB, new Device("Test", new Dictionary<string, ValueTuple<bool, DateTimeOffset>>()
                {
                    { "IP1",new ValueTuple<bool, DateTimeOffset>(false, DateTimeOffset.Parse("2023-09-15 11:00")) },
                    { "IP3",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) }
                }, "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME"));

            // With equal timestamps the expected IP1 is B's false entry, so a tie resolves here to
            // the value from client B, the one reported later. A change to tie handling in the
            // merge would break this assertion.
            Assert.Equal(new Device("Test", new Dictionary<string, ValueTuple<bool, DateTimeOffset>>()
                {
                    { "IP1",new ValueTuple<bool, DateTimeOffset>(false, DateTimeOffset.Parse("2023-09-15 11:00")) },
                    { "IP2",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) },
                    { "IP3",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) }
                }, "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME"), unitUnderTest.MostUpToDateDevice);

            // Client changes IP1 state to true, and timestamp.
            unitUnderTest.AddClientDeviceData(unitTestB, new Device("Test", new Dictionary<string, ValueTuple<bool, DateTimeOffset>>()
                {
                    { "IP1",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 12:00")) },
                    { "IP3",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) }
                }, "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME"));

            // B's IP1 at 12:00 is later than A's 11:00, so it wins and IP1 is true again. IP2 and
            // IP3 keep their earlier values.
            Assert.Equal(new Device("Test", new Dictionary<string, ValueTuple<bool, DateTimeOffset>>()
                {
                    { "IP1",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 12:00")) },
                    { "IP2",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) },
                    { "IP3",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) }
                }, "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME"), unitUnderTest.MostUpToDateDevice);
        }


        /// <summary>
        /// Checks that removing a client recomputes the merged view from the remaining clients,
        /// rather than keeping entries that came from the removed one.
        /// </summary>
        [Fact]
        public void TestRemoveClientDeviceData()
        {
            // Both clients are disposed by using at method end, after MergedDevice has finished
            // with them as keys.
            using var unitTestA = new MulticastDnsDiscoveryClient("TestClient", new MockMulticastServiceFactory(), new List<IDeviceDiscoveryClientSettings> { new MulticastDnsDiscoveryClientSettings() });
            using var unitTestB = new MulticastDnsDiscoveryClient("TestClient", new MockMulticastServiceFactory(), new List<IDeviceDiscoveryClientSettings> { new MulticastDnsDiscoveryClientSettings() });

            // Both clients report IP1, A at 11:00 and B at 12:00. A also reports IP2, and B also
            // reports IP3.
            var unitUnderTest = new MergedDevice("Test", "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME", new Dictionary<IDeviceDiscoveryClient, Device>(){
                {unitTestA,new Device("Test",
                        new Dictionary<string, ValueTuple<bool, DateTimeOffset>>(){
                        { "IP1",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) },
                        { "IP2",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) }
                        },
                    "Test",
                    DeviceType.Transmitter,
                    "TEST-FRIENDLY-NAME")},
                {unitTestB,new Device("Test",
                        new Dictionary<string, ValueTuple<bool, DateTimeOffset>>(){
                        { "IP1",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 12:00")) },
                        { "IP3",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) }
                        },
                    "Test",
                    DeviceType.Transmitter,
                    "TEST-FRIENDLY-NAME")},
            });

            // IP1 takes B's 12:00 entry because it is the later one. IP2 and IP3 each come from
            // the only client that reports them.
            Assert.Equal(new Device("Test", new Dictionary<string, ValueTuple<bool, DateTimeOffset>>(){
                { "IP1",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 12:00")) },
                { "IP2",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) },
                { "IP3",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) }
            }, "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME"), unitUnderTest.MostUpToDateDevice);

            // remove the second client.
            unitUnderTest.RemoveClientDeviceData(unitTestB);

            // After B is removed, IP1 falls back to A's 11:00 entry and IP3 disappears, so the
            // merge does not keep B's newer IP1.
            Assert.Equal(new Device("Test", new Dictionary<string, ValueTuple<bool, DateTimeOffset>>(){
                { "IP1",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) },
                { "IP2",new ValueTuple<bool, DateTimeOffset>(true, DateTimeOffset.Parse("2023-09-15 11:00")) },
            }, "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME"), unitUnderTest.MostUpToDateDevice);

            // remove the other/first client.
            unitUnderTest.RemoveClientDeviceData(unitTestA);

            // With no clients left, the merged device has an empty address table, the same state a
            // null seed produces.
            Assert.Equal(new Device("Test", new Dictionary<string, ValueTuple<bool, DateTimeOffset>>(), "Test", DeviceType.Transmitter, "TEST-FRIENDLY-NAME"), unitUnderTest.MostUpToDateDevice);
        }
    }
}
