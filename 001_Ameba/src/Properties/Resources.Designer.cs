// Generated-style resource class of 001 (its designer file is missing); the .resx holds blank icons.
using System.Drawing;
using System.Resources;

namespace Ameba.Properties
{
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new ResourceManager("Ameba.Properties.Resources", typeof(Resources).Assembly));

        internal static Bitmap Smooth => (Bitmap)ResourceManager.GetObject("Smooth");
        internal static Bitmap Smooth_64 => (Bitmap)ResourceManager.GetObject("Smooth_64");
        internal static Bitmap Subdivision => (Bitmap)ResourceManager.GetObject("Subdivision");
        internal static Bitmap Subdivision_64 => (Bitmap)ResourceManager.GetObject("Subdivision_64");
        internal static Bitmap _2d => (Bitmap)ResourceManager.GetObject("_2d");
        internal static Bitmap _3d => (Bitmap)ResourceManager.GetObject("_3d");
        internal static Bitmap remesh64 => (Bitmap)ResourceManager.GetObject("remesh64");
    }
}
