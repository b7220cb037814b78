/*
 * Exercises MulticastDnsDiscoveryClient against a mocked multicast service. Each test builds a
 * client from a station name, a MockMulticastServiceFactory and one
 * MulticastDnsDiscoveryClientSettings with Active set, then calls Start. The device and event
 * tests then push device announcements through the mock service's SendDeviceAnswer and check
 * either the client's Devices list or its DeviceUpdated events. The nested data set class supplies
 * theory rows as object arrays, and the element order in each row must match the test method's
 * parameters. A using declaration disposes each client at the end of its test, so every assertion
 * runs before disposal.
 */
using Discovery.MulticastDns;
using Discovery.MulticastDns.Internal;

using Discovery.Types;

using InternalTypes.Discovery;

using Xunit;

namespace Discovery.Tests.MulticastDns;
/// <summary>
/// Groups lifecycle, device list, clean-up and event tests. The tests share no fields, so each one
/// builds its own mock service and client.
/// </summary>
public class TestMulticastDnsClient
{
	#region TestData

	/// <summary>
	/// Supplies the MemberData rows. Each property builds new lists and Device objects on every
	/// get, so rows never share instances with one another.
	/// </summary>
	public static class TestMulticastDnsClientDataSet
	{
		public static IEnumerable<object[]> TestGetSetClientSettingsData
		{
			get
			{
				// Each row pairs two separately built settings objects holding the same values.
				// new object[2] gives a row of two nulls, and the later rows add ServiceName and
				// then a two-name interface list.
				List<object[]> retList = new()
				{
					new object[2],
					new object[] { new MulticastDnsDiscoveryClientSettings(), new MulticastDnsDiscoveryClientSettings() },
					new object[] { new MulticastDnsDiscoveryClientSettings { ServiceName = "TestData" }, new MulticastDnsDiscoveryClientSettings { ServiceName = "TestData" } },
					new object[] { new MulticastDnsDiscoveryClientSettings { ServiceName = "TestData", AllowedNetworkInterfaceNames = new List<string> { "enp2s0", "enp3s0" } }, new MulticastDnsDiscoveryClientSettings { ServiceName = "TestData", AllowedNetworkInterfaceNames = new List<string> { "enp2s0", "enp3s0" } } }
				};

				return retList;
			}
		}

