/*
 * Checks three behaviours of Device with xUnit theories: merging one address observation into the
 * device's per-address map, dropping map entries older than a cutoff, and the == operator. A
 * private nested static class supplies each theory's cases as object arrays, and xUnit binds them
 * by property name through MemberData. The elements of each array match the test method's
 * parameters in count, order and type. Each map maps an address string to a presence flag and a
 * detection timestamp. The update and cleanup cases pair an input Device with the Device expected
 * afterwards, so those two theories rely on Device's own equality, which the third theory checks.
 */
using Xunit;
using Discovery.Types;
using System.Collections.Generic;
using System;

namespace Discovery.Tests
{
    /// <summary>
    /// Holds no instance state, so every theory case runs only on the objects its own data array
    /// supplies.
    /// </summary>
    public class TestDevice
    {
        /// <summary>
        /// Static case sources for the theories below. Each property builds a new List and new
        /// Device objects every time it is read, so a case that changes its input Device cannot
        /// affect another case or a later run. Across every case the fifth constructor argument is
        /// the same, and the first and third arguments always match each other except in the last
        /// equality case.
        /// </summary>
        private static class TestDeviceDataSet
        {
            /// <summary>
            /// Cases for UpdateIPAddressAndLastDetectionTime, ordered as initial device, address,
            /// presence flag, detection time and expected device. They expect three things: a
            /// missing address is inserted, other entries are left as they were, and an existing
            /// entry has both its flag and its timestamp overwritten. For example, an entry stored
            /// as false with an earlier time becomes true with the passed time.
            /// </summary>
            public static IEnumerable<object[]> TestUpdateIPAddressAndLastDetectionTimeData
            {
                get
                {
                    // DateTimeOffset.Parse applies the machine's local offset to a string that
                    // carries none. The expected and actual values in a case are parsed the same
                    // way, so they still match on any machine, even though the absolute instants
                    // differ between machines.
                    var testData = new List<object[]>();

                    //Add device with one IP
                    testData.Add(new object[] {
                        new Device(
                            "Test",
                            new Dictionary<string, (bool, DateTimeOffset)>() { },
                            "Test",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        "10.0.0.1",
                        true,
                        DateTimeOffset.Parse("2023-08-26 00:00"),
                        new Device(
                            "Test",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-08-26 00:00"))} },
                            "Test",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                    });

                    //Add to device with existing IP
                    testData.Add(new object[] {
                        new Device(
                            "Test",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-08-25 00:00") )} },
                            "Test",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        "10.0.0.2",
                        true,
                        DateTimeOffset.Parse("2023-08-26 00:00"),
                        new Device(
                            "Test",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-08-25 00:00")) }, { "10.0.0.2", (true, DateTimeOffset.Parse("2023-08-26 00:00")) } },
                            "Test",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                    });

                    //Update existing IP
                    testData.Add(new object[] {
                        new Device(
                            "Test",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-08-25 00:00")) } },
                            "Test",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        "10.0.0.1",
                        true,
                        DateTimeOffset.Parse("2023-08-26 00:00"),
                        new Device(
                            "Test",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-08-26 00:00")) } },
                            "Test",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                    });
                    //Update presence
                    testData.Add(new object[] {
                        new Device(
                            "Test",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (false, DateTimeOffset.Parse("2023-08-25 00:00")) } },
                            "Test",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        "10.0.0.1",
                        true,
                        DateTimeOffset.Parse("2023-08-26 00:00"),
                        new Device(
                            "Test",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-08-26 00:00")) } },
                            "Test",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                    });

                    // Every case here passes true with a time later than the stored one. A false
                    // flag, or an older time than the one already stored, is therefore not covered
                    // by this data.
                    return testData;
                }
            }
            /// <summary>
            /// Cases for CleanIPAddressAndLastDetectionTime, ordered as initial device, cutoff and
            /// expected device. They expect entries timestamped before the cutoff to be removed and
            /// later ones kept. For example, with two entries one hour apart and a cutoff half an
            /// hour after the first, only the first entry goes. DateTimeOffset.MinValue keeps
            /// everything, DateTimeOffset.MaxValue removes everything, and an empty map stays
            /// empty.
            /// </summary>
            public static IEnumerable<object[]> TestCleanIPAddressAndLastDetectionTimeData
            {
                get
                {
                    // Within each case only the map differs between input and expected device. The
                    // other four constructor arguments stay fixed, so a pass or fail turns on
                    // which entries remain.
                    var testData = new List<object[]>();

                    //clean empty list.
                    testData.Add(new object[] {
                        new Device(
                            "Test",
                            new Dictionary<string, (bool, DateTimeOffset)>() { },
                            "Test",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        DateTimeOffset.MinValue,
                        new Device(
                            "Test",
                            new Dictionary<string, (bool, DateTimeOffset)>() { },
                            "Test",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                    });

                    //clean list with no removal
                    testData.Add(new object[] {
                        new Device(
                            "Test",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-08-26 15:00")) }, { "10.0.0.2", (true, DateTimeOffset.Parse("2023-08-26 16:00")) } },
                            "Test",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        DateTimeOffset.MinValue,
                        new Device(
                            "Test",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-08-26 15:00")) }, { "10.0.0.2", (true, DateTimeOffset.Parse("2023-08-26 16:00")) } },
                            "Test",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                    });

                    //Remove all
                    testData.Add(new object[] {
                        new Device(
                            "Test",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-08-26 15:00")) }, { "10.0.0.2", (true, DateTimeOffset.Parse("2023-08-26 16:00")) } },
                            "Test",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        DateTimeOffset.MaxValue,
                        new Device(
                            "Test",
                            new Dictionary<string, (bool, DateTimeOffset)>() { },
                            "Test",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                    });

                    //cleanup single
                    testData.Add(new object[] {
                        new Device(
                            "Test",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-08-26 15:00")) }, { "10.0.0.2", (true, DateTimeOffset.Parse("2023-08-26 16:00")) } },
                            "Test",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        DateTimeOffset.Parse("2023-08-26 15:30"),
                        new Device(
                            "Test",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.2", (true, DateTimeOffset.Parse("2023-08-26 16:00")) } },
                            "Test",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                    });

                    // No entry's timestamp falls exactly on the cutoff, and every flag is true.
                    // These cases therefore fix neither how a tie is treated nor whether a false
                    // flag changes what cleanup removes.
                    return testData;
                }
            }

            /// <summary>
            /// Cases for ==, ordered as left device, right device and expected result. Two devices
            /// are expected to be equal only when all of these match: their maps key for key,
            /// including each flag and timestamp; their DeviceType; and their third constructor
            /// argument. Two empty maps count as equal. An empty map against a one-entry map is
            /// unequal, as are maps that differ only in entry count.
            /// </summary>
            public static IEnumerable<object[]> TestEqualityData
            {
                get
                {
                    // The fifth constructor argument never varies here. The first argument only
                    // ever changes together with the third. Neither is shown by these cases to
                    // take part in equality on its own.
                    var testData = new List<object[]>();

                    //no ip
                    testData.Add(new object[] {
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        true,
                    });

                    //different names
                    testData.Add(new object[] {
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        new Device(
                            "Test2",
                            new Dictionary<string, (bool, DateTimeOffset)>() { },
                            "Test2",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        false,
                    });

                    //Right has IP
                    testData.Add(new object[] {
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-14 00:00")) } },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        false,
                    });

                    //Both have same IP
                    testData.Add(new object[] {
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-14 00:00")) } },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-14 00:00")) } },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        true,
                    });

                    //Different ip
                    testData.Add(new object[] {
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-14 00:00")) } },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.2", (true, DateTimeOffset.Parse("2023-09-14 00:00")) } },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        false,
                    });

                    //Different presence
                    testData.Add(new object[] {
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-14 00:00")) } },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>()  { { "10.0.0.1", (false, DateTimeOffset.Parse("2023-09-14 00:00")) } },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        false,
                    });

                    //Different date
                    testData.Add(new object[] {
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-14 00:00")) } },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>()  { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-13 00:00")) } },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        false,
                    });

                    //Same entries in different order
                    testData.Add(new object[] {
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-14 00:00")) }, { "10.0.0.2", (true, DateTimeOffset.Parse("2023-09-13 00:00")) } },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.2", (true, DateTimeOffset.Parse("2023-09-13 00:00")) }, { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-14 00:00")) } },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        true,
                    });

                    //Different ips but same dates
                    testData.Add(new object[] {
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-14 00:00")) }, { "10.0.0.2", (true, DateTimeOffset.Parse("2023-09-13 00:00")) } },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.3", (true, DateTimeOffset.Parse("2023-09-14 00:00")) }, { "10.0.0.4", (true, DateTimeOffset.Parse("2023-09-13 00:00")) } },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        false,
                    });
                    //Different Ammount
                    testData.Add(new object[] {
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-14 00:00")) }, { "10.0.0.2", (true, DateTimeOffset.Parse("2023-09-13 00:00")) } },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-14 00:00")) } },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        false,
                    });

                    //Different DeviceTypes
                    testData.Add(new object[] {
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-14 00:00")) } },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-14 00:00")) } },
                            "Test1",
                            DeviceType.Transmitter,
                            "TEST-FRIENDLY-NAME"
                        ),
                        false,
                    });

                    //Different Names
                    testData.Add(new object[] {
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-14 00:00")) } },
                            "Test1",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        new Device(
                            "Test1",
                            new Dictionary<string, (bool, DateTimeOffset)>() { { "10.0.0.1", (true, DateTimeOffset.Parse("2023-09-14 00:00")) } },
                            "Test2",
                            DeviceType.Receiver,
                            "TEST-FRIENDLY-NAME"
                        ),
                        false,
                    });

                    // One case builds the same two entries in opposite insertion order and expects
                    // true. Equality must therefore compare the maps by key lookup, not by
                    // enumeration order. Another case keeps the same timestamps under different
                    // keys and expects false, so matching values alone must not be enough.
                    return testData;
                }
            }
        }


        /// <summary>
        /// Runs once per array from the update data, with the five elements passed to the five
        /// parameters in order.
        /// </summary>
        [Theory]
        [MemberData(nameof(TestDeviceDataSet.TestUpdateIPAddressAndLastDetectionTimeData), MemberType = typeof(TestDeviceDataSet))]
        public void TestUpdateIPAddressAndLastDetectionTime(Device initialValue, string ipAddress, bool isPresent, DateTimeOffset lastDetectionTime, Device expectedValue)
        {
            // Only the returned Device is checked. This test leaves open whether initialValue
            // itself is changed in place, so code relying on the update should use the return
            // value.
            Device actualValue = initialValue.UpdateIPAddressAndLastDetectionTime(ipAddress, isPresent, lastDetectionTime);
            // Compares through xUnit's default equality comparer, so the outcome rests on the
            // equality Device defines. A fault in that equality could hide a faulty update, or
            // make a correct one fail. The expected value goes first because xUnit reports the two
            // arguments as expected and actual in that order.
            Assert.Equal(expectedValue, actualValue);
        }

        /// <summary>
        /// Runs once per cleanup case, with the initial device, the cutoff and the expected device
        /// bound in order.
        /// </summary>
        [Theory]
        [MemberData(nameof(TestDeviceDataSet.TestCleanIPAddressAndLastDetectionTimeData), MemberType = typeof(TestDeviceDataSet))]
        public void TestCleanIPAddressAndLastDetectionTime(Device initialValue, DateTimeOffset cleanupTime, Device expectedValue)
        {
            // As in the update test, only the returned Device is inspected. The state of
            // initialValue after the call is not asserted.
            Device actualValue = initialValue.CleanIPAddressAndLastDetectionTime(cleanupTime);
            // In the case that removes every entry, the result must equal a Device built with an
            // empty map. Returning null there would fail this assertion.
            Assert.Equal(expectedValue, actualValue);
        }

        /// <summary>
        /// Runs once per equality case, with both devices and the expected result bound in order.
        /// </summary>
        [Theory]
        [MemberData(nameof(TestDeviceDataSet.TestEqualityData), MemberType = typeof(TestDeviceDataSet))]
        public void TestEquality(Device left, Device right, bool expectedResult)
        {
            // Applies the == operator directly, so this covers the operator itself, not Equals.
            // The Assert.Equal calls above go through xUnit's comparer instead. If == and Equals
            // ever disagreed, this test and those two could pass or fail independently of each
            // other.
            Assert.Equal(expectedResult, left == right);
        }
    }
}
