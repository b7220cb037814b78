/*
 * Unit tests for the hotkey manager, each building it over NSubstitute stubs through
 * CreateManager, calling InitializeManagerAsync first and then one operation. A substituted file
 * store, seeded with optional SavedHotkeysData, stands in for persistence. The same substitute is
 * handed back through an out parameter so a test can inspect what the manager saved. Change tests
 * capture the InternalDataChanged event and unpack its loosely typed payload: a key string
 * followed by either a hotkey or a nested (source id, hotkey) tuple. The operational mode given to
 * CreateManager decides whether initialization can succeed.
 */
using System.Runtime.CompilerServices;
using AppService.DeviceData;
using AppService.Hotkeys.Types;
using AppService.SourcesSettings;
using AppService.USB;
using FileStore;
using FrameworkExt;
using InternalTypes.Device;
using Microsoft.Extensions.Logging;
using NSubstitute;
using SignalR.Events;
using Xunit;
using XUnitExt;
using Key = AppService.Hotkeys.Types.Key;

namespace AppService.Hotkeys.Tests
{
    public class HotkeysManagerTests
    {
        /// <summary>
        /// Shared inputs and expected event keys, so the asserted strings and combinations stay
        /// consistent across tests.
        /// </summary>
        private static class HotkeysManagerTestData
        {
            /// <summary>
            /// F1 held with LeftControl and LeftShift as dead keys; the getter returns the one
            /// instance built by the initializer, so every test that uses it passes and compares
            /// the same object.
            /// </summary>
            public static KeyCombination TestHotkey { get; } = new()
            {
                ActiveKey = Key.F1,
                DeadKeys = new List<Key>() { Key.LeftControl, Key.LeftShift },
            };

            public static string TestSourceId { get; } = "Test";
            /// <summary>
            /// Key string expected as the first payload item when the OSD hotkey changes.
            /// </summary>
            public static string InternalDataChangedOsdKey { get; } = "internal.settings.hotkey.osd";
            /// <summary>
            /// Key string expected as the first payload item when a source hotkey is added, updated
            /// or removed.
            /// </summary>
            public static string InternalDataChangedSourcesKey { get; } = "internal.settings.hotkey.sources";
        }

        public HotkeysManagerTests()
        {
        }

        [Fact]
        public async void DeviceIsTX_InitShouldReturnNotSupported()
        {
            // Only Receiver mode is supported; Switch must make initialization fail with the
            // invalid device state outcome.
            HotkeysManager manager = CreateManager(initialFileStoreData: null, out _, OperationalMode.Switch);

            OperationOutcome initResult = await manager.InitializeManagerAsync();

            Assert.Equal(actual: initResult, expected: OperationOutcome.Operation_Failure_Invalid_Device_State);
        }

        [Fact]
        public async void GetOsdHotkeyInitialStart_ShouldReturnSuccess()
        {
            // A null seed gives an empty SavedHotkeysData, the first-start case, where the OSD
            // hotkey is expected to equal the manager's default.
            HotkeysManager manager = CreateManager(initialFileStoreData: null, out _, OperationalMode.Receiver);

            OperationOutcome initResult = await manager.InitializeManagerAsync();

            KeyCombination currentOsdHotkey = manager.OsdHotkey;
            KeyCombination expectedOsdHotkey = manager.DefaultOsdHotkey;

            Assert.True(initResult.IsSuccess());
            Assert.Equal(actual: currentOsdHotkey, expected: expectedOsdHotkey);
        }

