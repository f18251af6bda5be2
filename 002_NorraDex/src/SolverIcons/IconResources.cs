// Missing art: every icon of the solver components is the same blank bitmap.
using System.Drawing;

namespace SolverIcons
{
    public static class IconResources
    {
        private static readonly Bitmap blank = new Bitmap(24, 24);

        public static Bitmap Display => blank;
        public static Bitmap DisplayType => blank;
        public static Bitmap GetBitmap7760() => blank;
        public static Bitmap LinesDomain => blank;
        public static Bitmap Load3D => blank;
        public static Bitmap Load_Icon => blank;
        public static Bitmap Login => blank;
        public static Bitmap Material => blank;
        public static Bitmap Mesh => blank;
        public static Bitmap MultipleLoadCase => blank;
        public static Bitmap NormalLoad3D => blank;
        public static Bitmap PointsDomain => blank;
        public static Bitmap Sensitivity => blank;
        public static Bitmap Step => blank;
        public static Bitmap Support3D => blank;
        public static Bitmap Supports_param => blank;
        public static Bitmap SurfacesDomain => blank;
        public static Bitmap Symmetry => blank;
        public static Bitmap ZEMAU7MdN0() => blank;

        public static Bitmap GetBitmap7544() => blank;
        public static Bitmap GetToggleOnBitmap() => blank;
        public static Bitmap GetBitmap7614() => blank;
        public static Bitmap GetHelpBitmap() => blank;
        public static Bitmap GetToggleOffBitmap() => blank;
        public static Bitmap GetBitmap7722() => blank;
        public static Bitmap GetBitmap7788() => blank;
        public static Bitmap GetBitmap7836() => blank;
        public static Bitmap GetBitmap7882() => blank;
        public static Bitmap GetBitmap7926() => blank;
        public static Bitmap GetBitmap7950() => blank;
        public static Bitmap GetBitmap7998() => blank;
        public static Bitmap GetBitmap8036() => blank;
        public static Bitmap GetBitmap8086() => blank;
        public static Bitmap GetBitmap8124() => blank;
        public static Bitmap GetBitmap8174() => blank;
        public static Bitmap GetBitmap8202() => blank;
        public static Bitmap GetBitmap8242() => blank;
        public static Bitmap GetBitmap8282() => blank;
        public static Bitmap GetBitmap8304() => blank;
        public static Bitmap GetBitmap8366() => blank;
        public static Bitmap GetBitmap8406() => blank;
        public static Bitmap GetBitmap8436() => blank;
        public static Bitmap GetBitmap8532() => blank;
        public static Bitmap GetBitmap8562() => blank;
        public static Bitmap GetBitmap8696() => blank;
        public static Bitmap GetBitmap8760() => blank;
        public static Bitmap GetTerminateBitmap() => blank;
        public static Bitmap GetBitmap8838() => blank;
        public static Bitmap GetBitmap8872() => blank;
        public static Bitmap GetBitmap8906() => blank;
        public static Bitmap GetBitmap9060() => blank;
        public static Bitmap GetBitmap9124() => blank;
        public static Bitmap GetBitmap9156() => blank;
        public static Bitmap GetBitmap9186() => blank;
        public static Bitmap GetCurvesDomainBitmap() => blank;
    }
}
