/*
 * Colour space values, with Undefined as 0 and the rest numbered implicitly from 1 to 9.
 */
namespace ConvertIP.Types
{
    public enum ColorSpace
    {
        Undefined = 0,
        RGB_601,
        RGB_709,
        RGB_2020,
        YUV_601,
        YUV_709,
        YUV_2020,
        DCIP3,
        SGAMUT3,
        SGAMUT3_CINE
    }
}
