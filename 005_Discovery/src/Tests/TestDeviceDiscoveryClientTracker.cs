/*
 * Checks the device discovery tracker from two sides: the merged device list it returns, and the
 * device-update events it raises. Both theories read the same four cases from the nested data set.
 * Each case pairs the expected merged devices with a list of named clients and the devices each
 * client should report. Each named client is a multicast DNS discovery client built over its own
 * mock multicast service, and devices are fed in by having that service send answers. In the first
 * theory the tracker is built with the clients and then queried. In the second it starts empty,
 * gets an event handler, and then has the clients added one by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Discovery.Interfaces;
using Discovery.MulticastDns;
using Discovery.MulticastDns.Internal;
using Discovery.Types;
using InternalTypes.Discovery;
using Xunit;

namespace Discovery.Tests
{
    // Tests for DeviceDiscoveryClientTracker class functionality.
    public class TestDeviceDiscoveryClientTracker
    {
        /// <summary>
        /// Feeds both theories through MemberData, so any case added here runs against both the
        /// GetDevices check and the event check.
        /// </summary>
        private static class TestDeviceDiscoveryClientTrackerDataSet
        {
            // Getting the data set with parameters for the test method:
            // 1st parameter: a list with the expected devices returned by the GetDevices method.
            // 2nd parameter: a paired collection with client name and a list of devices returned by GetDevices method of this client,
            public static IEnumerable<object[]> TestDeviceUpdatedEventDataSet
            {
                // Builds a new list and new Device objects on every read, so the two theories
                // never share instances.
                get
                {
                    // Prepare a data set - common for all tests in this class
                    var dataSet = new List<object[]>();

                    // No devices available from clients
                    dataSet.Add(new object[]
                    {
                        new List<Device>(),
                        new List<(string, List<Device>)>() { }
                    });

                    // 1 device available from 1 active client: 1 device available via GetDevices
                    dataSet.Add(new object[]
                    {
                        new List<Device>()
                        {
                            // The expected device matches the single one ClientA sends field for
                            // field, so this case checks that one report passes through unchanged.
                            new Device(
                                "Test1.mockservice.local",
                                new Dictionary<string, (bool, DateTimeOffset)>
                                {
                                    { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-18 10:00")) },
                                },
                                "TEST1",
                                DeviceType.Receiver,
                                "TEST-FRIENDLY-NAME"
                            )
                        },
                        new List<(string, List<Device>)>()
                        {
                            ( "ClientA", new List<Device>()
                                {
                                    new Device(
                                        "Test1.mockservice.local",
                                        new Dictionary<string, (bool, DateTimeOffset)>
                                        {
                                            { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-18 10:00")) },
                                        },
                                        "TEST1",
                                        DeviceType.Receiver,
                                        "TEST-FRIENDLY-NAME"
                                    )
                                }
                            )
                        }
                    });

                    // 2 devices available from 3 active clients: 2 devices available via GetDevices
                    dataSet.Add(new object[]
                    {
                        new List<Device>()
                        {
                            // The expected Test1 entry holds both addresses, one reported by
                            // ClientA and one by ClientB, so this case checks that reports of the
                            // same hostname from different clients are merged into one device.
                            // Test2 comes from ClientC alone and stays separate.
                            new Device(
                                "Test1.mockservice.local",
                                new Dictionary<string, (bool, DateTimeOffset)>
                                {
                                    { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-18 10:00")) },
                                    { "10.0.0.3", (true, DateTimeOffset.Parse("2023-09-18 10:00")) }
                                },
                                "TEST1",
                                DeviceType.Receiver,
                                "TEST-FRIENDLY-NAME"
                            ),
                            new Device(
                                "Test2.mockservice.local",
                                new Dictionary<string, (bool, DateTimeOffset)>
                                {
                                    { "10.0.0.2", (true, DateTimeOffset.Parse("2023-09-18 11:00")) }
                                },
                                "TEST2",
                                DeviceType.Receiver,
                                "TEST-FRIENDLY-NAME"
                            )
                        },
                        new List<(string, List<Device>)>()
                        {
                            ( "ClientA", new List<Device>()
                                {
                                    new Device(
                                        "Test1.mockservice.local",
                                        new Dictionary<string, (bool, DateTimeOffset)>
                                        {
                                            { "10.0.0.3", (true, DateTimeOffset.Parse("2023-09-18 10:00")) }
                                        },
                                        "TEST1",
                                        DeviceType.Receiver,
                                        "TEST-FRIENDLY-NAME"
                                    )
                                }
                            ),
                            ( "ClientB", new List<Device>()
                                {
                                    new Device(
                                        "Test1.mockservice.local",
                                        new Dictionary<string, (bool, DateTimeOffset)>
                                        {
                                            { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-18 10:00")) },
                                        },
                                        "TEST1",
                                        DeviceType.Receiver,
                                        "TEST-FRIENDLY-NAME"
                                    )
                                }
                            ),
                            ( "ClientC", new List<Device>()
                                {
                                    new Device(
                                        "Test2.mockservice.local",
                                        new Dictionary<string, (bool, DateTimeOffset)>
                                        {
                                            { "10.0.0.2", (true, DateTimeOffset.Parse("2023-09-18 11:00")) }
                                        },
                                        "TEST2",
                                        DeviceType.Receiver,
                                        "TEST-FRIENDLY-NAME"
                                    )
                                }
                            )
                        }

                    });

                    // 1 device available from 3 active clients: 1 device available via GetDevices
                    dataSet.Add(new object[]
                    {
                        new List<Device>()
                        {
                            // Three clients report the same hostname and address with timestamps
                            // at 8:00, 9:00 and 10:00. Only the 10:00 entry is expected. That
                            // entry is both the latest and the last one sent, since ClientC is fed
                            // last.
                            new Device(
                                "Test1.mockservice.local",
                                new Dictionary<string, (bool, DateTimeOffset)>
                                {
                                    { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-18 10:00")) },
                                },
                                "TEST1",
                                DeviceType.Receiver,
                                "TEST-FRIENDLY-NAME"
                            )
                        },
                        new List<(string, List<Device>)>()
                        {
                            ( "ClientA", new List<Device>()
                                {
                                    new Device(
                                        "Test1.mockservice.local",
                                        new Dictionary<string, (bool, DateTimeOffset)>
                                        {
                                            { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-18 8:00")) },
                                        },
                                        "TEST1",
                                        DeviceType.Receiver,
                                        "TEST-FRIENDLY-NAME"
                                    )
                                }
                            ),
                            ( "ClientB", new List<Device>()
                                {
                                    new Device(
                                        "Test1.mockservice.local",
                                        new Dictionary<string, (bool, DateTimeOffset)>
                                        {
                                            { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-18 9:00")) },
                                        },
                                        "TEST1",
                                        DeviceType.Receiver,
                                        "TEST-FRIENDLY-NAME"
                                    )
                                }
                            ),
                            ( "ClientC", new List<Device>()
                                {
                                    new Device(
                                        "Test1.mockservice.local",
                                        new Dictionary<string, (bool, DateTimeOffset)>
                                        {
                                            { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-18 10:00")) },
                                        },
                                        "TEST1",
                                        DeviceType.Receiver,
                                        "TEST-FRIENDLY-NAME"
                                    )
                                }
                            )
                        }
                    });

                    // Four cases in total: no clients, one client with one device, hostnames
                    // merged across clients, and one address reported with different timestamps.
                    return dataSet;
                }
            }
        }

        // Check that the GetDevices method returns the expected set of devices.
        // Parameters:
        // expectedResult - a list with the expected devices returned by the GetDevices method.
        // clientsInfo - a paired collection with client name and a list of devices returned by GetDevices method of this client.
        [Theory]
        [MemberData(nameof(TestDeviceDiscoveryClientTrackerDataSet.TestDeviceUpdatedEventDataSet),
                    MemberType = typeof(TestDeviceDiscoveryClientTrackerDataSet))]
        public void TestGetDevices(List<Device> expectedResult, List<(string Name, List<Device> Devices)> clientsInfo)
        {
            // Keeps three things per client: the service, so the test can push answers through it;
            // the devices to push; and the client, which is handed to the tracker.
            var clients = new List<(MockMulticastService Service, List<Device> Devices, IDeviceDiscoveryClient Client)>();
            foreach (var clientInfo in clientsInfo)
            {
                var name = clientInfo.Name;
                var devices = clientInfo.Devices;

                // A separate service per client means each client only sees the answers sent
                // through its own service.
                var service = new MockMulticastService();
                // The factory wraps the service just created, so the client's answers come from
                // the test and not from the network.
                var client = new MulticastDnsDiscoveryClient(
                        name,
                        new MockMulticastServiceFactory(service),  // Factory which returns mocked multicast service
                        new List<IDeviceDiscoveryClientSettings>
                        {
                            new MulticastDnsDiscoveryClientSettings
                            {
                                // Every hostname in the data set ends with this suffix, so the
                                // settings cover all the test devices.
                                ServiceName = ".mockservice.local",
                                Active = true
                            }
                        });
                clients.Add((service, devices, client));
            }

            // Select is lazy, but the list is complete by this point, so the projection yields
            // every client built above.
            var testClient = new DeviceDiscoveryClientTracker(clients.Select(i => i.Client));

            try
            {
                // Feeds clients in list order, ClientA first, and each client's devices in order,
                // all as AddedOrUpdated. GetDevices is read straight afterwards, with no wait in
                // between.
                clients.ForEach(clientData => clientData.Devices.ForEach(device =>
                    clientData.Service.SendDeviceAnswer(device, DeviceUpdateType.AddedOrUpdated)));

                // Check the devices returned by this GetDevices method
                var actualResult = testClient.GetDevices();
                // Assert.Equal compares the two lists by count and then element by element in
                // order, using Device equality. In the empty case no clients exist, so an empty
                // result is expected.
                Assert.Equal(expectedResult, actualResult);

                // The cast with ?. skips any client that does not implement IDisposable.
                clients.ForEach(i => (i.Client as IDisposable)?.Dispose());
            }
            finally
            {
                // Runs in finally, so the tracker is disposed even when the assertion above
                // throws.
                testClient?.Dispose();
            }
        }

        // Check DeviceUpdated event.
        // Parameters:
        // expectedResult - a list with the expected devices returned by the GetDevices method.
        // clientsInfo - a paired collection with client name and a list of devices returned by GetDevices method of this client.
        [Theory]
        [MemberData(nameof(TestDeviceDiscoveryClientTrackerDataSet.TestDeviceUpdatedEventDataSet),
                    MemberType = typeof(TestDeviceDiscoveryClientTrackerDataSet))]
        public void TestDeviceUpdatedEvent(List<Device> expectedResult, List<(string Name, List<Device> Devices)> clientsInfo)
        {
            // Built the same way as in TestGetDevices, so both theories drive identical clients
            // from the same data.
            var clients = new List<(MockMulticastService Service, List<Device> Devices, IDeviceDiscoveryClient Client)>();
            foreach (var clientInfo in clientsInfo)
            {
                var name = clientInfo.Name;
                var devices = clientInfo.Devices;

                var service = new MockMulticastService();
                var client = new MulticastDnsDiscoveryClient(
                        name,
                        new MockMulticastServiceFactory(service),  // Factory which returns mocked multicast service
                        new List<IDeviceDiscoveryClientSettings>
                        {
                            new MulticastDnsDiscoveryClientSettings
                            {
                                ServiceName = ".mockservice.local",
                                Active = true
                            }
                        });
                clients.Add((service, devices, client));
            }

            // Starts with no clients so that the clients enter through AddClient, which is the
            // path this theory exercises.
            var testClient = new DeviceDiscoveryClientTracker(Enumerable.Empty<IDeviceDiscoveryClient>());

            try
            {
                var devicesDict = new Dictionary<string, Device>();
                // The handler is attached before any client is added or any answer sent, so no
                // early event is missed. Writing through the indexer overwrites repeated updates
                // for the same hostname without throwing. In the timestamp case, for example, only
                // the last event for Test1 is kept.
                testClient.DeviceUpdated += (object? sender, DeviceUpdatedEventArgs args) =>
                {
                    // Collect actual result
                    devicesDict[args.UpdatedDevice.Hostname] = args.UpdatedDevice;
                };

                // Each client is added under its own Name property.
                foreach (var client in clients.Select(i => i.Client))
                {
                    testClient.AddClient(client.Name, client);
                }

                // Answers go out only after every client has been added, in client order and then
                // device order.
                clients.ForEach(clientData => clientData.Devices.ForEach(device =>
                    clientData.Service.SendDeviceAnswer(device, DeviceUpdateType.AddedOrUpdated)));
                
                // The dictionary holds the last update seen per hostname, and its values are
                // compared in order with the expected list. In the no-clients case no event fires,
                // so the list is empty and matches the empty expectation.
                Assert.Equal(expectedResult, devicesDict.Values.ToList());

                // Disposes the discovery clients in the same way as TestGetDevices.
                clients.ForEach(i => (i.Client as IDisposable)?.Dispose());
            }
            finally
            {
                // Disposes the tracker even when the assertion fails.
                testClient?.Dispose();
            }
        }
    }
}
