/*
 * Tests NmosStatusManager.UpdateCurrentlyConnectedServer with its dependencies faked, except for a
 * real NmosRegistryDiscoveryClient. CreateManager takes the chosen registry settings and uses them
 * to shape the settings-manager fake and the registry server provider fake, both its ServerList
 * and its TryGetManualServerAddress answer. The flag chooses between valid and invalid registry
 * data and sets what the R5-related setters on the IConvertIP fake return. The test expects
 * OperationOutcome.Success only in the true case.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using AppService;
using AppService.DeviceData;
using AppService.Network;
using AppService.NetworkDiscoverySettings;
using ConvertIP;
using ConvertIP.Types;
using Discovery.Interfaces;
using Discovery.Nmos;
using Discovery.NmosRegister;
using FileStore;
using InternalTypes.Device;
using InternalTypes.Network;
using InternalTypes.Nmos;
using Microsoft.Extensions.Logging;
using NSubstitute;
using Xunit;
using NmosApiVersion = ConvertIP.Types.NmosApiVersion;

namespace AppService.Nmos.Tests
{
    public class NmosStatusTests
    {
        /// <summary>
        /// The same factory is passed to the real discovery client and to the manager under test.
        /// </summary>
        private readonly ILoggerFactory loggerFactory;


        public NmosStatusTests()
        {
                loggerFactory = LoggerFactory.Create(builder =>
                {
                    builder.AddConsole();
                });
        }

         /// <summary>
        /// Test NMOS runtime status if user tries to change server manually.
        /// </summary>
        /// <param name="canConnectR5">Whether or not R5 should go into the status enum.</param>
        /// <param name="expectedToBeSuccess">If R5 should switch to a new server.</param>
        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public async void Test_SetRegistryStatus(bool canConnectR5, bool expectedToBeSuccess)
        {
            // The settings are chosen before the manager is built because CreateManager derives
            // the provider fakes from them.
            var expectedNewSettings = canConnectR5 ? NmosSettingsTestData.RegistryServerSettings1 : NmosSettingsTestData.RegistryServerInvalidSettings1;
            var manager = CreateManager(canConnectR5, expectedNewSettings);
            await manager.InitializeManagerAsync();
            // This checks for OperationOutcome.Success, while the settings tests check for Ok.
            OperationOutcome error = await manager.UpdateCurrentlyConnectedServer();
            var isSuccess = error == OperationOutcome.Success;

            Assert.Equal(expectedToBeSuccess, isSuccess);
        }

        // -------------- CREATE TEST SUBSTITUTES -------------------------
        private NmosStatusManager CreateManager(bool canConnectToR5, NmosRegistryServerSettings serverSettings)
        {
            // The settings-manager fake reports NMOS as enabled, a node port of 5050, and the
            // given registry settings unchanged.
            var mockedSettingsManager = Substitute.For<INmosSettingsManager>();
            mockedSettingsManager.RegistrySettings.ReturnsForAnyArgs(serverSettings);
            mockedSettingsManager.NodeSettings.ReturnsForAnyArgs(new NmosNodeSettings{Port = 5050});
            mockedSettingsManager.IsEnabled.ReturnsForAnyArgs(true);

            var mockedDeviceSettingsManager = Substitute.For<IDeviceSettingsManager>();
            // The device identity is DeviceIdentity.Empty.
            mockedDeviceSettingsManager.DeviceIdentity.ReturnsForAnyArgs(DeviceIdentity.Empty);

            var mockedNmosRegistryServerProvider = Substitute.For<INmosRegistryServerProvider>();
            var serverInformation = serverSettings.ManualAddress != string.Empty
                ? new NmosRegistryServerInformation
                {
                    Query = new NmosRegistryServiceInformation(NmosAnnouncementMethod.None, "100.100.100.100", 5050,
                        new List<InternalTypes.Nmos.NmosApiVersion>{InternalTypes.Nmos.NmosApiVersion.V1_2, InternalTypes.Nmos.NmosApiVersion.V1_3},
                        130, NmosHttpProtocol.Http, false),
                    Registration = new NmosRegistryServiceInformation(NmosAnnouncementMethod.None, "100.100.100.100", 5055,
                        new List<InternalTypes.Nmos.NmosApiVersion>{InternalTypes.Nmos.NmosApiVersion.V1_2, InternalTypes.Nmos.NmosApiVersion.V1_3},
                        130, NmosHttpProtocol.Http, false)
                }
                : new NmosRegistryServerInformation();

            mockedNmosRegistryServerProvider.ServerList.ReturnsForAnyArgs(new List<NmosRegistryServerInformation>{serverInformation});
            // Plain Returns matches only when the argument equals serverSettings. The answer is
            // built from those settings: a null address becomes empty, a missing port becomes 0
            // through GetValueOrDefault, and the version list holds just the configured version.
            mockedNmosRegistryServerProvider
                .TryGetManualServerAddress(serverSettings)
                .Returns(Task.FromResult(new NmosRegistryServerInformation
                {
                    Query = new NmosRegistryServiceInformation(NmosAnnouncementMethod.None, serverSettings.ManualAddress ?? string.Empty,
                        serverSettings.ManualQueryPort.GetValueOrDefault(),
                        new List<InternalTypes.Nmos.NmosApiVersion>{serverSettings.ApiVersion}, null, null, null),
                    Registration = new NmosRegistryServiceInformation(NmosAnnouncementMethod.None, serverSettings.ManualAddress ?? string.Empty,
                        serverSettings.ManualRegistrationPort.GetValueOrDefault(),
                        new List<InternalTypes.Nmos.NmosApiVersion>{serverSettings.ApiVersion}, null, null, null)
                }));

            var mockedHttpClientProvider = Substitute.For<IHttpClientProvider>();
            // The HttpClient sends through a substituted handler, so the discovery client's
            // requests go to the fake instead of the network.
            var handler = Substitute.For<HttpMessageHandler>();
            mockedHttpClientProvider.Client.Returns(new HttpClient(handler));

            // This real client is the only entry in the discovery client list given to the
            // manager.
            var discovery = new NmosRegistryDiscoveryClient("test_client", loggerFactory, mockedHttpClientProvider);
            var discoveryClientList = new List<IDeviceDiscoveryClient>{discovery};
            var mockConvertIp = Substitute.For<IConvertIP>();
            // These are the same values as in the settings tests, written with named tuple
            // elements.
            mockConvertIp.GetNmosNodeSettings().ReturnsForAnyArgs((NicInfo: "testname", Hostname: "testname", FriendlyName: "testname", Port: 0));
            mockConvertIp.SetNmosNodeInterface(0, 0).ReturnsForAnyArgs(canConnectToR5);
            mockConvertIp.GetNmosRegistryServerSettings().ReturnsForAnyArgs((EnableNmosRegistry: true, SelectionMethod: NmosRegistryServerSelectionType.Manual, NmosVersion: NmosApiVersion.V1_3, ManualAddress: "testname", ManualRegisterPort: 0));
            mockConvertIp.SetNmosRegistryServerSettings(NmosRegistryServerSelectionType.Manual, NmosApiVersion.V1_3, false, string.Empty, 0).ReturnsForAnyArgs(canConnectToR5);
            var networkControlInterfaceManager = Substitute.For<INetworkControlInterfaceManager>();
            networkControlInterfaceManager.ControlInterface.ReturnsForAnyArgs(NetworkConnector.Control);
            // The status provider, network status and discovery settings are bare substitutes, and
            // the network settings fake reports an empty read-only set of interface configs.
            var mockStatusProvider = Substitute.For<IR5StatusProvider>();
            var mockNetworkSettings = Substitute.For<INetworkSettingsManager>();
            mockNetworkSettings.AllNetworkInterfaceSettings.Returns(new Dictionary<string, EthernetInterfaceConfig>().AsReadOnly());
            var mockNetworkStatus = Substitute.For<INetworkStatusManager>();
            var mockNetworkDiscoverySettings = Substitute.For<INetworkDiscoverySettingsManager>();
            return new NmosStatusManager(loggerFactory, mockConvertIp, mockedNmosRegistryServerProvider, discoveryClientList, mockedSettingsManager, mockedDeviceSettingsManager, networkControlInterfaceManager, mockStatusProvider, mockNetworkSettings, mockNetworkStatus, mockNetworkDiscoverySettings);
        }
    }
}
