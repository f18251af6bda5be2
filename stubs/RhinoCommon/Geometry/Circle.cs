// Stand-in for Rhino's Circle struct (parameter is the angle in radians about the plane's Z axis).
using System;

namespace Rhino.Geometry
{
    public struct Circle
    {
        public Circle(Plane plane, double radius) { Plane = plane; Radius = radius; }

        public Plane Plane { get; set; }
        public double Radius { get; set; }
        public Point3d Center => Plane.Origin;
        public Vector3d Normal => Plane.ZAxis;
        public double Circumference => 2 * Math.PI * Math.Abs(Radius);

        public static Circle Unset => new Circle(Plane.Unset, RhinoMath.UnsetValue);
        public bool IsValid => Plane.IsValid && RhinoMath.IsValidDouble(Radius) && Radius > 0;

        public Point3d PointAt(double t) => Plane.PointAt(Radius * Math.Cos(t), Radius * Math.Sin(t));

        public Vector3d TangentAt(double t) => Plane.XAxis * -Math.Sin(t) + Plane.YAxis * Math.Cos(t);

        public bool ClosestParameter(Point3d testPoint, out double t)
        {
            Plane.RemapToPlaneSpace(testPoint, out var p);
            t = Math.Atan2(p.Y, p.X);
            if (t < 0) t += 2 * Math.PI;
            return IsValid;
        }

        public NurbsCurve ToNurbsCurve() => IsValid ? new NurbsCurve(this) : null;
    }
}
