/*
 * Unit tests for WebSettingsManager. Each test builds a new manager through CreateManager, whose
 * substituted file store returns WebSettingsData.Default. The tests cover adding USB ids and
 * adding, reading and deleting folders and sources, checking the outcomes and the contents of the
 * manager's All* collections. Entries come from WebSettingsTestData by name, and the tests rely on
 * each entry's FolderId or Uuid matching that name, so that "black" or "test1" can also be used as
 * the lookup key. Each failure test expects the manager to return an outcome other than SUCCESS
 * for a duplicate add or a delete of an absent entry.
 */
using FileStore;
using InternalTypes.WebSettings;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using NSubstitute;
using System;
using System.Collections.Generic;
using WebAppService.WebSettings;
using Xunit;

namespace WebAppService.WebSettings.Tests
{
    public class WebSettingsTests
    {
        readonly ILoggerFactory loggerFactory;

        public WebSettingsTests()
        {
            // xUnit creates a new instance of the class for each test, so each test gets its own
            // console logger factory.
            this.loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
        }
        [Fact]
        public void Set_UsbId()
        {
            WebSettingsManager manager = CreateManager();

            // This checks that the default data loaded through the substituted store holds no USB
            // ids before any are added.
            Assert.Equal(0, manager.AllKnownUsbIds.Count);

            foreach (string data in WebSettingsTestData.UsbIds)
            {
                var outcome = manager.SetUsbId(data);
                // Each id in the test data must be new, because the first add of a value is
                // expected to report SUCCESS.
                Assert.Equal(InternalTypes.Device.OperationOutcome.SUCCESS, outcome);
            }

            // xUnit compares the two sequences element by element in order, so the manager must
            // keep the ids in the order they were added.
            Assert.Equal(manager.AllKnownUsbIds, WebSettingsTestData.UsbIds);
        }

        #region FolderSettings

        [Fact]
        public void Get_FolderSettings()
        {
            WebSettingsManager manager = CreateManager();

            var data = WebSettingsTestData.Folders["black"];

            // If the test entry has no FolderId the test fails outright instead of being skipped.
            if (data.FolderId is not null)
            {
                manager.SetFolder(data.FolderId, data);
                // The lookup key "black" only works if the entry's FolderId is "black", because
                // SetFolder stores the entry under data.FolderId.
                var result = manager.AllFolderSettings["black"];
                Assert.Equal(data, result);
            }
            else
            {
                Assert.Fail("FolderId is null or Empty");
            }
        }

        [Fact]
        public void Get_FolderSettings_Fail()
        {
            WebSettingsManager manager = CreateManager();

            var data = WebSettingsTestData.Folders["black"];

            // The catch accepts only a KeyNotFoundException. Any other exception thrown in the
            // try, such as a failed Assert.Equal, reaches Assert.True(false) and fails the test.
            try
            {
                if (data.FolderId is not null)
                {
                    manager.SetFolder(data.FolderId, data);
                    var result = manager.AllFolderSettings["black"];
                    Assert.Equal(data, result);
                    // "white" is never added in this test, so indexing the manager's folder
                    // dictionary with it must throw.
                    Assert.Throws<KeyNotFoundException>(() => manager.AllFolderSettings["white"]);
                }
            }
            catch (Exception ex)
            {
                Assert.True(ex is KeyNotFoundException);
            }
        }

        [Fact]
        public void Set_FolderSettings()
        {
            WebSettingsManager manager = CreateManager();

            var data = WebSettingsTestData.Folders["black"];

            if (data.FolderId is not null)
            {
                // The first add of a new folder to a fresh manager must return SUCCESS, and the
                // stored value must equal the one passed in.
                var outcome = manager.SetFolder(data.FolderId, data);
                Assert.Equal(InternalTypes.Device.OperationOutcome.SUCCESS, outcome);
                var result = manager.AllFolderSettings["black"];
                Assert.Equal(data, result);
            }
            else
            {
                Assert.Fail("FolderId is null or Empty");
            }
        }

        [Fact]
        public void Set_FolderSettings_Fail()
        {
            WebSettingsManager manager = CreateManager();

            var data = WebSettingsTestData.Folders["black"];

            if (data.FolderId is not null)
            {
                var outcome = manager.SetFolder(data.FolderId, data);
                Assert.Equal(InternalTypes.Device.OperationOutcome.SUCCESS, outcome);
                // Setting the same folder a second time must report something other than SUCCESS, so
                // a repeated add is not treated as a fresh insert.
                outcome = manager.SetFolder(data.FolderId, data);
                Assert.NotEqual(InternalTypes.Device.OperationOutcome.SUCCESS, outcome);
            }
            else
            {
                Assert.Fail("FolderId is null or Empty");
            }
        }

