// Stand-in for Rhino's Line struct (finite segment From-To, parameter 0..1).
using System;

namespace Rhino.Geometry
{
    public struct Line : IEquatable<Line>
    {
        public Line(Point3d from, Point3d to) { From = from; To = to; }
        public Line(Point3d start, Vector3d span) { From = start; To = start + span; }

        public Line(Point3d start, Vector3d direction, double length)
        {
            var d = direction; d.Unitize();
            From = start; To = start + d * length;
        }

        public Point3d From { get; set; }
        public Point3d To { get; set; }

        public static Line Unset => new Line(Point3d.Unset, Point3d.Unset);
        public bool IsValid => From.IsValid && To.IsValid && From != To;
        public double Length => From.DistanceTo(To);
        public Vector3d Direction => To - From;

        public Vector3d UnitTangent
        {
            get { var d = Direction; d.Unitize(); return d; }
        }

        public BoundingBox BoundingBox => new BoundingBox(new[] { From, To });

        public Point3d PointAt(double t) => From + Direction * t;

        public double ClosestParameter(Point3d testPoint)
        {
            var d = Direction;
            double l2 = d * d;
            return l2 > 0 ? ((testPoint - From) * d) / l2 : 0;
        }

        public Point3d ClosestPoint(Point3d testPoint, bool limitToFiniteSegment)
        {
            double t = ClosestParameter(testPoint);
            if (limitToFiniteSegment) t = Math.Max(0, Math.Min(1, t));
            return PointAt(t);
        }

        public void Flip()
        {
            var f = From;
            From = To; To = f;
        }

        public NurbsCurve ToNurbsCurve() => IsValid ? new NurbsCurve(new[] { From, To }) : null;

        public static bool operator ==(Line a, Line b) => a.From == b.From && a.To == b.To;
        public static bool operator !=(Line a, Line b) => !(a == b);
        public bool Equals(Line other) => this == other;
        public override bool Equals(object obj) => obj is Line l && this == l;
        public override int GetHashCode() => From.GetHashCode() ^ (To.GetHashCode() * 31);
        public override string ToString() => From + "," + To;
    }
}
