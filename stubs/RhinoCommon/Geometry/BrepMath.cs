// Stand-in for Rhino: planar polygon math shared by the Brep, Surface and Mesh stand-ins.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    internal static class BrepMath
    {
        public static Vector3d Unit(Vector3d v) { double l = v.Length; return l > 0 ? v / l : v; }

        // Newell normal: its length is twice the polygon's area.
        public static Vector3d Normal(IList<Point3d> poly)
        {
            var n = Vector3d.Zero;
            for (int i = 0; i < poly.Count; i++)
            {
                Point3d a = poly[i], b = poly[(i + 1) % poly.Count];
                n += new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
            }
            return n;
        }

        public static double Area(IList<Point3d> poly) => Normal(poly).Length / 2;

        public static Point3d Centroid(IList<Point3d> poly)
        {
            Vector3d n = Unit(Normal(poly));
            double w = 0;
            var s = Point3d.Origin;
            for (int i = 1; i + 1 < poly.Count; i++)
            {
                double t = Vector3d.CrossProduct(poly[i] - poly[0], poly[i + 1] - poly[0]) * n / 2;
                w += t;
                s += (poly[0] + poly[i] + poly[i + 1]) * (t / 3);
            }
            return Math.Abs(w) > 1e-300 ? s / w : poly.Aggregate(Point3d.Origin, (a, b) => a + b) / poly.Count;
        }

        // Crossing test of a point lying in the polygon's plane, done in the plane's dominant projection.
        public static bool Inside(IList<Point3d> poly, Vector3d n, Point3d p)
        {
            double ax = Math.Abs(n.X), ay = Math.Abs(n.Y), az = Math.Abs(n.Z);
            Func<Point3d, Point2d> f = az >= ax && az >= ay ? q => new Point2d(q.X, q.Y)
                : ay >= ax ? (Func<Point3d, Point2d>)(q => new Point2d(q.Z, q.X)) : q => new Point2d(q.Y, q.Z);
            var t = f(p);
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                Point2d a = f(poly[i]), b = f(poly[j]);
                if ((a.Y > t.Y) != (b.Y > t.Y) && t.X < (b.X - a.X) * (t.Y - a.Y) / (b.Y - a.Y) + a.X) inside = !inside;
            }
            return inside;
        }

        public static Point3d ClosestOnSegment(Point3d a, Point3d b, Point3d p)
        {
            Vector3d d = b - a;
            double l = d * d;
            return a + d * (l > 0 ? Math.Max(0, Math.Min(1, (p - a) * d / l)) : 0);
        }

        public static Point3d ClosestOnPolygon(IList<Point3d> poly, Point3d p)
        {
            Vector3d n = Unit(Normal(poly));
            Point3d q = p - n * ((p - poly[0]) * n);
            if (n.Length > 0 && Inside(poly, n, q)) return q;
            return Enumerable.Range(0, poly.Count).Select(i => ClosestOnSegment(poly[i], poly[(i + 1) % poly.Count], p))
                .OrderBy(c => c.DistanceTo(p)).First();
        }

        // Parameter along the ray where it passes through the polygon, or NaN.
        public static double RayHit(IList<Point3d> poly, Point3d from, Vector3d dir)
        {
            Vector3d n = Normal(poly);
            double den = n * dir;
            if (Math.Abs(den) < 1e-12) return double.NaN;
            double t = (poly[0] - from) * n / den;
            return t > 0 && Inside(poly, n, from + dir * t) ? t : double.NaN;
        }
    }
}
