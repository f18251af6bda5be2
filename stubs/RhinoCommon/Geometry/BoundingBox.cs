// Stand-in for Rhino's BoundingBox, Box and Interval structs.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Rhino.Geometry
{
    public struct Interval
    {
        public Interval(double t0, double t1) { T0 = t0; T1 = t1; }

        public double T0 { get; set; }
        public double T1 { get; set; }
        public double Min => Math.Min(T0, T1);
        public double Max => Math.Max(T0, T1);
        public double Length => T1 - T0;
        public static Interval Unset => new Interval(RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        public bool IsValid => RhinoMath.IsValidDouble(T0) && RhinoMath.IsValidDouble(T1);

        public double ParameterAt(double normalizedParameter) => T0 + normalizedParameter * (T1 - T0);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0} To {1}", T0, T1);
    }

    public struct BoundingBox
    {
        public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }

        public BoundingBox(IEnumerable<Point3d> points)
        {
            Min = Point3d.Unset; Max = Point3d.Unset;
            foreach (var p in points)
                Union(new BoundingBox(p, p));
        }

        public Point3d Min { get; set; }
        public Point3d Max { get; set; }

        public static BoundingBox Unset => new BoundingBox(Point3d.Unset, Point3d.Unset);
        public static BoundingBox Empty => new BoundingBox(new Point3d(1, 0, 0), new Point3d(-1, 0, 0));
        public bool IsValid => Min.IsValid && Max.IsValid && Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;

        public void Union(BoundingBox other)
        {
            if (!other.IsValid) return;
            if (!IsValid) { this = other; return; }
            Min = new Point3d(Math.Min(Min.X, other.Min.X), Math.Min(Min.Y, other.Min.Y), Math.Min(Min.Z, other.Min.Z));
            Max = new Point3d(Math.Max(Max.X, other.Max.X), Math.Max(Max.Y, other.Max.Y), Math.Max(Max.Z, other.Max.Z));
        }

        public Point3d[] GetCorners() => new Box(Plane.WorldXY, this).GetCorners();

        public Brep ToBrep() => IsValid ? Brep.CreateFromBox(GetCorners()) : null;
    }

    public struct Box
    {
        public Box(Plane basePlane, Interval xSize, Interval ySize, Interval zSize)
        {
            Plane = basePlane; X = xSize; Y = ySize; Z = zSize;
        }

        public Box(Plane basePlane, BoundingBox box)
            : this(basePlane, new Interval(box.Min.X, box.Max.X), new Interval(box.Min.Y, box.Max.Y), new Interval(box.Min.Z, box.Max.Z)) { }

        public Plane Plane { get; set; }
        public Interval X { get; set; }
        public Interval Y { get; set; }
        public Interval Z { get; set; }
        public bool IsValid => Plane.IsValid && X.IsValid && Y.IsValid && Z.IsValid;

        public Point3d PointAt(double x, double y, double z) => Plane.PointAt(X.ParameterAt(x), Y.ParameterAt(y), Z.ParameterAt(z));

        // Corners 0-3 go round the bottom (z = Z.T0) from (x0,y0), 4-7 the same on the top.
        public Point3d[] GetCorners()
        {
            var c = new Point3d[8];
            for (int k = 0; k < 2; k++)
            {
                c[4 * k] = PointAt(0, 0, k);
                c[4 * k + 1] = PointAt(1, 0, k);
                c[4 * k + 2] = PointAt(1, 1, k);
                c[4 * k + 3] = PointAt(0, 1, k);
            }
            return c;
        }

        public void Inflate(double amount) => Inflate(amount, amount, amount);

        public void Inflate(double xAmount, double yAmount, double zAmount)
        {
            X = new Interval(X.Min - xAmount, X.Max + xAmount);
            Y = new Interval(Y.Min - yAmount, Y.Max + yAmount);
            Z = new Interval(Z.Min - zAmount, Z.Max + zAmount);
        }

        public Brep ToBrep() => IsValid ? Brep.CreateFromBox(GetCorners()) : null;
    }
}
