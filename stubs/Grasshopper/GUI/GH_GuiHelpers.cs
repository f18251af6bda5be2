// Stand-in for Grasshopper's GUI helpers: mouse events, fonts, text constants and the editor window state.
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Grasshopper.GUI
{
    public class GH_CanvasMouseEvent
    {
        public GH_CanvasMouseEvent(PointF canvasLocation, MouseButtons button)
        {
            CanvasLocation = canvasLocation;
            Button = button;
        }

        public PointF CanvasLocation { get; }
        public MouseButtons Button { get; }
    }

    public static class GH_TextRenderingConstants
    {
        public static StringFormat CenterCenter => new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
        public static TextRenderingHint GH_SmoothText => TextRenderingHint.AntiAlias;
    }

    public class GH_DocumentEditor
    {
        public bool Visible { get; private set; } = true;

        public void Hide() => Visible = false;

        public void Show() => Visible = true;
    }
}

namespace Grasshopper.Kernel
{
    public static class GH_FontServer
    {
        static readonly Graphics measure = Graphics.FromImage(new Bitmap(1, 1));

        public static Font Standard { get; } = new Font(FontFamily.GenericSansSerif, 8f);

        public static SizeF MeasureString(string text, Font font)
        {
            lock (measure)
                return string.IsNullOrEmpty(text) ? SizeF.Empty : measure.MeasureString(text, font);
        }

        public static int StringWidth(string text, Font font) => (int)Math.Ceiling(MeasureString(text, font).Width);
    }
}
