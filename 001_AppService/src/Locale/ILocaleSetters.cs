/*
 * Sets the keyboard layout asynchronously and returns an OperationOutcome.
 */
using InternalTypes.Device;
using InternalTypes.Locale;

namespace AppService.Locale;

public interface ILocaleSetters
{
    Task<OperationOutcome> SetKeyboardLayout(KeyboardLayout keyboardLayout);
}
