/*
 * Unit tests drive SourceSettingsManager through Set, Add, Remove and SetDefault, then check the
 * returned OperationOutcome (Success for a real change, Redundant when nothing differs) and the
 * resulting state read through AllSourceSettings, TryGetSourceSettings or DefaultSettings. Each
 * test builds its manager the same way: a substitute logger factory and a substitute file store
 * factory whose store's Value yields seeded SourceSettingsData. It then awaits
 * InitializeManagerAsync before acting. The Redundant expectations only hold if that
 * initialization loads the seeded data, so seeding through CreateSubstitutePersistedStore is how a
 * test fixes its starting state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using NSubstitute;
using Xunit;

namespace AppService.SourcesSettings.Tests
{
    /// <summary>
    /// Represents a set of unit tests for the <see cref="SourceSettingsManager"/> class.
    /// </summary>
    /// <remarks>
    /// These tests aim to provide coverage on the offering functions by encapsulating the <see cref="SourceSettingsManager"/> to test different behaviors
    /// according to different scenarios.
    /// </remarks>
    public class SourceSettingsManagerTest
    {
        /// <summary>
        /// Tests <see cref="SourceSettingsManager.Set(System.Collections.Generic.IReadOnlyDictionary{string, SourceSettings})"/> method for NoError scenario.
        /// </summary>
        [Fact]
        public async void Manager_SetNewSettingsFromNoSettings_ShouldReturnNoError()
        {
            // Arrange
            SourceSettingsData data = new()
            {
                Settings = new Dictionary<string, SourceSettings>
                {
                    ["Test1"] = new SourceSettings() { Uuid = "Test1", IsAllowed = true },
                    ["Test2"] = new SourceSettings() { Uuid = "Test2", IsAllowed = false },
                }.AsReadOnly()
            };

            // No logging behaviour is asserted, so a bare NSubstitute factory is enough; calls on
            // it, and on any logger it hands out, do nothing.
            ILoggerFactory loggerFactory = CreateLoggerFactory();
            // Called without data, the store starts from an empty SourceSettingsData, so the Set
            // below goes from no entries to two.
            FileStore.IFileStoreFactory store = CreateSubstitutePersistedStore();
            SourceSettingsManager manager = new(loggerFactory, store);
            // Awaited before acting so the manager's starting state comes from the seeded store;
            // every test here keeps this order.
            await manager.InitializeManagerAsync();

            // Act
            var errorCode = manager.Set(new Dictionary<string, SourceSettings>(data.Settings));

            // Assert
            Assert.Equal(InternalTypes.Device.OperationOutcome.Success, errorCode);
            // Assert.Equivalent compares structurally, so the read-only input and whatever
            // AllSourceSettings returns match as long as keys and entry values agree.
            Assert.Equivalent(data.Settings, manager.AllSourceSettings);
        }

        /// <summary>
        /// Tests <see cref="SourceSettingsManager.Set(System.Collections.Generic.IReadOnlyDictionary{string, SourceSettings})"/> method for NoError scenario.
        /// </summary>
        [Fact]
        public async void Manager_SetEmptySettingsFromExistingSettings_ShouldReturnNoError()
        {
            // Arrange
            SourceSettingsData data = new()
            {
                Settings = new Dictionary<string, SourceSettings>
                {
                    ["Test1"] = new SourceSettings() { Uuid = "Test1", IsAllowed = true },
                    ["Test2"] = new SourceSettings() { Uuid = "Test2", IsAllowed = false },
                }.AsReadOnly()
            };

            ILoggerFactory loggerFactory = CreateLoggerFactory();
            // Seeded with two entries, so replacing them with an empty dictionary is a real change
            // and must report Success rather than Redundant.
            FileStore.IFileStoreFactory store = CreateSubstitutePersistedStore(data);
            SourceSettingsManager manager = new(loggerFactory, store);
            await manager.InitializeManagerAsync();

            // Act
            var errorCode = manager.Set(new Dictionary<string, SourceSettings>());

            // Assert
            Assert.Equal(InternalTypes.Device.OperationOutcome.Success, errorCode);
            // Set replaces the whole collection rather than merging into it: an empty input leaves
            // no entries behind.
            Assert.Empty(manager.AllSourceSettings);
        }

        /// <summary>
        /// Tests <see cref="SourceSettingsManager.Set(System.Collections.Generic.IReadOnlyDictionary{string, SourceSettings})"/> method for NoChange scenario.
        /// </summary>
        [Fact]
        public async void Manager_SetEmptySettingsOverEmptySettings_ShouldReturnNoChanges()
        {
            // Arrange
            ILoggerFactory loggerFactory = CreateLoggerFactory();
            // Empty store plus empty input means nothing changes, hence the Redundant outcome.
            FileStore.IFileStoreFactory store = CreateSubstitutePersistedStore();
            SourceSettingsManager manager = new(loggerFactory, store);
            await manager.InitializeManagerAsync();

            // Act
            var errorCode = manager.Set(new Dictionary<string, SourceSettings>());

            // Assert
            Assert.Equal(InternalTypes.Device.OperationOutcome.Redundant, errorCode);
        }

        /// <summary>
        /// Tests <see cref="SourceSettingsManager.Set(System.Collections.Generic.IReadOnlyDictionary{string, SourceSettings})"/> method for NoChange scenario.
        /// </summary>
        [Fact]
        public async void Manager_SetSameSettingsOverExistingSettings_ShouldReturnNoChanges()
        {
            // Arrange
            SourceSettingsData data = new()
            {
                Settings = new Dictionary<string, SourceSettings>
                {
                    ["Test1"] = new SourceSettings() { Uuid = "Test1", IsAllowed = true },
                    ["Test2"] = new SourceSettings() { Uuid = "Test2", IsAllowed = false },
                }.AsReadOnly()
            };

            ILoggerFactory loggerFactory = CreateLoggerFactory();
            FileStore.IFileStoreFactory store = CreateSubstitutePersistedStore(data);
            SourceSettingsManager manager = new(loggerFactory, store);
            await manager.InitializeManagerAsync();

            // A copy of the seeded dictionary holding the same SourceSettings instances, so every
            // key and value matches the stored state and Set has nothing to change.
            Dictionary<string, SourceSettings> newData = new(data.Settings);

            // Act
            var errorCode = manager.Set(newData);

            // Assert
            Assert.Equal(InternalTypes.Device.OperationOutcome.Redundant, errorCode);
            // A Redundant result leaves the stored collection exactly as seeded.
            Assert.Equivalent(data.Settings, manager.AllSourceSettings);
        }

        /// <summary>
        /// Tests <see cref="SourceSettingsManager.Set(System.Collections.Generic.IReadOnlyDictionary{string, SourceSettings})"/> method for NoError scenario.
        /// </summary>
        [Fact]
        public async void Manager_SetAllButOneSameSettingsOverExistingSettings_ShouldReturnNoError()
        {
            // Arrange
            SourceSettingsData data = new()
            {
                Settings = new Dictionary<string, SourceSettings>
                {
                    ["Test1"] = new SourceSettings() { Uuid = "Test1", IsAllowed = true },
                    ["Test2"] = new SourceSettings() { Uuid = "Test2", IsAllowed = false },
                }.AsReadOnly()
            };

            ILoggerFactory loggerFactory = CreateLoggerFactory();
            FileStore.IFileStoreFactory store = CreateSubstitutePersistedStore(data);
            SourceSettingsManager manager = new(loggerFactory, store);
            await manager.InitializeManagerAsync();

            // The copy constructor keeps Test1 and Test2, then the initializer overwrites Test1
            // with IsAllowed false, giving {Test1: false, Test2: false}, so exactly one entry
            // differs from the seed.
            Dictionary<string, SourceSettings> newData = new(data.Settings)
            {
                ["Test1"] = new SourceSettings() { Uuid = "Test1", IsAllowed = false },
            };

            // Act
            var errorCode = manager.Set(newData);

            // Assert
            Assert.Equal(InternalTypes.Device.OperationOutcome.Success, errorCode);

            // All new values are present
            foreach (var (key, value) in newData)
            {
                // Every entry of the input must be readable back by key; Assert.Equal compares it
                // with the instance placed in newData using SourceSettings equality.
                Assert.True(manager.TryGetSourceSettings(key, out var settings));
                Assert.Equal(value, settings);
            }

            // All missing values are gone
            var missingKeys = data.Settings.Keys.Except(newData.Keys);
            // With this data both key sets are {Test1, Test2}, so the Except yields nothing and
            // this loop runs zero times; a newData lacking a seeded key would make it check that
            // key was dropped.
            foreach (var key in missingKeys)
            {
                // A lookup miss is reported as false with the out value left null.
                Assert.False(manager.TryGetSourceSettings(key, out var settings));
                Assert.Null(settings);
            }
        }

        /// <summary>
        /// Tests <see cref="SourceSettingsManager.Add"/> method for NoError scenario.
        /// </summary>
        [Fact]
        public async void Manager_AddNewSourceSettings_ShouldReturnNoError()
        {
            // Arrange
            const string sourceId = "Test";
            // The key passed to Add is sourceId, separate from the Uuid inside the settings; both
            // hold "Test" here.
            SourceSettings data = new() { Uuid = "Test", IsAllowed = true };

            ILoggerFactory loggerFactory = CreateLoggerFactory();
            FileStore.IFileStoreFactory store = CreateSubstitutePersistedStore();
            SourceSettingsManager manager = new(loggerFactory, store);
            await manager.InitializeManagerAsync();

            // Act
            var errorCode = manager.Add(sourceId, data);

            // Assert
            Assert.Equal(InternalTypes.Device.OperationOutcome.Success, errorCode);
            // Starting from an empty store, adding an unseen key is a change, and the value is
            // then readable under that key.
            Assert.True(manager.TryGetSourceSettings(sourceId, out var settings));
            Assert.Equal(data, settings);
        }

        /// <summary>
        /// Tests <see cref="SourceSettingsManager.Add"/> method for NoChange scenario.
        /// </summary>
        [Fact]
        public async void Manager_AddSameSettingsForSameSourceId_ShouldReturnNoChange()
        {
            // Arrange
            SourceSettingsData data = new()
            {
                Settings = new Dictionary<string, SourceSettings>
                {
                    ["Test"] = new SourceSettings() { Uuid = "Test", IsAllowed = true },
                }.AsReadOnly()
            };


            const string sourceId = "Test";
            // A separate instance with the same field values as the seeded entry; the Redundant
            // result below depends on the manager treating equal values as no change, not on
            // reference identity.
            SourceSettings sourceSettings = new() { Uuid = "Test", IsAllowed = true };

            ILoggerFactory loggerFactory = CreateLoggerFactory();
            FileStore.IFileStoreFactory store = CreateSubstitutePersistedStore(data);
            SourceSettingsManager manager = new(loggerFactory, store);
            await manager.InitializeManagerAsync();

            // Act
            var errorCode = manager.Add(sourceId, sourceSettings);

            // Assert
            Assert.Equal(InternalTypes.Device.OperationOutcome.Redundant, errorCode);
            Assert.True(manager.TryGetSourceSettings(sourceId, out var settings));
            // Assert.Equal uses SourceSettings equality, so it holds whether the manager kept the
            // seeded object or the argument.
            Assert.Equal(sourceSettings, settings);
        }

        /// <summary>
        /// Tests <see cref="SourceSettingsManager.Add"/> method for NoError scenario.
        /// </summary>
        [Fact]
        public async void Manager_AddNewSettingsForSameSourceId_ShouldReturnNoError()
        {
            // Arrange
            SourceSettingsData data = new()
            {
                Settings = new Dictionary<string, SourceSettings>
                {
                    ["Test"] = new SourceSettings() { Uuid = "Test", IsAllowed = true },
                }.AsReadOnly()
            };


            const string sourceId = "Test";
            // Same key with IsAllowed flipped from true to false: Add overwrites an existing key
            // rather than failing, and reports Success.
            SourceSettings newSettings = new() { Uuid = "Test", IsAllowed = false };

            ILoggerFactory loggerFactory = CreateLoggerFactory();
            FileStore.IFileStoreFactory store = CreateSubstitutePersistedStore(data);
            SourceSettingsManager manager = new(loggerFactory, store);
            await manager.InitializeManagerAsync();

            // Act
            var errorCode = manager.Add(sourceId, newSettings);

            // Assert
            Assert.Equal(InternalTypes.Device.OperationOutcome.Success, errorCode);
            Assert.True(manager.TryGetSourceSettings(sourceId, out var settings));
            Assert.Equal(newSettings, settings);
        }


        /// <summary>
        /// Tests <see cref="SourceSettingsManager.Remove"/> method for NoError scenario.
        /// </summary>
        [Fact]
        public async void Manager_RemoveSettingsForExistingSourceId_ShouldReturnNoError()
        {
            // Arrange
            SourceSettingsData data = new()
            {
                Settings = new Dictionary<string, SourceSettings>
                {
                    ["Test"] = new SourceSettings() { Uuid = "Test", IsAllowed = true },
                }.AsReadOnly()
            };

            const string sourceId = "Test";

            ILoggerFactory loggerFactory = CreateLoggerFactory();
            // Seeded with one entry under exactly the key that Remove targets.
            FileStore.IFileStoreFactory store = CreateSubstitutePersistedStore(data);
            SourceSettingsManager manager = new(loggerFactory, store);
            await manager.InitializeManagerAsync();

            // Act
            var errorCode = manager.Remove(sourceId);

            // Assert
            Assert.Equal(InternalTypes.Device.OperationOutcome.Success, errorCode);
            // After removal the key reads as absent, the same as a key that was never added.
            Assert.False(manager.TryGetSourceSettings(sourceId, out var settings));
            Assert.Null(settings);
        }

        /// <summary>
        /// Tests <see cref="SourceSettingsManager.Remove"/> method for NoChange scenario.
        /// </summary>
        [Fact]
        public async void Manager_RemoveSettingsForUnexistingSourceId_ShouldReturnNoChange()
        {
            // Arrange
            const string sourceId = "Test";

            ILoggerFactory loggerFactory = CreateLoggerFactory();
            // Empty store, so removing an absent key is not an error but reports Redundant.
            FileStore.IFileStoreFactory store = CreateSubstitutePersistedStore();
            SourceSettingsManager manager = new(loggerFactory, store);
            await manager.InitializeManagerAsync();

            // Act
            var errorCode = manager.Remove(sourceId);

            // Assert
            Assert.Equal(InternalTypes.Device.OperationOutcome.Redundant, errorCode);
            Assert.False(manager.TryGetSourceSettings(sourceId, out var settings));
            Assert.Null(settings);
        }

        /// <summary>
        /// Tests <see cref="SourceSettingsManager.SetDefault"/> method for NoError scenario.
        /// </summary>
        [Fact]
        public async void Manager_SetFirstDefaultSettings_ShouldReturnNoError()
        {
            // Arrange
            SourceSettings data = new() { Uuid = "default", IsAllowed = true };
            ILoggerFactory loggerFactory = CreateLoggerFactory();
            // No default is seeded, so the first SetDefault is a change.
            FileStore.IFileStoreFactory store = CreateSubstitutePersistedStore();
            SourceSettingsManager manager = new(loggerFactory, store);
            await manager.InitializeManagerAsync();

            // Act
            var errorCode = manager.SetDefault(data);

            // Assert
            Assert.Equal(InternalTypes.Device.OperationOutcome.Success, errorCode);
            // DefaultSettings is read directly rather than through a Try method; after a
            // successful SetDefault it must be non-null and equal to the argument.
            var settings = manager.DefaultSettings;
            Assert.NotNull(settings);
            Assert.Equal(data, settings);
        }

        /// <summary>
        /// Tests <see cref="SourceSettingsManager.SetDefault"/> method for NoError scenario.
        /// </summary>
        [Fact]
        public async void Manager_SetNewDefaultSettingsOverExistingDefaultSettings_ShouldReturnNoError()
        {
            // Arrange
            SourceSettingsData data = new()
            {
                DefaultSettings = new SourceSettings() { Uuid = "default", IsAllowed = true },
            };

            // Same Uuid as the seeded default but a different IsAllowed, which is enough for
            // SetDefault to report Success.
            SourceSettings newSettings = new() { Uuid = "default", IsAllowed = false };

            ILoggerFactory loggerFactory = CreateLoggerFactory();
            FileStore.IFileStoreFactory store = CreateSubstitutePersistedStore(data);
            SourceSettingsManager manager = new(loggerFactory, store);
            await manager.InitializeManagerAsync();

            // Act
            var errorCode = manager.SetDefault(newSettings);

            // Assert
            Assert.Equal(InternalTypes.Device.OperationOutcome.Success, errorCode);
            var settings = manager.DefaultSettings;
            Assert.NotNull(settings);
            Assert.Equal(newSettings, settings);
        }


        /// <summary>
        /// Tests <see cref="SourceSettingsManager.SetDefault"/> method for NoChange scenario.
        /// </summary>
        [Fact]
        public async void Manager_SetSameDefaultSettingsOverExistingDefaultSettings_ShouldReturnNoChange()
        {
            // Arrange
            SourceSettingsData data = new()
            {
                DefaultSettings = new SourceSettings() { Uuid = "default", IsAllowed = true },
            };

            // Equal field values in a new instance, so the Redundant result shows the default is
            // compared by value.
            SourceSettings newSettings = new() { Uuid = "default", IsAllowed = true };

            ILoggerFactory loggerFactory = CreateLoggerFactory();
            FileStore.IFileStoreFactory store = CreateSubstitutePersistedStore(data);
            SourceSettingsManager manager = new(loggerFactory, store);
            await manager.InitializeManagerAsync();

            // Act
            var errorCode = manager.SetDefault(newSettings);

            // Assert
            Assert.Equal(InternalTypes.Device.OperationOutcome.Redundant, errorCode);
            // The default is still present and equal to the argument after the Redundant call.
            var settings = manager.DefaultSettings;
            Assert.NotNull(settings);
            Assert.Equal(newSettings, settings);
        }

        #region Private Methods

        /// <summary>
        /// Each call returns a fresh substitute, so no received-call state is shared between tests.
        /// </summary>
        private static ILoggerFactory CreateLoggerFactory()
        {
            return Substitute.For<ILoggerFactory>();
        }

        /// <summary>
        /// Builds a file store factory whose Create hands out one substitute store; that store's
        /// Value returns the seed, which sets the manager's starting data.
        /// </summary>
        private static FileStore.IFileStoreFactory CreateSubstitutePersistedStore(SourceSettingsData? initialData = default)
        {
            // A null argument becomes a new, empty SourceSettingsData, the nothing-persisted
            // starting point used by the tests that pass no seed.
            initialData ??= new SourceSettingsData();
            FileStore.IFileStoreFactory factory = Substitute.For<FileStore.IFileStoreFactory>();
            FileStore.IFileStore<SourceSettingsData> persistedStore = Substitute.For<FileStore.IFileStore<SourceSettingsData>>();
            // ReturnsForAnyArgs ignores the path and time span the manager asks for, so the tests
            // do not depend on which file name or interval it uses.
            factory.Create<SourceSettingsData>(Arg.Any<string>(), Arg.Any<TimeSpan>()).ReturnsForAnyArgs(persistedStore);
            // Value returns this same seed object on every read.
            persistedStore.Value.Returns(initialData);
            return factory;
        }

        #endregion
    }
}
