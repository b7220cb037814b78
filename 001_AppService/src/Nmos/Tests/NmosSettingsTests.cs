/*
 * xUnit tests that drive NmosSettingsManager against NSubstitute fakes for the file store factory,
 * IConvertIP and the control-interface manager. CreateManager builds a fresh manager for each
 * case, and its flag sets what the fake node-interface and registry-server setters return. Each
 * test calls InitializeManagerAsync, then SetNmosSettingsAsync, then checks whether the outcome
 * matches the expected value for that flag.
 */
using System;
using System.IO;
using FileStore;
using AppService.Network;
using ConvertIP;
using ConvertIP.Types;
using InternalTypes.Network;
using InternalTypes.Nmos;
using Microsoft.Extensions.Logging;
using NSubstitute;
using Xunit;
using NmosApiVersion = ConvertIP.Types.NmosApiVersion;

namespace AppService.Nmos.Tests
{
    public class NmosSettingsTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test case, so each case gets its own
        /// console logger factory.
        /// </summary>
        private readonly ILoggerFactory loggerFactory;

        public NmosSettingsTests()
        {
                loggerFactory = LoggerFactory.Create(builder =>
                {
                    builder.AddConsole();
                });
        }

        /// <summary>
        /// Test user setting nmos node settings.
        /// </summary>
        /// <param name="canConnectR5">Whether or not R5 should say it was successful.</param>
        /// <param name="expectedSuccess">If R5 should be successful or not.</param>
        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public async void Test_SetNodeSettings(bool canConnectR5, bool expectedSuccess)
        {
            var manager = CreateManager(canConnectR5);
            await manager.InitializeManagerAsync();
            var expectedNewSettings = NmosSettingsTestData.NodeSettings1;
            // Only the node part carries test data here, while the registry part is a default
            // instance.
            await manager.SetNmosSettingsAsync(true, expectedNewSettings, new NmosRegistryServerSettings());
            var actualNewMode = manager.NodeSettings;
            // This uses the == operator of the node settings type: with flag true the test expects
            // NodeSettings to equal NodeSettings1 afterwards, and with false it expects them to
            // differ.
            var isSuccess = actualNewMode == NmosSettingsTestData.NodeSettings1;

            Assert.Equal(expectedSuccess, isSuccess);
        }

        /// <summary>
        /// Test user setting nmos registry settings.
        /// </summary>
        /// <param name="canConnectR5">Whether or not R5 should go into the status enum.</param>
        /// <param name="expectedToBeSuccess">If R5 should switch to a new server.</param>
        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public async void Test_SetRegistrySettings(bool canConnectR5, bool expectedToBeSuccess)
        {
            var manager = CreateManager(canConnectR5);
            await manager.InitializeManagerAsync();
            // The true case pairs valid registry data with a registry setter fake that returns
            // true, and the false case pairs invalid data with a fake that returns false.
            var expectedNewSettings = canConnectR5 ? NmosSettingsTestData.RegistryServerSettings1 : NmosSettingsTestData.RegistryServerInvalidSettings1;
            var result = await manager.SetNmosSettingsAsync(true, new NmosNodeSettings(), expectedNewSettings);
            // The result counts as success only when it is OperationOutcome.Ok.
            var isSucess = result == InternalTypes.Device.OperationOutcome.Ok;

            Assert.Equal(expectedToBeSuccess, isSucess);
        }

        // -------------- CREATE TEST SUBSTITUTES -------------------------
        private NmosSettingsManager CreateManager(bool canConnectToR5)
        {
            // The factory returns the same fake store for any name and time span, and that store
            // starts with an empty NmosSettingsData, so nothing is read from disk.
            var mockFileStoreFactory = Substitute.For<IFileStoreFactory>();
            var mockFileStore = Substitute.For<IFileStore<NmosSettingsData>>();
            mockFileStoreFactory.Create<NmosSettingsData>(Arg.Any<string>(), Arg.Any<TimeSpan>()).ReturnsForAnyArgs(mockFileStore);
            mockFileStore.Value.Returns(new NmosSettingsData());
            var mockConvertIp = Substitute.For<IConvertIP>();
            // With ReturnsForAnyArgs, each setup matches calls with any arguments, so the argument
            // values written here do not narrow the match.
            mockConvertIp.SetNmosEnabled(default).ReturnsForAnyArgs(true);
            // The node settings read back as three strings and port 0.
            mockConvertIp.GetNmosNodeSettings().ReturnsForAnyArgs(("testname", "testname", "testname", 0));
            // This setup and the registry setter below are the only ones that depend on the flag.
            mockConvertIp.SetNmosNodeInterface(0, 0).ReturnsForAnyArgs(canConnectToR5);
            mockConvertIp.GetNmosRegistryServerSettings().
                ReturnsForAnyArgs((true, NmosRegistryServerSelectionType.Manual, NmosApiVersion.V1_3, "testname", 0));
            mockConvertIp.SetNmosRegistryServerSettings(NmosRegistryServerSelectionType.Manual, NmosApiVersion.V1_3, false, string.Empty, 0).ReturnsForAnyArgs(canConnectToR5);
            var networkControlInterfaceManager = Substitute.For<INetworkControlInterfaceManager>();
            // The control interface is fixed to NetworkConnector.Control.
            networkControlInterfaceManager.ControlInterface.ReturnsForAnyArgs(NetworkConnector.Control);
            return new NmosSettingsManager(loggerFactory, mockFileStoreFactory, mockConvertIp, networkControlInterfaceManager);
        }
    }


}