        [Fact]
        public async void SetNewOsdHotkey_ShouldReturnSuccess()
        {
            // Assigned only inside the branch where the event payload has the expected shape.
            string key;
            KeyCombination osdHotkey;

            KeyCombination expectedOsdHotkey = HotkeysManagerTestData.TestHotkey;

            HotkeysManager manager = CreateManager(initialFileStoreData: null, out IFileStore<SavedHotkeysData> fileStore, OperationalMode.Receiver);

            OperationOutcome initResult = await manager.InitializeManagerAsync();

            OperationOutcome result = OperationOutcome.OperationFailed;
            // Assert.RaisesAsync attaches the handler, runs the update, detaches, and fails the
            // test if the event was not raised; it returns the captured arguments for inspection.
            Assert.RaisedEvent<EventArgs<(DataOperation operation, object arg)>> eventCalled = await Assert.RaisesAsync<EventArgs<(DataOperation operation, object arg)>>(
                attach: handler => manager.InternalDataChanged += handler,
                detach: handler => manager.InternalDataChanged -= handler,
                testCode: async () =>
                {
                    result = await manager.SetOsdHotkeyAsync(expectedOsdHotkey);
                });

            Assert.True(initResult.IsSuccess());
            Assert.True(result.IsSuccess());

            Assert.NotNull(eventCalled);
            (DataOperation operation, object arg) = eventCalled.Arguments.Value;

            // The payload arrives as object, so it is checked through ITuple: exactly two items, a
            // string key and a KeyCombination; the OSD update here is expected to carry
            // (InternalDataChangedOsdKey, TestHotkey) with DataOperation.Update.
            if (arg is ITuple argTuple &&
                argTuple.Length == 2 &&
                argTuple[0] is string keyArg &&
                argTuple[1] is KeyCombination osdHotkeyArg)
            {
                key = keyArg;
                osdHotkey = osdHotkeyArg;

                Assert.Equal(actual: operation, expected: DataOperation.Update);
                Assert.Equal(actual: key, expected: HotkeysManagerTestData.InternalDataChangedOsdKey);
                Assert.Equal(actual: osdHotkey, expected: expectedOsdHotkey);
            }
            else
            {
                // Reached only when the payload has another shape; Arguments.Value is a
                // (DataOperation, object) tuple, so this type check cannot pass and the test
                // fails, reporting the actual type.
                Assert.IsType<(DataOperation op, (string id, KeyCombination hk))>(eventCalled.Arguments.Value);
            }

            // Both the in-memory property and the stored file data must hold the new combination,
            // showing the manager wrote through to the store.
            Assert.Equal(actual: manager.OsdHotkey, expected: expectedOsdHotkey);
            Assert.Equal(actual: fileStore.Value.OsdHotkeysCombination, expected: expectedOsdHotkey);
        }

        [Fact]
        public async void AddNewSourceHotkey_ShouldReturnSuccess()
        {
            string key, sourceId;
            KeyCombination sourceHotkeyArg;

            string expectedNewSourceId = HotkeysManagerTestData.TestSourceId;
            KeyCombination expectedNewSourceHotkey = HotkeysManagerTestData.TestHotkey;

            HotkeysManager manager = CreateManager(initialFileStoreData: null, out IFileStore<SavedHotkeysData> fileStore, OperationalMode.Receiver);

            OperationOutcome initResult = await manager.InitializeManagerAsync();

            OperationOutcome result = OperationOutcome.OperationFailed;
            Assert.RaisedEvent<EventArgs<(DataOperation operation, object arg)>> eventCalled = await Assert.RaisesAsync<EventArgs<(DataOperation operation, object arg)>>(
                attach: handler => manager.InternalDataChanged += handler,
                detach: handler => manager.InternalDataChanged -= handler,
                testCode: async () =>
                {
                    // The store starts empty, so this id is new and UpdateSourceHotkeyAsync
                    // exercises the add path.
                    result = await manager.UpdateSourceHotkeyAsync(expectedNewSourceId, expectedNewSourceHotkey);
                });

            Assert.True(initResult.IsSuccess());
            Assert.True(result.IsSuccess());

            Assert.NotNull(eventCalled);
            (DataOperation operation, object arg) = eventCalled.Arguments.Value;

            // Source changes nest one level deeper, as (key, (sourceId, hotkey)), so the inner
            // element is unpacked as a second two-item ITuple.
            if (arg is ITuple argTuple &&
                argTuple.Length == 2 &&
                argTuple[0] is string keyArg &&
                argTuple[1] is ITuple sourceTupleArg &&
                sourceTupleArg.Length == 2 &&
                sourceTupleArg[0] is string sourceIdArg &&
                sourceTupleArg[1] is KeyCombination sourceHotkeyArgTmp)
            {
                key = keyArg;
                sourceId = sourceIdArg;
                sourceHotkeyArg = sourceHotkeyArgTmp;

                Assert.Equal(actual: operation, expected: DataOperation.Update);
                Assert.Equal(actual: key, expected: HotkeysManagerTestData.InternalDataChangedSourcesKey);
                Assert.Equal(actual: sourceId, expected: expectedNewSourceId);
                Assert.Equal(actual: sourceHotkeyArg, expected: expectedNewSourceHotkey);
            }
            else
            {
                Assert.IsType<(DataOperation op, (string key, (string id, KeyCombination hk) source))>(eventCalled.Arguments.Value);
            }

            // The store keeps pairs keyed by hotkey with the source id as value; this inverts them
            // into an id-to-hotkey lookup, and ToDictionary would throw if one source id appeared
            // twice.
            Dictionary<string, KeyCombination> sourceIdByHotkeys = fileStore.Value.SourceIdByHotkeys.ToDictionary(i => i.Value, i => i.Key);

            Assert.True(sourceIdByHotkeys.TryGetValue(expectedNewSourceId, out KeyCombination sourceHotkey));
            Assert.Equal(actual: sourceHotkey, expected: expectedNewSourceHotkey);
        }

