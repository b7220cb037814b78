/*
 * Reads the X keyboard layout catalogue once, at construction, into a flat list and later applies
 * a chosen entry by running setxkbmap. The list holds each layout followed directly by its
 * variants, and each variant carries its parent layout code so it can be applied as a
 * layout/variant pair. Both public actions first run udevadm settle so pending device events are
 * handled before the mapping changes. They then run their command through the injected process
 * provider and return true only on exit code 0. A non-zero code is logged and returned as false
 * rather than thrown.
 */
namespace LinuxExt.Providers
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using LinuxExt.Interfaces;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Keyboard layout provider. This class will be in charge of reading
    /// the Linux keyboard layout setting and apply changes so hardware keys
    /// can correctly generate the expected characters based on the selected
    /// layout for the correspondent language.
    /// </summary>
    public class KeyboardLayoutProvider : IKeyboardLayoutProvider
    {
        /// <summary>
        /// Prefix put in front of this provider's log messages so they can be told apart from other
        /// providers.
        /// </summary>
        private const string ProviderTag = "[Linux/KeyboardLayout]";

        /// <summary>
        /// The layout catalogue read by LoadConfigurationFile; if it is absent, AvailableLayouts
        /// stays empty for the object's whole life.
        /// </summary>
        private const string SystemKeyboardLayoutXmlFilePath = "/usr/share/X11/xkb/rules/base.xml";
        private const string SetKeyboardMapCommand = "/usr/bin/setxkbmap";
        private const string ShCommandPath = "/bin/sh";
        private const string OverwriteXSessionKeyboardMappingScriptPath = "/usr/local/bin/init-chromium.sh";
        private const string UdevAdmCommand = "/bin/udevadm";
        private const string UdevAdmCommandSettleArgument = "settle";
        /// <summary>
        /// Switches passed to setxkbmap. A layout named us becomes "-layout us"; a variant intl of
        /// us becomes "-layout us -variant intl".
        /// </summary>
        private const string LayoutParameter = "-layout";
        private const string VariantParameter = "-variant";

        /// <summary>
        /// Built once in the constructor. AvailableLayouts hands out this same list instance rather
        /// than a copy.
        /// </summary>
        private readonly List<KeyboardLayout> layouts;
        private readonly ILinuxProcessControlProvider processProvider;
        private readonly ILogger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyboardLayoutProvider"/> class.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="processProvider">Process provider.</param>
        public KeyboardLayoutProvider(
            ILogger<KeyboardLayoutProvider> logger,
            ILinuxProcessControlProvider processProvider)
        {
            this.logger = logger;
            this.processProvider = processProvider;

            // Loading runs after the logger is assigned because LoadConfigurationFile logs when
            // the file is missing. XML read errors are not caught there, so they surface from the
            // constructor.
            this.layouts = this.LoadConfigurationFile();
        }

        /// <inheritdoc/>
        public List<KeyboardLayout> AvailableLayouts => this.layouts;

        /// <inheritdoc/>
        public bool TrySetKeyboardLayout(KeyboardLayout layout, bool logAudits)
        {
            // The settle result is only logged; the layout change goes ahead even if settling
            // failed.
            this.WaitForUdevToSettle();

            string argument;
            // A variant name is only valid within its parent layout, so both codes are passed; a
            // plain layout needs only its own name.
            if (layout.IsVariant)
            {
                argument = $"{LayoutParameter} {layout.ParentLayoutCode} {VariantParameter} {layout.Name}";
            }
            else
            {
                argument = $"{LayoutParameter} {layout.Name}";
            }

            string standardOutput;
            string standardError;
            // Standard error is redirected so that a failure's message can go into the log entry
            // below.
            var returnCode = this.processProvider.Execute(
                SetKeyboardMapCommand,
                argument,
                ProcessStartType.Wait,
                out standardOutput,
                true,
                out standardError);
            // Any non-zero exit code counts as failure; the audit entry below is then never
            // written.
            if (returnCode is not 0)
            {
                this.logger.LogError(
                    "{ProviderTag} Failed to set the keyboard layout - {Description}. Code: {ReturnCode} {Error}",
                    KeyboardLayoutProvider.ProviderTag,
                    $"{KeyboardLayoutProvider.SetKeyboardMapCommand} {argument}",
                    returnCode,
                    standardError);
                return false;
            }

            // The audit entry is written only when the caller asks for it and the command
            // succeeded.
            if (logAudits)
            {
                this.logger.LogInformation("[Audit] Keyboard layout was changed to {Name}:{Description}.", layout.Name, layout.Description);
            }

            return true;
        }

        /// <inheritdoc/>
        public bool TryOverwriteXSessionKeyboardMapping()
        {
            this.WaitForUdevToSettle();

            string standardError;
            string standardOutput;
            // The script path is passed as an argument to /bin/sh, so sh interprets it whatever
            // its own first line says.
            var returnCode = this.processProvider.Execute(
                KeyboardLayoutProvider.ShCommandPath,
                KeyboardLayoutProvider.OverwriteXSessionKeyboardMappingScriptPath,
                ProcessStartType.Wait,
                out standardOutput,
                true,
                out standardError);
            if (returnCode is not 0)
            {
                this.logger.LogError(
                    "{ProviderTag} Failed to overwrite the X session keyboard mapping. Code: {ReturnCode} {Error}",
                    KeyboardLayoutProvider.ProviderTag,
                    returnCode,
                    standardError);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns an empty list, not null, when the catalogue file is missing.
        /// </summary>
        private List<KeyboardLayout> LoadConfigurationFile()
        {
            var list = new List<KeyboardLayout>();

            if (File.Exists(KeyboardLayoutProvider.SystemKeyboardLayoutXmlFilePath))
            {
                // With Ignore, a DOCTYPE in the file is skipped instead of making the reader
                // throw, as the default Prohibit setting would.
                var settings = new XmlReaderSettings()
                {
                    DtdProcessing = DtdProcessing.Ignore,
                };
                using var reader = XmlReader.Create(KeyboardLayoutProvider.SystemKeyboardLayoutXmlFilePath, settings);

                // Matches elements named layout at any depth in the document, not only direct
                // children of one parent.
                var layouts = XDocument.Load(reader).Descendants().Where(x => x.Name == "layout");
                foreach (var layout in layouts)
                {
                    // A layout without a configItem passes null, which ParseConfigItems turns into
                    // three empty strings.
                    var (layoutCode, layoutDescription, layoutShortDescription) = KeyboardLayoutProvider.ParseConfigItems(layout.Element("configItem")?.Elements());

                    list.Add(new KeyboardLayout
                    {
                        Name = layoutCode,
                        Description = layoutDescription,
                        ShortDescription = layoutShortDescription,
                        IsVariant = false,
                    });

                    // Each configItem of a variant yields one entry, so a variant with no
                    // configItem adds nothing and one with two adds two.
                    var variants = layout.Descendants().Where(x => x.Name == "variant");
                    var variantsList = new List<KeyboardLayout>();
                    foreach (var variant in variants)
                    {
                        foreach (var variantConfig in variant.Elements("configItem"))
                        {
                            var (name, description, shortDescription) = KeyboardLayoutProvider.ParseConfigItems(variantConfig.Elements());
                            variantsList.Add(new KeyboardLayout
                            {
                                Name = name,
                                Description = description,
                                ShortDescription = shortDescription,
                                IsVariant = true,
                                ParentLayoutCode = layoutCode,
                            });
                        }
                    }

                    // Variants are appended straight after their parent, giving the order: layout,
                    // its variants, next layout.
                    list.AddRange(variantsList);
                }
            }
            else
            {
                this.logger.LogError("{ProviderTag} Unable to locate file {FileLocation} for keyboard layout.", KeyboardLayoutProvider.ProviderTag, KeyboardLayoutProvider.SystemKeyboardLayoutXmlFilePath);
            }

            return list;
        }

        /// <summary>
        /// Blocks until udevadm settle returns. A failure is logged but not reported to the caller,
        /// which carries on regardless.
        /// </summary>
        private void WaitForUdevToSettle()
        {
            string standardError;
            string standardOutput;
            var returnCode = this.processProvider.Execute(
                KeyboardLayoutProvider.UdevAdmCommand,
                KeyboardLayoutProvider.UdevAdmCommandSettleArgument,
                ProcessStartType.Wait,
                out standardOutput,
                true,
                out standardError);

            if (returnCode is not 0)
            {
                this.logger.LogError(
                    "{ProviderTag} Failed to wait for udev to settle. Code: {ReturnCode} {Error}",
                    KeyboardLayoutProvider.ProviderTag,
                    returnCode,
                    standardError);
            }
        }

        /// <summary>
        /// Reads only the direct name, shortDescription and description children and ignores any
        /// others; a missing child stays an empty string, and a repeated one keeps the last value.
        /// For example, name "us" and description "English (US)" give ("us", "English (US)", "").
        /// </summary>
        internal static (string Name, string Description, string ShortDescription) ParseConfigItems(IEnumerable<XElement>? configElements)
        {
            var name = string.Empty;
            var description = string.Empty;
            var shortDescription = string.Empty;

            foreach (var element in configElements ?? Enumerable.Empty<XElement>())
            {
                if (element.Name == "name")
                {
                    name = element.Value;
                }
                else if (element.Name == "shortDescription")
                {
                    shortDescription = element.Value;
                }
                else if (element.Name == "description")
                {
                    description = element.Value;
                }
            }

            return (name, description, shortDescription);
        }
    }
}
