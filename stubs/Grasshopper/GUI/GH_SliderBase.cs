// Stand-in for Grasshopper's slider control: value range, look settings, and drawing with System.Drawing.
using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;

namespace Grasshopper.GUI.Base
{
    public enum GH_SliderAccuracy { Float, Integer }

    public enum GH_SliderRailDisplay { Simple, BarMid }

    public enum GH_SliderTickDisplay { None, Simple }

    public class GH_SliderBase
    {
        decimal value;

        public decimal Minimum { get; set; }
        public decimal Maximum { get; set; } = 1m;
        public int DecimalPlaces { get; set; } = 3;
        public GH_SliderAccuracy Type { get; set; }

        public decimal Value
        {
            get => value;
            set
            {
                var v = Math.Max(Minimum, Math.Min(Maximum, value));
                this.value = Math.Round(v, Type == GH_SliderAccuracy.Integer ? 0 : DecimalPlaces);
            }
        }

        public RectangleF Bounds { get; set; }
        public Padding Padding { get; set; } = new Padding(2);
        public Font Font { get; set; } = GH_FontServer.Standard;
        public bool DrawControlBorder { get; set; } = true;
        public bool DrawControlShadows { get; set; } = true;
        public bool DrawControlBackground { get; set; } = true;
        public GH_SliderRailDisplay RailDisplay { get; set; }
        public GH_SliderTickDisplay TickDisplay { get; set; } = GH_SliderTickDisplay.Simple;
        public Color RailFullColour { get; set; } = Color.Black;
        public Color RailDarkColour { get; set; } = Color.DimGray;
        public Color RailBrightColour { get; set; } = Color.White;
        public Color RailEmptyColour { get; set; } = Color.Gray;
        public Color ControlShadowColour { get; set; } = Color.FromArgb(60, 0, 0, 0);
        public Color ControlBackColour { get; set; } = Color.White;
        public Color ControlEdgeColour { get; set; } = Color.Black;
        public Color TextColour { get; set; } = Color.Black;

        string FormattedValue => Type == GH_SliderAccuracy.Integer ? Value.ToString("0") : Value.ToString("F" + DecimalPlaces);

        public void Render(Graphics g)
        {
            var box = Bounds;
            var inner = RectangleF.FromLTRB(box.Left + Padding.Left, box.Top + Padding.Top, box.Right - Padding.Right, box.Bottom - Padding.Bottom);
            if (DrawControlShadows)
                using (var b = new SolidBrush(ControlShadowColour)) g.FillRectangle(b, box.X + 1, box.Y + 1, box.Width, box.Height);
            if (DrawControlBackground)
                using (var b = new SolidBrush(ControlBackColour)) g.FillRectangle(b, box);
            if (DrawControlBorder)
                using (var p = new Pen(ControlEdgeColour)) g.DrawRectangle(p, box.X, box.Y, box.Width, box.Height);

            float span = (float)(Maximum - Minimum);
            float t = span > 0 ? (float)(Value - Minimum) / span : 0f;
            float gripX = inner.Left + t * inner.Width, midY = inner.Top + inner.Height / 2;
            using (var empty = new Pen(RailEmptyColour))
                g.DrawLine(empty, gripX, midY, inner.Right, midY);
            if (RailDisplay == GH_SliderRailDisplay.BarMid)
                using (var b = new SolidBrush(RailFullColour)) g.FillRectangle(b, inner.Left, inner.Top, gripX - inner.Left, inner.Height);
            else
                using (var full = new Pen(RailFullColour, 2f)) g.DrawLine(full, inner.Left, midY, gripX, midY);
            if (TickDisplay == GH_SliderTickDisplay.Simple)
                using (var p = new Pen(RailDarkColour))
                    for (int i = 0; i <= 10; i++)
                    {
                        float x = inner.Left + i * inner.Width / 10f;
                        g.DrawLine(p, x, inner.Bottom - 3, x, inner.Bottom);
                    }
            using (var grip = new SolidBrush(RailBrightColour))
                g.FillRectangle(grip, gripX - 2, inner.Top, 4, inner.Height);
            using (var text = new SolidBrush(TextColour))
            using (var format = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center })
                g.DrawString(FormattedValue, Font, text, inner, format);
        }
    }
}
