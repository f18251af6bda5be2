// Stand-in for Rhino's Plane struct (orthonormal frame).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public enum PlaneFitResult { Success, Inclined, Failure }

    public struct Plane
    {
        public Plane(Point3d origin, Vector3d normal)
        {
            var z = normal; z.Unitize();
            var x = Math.Abs(z.X) < 1e-12 && Math.Abs(z.Y) < 1e-12 ? Vector3d.XAxis : new Vector3d(-z.Y, z.X, 0);
            x.Unitize();
            Origin = origin; ZAxis = z; XAxis = x; YAxis = Vector3d.CrossProduct(z, x);
        }

        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            var x = xDirection; x.Unitize();
            var y = yDirection - x * (x * yDirection); y.Unitize();
            Origin = origin; XAxis = x; YAxis = y; ZAxis = Vector3d.CrossProduct(x, y);
        }

        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; }
        public Vector3d YAxis { get; set; }
        public Vector3d ZAxis { get; set; }
        public double OriginX { get => Origin.X; set => Origin = new Point3d(value, Origin.Y, Origin.Z); }
        public double OriginY { get => Origin.Y; set => Origin = new Point3d(Origin.X, value, Origin.Z); }
        public double OriginZ { get => Origin.Z; set => Origin = new Point3d(Origin.X, Origin.Y, value); }

        public static Plane WorldXY => new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);
        public static Plane Unset => new Plane { Origin = Point3d.Unset, XAxis = Vector3d.Unset, YAxis = Vector3d.Unset, ZAxis = Vector3d.Unset };
        public bool IsValid => Origin.IsValid && ZAxis.IsValid && Math.Abs(ZAxis.Length - 1) < 1e-9;

        public Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;
        public Point3d PointAt(double u, double v, double w) => Origin + XAxis * u + YAxis * v + ZAxis * w;

        public bool RemapToPlaneSpace(Point3d ptSample, out Point3d ptPlane)
        {
            var d = ptSample - Origin;
            ptPlane = new Point3d(d * XAxis, d * YAxis, d * ZAxis);
            return true;
        }

        public Point3d ClosestPoint(Point3d testPoint)
        {
            RemapToPlaneSpace(testPoint, out var p);
            return PointAt(p.X, p.Y);
        }

        public void Flip()
        {
            var x = XAxis;
            XAxis = YAxis; YAxis = x; ZAxis = -ZAxis;
        }

        // Least squares fit: the normal is the eigenvector of the covariance with the smallest eigenvalue.
        public static PlaneFitResult FitPlaneToPoints(IEnumerable<Point3d> points, out Plane plane)
        {
            var pts = points.ToList();
            plane = Unset;
            if (pts.Count < 3) return PlaneFitResult.Failure;
            var c = new Point3d(pts.Average(p => p.X), pts.Average(p => p.Y), pts.Average(p => p.Z));
            var m = new double[3, 3];
            foreach (var p in pts)
            {
                var d = new[] { p.X - c.X, p.Y - c.Y, p.Z - c.Z };
                for (int i = 0; i < 3; i++)
                    for (int j = 0; j < 3; j++) m[i, j] += d[i] * d[j];
            }
            var v = new double[3, 3] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
            for (int sweep = 0; sweep < 50; sweep++)
            {
                for (int p = 0; p < 2; p++)
                    for (int q = p + 1; q < 3; q++)
                    {
                        if (Math.Abs(m[p, q]) < 1e-300) continue;
                        double th = 0.5 * Math.Atan2(2 * m[p, q], m[q, q] - m[p, p]);
                        double cs = Math.Cos(th), sn = Math.Sin(th);
                        for (int k = 0; k < 3; k++)
                        {
                            double a = m[k, p], b = m[k, q];
                            m[k, p] = cs * a - sn * b; m[k, q] = sn * a + cs * b;
                        }
                        for (int k = 0; k < 3; k++)
                        {
                            double a = m[p, k], b = m[q, k];
                            m[p, k] = cs * a - sn * b; m[q, k] = sn * a + cs * b;
                        }
                        for (int k = 0; k < 3; k++)
                        {
                            double a = v[k, p], b = v[k, q];
                            v[k, p] = cs * a - sn * b; v[k, q] = sn * a + cs * b;
                        }
                    }
            }
            int[] order = Enumerable.Range(0, 3).OrderBy(i => m[i, i]).ToArray();
            var x = new Vector3d(v[0, order[2]], v[1, order[2]], v[2, order[2]]);
            var y = new Vector3d(v[0, order[1]], v[1, order[1]], v[2, order[1]]);
            plane = new Plane(c, x, y);
            return PlaneFitResult.Success;
        }
    }
}
