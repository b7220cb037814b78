/*
 * Lays out one video timing as flat fields: its type, active width and height, pixel clock,
 * horizontal and vertical rates each with front porch, sync and back porch, then flag fields kept
 * as uint.
 */
namespace EdidParser;

/// <summary>
/// Plain timing record behind VidParamTimingGeneric; flags are 0 or 1.
/// </summary>
public struct SVidParamGenericData
{
    public VidParamTiming.EVidParamType Type;
    public uint HActive;
    public uint VActive;
    public uint PixelClockInHz;
    public uint HRateInHz;
    public uint HFPorch;
    public uint HSync;
    public uint HBPorch;
    public uint VRateInHz;
    public uint VFPorch;
    public uint VSync;
    public uint VBPorch;
    public uint IsHorizontalSyncPositive;
    public uint IsVerticalSyncPositive;
    public uint IsInterlaced;
    public uint Is420ColorSpace;
    public uint Is3D;
    public uint IsBottomFieldFirst;
    public uint Reserved1;
}