        [Fact]
        public void Delete_FolderSettings()
        {
            WebSettingsManager manager = CreateManager();

            var data = WebSettingsTestData.Folders["black"];
            var data2 = WebSettingsTestData.Folders["white"];

            if ((data.FolderId is not null) && (data2.FolderId is not null))
            {
                manager.SetFolder(data.FolderId, data);
                manager.SetFolder(data2.FolderId, data2);
                // Two distinct folder ids give a count of 2, which shows that SetFolder adds
                // entries rather than replacing one.
                Assert.Equal(2, manager.AllFolderSettings.Count);

                // DeleteFolder takes both the id and the settings. Afterwards the count drops from
                // 2 to 1 and only "white" is left, unchanged.
                manager.DeleteFolder(data.FolderId, data);
                Assert.Equal(1, manager.AllFolderSettings.Count);
                Assert.Equal(manager.AllFolderSettings["white"], data2);
            }
            else
            {
                Assert.Fail("Folder Ids are null or Empty");
            }
        }

        [Fact]
        public void Delete_FolderSettings_Fail()
        {
            WebSettingsManager manager = CreateManager();

            var data = WebSettingsTestData.Folders["black"];
            var data2 = WebSettingsTestData.Folders["white"];

            if ((data.FolderId is not null) && (data2.FolderId is not null))
            {
                // Only "white" is added, so "black" is absent when the delete is attempted.
                manager.SetFolder(data2.FolderId, data2);
                // Deleting a folder that was never added must report something other than SUCCESS
                // and leave the existing entry in place.
                var outcome = manager.DeleteFolder(data.FolderId, data);
                Assert.NotEqual(InternalTypes.Device.OperationOutcome.SUCCESS, outcome);
                Assert.Equal(1, manager.AllFolderSettings.Count);
            }
        }

        #endregion // FolderSettings

        #region WebSettings

        [Fact]
        public void Get_SourceSettings()
        {
            WebSettingsManager manager = CreateManager();

            var data = WebSettingsTestData.Sources["test1"];
            var data2 = WebSettingsTestData.Folders["black"];
            var data3 = WebSettingsTestData.Folders["white"];

            if ((data2.FolderId is not null) &&
                (data3.FolderId is not null) &&
                (data.Uuid is not null))
            {
                // Folders are added before the source in every source test here. The source is
                // then looked up by the name "test1", which must equal data.Uuid.
                manager.SetFolder(data2.FolderId, data2);
                manager.SetFolder(data3.FolderId, data3);
                manager.SetSourceWebAppSettings(data.Uuid, data);
                var sources = manager.AllSourceSettings["test1"];
                // The expected value is read again from WebSettingsTestData rather than reusing
                // data.
                Assert.Equal(WebSettingsTestData.Sources["test1"], sources);
            }
            else
            {
                Assert.Fail("A Folder Id or Source Id may be null or empty");
            }
        }

        [Fact]
        public void Get_SourceSettings_Fail()
        {
            WebSettingsManager manager = CreateManager();

            var data = WebSettingsTestData.Sources["test1"];
            var data2 = WebSettingsTestData.Folders["black"];

            if ((data2.FolderId is not null) &&
                (data.Uuid is not null))
            {
                manager.SetFolder(data2.FolderId, data2);
                manager.SetSourceWebAppSettings(data.Uuid, data);
                // Only "test1" was added, so indexing the source dictionary with "test2" must
                // throw KeyNotFoundException.
                Assert.Throws<KeyNotFoundException>(() => manager.AllSourceSettings["test2"]);
                
            }
            else
            {
                Assert.Fail("A Folder Id or Source Id may be null or empty");
            }
        }

        [Fact]
        public void Set_SourceSettings()
        {
            WebSettingsManager manager = CreateManager();

            var data = WebSettingsTestData.Sources["test1"];
            var data2 = WebSettingsTestData.Folders["black"];
            var data3 = WebSettingsTestData.Folders["white"];

            if ((data2.FolderId is not null) &&
                (data3.FolderId is not null) &&
                (data.Uuid is not null))
            {
                manager.SetFolder(data2.FolderId, data2);
                manager.SetFolder(data3.FolderId, data3);
                // With both folders in place, the first add of source "test1" to a fresh manager
                // must return SUCCESS and store a value equal to data.
                var outcome = manager.SetSourceWebAppSettings(data.Uuid, data);
                Assert.Equal(InternalTypes.Device.OperationOutcome.SUCCESS, outcome);
                var sources = manager.AllSourceSettings["test1"];
                Assert.Equal(data, sources);
            }
            else
            {
                Assert.Fail("A Folder Id or Source Id may be null or empty");
            }
        }

