/*
 * Exposes the locale manager's keyboard layout settings in public form and republishes its
 * changes. The constructor subscribes to the manager's InternalDataChanged event and takes mapped
 * snapshots of the available and current layouts. SetKeyboardLayout passes a request straight to
 * the manager. The cached current layout changes only when the manager later raises a change
 * carrying a KeyboardLayout, which the handler maps and re-raises as PublicDataChanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using AppService.Locale;

using AutoMapper;

using FrameworkExt;

using InternalTypes.Device;
using InternalTypes.Locale;

using Microsoft.Extensions.Logging;

using SignalR.Events;

namespace AppService.Controllers.PublicDataAdapters.Locale
{
    public class LocaleAdapter : ILocaleAdapter, IPublicDataEventSource
    {
        private readonly ILogger logger;

        private readonly ILocaleManager localeManager;

        private readonly IMapper mapper;

        /// <summary>
        /// Mapped once in the constructor and not refreshed by any code here, so later changes to
        /// the manager's available layouts do not show up through this adapter.
        /// </summary>
        private readonly List<KeyboardLayout> availableLayouts;

        private KeyboardLayout currentLayout;

        public event System.EventHandler<FrameworkExt.EventArgs<(DataOperation, object)>> PublicDataChanged;

        public KeyboardLayout CurrentKeyboardLayout => currentLayout;

        public List<KeyboardLayout> AvailableLayouts => availableLayouts;

        private static string AdapterTag => "[Adapter/Settings/KeyboardLayout]";

        public LocaleAdapter(ILogger<LocaleAdapter> logger, IMapper mapper, ILocaleManager localeManager)
        {
            this.logger = logger;
            this.mapper = mapper;
            this.localeManager = localeManager;
            localeManager.InternalDataChanged += InternalSettingsDataChangedHandler;
            availableLayouts = mapper.Map<List<KeyboardLayout>>(localeManager.AvailableLayouts);
            currentLayout = mapper.Map<KeyboardLayout>(localeManager.CurrentKeyboardLayout);
            logger.LogInformation("{AdapterTag} Finished initialization.", AdapterTag);
        }

        public Task<OperationOutcome> SetKeyboardLayout(KeyboardCode keyboardLayout)
        {
            return localeManager.SetKeyboardLayout(mapper.Map<InternalTypes.Locale.KeyboardLayout>(keyboardLayout));
        }

        private void InternalSettingsDataChangedHandler(object sender, FrameworkExt.EventArgs<(DataOperation, object)> args)
        {
            (DataOperation dataOperation, object response) = args.Value;
            // A null payload is logged and dropped, leaving the cached layout and subscribers
            // untouched.
            if (response == null)
            {
                logger.LogWarning("{AdapterTag} Couldn't update public data: args was null.", AdapterTag);
                return;
            }

            // Payloads of any other type are ignored without a log. The raised event carries the
            // mapped public layout and forwards the original DataOperation unchanged.
            if (response is InternalTypes.Locale.KeyboardLayout newLayout)
            {
                currentLayout = mapper.Map<KeyboardLayout>(newLayout);
                PublicDataChanged?.Invoke(this, new FrameworkExt.EventArgs<(DataOperation, object)>((dataOperation, currentLayout)));
            }
        }
    }
}
