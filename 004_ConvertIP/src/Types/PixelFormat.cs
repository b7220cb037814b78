/*
 * Pixel layouts named by colour model, bit depth and sampling. Undefined is 0 and the rest run
 * from 1 to 12.
 */
namespace ConvertIP.Types
{
    public enum PixelFormat
    {
        Undefined = 0,
        YUV_8_420,
        YUV_10_420,
        YUV_12_420,
        YUV_8_422,
        YUV_10_422,
        YUV_12_422,
        YUV_8_444,
        YUV_10_444,
        YUV_12_444,
        RGB_8_444,
        RGB_10_444,
        RGB_12_444
    }
}