		// serviceName, passedValues, expectedValues
		public static IEnumerable<object[]> TestGetDevicesData
		{
			get
			{
				// Rows cover no answers, one AddedOrUpdated, one Removed, two matching devices,
				// and a device whose hostname ends in .othermockservice.local. That last device is
				// left out of the expected list, so only hostnames ending in the configured
				// service name are expected to be kept.
				List<object[]> retList = new()
				{
					new object[] { ".mockservice.local", new List<(Device Device, DeviceUpdateType UpdateType)>(), new List<Device>() },
					new object[] { ".mockservice.local", new List<(Device device, DeviceUpdateType updateType)>() {(new()
						{
							Hostname = "Test1.mockservice.local",
							DeviceType = DeviceType.Transmitter,
							Uuid = "TEST1",
							DeviceLabel = "TEST-FRIENDLY-NAME",
							IPAddressesAndLastPresenceStatus = new()
							{
								{ "10.0.0.1", (true, DateTimeOffset.Parse("2023-10-04 10:00")) },
								{ "::100", (true, DateTimeOffset.Parse("2023-10-04 10:00")) }
							}
						},
						DeviceUpdateType.AddedOrUpdated)
					}, new List<Device>()
						{
							new()
							{
								// The announced device carries an IPv4 and an IPv6 entry, but the
								// expected device holds only the IPv4 entry. The ::100 address is
								// therefore expected not to appear in Devices.
								Hostname = "Test1.mockservice.local",
								DeviceType = DeviceType.Transmitter,
								Uuid = "TEST1",
								DeviceLabel = "TEST-FRIENDLY-NAME",
								IPAddressesAndLastPresenceStatus = new()
								{
									{ "10.0.0.1", (true, DateTimeOffset.Parse("2023-10-04 10:00")) }
								}
							}
						}
					},
					new object[] { ".mockservice.local", new List<(Device device, DeviceUpdateType updateType)>() {(new()
						{
							Hostname = "Test1.mockservice.local",
							DeviceType = DeviceType.Transmitter,
							Uuid = "TEST1",
							DeviceLabel = "TEST-FRIENDLY-NAME",
							IPAddressesAndLastPresenceStatus = new()
							{
								{ "10.0.0.1", (true, DateTimeOffset.Parse("2023-10-04 10:00")) },
								{ "::100", (true, DateTimeOffset.Parse("2023-10-04 10:00")) }
							}
						},
						DeviceUpdateType.Removed)
					}, new List<Device>() },
					new object[] { ".mockservice.local", new List<(Device device, DeviceUpdateType updateType)>()
						{
							(new()
							{
								Hostname = "Test1.mockservice.local",
								DeviceType = DeviceType.Transmitter,
								Uuid = "TEST1",
								DeviceLabel = "TEST-FRIENDLY-NAME",
								IPAddressesAndLastPresenceStatus = new()
								{
									{ "10.0.0.1", (true, DateTimeOffset.Parse("2023-10-04 10:00")) },
									{ "::100", (true, DateTimeOffset.Parse("2023-10-04 10:00")) }
								}
							},
							DeviceUpdateType.AddedOrUpdated),
							(new()
							{
								Hostname = "Test2.mockservice.local",
								DeviceType = DeviceType.Receiver,
								Uuid = "TEST2",
								DeviceLabel = "TEST-FRIENDLY-NAME",
								IPAddressesAndLastPresenceStatus = new()
								{
									{ "10.0.0.2", (true, DateTimeOffset.Parse("2023-10-04 10:00")) },
									{ "::101", (true, DateTimeOffset.Parse("2023-10-04 10:00")) }
								}
							},
							DeviceUpdateType.AddedOrUpdated)
						}, new List<Device>()
						{
							new()
							{
								// Expected devices are listed in the order they were announced,
								// because Assert.Equal compares the two sequences element by
								// element.
								Hostname = "Test1.mockservice.local",
								DeviceType = DeviceType.Transmitter,
								Uuid = "TEST1",
								DeviceLabel = "TEST-FRIENDLY-NAME",
								IPAddressesAndLastPresenceStatus = new()
								{
									{ "10.0.0.1", (true, DateTimeOffset.Parse("2023-10-04 10:00")) }
								}
							},
							new()
							{
								Hostname = "Test2.mockservice.local",
								DeviceType = DeviceType.Receiver,
								Uuid = "TEST2",
								DeviceLabel = "TEST-FRIENDLY-NAME",
								IPAddressesAndLastPresenceStatus = new()
								{
									{ "10.0.0.2", (true, DateTimeOffset.Parse("2023-10-04 10:00")) }
								}
							}
						}
					},
					new object[] { ".mockservice.local", new List<(Device device, DeviceUpdateType updateType)>()
						{
							(new()
							{
								Hostname = "Test1.mockservice.local",
								DeviceType = DeviceType.Transmitter,
								Uuid = "TEST1",
								DeviceLabel = "TEST-FRIENDLY-NAME",
								IPAddressesAndLastPresenceStatus = new()
								{
									{ "10.0.0.1", (true, DateTimeOffset.Parse("2023-10-04 10:00")) },
									{ "::100", (true, DateTimeOffset.Parse("2023-10-04 10:00")) }
								}
							},
							DeviceUpdateType.AddedOrUpdated),
							(new()
							{
								Hostname = "Test2.othermockservice.local",
								DeviceType = DeviceType.Transmitter,
								Uuid = "TEST2",
								DeviceLabel = "TEST-FRIENDLY-NAME",
								IPAddressesAndLastPresenceStatus = new()
								{
									{ "10.0.0.2", (true, DateTimeOffset.Parse("2023-10-04 10:00")) },
									{ "::101", (true, DateTimeOffset.Parse("2023-10-04 10:00")) }
								}
							},
							DeviceUpdateType.AddedOrUpdated)
						}, new List<Device>()
						{
							new()
							{
								// Test2 ends in .local but not in .mockservice.local, so only
								// Test1 is expected here.
								Hostname = "Test1.mockservice.local",
								DeviceType = DeviceType.Transmitter,
								Uuid = "TEST1",
								DeviceLabel = "TEST-FRIENDLY-NAME",
								IPAddressesAndLastPresenceStatus = new()
								{
									{ "10.0.0.1", (true, DateTimeOffset.Parse("2023-10-04 10:00")) }
								}
							}
						}
					}
				};

				return retList;
			}
		}

