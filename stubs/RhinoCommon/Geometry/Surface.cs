// Stand-in for Rhino's Surface and PlaneSurface: a planar polygon with a (u, v) frame in its plane.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public class Surface : GeometryBase
    {
        internal Surface(IEnumerable<Point3d> loop, Plane frame) { Loop = loop.ToArray(); Frame = frame; }
        internal Surface(IList<Point3d> loop) : this(loop, Edge(loop)) { }

        // Frame at the first corner, x along the first side, z along the polygon's normal.
        static Plane Edge(IList<Point3d> l)
        {
            var x = l[1] - l[0];
            return new Plane(l[0], x, Vector3d.CrossProduct(BrepMath.Normal(l), x));
        }

        internal Point3d[] Loop { get; }
        internal Plane Frame { get; }

        public Point3d PointAt(double u, double v) => Frame.PointAt(u, v);
        public Vector3d NormalAt(double u, double v) => Frame.ZAxis;

        // Extent of the polygon along the frame's x (direction 0) or y (direction 1) axis.
        public Interval Domain(int direction)
        {
            var c = Loop.Select(p => { Frame.RemapToPlaneSpace(p, out var q); return direction == 0 ? q.X : q.Y; }).ToList();
            return new Interval(c.Min(), c.Max());
        }

        public bool ClosestPoint(Point3d testPoint, out double u, out double v)
        {
            Frame.RemapToPlaneSpace(BrepMath.ClosestOnPolygon(Loop, testPoint), out var q);
            u = q.X;
            v = q.Y;
            return true;
        }

        public Surface Offset(double distance, double tolerance)
        {
            var d = Frame.ZAxis * distance;
            var f = Frame;
            f.Origin += d;
            return new Surface(Loop.Select(p => p + d), f);
        }

        public Brep ToBrep() => new Brep(new[] { Loop });

        public override BoundingBox GetBoundingBox(bool accurate) => BoxIn(Plane.WorldXY);
        internal override BoundingBox BoxIn(Plane plane) => BoxOf(Loop, plane);
    }

    public class PlaneSurface : Surface
    {
        public PlaneSurface(Plane plane, Interval xExtents, Interval yExtents)
            : base(new[] { plane.PointAt(xExtents.T0, yExtents.T0), plane.PointAt(xExtents.T1, yExtents.T0),
                plane.PointAt(xExtents.T1, yExtents.T1), plane.PointAt(xExtents.T0, yExtents.T1) }, plane) { }
    }

    public class NurbsSurface : Surface
    {
        internal NurbsSurface(Surface s) : base(s.Loop, s.Frame) { }
    }
}
