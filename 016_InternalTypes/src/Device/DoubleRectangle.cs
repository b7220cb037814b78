/*
 * Holds a rectangle as four doubles; Empty is all zeros, and Complete spans zero to one on both
 * axes, the range that explicit connection validation accepts for each edge.
 */
namespace InternalTypes.Device
{

    public record DoubleRectangle
    {

        public double Left { get; init; }

        public double Top { get; init; }
        
        public double Right { get; init; }

        public double Bottom { get; init; }

        public static DoubleRectangle Empty { get; } = new DoubleRectangle() { Bottom = 0, Left = 0, Right = 0, Top = 0 };
        
        public static DoubleRectangle Complete { get; } = new DoubleRectangle() { Left = 0, Top = 0, Right = 1, Bottom = 1 };

    }
}
