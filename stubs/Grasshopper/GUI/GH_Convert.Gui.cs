// Stand-in for Grasshopper's drawing conversions: rounding canvas rectangles and sizes to whole units.
using System.Drawing;

namespace Grasshopper.Kernel
{
    public static partial class GH_Convert
    {
        public static Rectangle ToRectangle(RectangleF rectangle) => Rectangle.Round(rectangle);

        public static Size ToSize(SizeF size) => Size.Round(size);
    }
}
