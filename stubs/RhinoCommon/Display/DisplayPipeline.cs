// Stand-in for Rhino's display pipeline: draws nothing, records each draw call in Calls for the host to print.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.Display
{
    public enum DepthMode { Neutral, AlwaysInFront, AlwaysInBack }

    public enum PointStyle { Simple, ControlPoint, RoundControlPoint, X }

    public class DisplayPipeline
    {
        public List<string> Calls { get; } = new List<string>();
        /// <summary>
        /// Stored only and read by no draw call here, whereas Rhino uses it to draw in front of or
        /// behind other geometry.
        /// </summary>
        public DepthMode DepthMode { get; set; }

        void Log(string call, params object[] parts) => Calls.Add(call + " " + string.Join(" ", parts));

        static string Box(GeometryBase g)
        {
            var b = g.GetBoundingBox(true);
            return "bbox(" + b.Min + " to " + b.Max + ")";
        }

        static string Col(Color c) => "color=" + c.Name;

        public void DrawPoints(IEnumerable<Point3d> points, PointStyle style, int radius, Color color) =>
            Log("DrawPoints", points.Count() + " points", style, "radius=" + radius, Col(color));

        public void DrawLine(Line line, Color color) => DrawLine(line, color, 1);

        public void DrawLine(Line line, Color color, int thickness) =>
            Log("DrawLine", line.From + " to " + line.To, Col(color), "thickness=" + thickness);

        public void DrawLineArrow(Line line, Color color, int thickness, double size) =>
            Log("DrawLineArrow", line.From + " to " + line.To, Col(color), "thickness=" + thickness, "arrow=" + size);

        public void DrawCurve(Curve curve, Color color, int thickness) =>
            Log("DrawCurve", Box(curve), Col(color), "thickness=" + thickness);

        public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) =>
            Log("DrawMeshShaded", mesh.Vertices.Count + " vertices", mesh.Faces.Count + " faces", Box(mesh), material);

        public void DrawMeshWires(Mesh mesh, Color color) => DrawMeshWires(mesh, color, 1);

        public void DrawMeshWires(Mesh mesh, Color color, int thickness) =>
            Log("DrawMeshWires", mesh.Vertices.Count + " vertices", mesh.Faces.Count + " faces", Box(mesh), Col(color), "thickness=" + thickness);

        public void DrawMeshFalseColors(Mesh mesh) =>
            Log("DrawMeshFalseColors", mesh.Vertices.Count + " vertices", mesh.Faces.Count + " faces", Box(mesh));

        public void DrawBrepShaded(Brep brep, DisplayMaterial material) =>
            Log("DrawBrepShaded", brep.Faces.Count + " faces", Box(brep), material);

        public void DrawBrepWires(Brep brep, Color color) => DrawBrepWires(brep, color, 1);

        public void DrawBrepWires(Brep brep, Color color, int wireDensity) =>
            Log("DrawBrepWires", brep.Faces.Count + " faces", Box(brep), Col(color), "density=" + wireDensity);

        public void Draw2dRectangle(Rectangle rectangle, Color strokeColor, int thickness, Color fillColor) =>
            Log("Draw2dRectangle", rectangle, "stroke=" + strokeColor.Name, "thickness=" + thickness, "fill=" + fillColor.Name);

        public void Draw2dText(string text, Color color, Point2d screenCoordinate, bool middleJustified, int height, string fontface) =>
            Log("Draw2dText", "\"" + text + "\"", Col(color), "at=" + screenCoordinate, "middle=" + middleJustified, "height=" + height, fontface);
    }
}
