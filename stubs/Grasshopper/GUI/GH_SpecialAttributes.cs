// Stand-in for the attributes of Grasshopper's number slider and value list: sizes and the value list's item boxes.
using System;
using System.Drawing;

namespace Grasshopper.Kernel.Special
{
    public class GH_NumberSliderAttributes : GH_Attributes<GH_NumberSlider>
    {
        public GH_NumberSliderAttributes(GH_NumberSlider owner) : base(owner) { }

        public Size MinimumSize => new Size(50, 20);
    }

    public class GH_ValueListAttributes : GH_Attributes<GH_ValueList>
    {
        public GH_ValueListAttributes(GH_ValueList owner) : base(owner) { }

        protected override void Layout()
        {
            var font = GH_FontServer.Standard;
            int valueWidth = 20;
            foreach (var item in Owner.ListItems)
                valueWidth = Math.Max(valueWidth, GH_FontServer.StringWidth(item.Name, font));
            float nameWidth = GH_FontServer.StringWidth(Owner.NickName, font) + 10;
            Bounds = new RectangleF(Pivot.X, Pivot.Y, nameWidth + valueWidth + 30, 22);
            foreach (var item in Owner.ListItems)
                item.BoxRight = new RectangleF(Bounds.Right - 20, Bounds.Top, 20, Bounds.Height);
        }
    }
}
