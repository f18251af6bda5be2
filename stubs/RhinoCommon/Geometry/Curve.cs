// Stand-in for Rhino's Curve: a polyline (lines too) or a full circle, parametrised by arc length over Domain.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public partial class Curve : GeometryBase
    {
        readonly List<Point3d> _pts;
        readonly Circle _circle;
        readonly bool _isCircle;

        internal Curve(IEnumerable<Point3d> points)
        {
            _pts = points.ToList();
            Domain = new Interval(0, GetLength());
        }

        internal Curve(Circle circle)
        {
            _circle = circle; _isCircle = true;
            Domain = new Interval(0, GetLength());
        }

        internal Curve(Curve other)
        {
            _pts = other._pts?.ToList(); _circle = other._circle; _isCircle = other._isCircle;
            Domain = other.Domain;
        }

        public Interval Domain { get; set; }

        public bool IsClosed => _isCircle || new Polyline(_pts).IsClosed;

        public double GetLength() => _isCircle ? _circle.Circumference : new Polyline(_pts).Length;

        public Point3d PointAtStart => PointAt(Domain.T0);
        public Point3d PointAtEnd => PointAt(Domain.T1);

        public Point3d PointAt(double t) => PointAtLength(ToLength(t));

        public Vector3d TangentAt(double t)
        {
            double s = ToLength(t);
            if (_isCircle) return _circle.TangentAt(s / _circle.Radius);
            var pl = new Polyline(_pts);
            if (pl.SegmentCount == 0) return Vector3d.Zero;
            int i = Math.Min(pl.SegmentCount - 1, (int)Math.Floor(pl.ClosestParameter(PointAtLength(s))));
            return pl.SegmentAt(i).UnitTangent;
        }

        public bool ClosestPoint(Point3d testPoint, out double t) => ClosestPoint(testPoint, out t, 0);

        // A maximum distance of zero or less means no limit.
        public bool ClosestPoint(Point3d testPoint, out double t, double maximumDistance)
        {
            double s;
            if (_isCircle)
            {
                _circle.ClosestParameter(testPoint, out var a);
                s = a * _circle.Radius;
            }
            else
            {
                var pl = new Polyline(_pts);
                double p = pl.ClosestParameter(testPoint);
                int i = (int)Math.Floor(p);
                s = new Polyline(_pts.Take(i + 1)).Length + (p - i) * (i < pl.SegmentCount ? pl.SegmentAt(i).Length : 0);
            }
            t = FromLength(s);
            return maximumDistance <= 0 || PointAt(t).DistanceTo(testPoint) <= maximumDistance;
        }

        public double[] DivideByCount(int segmentCount, bool includeEnds)
        {
            if (segmentCount < 1) return null;
            double len = GetLength();
            int first = includeEnds ? 0 : 1;
            int last = IsClosed ? segmentCount - 1 : (includeEnds ? segmentCount : segmentCount - 1);
            var ts = new List<double>();
            for (int i = first; i <= last; i++) ts.Add(FromLength(len * i / segmentCount));
            return ts.ToArray();
        }

        public double[] DivideByCount(int segmentCount, bool includeEnds, out Point3d[] points)
        {
            var ts = DivideByCount(segmentCount, includeEnds);
            points = ts?.Select(PointAt).ToArray();
            return ts;
        }

        // Containment is tested in the world XY plane; the curve must be closed.
        public PointContainment Contains(Point3d testPoint)
        {
            if (!IsClosed) return PointContainment.Unset;
            const double tol = 1e-8;
            var p = new Point3d(testPoint.X, testPoint.Y, 0);
            if (_isCircle && Math.Abs(_circle.Normal.Z) > 1 - 1e-12)
            {
                double d = p.DistanceTo(new Point3d(_circle.Center.X, _circle.Center.Y, 0)) - _circle.Radius;
                return Math.Abs(d) <= tol ? PointContainment.Coincident : d < 0 ? PointContainment.Inside : PointContainment.Outside;
            }
            var poly = (_isCircle ? Sample(720) : _pts).Select(q => new Point3d(q.X, q.Y, 0)).ToList();
            if (new Polyline(poly).ClosestPoint(p).DistanceTo(p) <= tol) return PointContainment.Coincident;
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                Point3d a = poly[i], b = poly[j];
                if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X)
                    inside = !inside;
            }
            return inside ? PointContainment.Inside : PointContainment.Outside;
        }

        public bool TryGetCircle(out Circle circle)
        {
            circle = _isCircle ? _circle : Circle.Unset;
            return _isCircle;
        }

        public bool IsCircle() => _isCircle;

        public bool IsLinear()
        {
            if (_isCircle || _pts.Count < 2 || PointAtStart == PointAtEnd) return false;
            var l = new Line(_pts[0], _pts[_pts.Count - 1]);
            return _pts.All(p => l.ClosestPoint(p, true).DistanceTo(p) <= RhinoMath.ZeroTolerance);
        }

        public bool TryGetPolyline(out Polyline polyline)
        {
            polyline = _isCircle ? null : new Polyline(_pts);
            return !_isCircle;
        }

        public Curve DuplicateCurve() => new NurbsCurve(this);

        /// <summary>
        /// The accurate flag is ignored in this stub, so both values give the same box; Rhino may
        /// give a looser box when it is false.
        /// </summary>
        public override BoundingBox GetBoundingBox(bool accurate) => BoxIn(Plane.WorldXY);

        internal override BoundingBox BoxIn(Plane plane)
        {
            if (!_isCircle) return BoxOf(_pts, plane);
            var c = _circle;
            plane.RemapToPlaneSpace(c.Center, out var o);
            Func<Vector3d, double> ext = a => c.Radius * Math.Sqrt(Math.Pow(c.Plane.XAxis * a, 2) + Math.Pow(c.Plane.YAxis * a, 2));
            var e = new Vector3d(ext(plane.XAxis), ext(plane.YAxis), ext(plane.ZAxis));
            return new BoundingBox(o - e, o + e);
        }

        // Points evenly spaced by arc length, closing point included.
        internal List<Point3d> Sample(int count) =>
            Enumerable.Range(0, count + 1).Select(i => PointAtLength(GetLength() * i / count)).ToList();

        double ToLength(double t) => Domain.Length != 0 ? (t - Domain.T0) / Domain.Length * GetLength() : 0;

        double FromLength(double s)
        {
            double len = GetLength();
            return Domain.ParameterAt(len > 0 ? s / len : 0);
        }

        Point3d PointAtLength(double s)
        {
            if (_isCircle) return _circle.PointAt(s / _circle.Radius);
            for (int i = 0; i + 1 < _pts.Count; i++)
            {
                double l = _pts[i].DistanceTo(_pts[i + 1]);
                if (s <= l || i + 2 == _pts.Count)
                    return l > 0 ? _pts[i] + (_pts[i + 1] - _pts[i]) * (s / l) : _pts[i];
                s -= l;
            }
            return _pts.Count > 0 ? _pts[0] : Point3d.Unset;
        }
    }

    public class NurbsCurve : Curve
    {
        internal NurbsCurve(IEnumerable<Point3d> points) : base(points) { }
        internal NurbsCurve(Circle circle) : base(circle) { }
        internal NurbsCurve(Curve other) : base(other) { }
    }
}