		// passedValues, cutoffDate, expectedValue
		public static IEnumerable<object[]> TestCleanUpDetectedDevicesData
		{
			get
			{
				// These rows show the clean-up rule. An address whose last-presence time is
				// earlier than the cutoff is erased, and a device left with no addresses is erased
				// with it.
				List<object[]> retList = new()
				{
					// No devices to search through
					new object[] { new List<Device>(), DateTimeOffset.MinValue, new List<Device>() },
					// Device without ip-addresses erased after clean up
					new object[]
					{
						new List<Device>
						{
							// The empty address dictionary leaves nothing to keep. So even the
							// MinValue cutoff, which no timestamp can precede, is expected to
							// remove the device.
							new("Test1.mockservice.local", new(), "TEST1", DeviceType.Receiver, "TEST-FRIENDLY-NAME")
						}, DateTimeOffset.MinValue, new List<Device>()
					},
					// No changes needed
					new object[]
					{
						new List<Device>
						{
							// The timestamp one day after MinValue is later than the MinValue
							// cutoff, so the device comes back unchanged.
							new("Test1.mockservice.local", new() { {"10.0.0.1", (true, DateTimeOffset.MinValue.AddDays(1))} }, "TEST1", DeviceType.Receiver, "TEST-FRIENDLY-NAME")
						}, DateTimeOffset.MinValue, new List<Device>()
						{
							new("Test1.mockservice.local", new() { {"10.0.0.1", (true, DateTimeOffset.MinValue.AddDays(1))} }, "TEST1", DeviceType.Receiver, "TEST-FRIENDLY-NAME")
						}
					},
					// One device to erase after clean up
					new object[]
					{
						new List<Device>
						{
							new("Test1.mockservice.local", new() { {"10.0.0.1", (true, DateTimeOffset.MinValue)} }, "TEST1", DeviceType.Receiver, "TEST-FRIENDLY-NAME")
						}, DateTimeOffset.MinValue.AddDays(1), new List<Device>
						{
						}
					},
					// Multiple devices erased, multiple ip-addresses erased at the same time
					new object[]
					{
						new List<Device>
						{
							// Traced against a cutoff of MinValue plus one day: Test1 has no
							// addresses, both of Test2's entries sit at MinValue, and Test3's IPv4
							// entry sits at MinValue, so all three go. Test4 keeps its IPv4 entry.
							// Its recent ::104 entry is absent from the expected device, like the
							// ::103 entry that would otherwise have kept Test3 alive.
							new("Test1.mockservice.local", new() { }, "TEST1", DeviceType.Receiver, "TEST-FRIENDLY-NAME"),
							new("Test2.mockservice.local", new() { { "10.0.0.2", (true, DateTimeOffset.MinValue) }, { "::102", (true, DateTimeOffset.MinValue) } }, "TEST2", DeviceType.Receiver, "TEST-FRIENDLY-NAME"),
							new("Test3.mockservice.local", new() { { "10.0.0.3", (true, DateTimeOffset.MinValue) }, { "::103", (true, DateTimeOffset.Parse("2023-08-25 00:00")) } }, "TEST3", DeviceType.Receiver, "TEST-FRIENDLY-NAME"),
							new("Test4.mockservice.local", new() { { "10.0.0.4", (true, DateTimeOffset.Parse("2023-08-25 00:00")) }, { "::104", (true, DateTimeOffset.Parse("2023-08-25 00:00")) } }, "TEST4", DeviceType.Receiver, "TEST-FRIENDLY-NAME")
						}, DateTimeOffset.MinValue.AddDays(1), new List<Device>()
						{
							new("Test4.mockservice.local", new() { { "10.0.0.4", (true, DateTimeOffset.Parse("2023-08-25 00:00")) } }, "TEST4", DeviceType.Receiver, "TEST-FRIENDLY-NAME")
						}
					}
				};

				return retList;
			}
		}
	}
	#endregion

	/// <summary>
	/// Start is expected to make IsActive true when the settings list holds an active entry.
	/// </summary>
	[Fact]
	public void TestIsActiveAfterStart()
	{
		string stationName = "Test";
		MockMulticastServiceFactory mockedMulticastServiceFactory = new();
		List<IDeviceDiscoveryClientSettings> clientSettings = new()
		{
			new MulticastDnsDiscoveryClientSettings { Active = true }
		};

		using MulticastDnsDiscoveryClient testClient = new(stationName, mockedMulticastServiceFactory, clientSettings);
		testClient.Start();
		Assert.True(testClient.IsActive);
	}

	/// <summary>
	/// A freshly built client is expected to report inactive until Start is called, even though
	/// Active is set in its settings.
	/// </summary>
	[Fact]
	public void TestIsNotActiveBeforeStart()
	{
		string stationName = "Test";
		MockMulticastServiceFactory mockedMulticastServiceFactory = new();
		List<IDeviceDiscoveryClientSettings> clientSettings = new()
		{
			new MulticastDnsDiscoveryClientSettings { Active = true }
		};

		using MulticastDnsDiscoveryClient testClient = new(stationName, mockedMulticastServiceFactory, clientSettings);
		Assert.False(testClient.IsActive);
	}

