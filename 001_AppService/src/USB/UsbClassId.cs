/*
 * USB class identifiers numbered from 1, from Audio at 1 to Custom at 9.
 */
namespace AppService.USB;

public enum UsbClassId
{
    Audio = 1,
    HumanInterfaceDevice,
    Printer,
    Storage,
    Composite,
    Mouse,
    Keyboard,
    Digitizer,
    Custom,
}
