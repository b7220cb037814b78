/*
 * Tests DiagnosticR5Manager against an IConvertIP substitute whose diagnostic reads are filled
 * from DiagnosticR5TestData through a real AutoMapper built from ConvertIPMappingProfile. Each
 * test initializes the manager first, calls one update or set method, and expects Success. The
 * control-settings test also reads the applied jitter back through ControlSettings.
 */
using System;
using System.IO;
using System.Linq;
using AppService.AutoMapperProfile;
using AppService.DeviceData;
using AutoMapper;
using ConvertIP;
using ConvertIP.Types;
using InternalTypes.Device;
using InternalTypes.Diagnostics;
using InternalTypes.Streaming;
using LinuxExt.Info;
using Microsoft.Extensions.Logging;
using NSubstitute;
using NSubstitute.Extensions;
using Xunit;
using SourceSettings = AppService.SourcesSettings.SourceSettings;

namespace AppService.Diagnostics.Tests
{
    public class DiagnosticR5Tests
    {
        private readonly ILoggerFactory loggerFactory;

        public DiagnosticR5Tests()
        {
            loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
        }

        [Fact]
        public async void Test_UpdateDiagnosticR5Status()
        {
            var manager = CreateManager();
            await manager.InitializeManagerAsync();
            OperationOutcome result = await manager.UpdateDiagnosticR5StatusAsync();
            Assert.Equal(OperationOutcome.Success, result);
        }

        [Fact]
        public async void Test_SetControlSettings()
        {
            var manager = CreateManager();
            await manager.InitializeManagerAsync();
            OperationOutcome result = await manager.SetR5DiagnosticControlSettingsAsync(DiagnosticR5TestData.R5DiagnosticControlSettings);
            // The set call succeeded against a substitute that accepts any control settings, so
            // ControlSettings is expected to carry the jitter of 2 from the test data.
            Assert.Equal(2, manager.ControlSettings.DiagExpectedJitter);
            Assert.Equal(OperationOutcome.Success, result);
        }

        [Fact]
        public async void Test_SetOtherSettings()
        {
            var manager = CreateManager();
            await manager.InitializeManagerAsync();
            OperationOutcome result = await manager.SetDiagnosticOtherSettingsAsync(DiagnosticR5TestData.OtherSettings);
            Assert.Equal(OperationOutcome.Success, result);
        }

        [Fact]
        public async void Test_GetDataConfig()
        {
            var manager = CreateManager();
            await manager.InitializeManagerAsync();
            OperationOutcome result = await manager.UpdateDiagnosticDataConfigAsync();
            Assert.Equal(OperationOutcome.Success, result);
        }

        /// <summary>
        /// A real mapper, not a substitute, is used so that the profile's mappings produce the
        /// stubbed return values and are also available to the manager.
        /// </summary>
        private DiagnosticR5Manager CreateManager()
        {
            // Create AutoMapper profiles
            var configuration = new MapperConfiguration(mc =>
            {
                mc.AddProfile(new ConvertIPMappingProfile());
            });
            var mapper = configuration.CreateMapper();

            // Mock IConvertIP
            IConvertIP convertIPMock = Substitute.For<IConvertIP>();
            // Both setters report success for any argument.
            convertIPMock.SetControlSettings(Arg.Any<TelemetryControlSettings>()).Returns(true);
            convertIPMock.SetOtherSettings(Arg.Any<OtherSettings>()).Returns(true);
            // The lambda form maps the test data again on each call, so each read returns a newly
            // mapped TelemetryInfo.
            convertIPMock.GetR5StreamingData().Returns(args => mapper.Map<TelemetryInfo>(DiagnosticR5TestData.R5DiagnosticData));

            // The array is fixed at three slots and filled in order, so slots the test data does
            // not fill stay null, and the test data must hold at most three service statuses.
            ConvertIP.Types.ServiceStatus[] mockedServerStatuses = new ConvertIP.Types.ServiceStatus[3];
            // If the test data has no service list, all three slots stay null.
            if (DiagnosticR5TestData.DeviceStatus.ServicesStatus != null)
            {
                int index = 0;
                foreach (var serviceStatus in DiagnosticR5TestData.DeviceStatus.ServicesStatus)
                {
                    mockedServerStatuses[index++] = mapper.Map<ConvertIP.Types.ServiceStatus>(serviceStatus);
                }
            }
            // The tuple is built per call, but every call returns the same status array instance.
            convertIPMock.GetDiagnosticDeviceStatus().Returns(
                args => (
                    DiagnosticR5TestData.DeviceStatus.IsNmosResourcesRegistered,
                    DiagnosticR5TestData.DeviceStatus.Reserved,
                    mapper.Map<ConvertIP.Types.ServerStatus>(DiagnosticR5TestData.DeviceStatus.RegistryServer),
                    mockedServerStatuses
                )
            );

            // Mock ICipDiagnosticsProvider
            var cipDiagnosticsProviderMock = Substitute.For<ICipDiagnosticsProvider>();

            // The CIP diagnostics provider substitute is passed with no stubs.
            var manager = new DiagnosticR5Manager(loggerFactory, mapper, convertIPMock, cipDiagnosticsProviderMock);

            return manager;
        }
    }
}