	/// <summary>
	/// Calling Stop after Start is expected to return IsActive to false.
	/// </summary>
	[Fact]
	public void TestIsNotActiveAfterStop()
	{
		string stationName = "Test";
		MockMulticastServiceFactory mockedMulticastServiceFactory = new();
		List<IDeviceDiscoveryClientSettings> clientSettings = new()
		{
			new MulticastDnsDiscoveryClientSettings { Active = true }
		};

		using MulticastDnsDiscoveryClient testClient = new(stationName, mockedMulticastServiceFactory, clientSettings);
		testClient.Start();
		testClient.Stop();
		Assert.False(testClient.IsActive);
	}

	[Theory]
	[MemberData(nameof(TestMulticastDnsClientDataSet.TestGetDevicesData), MemberType = typeof(TestMulticastDnsClientDataSet))]
	public void TestGetDevices(string serviceName, List<(Device Device, DeviceUpdateType UpdateType)> passedValues, List<Device> expectedValues)
	{
		// The mock service is built first and handed to the factory. This lets the test keep a
		// handle to it and push answers into the client; the parameterless factory in the
		// lifecycle tests gives no such handle.
		MockMulticastService mockedMulticastService = new();
		string stationName = "Test";
		MockMulticastServiceFactory mockedMulticastServiceFactory = new(mockedMulticastService);
		List<IDeviceDiscoveryClientSettings> clientSettings = new()
		{
			new MulticastDnsDiscoveryClientSettings { ServiceName = serviceName, Active = true }
		};

		using MulticastDnsDiscoveryClient testClient = new(stationName, mockedMulticastServiceFactory, clientSettings);

		testClient.Start();

		foreach ((Device Device, DeviceUpdateType UpdateType) details in passedValues)
		{
			Device device = details.Device;
			DeviceUpdateType updateType = details.UpdateType;

			// Answers are sent in row order. In the third row, a Removed answer for a device never
			// added is expected to leave Devices empty.
			mockedMulticastService.SendDeviceAnswer(device, updateType);
		}

		// Assert.Equal compares expected and actual devices pairwise in order, so both the count
		// and the sequence must match.
		Assert.Equal(expectedValues, testClient.Devices);
	}


	[Theory]
	[MemberData(nameof(TestMulticastDnsClientDataSet.TestCleanUpDetectedDevicesData), MemberType = typeof(TestMulticastDnsClientDataSet))]
	public void TestCleanUpDetectedDevices(List<Device> passedValues, DateTimeOffset cutoffDate, List<Device> expectedValue)
	{
		MockMulticastService mockedMulticastService = new();
		string stationName = "Test";
		MockMulticastServiceFactory mockedMulticastServiceFactory = new(mockedMulticastService);
		List<IDeviceDiscoveryClientSettings> clientSettings = new()
		{
			new MulticastDnsDiscoveryClientSettings { ServiceName = ".mockservice.local", Active = true }
		};

		using MulticastDnsDiscoveryClient testClient = new(stationName, mockedMulticastServiceFactory, clientSettings);

		testClient.Start();

		foreach (Device device in passedValues)
		{
			// Every device is sent as AddedOrUpdated, so clean-up works on whatever addresses the
			// client kept on receipt.
			mockedMulticastService.SendDeviceAnswer(device, DeviceUpdateType.AddedOrUpdated);
		}

		// CleanUpDetectedDevices is called directly with the row's cutoff, so the outcome depends
		// only on the sent timestamps and that cutoff.
		testClient.CleanUpDetectedDevices(cutoffDate);

		Assert.Equal(expectedValue, testClient.Devices);
	}

	[Fact]
	public void TestDeviceUpdatedEvent_DeviceAdded()
	{
		MockMulticastService mockedMulticastService = new();
		string stationName = "Test";
		MockMulticastServiceFactory mockedMulticastServiceFactory = new(mockedMulticastService);
		List<IDeviceDiscoveryClientSettings> clientSettings = new()
		{
			new MulticastDnsDiscoveryClientSettings { ServiceName = ".mockservice.local", Active = true }
		};

		using MulticastDnsDiscoveryClient testClient = new(stationName, mockedMulticastServiceFactory, clientSettings);
		testClient.Start();

		#region Test for added devices
		// The hostname carries the configured service suffix, so the event is expected with
		// this exact device.
		Device expectedDevice = new(
				"Test1.mockservice.local",
				new() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-08-31 10:00")) } },
				"Test1",
				DeviceType.Receiver,
				"TEST-FRIENDLY-NAME"
				);
		// The handler is attached before the announcement so that this one AddedOrUpdated event
		// reaches it; the events are checked before Dispose reports the device as removed.
		List<DeviceUpdatedEventArgs> raisedEvents = new();
		testClient.DeviceUpdated += (object? sender, DeviceUpdatedEventArgs args) => raisedEvents.Add(args);

		mockedMulticastService.SendDeviceAnswer(expectedDevice, DeviceUpdateType.AddedOrUpdated);

		// Assert.Single fails when zero events or more than one event arrived, so it checks that
		// one answer raises exactly one event.
		DeviceUpdatedEventArgs raisedEvent = Assert.Single(raisedEvents);
		Assert.Equal(expectedDevice, raisedEvent.UpdatedDevice);
		Assert.Equal(DeviceUpdateType.AddedOrUpdated, raisedEvent.UpdateType);
		#endregion
	}

