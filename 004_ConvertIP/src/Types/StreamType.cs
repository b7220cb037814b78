/*
 * Stream kinds numbered from 1: Audio is 1, Video 2 and Usb 3.
 */
namespace ConvertIP.Types
{
    public enum StreamType
    {
        Audio = 1,
        Video,
        Usb
    }
}
