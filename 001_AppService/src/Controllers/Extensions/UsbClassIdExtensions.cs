/*
 * Translates USB class identifiers between the public DTO enum, the internal USB.UsbClassId and
 * the native RxMgrClass flags, and groups classes into USB families. ToDTO and ToInternal are
 * mirror-image one-to-one maps. ToManaged first reduces a possibly combined native flag value to a
 * single class and then maps it. Every switch ends in a fallback of Custom or Others, so
 * unrecognised values never throw.
 */
using NativeMethods.USB;

namespace AppService.Controllers.Extensions;

public static class UsbClassIdExtensions
{
    public static UsbClassId ToDTO(this USB.UsbClassId classId) =>
        classId switch
        {
            USB.UsbClassId.Custom => UsbClassId.Custom,
            USB.UsbClassId.Audio => UsbClassId.Audio,
            USB.UsbClassId.HumanInterfaceDevice => UsbClassId.HumanInterfaceDevice,
            USB.UsbClassId.Printer => UsbClassId.Printer,
            USB.UsbClassId.Storage => UsbClassId.Storage,
            USB.UsbClassId.Composite => UsbClassId.Composite,
            USB.UsbClassId.Mouse => UsbClassId.Mouse,
            USB.UsbClassId.Keyboard => UsbClassId.Keyboard,
            USB.UsbClassId.Digitizer => UsbClassId.Digitizer,
            _ => UsbClassId.Custom
        };

    public static USB.UsbClassId ToInternal(this UsbClassId classId) =>
        classId switch
        {
            UsbClassId.Custom => USB.UsbClassId.Custom,
            UsbClassId.Audio => USB.UsbClassId.Audio,
            UsbClassId.HumanInterfaceDevice => USB.UsbClassId.HumanInterfaceDevice,
            UsbClassId.Printer => USB.UsbClassId.Printer,
            UsbClassId.Storage => USB.UsbClassId.Storage,
            UsbClassId.Composite => USB.UsbClassId.Composite,
            UsbClassId.Mouse => USB.UsbClassId.Mouse,
            UsbClassId.Keyboard => USB.UsbClassId.Keyboard,
            UsbClassId.Digitizer => USB.UsbClassId.Digitizer,
            _ => USB.UsbClassId.Custom
        };

    /// <summary>
    /// Returns one managed class even when classId has several flags set, because only the first
    /// match in the scan is kept.
    /// </summary>
    public static USB.UsbClassId ToManaged(this RxMgrClass classId)
    {
        RxMgrClass foundClass = RxMgrClass.None;
        // Scanning from the highest enum value down means that when several flags are present, the
        // highest-valued one wins. Putting the loop in ascending order would change which class a
        // combined value reports.
        foreach (RxMgrClass usbClass in Enum.GetValues<RxMgrClass>().OrderDescending())
        {
            if (classId.HasFlag(usbClass))
            {
                foundClass = usbClass;
                // Stops at the first match so that lower-valued flags cannot overwrite it.
                break;
            }
        }

        // If no flag matched, foundClass is still None and the device is reported as Custom.
        return foundClass switch
        {
            RxMgrClass.None => USB.UsbClassId.Custom,
            RxMgrClass.Audio => USB.UsbClassId.Audio,
            RxMgrClass.Hid => USB.UsbClassId.HumanInterfaceDevice,
            RxMgrClass.Printer => USB.UsbClassId.Printer,
            RxMgrClass.Storage => USB.UsbClassId.Storage,
            RxMgrClass.Composite => USB.UsbClassId.Composite,
            RxMgrClass.Mouse => USB.UsbClassId.Mouse,
            RxMgrClass.Keyboard => USB.UsbClassId.Keyboard,
            RxMgrClass.Digitizer => USB.UsbClassId.Digitizer,
            _ => USB.UsbClassId.Custom
        };
    }

    /// <summary>
    /// Collapses classes into coarser families. Composite, Mouse and Keyboard all become
    /// MouseAndKeyboard, Digitizer becomes TabletAndTouchscreen, and Custom, HumanInterfaceDevice
    /// and Printer fall into Others.
    /// </summary>
    public static USB.UsbFamilyId ToInternalFamilyId(this USB.UsbClassId classId)
    {
        return classId switch
        {
            USB.UsbClassId.Custom => USB.UsbFamilyId.Others,
            USB.UsbClassId.Audio => USB.UsbFamilyId.Audio,
            USB.UsbClassId.HumanInterfaceDevice => USB.UsbFamilyId.Others,
            USB.UsbClassId.Printer => USB.UsbFamilyId.Others,
            USB.UsbClassId.Storage => USB.UsbFamilyId.Storage,
            USB.UsbClassId.Composite => USB.UsbFamilyId.MouseAndKeyboard,
            USB.UsbClassId.Mouse => USB.UsbFamilyId.MouseAndKeyboard,
            USB.UsbClassId.Keyboard => USB.UsbFamilyId.MouseAndKeyboard,
            USB.UsbClassId.Digitizer => USB.UsbFamilyId.TabletAndTouchscreen,
            _ => USB.UsbFamilyId.Others
        };
    }
}
