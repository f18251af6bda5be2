// Stand-in for Grasshopper's component attributes (the box between the parameter pills) and its parameters' attributes.
using System.Drawing;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.Kernel.Attributes
{
    public class GH_ComponentAttributes : GH_Attributes<IGH_Component>
    {
        protected RectangleF m_innerBounds;

        public GH_ComponentAttributes(IGH_Component owner) : base(owner) { }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel != GH_CanvasChannel.Wires)
            {
                base.Render(canvas, graphics, channel);
                return;
            }
            foreach (var p in Owner.Params.Input)
                p.Attributes?.RenderToCanvas(canvas, channel);
        }
    }

    public class GH_LinkedParamAttributes : GH_Attributes<IGH_Param>
    {
        public GH_LinkedParamAttributes(IGH_Param owner, IGH_Attributes parent) : base(owner) => Parent = parent;

        protected override void Layout() => Parent.PerformLayout();

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel == GH_CanvasChannel.Wires)
                GH_Canvas.DrawWires(graphics, Owner);
        }
    }
}