	[Fact]
	public void TestDeviceUpdatedEvent_DeviceUpdated()
	{
		MockMulticastService mockedMulticastService = new();
		string stationName = "Test";
		MockMulticastServiceFactory mockedMulticastServiceFactory = new(mockedMulticastService);
		List<IDeviceDiscoveryClientSettings> clientSettings = new()
		{
			new MulticastDnsDiscoveryClientSettings { ServiceName = ".mockservice.local", Active = true }
		};

		using MulticastDnsDiscoveryClient testClient = new(stationName, mockedMulticastServiceFactory, clientSettings);
		testClient.Start();

		#region Test for updated devices
		Device initialDevice = new(
				"Test1.mockservice.local",
				new() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-08-31 09:00")) } },
				"Test1",
				DeviceType.Receiver,
				"TEST-FRIENDLY-NAME"
				);
		Device expectedDevice = new(
				"Test1.mockservice.local",
				new() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-08-31 10:00")) } },
				"Test1",
				DeviceType.Receiver,
				"TEST-FRIENDLY-NAME"
				);

		mockedMulticastService.SendDeviceAnswer(initialDevice, DeviceUpdateType.AddedOrUpdated);

		List<DeviceUpdatedEventArgs> raisedEvents = new();
		// The handler is attached after the initial announcement, so only the event from the
		// second answer is collected.
		testClient.DeviceUpdated += (object? sender, DeviceUpdatedEventArgs args) => raisedEvents.Add(args);

		mockedMulticastService.SendDeviceAnswer(expectedDevice, DeviceUpdateType.AddedOrUpdated);

		DeviceUpdatedEventArgs raisedEvent = Assert.Single(raisedEvents);
		// The event is expected to carry the newer device rather than the stored initial one.
		Assert.Equal(expectedDevice, raisedEvent.UpdatedDevice);
		Assert.Equal(DeviceUpdateType.AddedOrUpdated, raisedEvent.UpdateType);
		#endregion
	}

	[Fact]
	public void TestDeviceUpdatedEvent_DeviceRemoved()
	{
		MockMulticastService mockedMulticastService = new();
		string stationName = "Test";
		MockMulticastServiceFactory mockedMulticastServiceFactory = new(mockedMulticastService);
		List<IDeviceDiscoveryClientSettings> clientSettings = new()
		{
			new MulticastDnsDiscoveryClientSettings { ServiceName = ".mockservice.local", Active = true }
		};

		using MulticastDnsDiscoveryClient testClient = new(stationName, mockedMulticastServiceFactory, clientSettings);
		testClient.Start();
		Device device = new(
				"Test1.mockservice.local",
				new() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-08-31 10:00")) } },
				"Test1",
				DeviceType.Receiver,
				"TEST-FRIENDLY-NAME"
				);
		// The add is sent after Start and before the handler is attached, so only the later
		// removal is asserted.
		mockedMulticastService.SendDeviceAnswer(device, DeviceUpdateType.AddedOrUpdated);

		#region Test for removed devices
		List<DeviceUpdatedEventArgs> raisedEvents = new();
		testClient.DeviceUpdated += (object? sender, DeviceUpdatedEventArgs args) => raisedEvents.Add(args);

		// A Removed answer for the known device is expected to raise exactly one event.
		mockedMulticastService.SendDeviceAnswer(device, DeviceUpdateType.Removed);

		DeviceUpdatedEventArgs raisedEvent = Assert.Single(raisedEvents);
		Assert.Equal(device, raisedEvent.UpdatedDevice);
		// The event carries a device equal to the one sent and reports Removed as its update type.
		Assert.Equal(DeviceUpdateType.Removed, raisedEvent.UpdateType);
		#endregion
	}
}
