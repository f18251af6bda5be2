// Stand-in for Rhino's mesh-mesh intersection: the segments where the two meshes' triangles cross.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Intersect
{
    public static partial class Intersection
    {
        public static Line[] MeshMeshFast(Mesh meshA, Mesh meshB)
        {
            var tb = meshB.Triangles().Select(t => (t, new BoundingBox(t))).ToList();
            var res = new List<Line>();
            foreach (var ta in meshA.Triangles())
            {
                var ba = new BoundingBox(ta);
                foreach (var (t, bb) in tb)
                {
                    if (ba.Min.X > bb.Max.X || bb.Min.X > ba.Max.X || ba.Min.Y > bb.Max.Y || bb.Min.Y > ba.Max.Y || ba.Min.Z > bb.Max.Z || bb.Min.Z > ba.Max.Z) continue;
                    var pts = Crossings(ta, t).Concat(Crossings(t, ta)).ToList();
                    var seg = pts.SelectMany(p => pts.Select(q => new Line(p, q))).OrderByDescending(l => l.Length).FirstOrDefault();
                    if (seg.Length > 1e-12) res.Add(seg);
                }
            }
            return res.ToArray();
        }

        // Points where the edges of triangle a pass through triangle b or its edges (coplanar edges are skipped).
        static IEnumerable<Point3d> Crossings(Point3d[] a, Point3d[] b)
        {
            var n = BrepMath.Normal(b);
            for (int i = 0; i < 3; i++)
            {
                Point3d p = a[i], q = a[(i + 1) % 3];
                double dp = (p - b[0]) * n, dq = (q - b[0]) * n;
                if (dp * dq > 0 || dp == dq) continue;
                var x = p + (q - p) * (dp / (dp - dq));
                if (BrepMath.ClosestOnPolygon(b, x).DistanceTo(x) <= 1e-9) yield return x;
            }
        }
    }
}
