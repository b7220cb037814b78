/*
 * Holds transmitter USB options; local HID devices default to allowed, and an initializer's init
 * value overrides the constructor's.
 */
namespace AppService.USB
{
    public record UsbTransmitterData
    {
        readonly bool _allowLocalHidDevices;
        public bool AllowLocalHidDevices
        {
            get { return _allowLocalHidDevices; }
            init { _allowLocalHidDevices = value; }
        }

        public UsbTransmitterData()
        {
            AllowLocalHidDevices = true;
        }
    }
}
