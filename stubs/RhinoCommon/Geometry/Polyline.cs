// Stand-in for Rhino's Polyline (ordered points; parameter i + f lies on segment i).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Collections;

namespace Rhino.Geometry
{
    public class Polyline : Point3dList
    {
        public Polyline() { }
        public Polyline(IEnumerable<Point3d> collection) : base(collection) { }

        public bool IsValid => SegmentCount > 0;
        public bool IsClosed => Count >= 4 && this[0].DistanceTo(this[Count - 1]) <= RhinoMath.ZeroTolerance;
        public int SegmentCount => Math.Max(0, Count - 1);
        public double Length => Enumerable.Range(0, SegmentCount).Sum(i => this[i].DistanceTo(this[i + 1]));

        public Line SegmentAt(int index) => new Line(this[index], this[index + 1]);

        public Point3d PointAt(double t)
        {
            if (SegmentCount == 0) return Count == 1 ? this[0] : Point3d.Unset;
            int i = Math.Max(0, Math.Min(SegmentCount - 1, (int)Math.Floor(t)));
            return SegmentAt(i).PointAt(t - i);
        }

        public double ClosestParameter(Point3d testPoint)
        {
            if (SegmentCount == 0) return 0;
            double best = 0, d = double.MaxValue;
            for (int i = 0; i < SegmentCount; i++)
            {
                var s = SegmentAt(i);
                double t = Math.Max(0, Math.Min(1, s.ClosestParameter(testPoint)));
                double di = s.PointAt(t).DistanceTo(testPoint);
                if (di < d) { d = di; best = i + t; }
            }
            return best;
        }

        public Point3d ClosestPoint(Point3d testPoint) => PointAt(ClosestParameter(testPoint));

        // Average of the vertices; the closing duplicate of a closed polyline is left out.
        public Point3d CenterPoint()
        {
            int n = IsClosed ? Count - 1 : Count;
            if (n == 0) return Point3d.Unset;
            var sum = Point3d.Origin;
            for (int i = 0; i < n; i++) sum += this[i];
            return sum / n;
        }

        // Moves each vertex by amount towards the midpoint of its neighbours; open ends stay put.
        public bool Smooth(double amount)
        {
            bool closed = IsClosed;
            int n = closed ? Count - 1 : Count;
            if (n < 3) return false;
            var old = ToArray();
            for (int i = closed ? 0 : 1; i < (closed ? n : n - 1); i++)
            {
                var mid = (old[(i - 1 + n) % n] + old[(i + 1) % n]) / 2;
                this[i] = old[i] + (mid - old[i]) * amount;
            }
            if (closed) this[Count - 1] = this[0];
            return true;
        }

        public NurbsCurve ToNurbsCurve() => IsValid ? new NurbsCurve(this) : null;
    }
}
