// Stand-in for Rhino's Rectangle3d and Sphere structs.
using System;

namespace Rhino.Geometry
{
    public struct Rectangle3d
    {
        public Rectangle3d(Plane plane, Interval width, Interval height) { Plane = plane; X = width; Y = height; }

        public Rectangle3d(Plane plane, Point3d cornerA, Point3d cornerB)
        {
            plane.RemapToPlaneSpace(cornerA, out var a);
            plane.RemapToPlaneSpace(cornerB, out var b);
            Plane = plane; X = new Interval(a.X, b.X); Y = new Interval(a.Y, b.Y);
        }

        public Plane Plane { get; set; }
        public Interval X { get; set; }
        public Interval Y { get; set; }
        public double Width => Math.Abs(X.Length);
        public double Height => Math.Abs(Y.Length);
        public static Rectangle3d Unset => new Rectangle3d(Plane.Unset, Interval.Unset, Interval.Unset);
    }

    public struct Sphere
    {
        public Sphere(Point3d center, double radius) { Center = center; Radius = radius; }

        public Point3d Center { get; set; }
        public double Radius { get; set; }
    }
}