        [Fact]
        public async void AddNewSourceHotkeySameAsAnotherHotkey_ShouldReturnNotSupported()
        {
            string expectedNewSourceId = HotkeysManagerTestData.TestSourceId;
            KeyCombination expectedNewSourceHotkey = HotkeysManagerTestData.TestHotkey;

            // Seeding the OSD hotkey with the very combination the source is about to get creates
            // a clash between the two.
            SavedHotkeysData initialFileStoreData = new()
            {
                OsdHotkeysCombination = expectedNewSourceHotkey,
            };

            HotkeysManager manager = CreateManager(initialFileStoreData, out _, OperationalMode.Receiver);

            OperationOutcome initResult = await manager.InitializeManagerAsync();

            OperationOutcome result = OperationOutcome.OperationFailed;
            // The clash must be rejected before anything changes, so no data-changed event may be
            // raised and the outcome is the invalid device state failure.
            await AssertExtensions.NotRaisesAsync<EventArgs<(DataOperation operation, object arg)>>(
                attach: handler => manager.InternalDataChanged += handler,
                detach: handler => manager.InternalDataChanged -= handler,
                testCode: async () =>
                {
                    result = await manager.UpdateSourceHotkeyAsync(expectedNewSourceId, expectedNewSourceHotkey);
                });

            Assert.True(initResult.IsSuccess());
            Assert.Equal(actual: result, expected: OperationOutcome.Operation_Failure_Invalid_Device_State);
        }

        [Fact]
        public async void RemoveExistingSourceHotkeyAsync_ShouldReturnSuccess()
        {
            string key, sourceId;
            KeyCombination sourceHotkeyArg;

            string expectedNewSourceId = HotkeysManagerTestData.TestSourceId;
            KeyCombination expectedNewSourceHotkey = HotkeysManagerTestData.TestHotkey;

            // The OSD hotkey is set to ScrollLock so it does not collide with the stored source
            // entry, which maps TestHotkey to the test source id.
            SavedHotkeysData initialFileStoreData = new()
            {
                OsdHotkeysCombination = new()
                {
                    ActiveKey = Key.ScrollLock,
                },
                SourceIdByHotkeys = new List<KeyValuePair<KeyCombination, string>>()
                {
                    new KeyValuePair<KeyCombination,string>(expectedNewSourceHotkey, expectedNewSourceId),
                },
            };

            HotkeysManager manager = CreateManager(initialFileStoreData, out IFileStore<SavedHotkeysData> fileStore, OperationalMode.Receiver);

            OperationOutcome initResult = await manager.InitializeManagerAsync();

            OperationOutcome result = OperationOutcome.OperationFailed;
            Assert.RaisedEvent<EventArgs<(DataOperation operation, object arg)>> eventCalled = await Assert.RaisesAsync<EventArgs<(DataOperation operation, object arg)>>(
                attach: handler => manager.InternalDataChanged += handler,
                detach: handler => manager.InternalDataChanged -= handler,
                testCode: async () =>
                {
                    result = await manager.RemoveSourceHotkeyAsync(expectedNewSourceId);
                });

            Assert.True(initResult.IsSuccess());
            Assert.True(result.IsSuccess());

            Assert.NotNull(eventCalled);
            (DataOperation operation, object arg) = eventCalled.Arguments.Value;

            if (arg is ITuple argTuple &&
                argTuple.Length == 2 &&
                argTuple[0] is string keyArg &&
                argTuple[1] is ITuple sourceTupleArg &&
                sourceTupleArg.Length == 2 &&
                sourceTupleArg[0] is string sourceIdArg &&
                sourceTupleArg[1] is KeyCombination sourceHotkeyArgTmp)
            {
                key = keyArg;
                sourceId = sourceIdArg;
                sourceHotkeyArg = sourceHotkeyArgTmp;

                Assert.Equal(actual: operation, expected: DataOperation.Remove);
                Assert.Equal(actual: key, expected: HotkeysManagerTestData.InternalDataChangedSourcesKey);
                Assert.Equal(actual: sourceId, expected: expectedNewSourceId);
                // A removal carries KeyCombination.None as the hotkey instead of the removed
                // combination.
                Assert.Equal(actual: sourceHotkeyArg, expected: KeyCombination.None);
            }
            else
            {
                Assert.IsType<(DataOperation op, (string key, (string id, KeyCombination hk) source))>(eventCalled.Arguments.Value);
            }

            // Removal must clear both the manager's own lookup and the persisted list.
            Assert.False(manager.TryGetSourceIdHotkey(expectedNewSourceId, out _));

            Dictionary<string, KeyCombination> sourceIdByHotkeys = fileStore.Value.SourceIdByHotkeys.ToDictionary(i => i.Value, i => i.Key);
            Assert.False(sourceIdByHotkeys.TryGetValue(expectedNewSourceId, out _));
        }