        [Fact]
        public void Set_SourceSettings_Fail()
        {
            WebSettingsManager manager = CreateManager();

            var data = WebSettingsTestData.Sources["test1"];
            // data2 is only null-checked here; it is never passed to the manager.
            var data2 = WebSettingsTestData.Sources["test2"];
            var data3 = WebSettingsTestData.Folders["black"];
            var data4 = WebSettingsTestData.Folders["white"];

            if ((data3.FolderId is not null) &&
                (data4.FolderId is not null) &&
                (data.Uuid is not null) && 
                (data2.Uuid is not null))
            {
                manager.SetFolder(data3.FolderId, data3);
                manager.SetFolder(data4.FolderId, data4);
                var outcome = manager.SetSourceWebAppSettings(data.Uuid, data);
                Assert.Equal(InternalTypes.Device.OperationOutcome.SUCCESS, outcome);
                // Adding the same source a second time must report something other than SUCCESS.
                outcome = manager.SetSourceWebAppSettings(data.Uuid, data);
                Assert.NotEqual(InternalTypes.Device.OperationOutcome.SUCCESS, outcome);
            }
            else
            {
                Assert.Fail("A Folder Id or Source Id may be null or empty");
            }
        }

        [Fact]
        public void Delete_SourceSettings()
        {
            WebSettingsManager manager = CreateManager();

            var data = WebSettingsTestData.Sources["test1"];
            var data2 = WebSettingsTestData.Sources["test2"];
            var data3 = WebSettingsTestData.Folders["white"];
            var data4 = WebSettingsTestData.Folders["black"];
            var data5 = WebSettingsTestData.Folders["green"];

            if ((data.Uuid is not null) &&
                (data2.Uuid is not null) &&
                (data3.FolderId is not null) &&
                (data4.FolderId is not null) &&
                (data5.FolderId is not null))
            {
                manager.SetFolder(data3.FolderId, data3);
                manager.SetFolder(data4.FolderId, data4);
                // Three folders and two sources are set up, so the source count starts at 2.
                manager.SetFolder(data5.FolderId, data5);
                manager.SetSourceWebAppSettings(data.Uuid, data);
                manager.SetSourceWebAppSettings(data2.Uuid, data2);
                Assert.Equal(2, manager.AllSourceSettings.Count);

                // Deleting "test1" leaves one source, and indexing with "test1" then throws, which
                // shows the entry was removed rather than emptied.
                manager.DeleteSourceWebAppSettings(data.Uuid);
                Assert.Equal(1, manager.AllSourceSettings.Count);
                Assert.Throws<KeyNotFoundException>(() => manager.AllSourceSettings["test1"]);
            }
            else
            {
                Assert.Fail("A Folder Id or Source Id may be null or empty");
            }
        }

        [Fact]
        public void Delete_SourceSettings_Fail()
        {
            WebSettingsManager manager = CreateManager();

            var data = WebSettingsTestData.Sources["test1"];
            var data2 = WebSettingsTestData.Folders["white"];
            var data3 = WebSettingsTestData.Folders["black"];

            if ((data.Uuid is not null) &&
                (data2.FolderId is not null) &&
                (data3.FolderId is not null))
            {
                manager.SetFolder(data2.FolderId, data2);
                manager.SetFolder(data3.FolderId, data3);
                manager.SetSourceWebAppSettings(data.Uuid, data);
                // "test2" was never added, so the delete must return a non-SUCCESS outcome and
                // leave the single source in place.
                var outcome = manager.DeleteSourceWebAppSettings("test2");
                Assert.NotEqual(InternalTypes.Device.OperationOutcome.SUCCESS, outcome);
                Assert.Equal(1, manager.AllSourceSettings.Count);
            }
        }
        #endregion // WebSettings
        private WebSettingsManager CreateManager()
        {
            // The file-store factory and the store are NSubstitute fakes, so the manager needs no
            // real store to run.
            var fakeFactory = Substitute.For<IFileStoreFactory>();
            var fakeFileStore = Substitute.For<IFileStore<WebSettingsData>>();

            // ReturnsForAnyArgs makes Create hand back the same fake store whatever path or
            // interval the manager asks for.
            fakeFactory.Create<WebSettingsData>(Arg.Any<string>(), Arg.Any<TimeSpan>()).ReturnsForAnyArgs(fakeFileStore);
            // Every read of the store's Value returns WebSettingsData.Default, so each manager
            // starts from the default settings.
            fakeFileStore.Value.Returns(WebSettingsData.Default);

            return new WebSettingsManager(loggerFactory, fakeFactory);
        }
    }
}
