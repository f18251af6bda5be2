using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace AmebaMesh_F
{
    /// <summary>
    /// Edge tests and convex hulls. Edges are topology edges: coincident vertices count as one.
    /// </summary>
    public static class MeshClass
    {
        public static bool IsNakedEdge(Mesh mesh, int edge) => mesh.TopologyEdges.GetConnectedFaces(edge).Length == 1;

        public static bool IsNonManifoldEdge(Mesh mesh, int edge) => mesh.TopologyEdges.GetConnectedFaces(edge).Length > 2;

        public static List<int> NakedEdges(Mesh mesh) =>
            Enumerable.Range(0, mesh.TopologyEdges.Count).Where(e => IsNakedEdge(mesh, e)).ToList();

        public static List<int> NonManifoldEdges(Mesh mesh) =>
            Enumerable.Range(0, mesh.TopologyEdges.Count).Where(e => IsNonManifoldEdge(mesh, e)).ToList();

        /// <summary>
        /// The number of edges shared by more than two faces: 0 when the mesh is manifold.
        /// </summary>
        public static int isNonManifold(Mesh mesh) => NonManifoldEdges(mesh).Count;

        public static bool hasBoundary(Mesh mesh) => NakedEdges(mesh).Count > 0;

        /// <summary>
        /// Hull of the points seen from above (XY), counter-clockwise, without repeating the first point.
        /// </summary>
        public static Point3d[] ConvexHull2D(Point3d[] pts)
        {
            var p = pts.OrderBy(a => a.X).ThenBy(a => a.Y).ToArray();
            Func<Point3d, Point3d, Point3d, double> cross = (o, a, b) => (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
            var h = new List<Point3d>();
            for (int pass = 0; pass < 2; pass++)
            {
                int start = h.Count;
                foreach (var q in p)
                {
                    while (h.Count >= start + 2 && cross(h[h.Count - 2], h[h.Count - 1], q) <= 0) h.RemoveAt(h.Count - 1);
                    h.Add(q);
                }
                h.RemoveAt(h.Count - 1);
                Array.Reverse(p);
            }
            return h.ToArray();
        }

        /// <summary>
        /// Incremental hull: triangles facing outwards; points on the hull's faces are left out.
        /// </summary>
        public static Mesh ConvexHull3D(Point3d[] pts)
        {
            int a = 0;
            int b = Enumerable.Range(0, pts.Length).OrderBy(i => -pts[i].DistanceTo(pts[a])).First();
            double eps = 1e-9 * Math.Max(1, pts[a].DistanceTo(pts[b]));
            Func<int, Vector3d> n3 = i => Vector3d.CrossProduct(pts[b] - pts[a], pts[i] - pts[a]);
            int c = Enumerable.Range(0, pts.Length).OrderBy(i => -n3(i).Length).First();
            Vector3d n = n3(c);
            int d = Enumerable.Range(0, pts.Length).OrderBy(i => -Math.Abs(n * (pts[i] - pts[a]))).First();
            if (Math.Abs(n * (pts[d] - pts[a])) <= eps * Math.Max(eps, n.Length)) return null;
            if (n * (pts[d] - pts[a]) > 0) { int t = b; b = c; c = t; }
            var faces = new List<int[]> { new[] { a, b, c }, new[] { a, d, b }, new[] { b, d, c }, new[] { c, d, a } };
            Func<int[], int, bool> sees = (f, i) =>
            {
                var m = Vector3d.CrossProduct(pts[f[1]] - pts[f[0]], pts[f[2]] - pts[f[0]]);
                m.Unitize();
                return m * (pts[i] - pts[f[0]]) > eps;
            };
            for (int i = 0; i < pts.Length; i++)
            {
                var seen = faces.Where(f => sees(f, i)).ToList();
                if (seen.Count == 0) continue;
                var sides = new HashSet<(int, int)>(seen.SelectMany(f => new[] { (f[0], f[1]), (f[1], f[2]), (f[2], f[0]) }));
                faces.RemoveAll(seen.Contains);
                foreach (var (u, v) in sides) if (!sides.Contains((v, u))) faces.Add(new[] { u, v, i });
            }
            var mesh = new Mesh();
            var id = new Dictionary<int, int>();
            foreach (var f in faces)
            {
                var k = f.Select(i => id.TryGetValue(i, out int j) ? j : id[i] = mesh.Vertices.Add(pts[i])).ToArray();
                mesh.Faces.AddFace(k[0], k[1], k[2]);
            }
            return mesh;
        }
    }
}