        [Fact]
        public async void RemoveNonExistingSourceHotkey_ShouldReturnNotFound()
        {
            string expectedNewSourceId = HotkeysManagerTestData.TestSourceId;

            // With an empty store the test source id has no hotkey to remove.
            HotkeysManager manager = CreateManager(initialFileStoreData: null, out _, OperationalMode.Receiver);

            OperationOutcome initResult = await manager.InitializeManagerAsync();

            OperationOutcome result = OperationOutcome.OperationFailed;
            // Removing an unknown source must not raise the event; it reports that there was
            // nothing to do.
            await AssertExtensions.NotRaisesAsync<EventArgs<(DataOperation operation, object arg)>>(
                attach: handler => manager.InternalDataChanged += handler,
                detach: handler => manager.InternalDataChanged -= handler,
                testCode: async () =>
                {
                    result = await manager.RemoveSourceHotkeyAsync(expectedNewSourceId);
                });

            Assert.True(initResult.IsSuccess());
            Assert.Equal(actual: result, expected: OperationOutcome.Operation_Bypassed_Nothing_To_Be_Performed);
        }

        /// <summary>
        /// Builds a factory whose Create returns one file store substitute for any path and
        /// interval, so the manager receives the same object the test gets through the out
        /// parameter.
        /// </summary>
        private static IFileStoreFactory CreateFileStoreFactory(
            SavedHotkeysData initialFileStoreData,
            out IFileStore<SavedHotkeysData> fileStore)
        {
            IFileStoreFactory fileStoreFactory = Substitute.For<IFileStoreFactory>();
            // A null seed becomes an empty data object, the state of a fresh install.
            SavedHotkeysData fileStoreData = initialFileStoreData ?? new SavedHotkeysData();

            fileStore = Substitute.For<IFileStore<SavedHotkeysData>>();
            fileStoreFactory.Create<SavedHotkeysData>(Arg.Any<string>(), Arg.Any<TimeSpan>()).ReturnsForAnyArgs(
                fileStore);
            // NSubstitute keeps values set on substitute properties, so fileStore.Value returns
            // this object, or whatever the manager assigns later, when the tests read it.
            fileStore.Value = fileStoreData;

            return fileStoreFactory;
        }

        /// <summary>
        /// Wires a manager whose outcomes depend only on its own logic, the seeded store and the
        /// given operational mode.
        /// </summary>
        private static HotkeysManager CreateManager(
            SavedHotkeysData initialFileStoreData,
            out IFileStore<SavedHotkeysData> fileStore,
            OperationalMode operationalMode)
        {
            // Substituted logger factory, so logging produces no output.
            ILoggerFactory loggerFactory = Substitute.For<ILoggerFactory>();

            IFileStoreFactory fileStoreFactory = CreateFileStoreFactory(initialFileStoreData, out fileStore);

            IDeviceStatusGetters deviceGetters = Substitute.For<IDeviceStatusGetters>();
            // The only device state the manager sees: Receiver lets initialization succeed, Switch
            // makes it fail.
            deviceGetters.OperationalModeStatus.Returns(operationalMode);

            ISourceSettingsManagerGetters sourceSettingsGetters = Substitute.For<ISourceSettingsManagerGetters>();

            // The USB receiver stub reports success for Init and for any array passed to
            // SetHotkeys, so failures in these tests come from the manager rather than the device.
            IUsbReceiverProvider usbReceiverProvider = Substitute.For<IUsbReceiverProvider>();
            usbReceiverProvider.Init().Returns(OperationOutcome.Success);
            usbReceiverProvider.SetHotkeys(Arg.Any<KeyCombination[]>()).ReturnsForAnyArgs(OperationOutcome.Success);

            HotkeysManager manager = new(loggerFactory, fileStoreFactory, deviceGetters, usbReceiverProvider, sourceSettingsGetters);
            return manager;
        }
    }
}
