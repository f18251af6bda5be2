// Stand-in for Grasshopper's object attributes: position, layout and drawing of a document object on the canvas.
using System.Drawing;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.Kernel
{
    public enum GH_IconDisplayMode { application, icon }

    public interface IGH_Attributes
    {
        RectangleF Bounds { get; set; }
        PointF Pivot { get; set; }
        bool Selected { get; set; }
        PointF InputGrip { get; }
        PointF OutputGrip { get; }
        void ExpireLayout();
        void PerformLayout();
        void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel);
        GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e);
    }

    public class GH_Attributes<T> : IGH_Attributes where T : class, IGH_DocumentObject
    {
        bool layoutValid, selected;

        public GH_Attributes(T owner) => Owner = owner;

        public T Owner { get; }
        public IGH_Attributes Parent { get; set; }
        public virtual RectangleF Bounds { get; set; }
        public virtual PointF Pivot { get; set; }

        public virtual bool Selected
        {
            get => Parent == null ? selected : Parent.Selected;
            set { if (Parent == null) selected = value; else Parent.Selected = value; }
        }

        public virtual PointF InputGrip => new PointF(Bounds.Left, Bounds.Top + Bounds.Height / 2);
        public virtual PointF OutputGrip => new PointF(Bounds.Right, Bounds.Top + Bounds.Height / 2);

        public static bool IsIconMode(GH_IconDisplayMode mode) => mode == GH_IconDisplayMode.icon;

        public void ExpireLayout() => layoutValid = false;

        public void PerformLayout()
        {
            if (layoutValid) return;
            Layout();
            layoutValid = true;
        }

        protected virtual void Layout()
        {
            var size = GH_FontServer.MeasureString(Owner.NickName, GH_FontServer.Standard);
            Bounds = new RectangleF(Pivot.X - size.Width / 2 - 10, Pivot.Y - 10, size.Width + 20, 20);
        }

        public void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel)
        {
            PerformLayout();
            Render(canvas, canvas.Graphics, channel);
        }

        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel == GH_CanvasChannel.Wires)
            {
                if (Owner is IGH_Param param)
                    GH_Canvas.DrawWires(graphics, param);
                return;
            }
            using (var path = GH_CapsuleRenderEngine.CreateRoundedRectangle(Bounds, 4f))
            using (var fill = new SolidBrush(Selected ? Color.FromArgb(140, 90, 160, 90) : Color.FromArgb(100, 90, 90, 100)))
            {
                graphics.FillPath(fill, path);
                graphics.DrawPath(Pens.Black, path);
            }
            graphics.DrawString(Owner.NickName, GH_FontServer.Standard, Brushes.Black, Bounds, GH_TextRenderingConstants.CenterCenter);
        }

        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (!Bounds.Contains(e.CanvasLocation)) return GH_ObjectResponse.Ignore;
            Selected = true;
            return GH_ObjectResponse.Handled;
        }

        public virtual GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
    }
}
