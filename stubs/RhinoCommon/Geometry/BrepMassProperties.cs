// Stand-in for Rhino's area and volume mass properties of planar surfaces, breps and closed curves.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public class AreaMassProperties
    {
        // Holes take their area away.
        AreaMassProperties(IEnumerable<Point3d[]> polys, IEnumerable<Point3d[]> holes = null)
        {
            var l = polys.Where(p => p.Length >= 3).Select(p => (p, BrepMath.Area(p))).Concat((holes ?? new Point3d[0][]).Select(p => (p, -BrepMath.Area(p)))).ToList();
            Area = l.Sum(p => p.Item2);
            var s = l.Aggregate(Point3d.Origin, (c, p) => c + BrepMath.Centroid(p.Item1) * p.Item2);
            Centroid = Area > 0 ? s / Area : Point3d.Unset;
        }

        public double Area { get; }
        public Point3d Centroid { get; }

        public static AreaMassProperties Compute(Surface surface) => new AreaMassProperties(new[] { surface.Loop });
        public static AreaMassProperties Compute(Brep brep) => new AreaMassProperties(brep.Faces.Select(f => f.Loop), brep.Faces.SelectMany(f => f.Holes));

        public static AreaMassProperties Compute(Curve closedPlanarCurve) =>
            closedPlanarCurve.IsClosed ? new AreaMassProperties(new[] { Brep.Corners(closedPlanarCurve).Skip(1).ToArray() }) : null;
    }

    public class VolumeMassProperties
    {
        VolumeMassProperties(Brep brep)
        {
            var t = brep.Faces.SelectMany(f => Brep.Fan(f.Loop)).ToList();
            Volume = t.Sum(x => x.Item1);
            Centroid = Volume != 0 ? t.Aggregate(Point3d.Origin, (c, x) => c + x.Item2 * x.Item1) / Volume : Point3d.Unset;
            Volume = System.Math.Abs(Volume);
        }

        public double Volume { get; }
        public Point3d Centroid { get; }

        public static VolumeMassProperties Compute(Brep brep) => brep.IsSolid ? new VolumeMassProperties(brep) : null;
    }
}
