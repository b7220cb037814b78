/*
 * Exposes the current and available keyboard layouts and changes the layout asynchronously,
 * reporting an outcome.
 */
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.Controllers.PublicDataAdapters.Locale;

public interface ILocaleAdapter : IPublicDataEventSource
{
    KeyboardLayout CurrentKeyboardLayout { get; }

    List<KeyboardLayout> AvailableLayouts { get; }

    Task<OperationOutcome> SetKeyboardLayout(KeyboardCode keyboardLayout);
}
