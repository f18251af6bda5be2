// Missing art: every icon of the mesh repair components is the same blank bitmap.
using System.Drawing;

namespace Ameba
{
    internal static class Assets
    {
        private static readonly Bitmap blank = new Bitmap(24, 24);

        internal static Bitmap FillHoles_01_24x24 => blank;
        internal static Bitmap FillHoles_01_64x64 => blank;
        internal static Bitmap MeshCheck_02_24x24 => blank;
        internal static Bitmap MeshCheck_02_64x64 => blank;
        internal static Bitmap MeshDual => blank;
        internal static Bitmap MeshDual_01_64x64 => blank;
    }
}
