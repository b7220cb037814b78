/*
 * Unit tests for the locale manager's keyboard-layout changes, each building a manager with
 * CreateManager, initializing it and then calling SetKeyboardLayout. The file store stub supplies
 * the saved layout, and the keyboard layout provider stub offers two layouts and reports whether a
 * change succeeds. The mapper stub converts each provider layout into the app's layout type.
 */
using AppService.USB;
using AutoMapper;
using FileStore;
using InternalTypes.Device;
using InternalTypes.Locale;
using Microsoft.Extensions.Logging;
using NSubstitute;
using Xunit;

namespace AppService.Locale.Tests
{
    public class LocaleManagerTests
    {
        private readonly ILoggerFactory loggerFactory;

        public LocaleManagerTests()
        {
            // A real console logger factory, so the manager's log output appears when tests run.
            this.loggerFactory = LoggerFactory.Create(builder => { builder.AddConsole(); });
        }

        [Fact]
        public async void SetKeyboardLayout_Valid()
        {
            // Matches the mapped form of the first available layout field for field, so it is a
            // layout the provider offers and differs from the stored default.
            KeyboardLayout keyboardLayout = new()
            {
                Name = "ca",
                ShortDescription = "fr",
                Description = "French (Canada)",
                IsVariant = true,
            };

            // The provider accepts the change, so CurrentKeyboardLayout is expected to become the
            // requested layout.
            LocaleManager manager = CreateManager(true, KeyboardLayout.DefaultLayout);
            await manager.InitializeManagerAsync();

            await manager.SetKeyboardLayout(keyboardLayout);

            KeyboardLayout actualNewMode = manager.CurrentKeyboardLayout;

            Assert.Equal(actual: actualNewMode, expected: keyboardLayout);
        }

        [Fact]
        public async void SetKeyboardLayout_AlreadyPresent()
        {
            KeyboardLayout keyboardLayout = KeyboardLayout.DefaultLayout;

            // The stored layout and the requested layout are both the default, so the manager
            // should report AlreadyDone and not call the provider as a change.
            LocaleManager manager = CreateManager(true, KeyboardLayout.DefaultLayout);
            await manager.InitializeManagerAsync();

            OperationOutcome result = await manager.SetKeyboardLayout(keyboardLayout);

            Assert.Equal(actual: result, expected: OperationOutcome.AlreadyDone);
        }

        [Fact]
        public async void SetKeyboardLayout_LinuxError()
        {
            KeyboardLayout keyboardLayout = new()
            {
                Name = "ca",
                ShortDescription = "fr",
                Description = "French (Canada)",
                IsVariant = true,
            };

            // The provider refuses every change here, so setting an available layout is expected
            // to report Failure.
            LocaleManager manager = CreateManager(false, KeyboardLayout.DefaultLayout);
            await manager.InitializeManagerAsync();

            OperationOutcome result = await manager.SetKeyboardLayout(keyboardLayout);

            Assert.Equal(actual: result, expected: OperationOutcome.Failure);
        }

        /// <summary>
        /// canChangeLayout is what TrySetKeyboardLayout returns for every call; currentLayout is
        /// the layout the stored LocaleData reports at initialization.
        /// </summary>
        private LocaleManager CreateManager(bool canChangeLayout, KeyboardLayout currentLayout)
        {
            IFileStoreFactory fileStoreFactory = Substitute.For<IFileStoreFactory>();
            IFileStore<LocaleData> savedFileStore = Substitute.For<IFileStore<LocaleData>>();

            fileStoreFactory.Create<LocaleData>(Arg.Any<string>(), Arg.Any<TimeSpan>()).ReturnsForAnyArgs(
                savedFileStore);
            // Returns is given a fixed object, so every read of Value yields this same LocaleData
            // instance.
            savedFileStore.Value.Returns(
                new LocaleData()
                {
                    KeyboardLayout = currentLayout,
                });

            // The two layouts the provider advertises: French (Canada) as a variant and English
            // (US) as a base layout.
            LinuxExt.KeyboardLayout kbLayout1 = new()
            {
                Name = "ca",
                ShortDescription = "fr",
                Description = "French (Canada)",
                IsVariant = true,
            };

            LinuxExt.KeyboardLayout kbLayout2 = new()
            {
                Name = "us",
                ShortDescription = "en",
                Description = "English (US)",
                IsVariant = false,
            };

            LinuxExt.Interfaces.IKeyboardLayoutProvider kbLayoutProvider = Substitute.For<LinuxExt.Interfaces.IKeyboardLayoutProvider>();
            kbLayoutProvider.AvailableLayouts.Returns(new List<LinuxExt.KeyboardLayout>() { kbLayout1, kbLayout2 });
            kbLayoutProvider.TrySetKeyboardLayout(Arg.Any<LinuxExt.KeyboardLayout>(), Arg.Any<bool>()).ReturnsForAnyArgs(canChangeLayout);

            IMapper mapper = Substitute.For<IMapper>();
            // Configured only for these exact provider instances; each maps to an app layout with
            // the same field values.
            mapper.Map<KeyboardLayout>(kbLayout1).Returns(
                new KeyboardLayout()
                {
                    Name = "ca",
                    ShortDescription = "fr",
                    Description = "French (Canada)",
                    IsVariant = true,
                });

            mapper.Map<KeyboardLayout>(kbLayout2).Returns(
                new KeyboardLayout()
                {
                    Name = "us",
                    ShortDescription = "en",
                    Description = "English (US)",
                    IsVariant = false,
                });

            // No calls are configured on the USB receiver stub.
            IUsbReceiverProvider usbReceiverProvider = Substitute.For<IUsbReceiverProvider>();

            return new LocaleManager(this.loggerFactory, mapper, fileStoreFactory, kbLayoutProvider, usbReceiverProvider);
        }
    }
}
