/*
 * Maps the USB family enum between its internal USB form and the DTO form, member for member in
 * both directions.
 */
namespace AppService.Controllers.Extensions
{
    public static class UsbFamilyIdExtensions
    {
        public static UsbFamilyId ToDTO(this USB.UsbFamilyId family)
        {
            // Any value outside the named members, such as an integer cast to the enum, falls back
            // to Others rather than throwing, unlike the rule conversions in UsbRuleExtensions.
            return family switch
            {
                USB.UsbFamilyId.MouseAndKeyboard => UsbFamilyId.MouseAndKeyboard,
                USB.UsbFamilyId.Storage => UsbFamilyId.Storage,
                USB.UsbFamilyId.Audio => UsbFamilyId.Audio,
                USB.UsbFamilyId.TabletAndTouchscreen => UsbFamilyId.TabletAndTouchscreen,
                USB.UsbFamilyId.Others => UsbFamilyId.Others,
                _ => UsbFamilyId.Others,
            };
        }

        public static USB.UsbFamilyId ToInternal(this UsbFamilyId family)
        {
            // Unknown values fall back to Others here too.
            return family switch
            {
                UsbFamilyId.MouseAndKeyboard => USB.UsbFamilyId.MouseAndKeyboard,
                UsbFamilyId.Storage => USB.UsbFamilyId.Storage,
                UsbFamilyId.Audio => USB.UsbFamilyId.Audio,
                UsbFamilyId.TabletAndTouchscreen => USB.UsbFamilyId.TabletAndTouchscreen,
                UsbFamilyId.Others => USB.UsbFamilyId.Others,
                _ => USB.UsbFamilyId.Others,
            };
        }
    }
}
