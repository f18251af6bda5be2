// Stand-in for Grasshopper's viewport preview: the arguments handed to DrawViewport* and a temporary preview holder.
using System.Collections.Generic;
using System.Drawing;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public interface IGH_PreviewArgs
    {
        DisplayPipeline Display { get; }
        Color WireColour_Selected { get; }
    }

    public class GH_PreviewArgs : IGH_PreviewArgs
    {
        public GH_PreviewArgs(DisplayPipeline display) => Display = display;

        public DisplayPipeline Display { get; }
        public Color WireColour_Selected => Color.FromArgb(0, 200, 0);
    }

    public class GH_PreviewUtil
    {
        public GH_PreviewUtil(bool enabled) => Enabled = enabled;

        public bool Enabled { get; set; }
        public Color WireColour { get; set; } = Color.FromArgb(150, 0, 0);
        public List<Point3d> Points { get; } = new List<Point3d>();
        public List<Line> Lines { get; } = new List<Line>();

        public void AddPoint(Point3d point) => Points.Add(point);

        public void AddLine(Line line) => Lines.Add(line);

        public void Clear()
        {
            Points.Clear();
            Lines.Clear();
            Redraw();
        }

        public void Redraw()
        {
            if (Enabled) RhinoDoc.ActiveDoc.Views.Redraw();
        }
    }
}
