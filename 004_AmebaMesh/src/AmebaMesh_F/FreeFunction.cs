using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace AmebaMesh_F
{
    public static class FreeFunction
    {
        public static class WeldClass
        {
            /// <summary>
            /// Vertices closer than the tolerance become one.
            /// </summary>
            public static Mesh Weld(Mesh mesh, double tolerance) => NorraDex.MeshWeld.Weld(mesh, tolerance);
        }

        static int[] Ids(MeshFace f) => f.IsTriangle ? new[] { f.A, f.B, f.C } : new[] { f.A, f.B, f.C, f.D };

        /// <summary>
        /// Faces that share an edge with the face, in edge order.
        /// </summary>
        public static List<int> AdjancentFaces(Mesh mesh, int face)
        {
            var te = mesh.TopologyEdges;
            var res = new List<int>();
            for (int e = 0; e < te.Count; e++)
            {
                var fs = te.GetConnectedFaces(e);
                if (fs.Contains(face)) res.AddRange(fs.Where(f => f != face && !res.Contains(f)));
            }
            return res;
        }

        /// <summary>
        /// A corner is a vertex with one face. Ring 0 is the faces at the corners, ring k the faces
        /// touching ring k-1; gives ring radRing, or with fill every ring up to it.
        /// </summary>
        public static List<int> CornerFaces(Mesh mesh, int radRing, bool fill)
        {
            var tv = mesh.TopologyVertices;
            var faceVs = Enumerable.Range(0, mesh.Faces.Count).Select(tv.IndicesFromFace).ToArray();
            var count = new int[tv.Count];
            foreach (var vs in faceVs) foreach (int v in vs) count[v]++;
            var verts = new HashSet<int>(Enumerable.Range(0, tv.Count).Where(v => count[v] == 1));
            var done = new HashSet<int>();
            var res = new List<int>();
            for (int ring = 0; ring <= radRing; ring++)
            {
                var layer = Enumerable.Range(0, faceVs.Length).Where(f => !done.Contains(f) && faceVs[f].Any(verts.Contains)).ToList();
                if (fill || ring == radRing) res.AddRange(layer);
                done.UnionWith(layer);
                verts.UnionWith(layer.SelectMany(f => faceVs[f]));
            }
            res.Sort();
            return res;
        }

        /// <summary>
        /// One pipe per polyline: div points around each vertex, in the plane across the bisecting
        /// direction. With selfInter the radius shrinks to half the distance to any segment not
        /// touching the vertex; with end, open pipes get end caps.
        /// </summary>
        public static List<Mesh> GetPiped(List<Polyline> polylines, int div, double radius, bool selfInter, bool end)
        {
            div = Math.Max(3, div);
            var res = new List<Mesh>();
            foreach (var pl in polylines)
            {
                bool closed = pl.IsClosed;
                var pts = (closed ? pl.Take(pl.Count - 1) : pl).ToList();
                int n = pts.Count, segs = closed ? n : n - 1;
                var m = new Mesh();
                var x = Vector3d.Zero;
                for (int i = 0; i < n; i++)
                {
                    var din = i > 0 || closed ? pts[i] - pts[(i + n - 1) % n] : Vector3d.Zero;
                    var dout = i < n - 1 || closed ? pts[(i + 1) % n] - pts[i] : Vector3d.Zero;
                    din.Unitize();
                    dout.Unitize();
                    var t = din + dout;
                    t.Unitize();
                    if (i == 0) x = Vector3d.CrossProduct(t, Math.Abs(t.Z) < 0.9 ? Vector3d.ZAxis : Vector3d.XAxis);
                    x -= (x * t) * t;
                    x.Unitize();
                    var y = Vector3d.CrossProduct(t, x);
                    double r = radius;
                    for (int s = 0; selfInter && s < segs; s++)
                        if (s != i && (s + 1) % n != i)
                            r = Math.Min(r, new Line(pts[s], pts[(s + 1) % n]).ClosestPoint(pts[i], true).DistanceTo(pts[i]) / 2);
                    for (int k = 0; k < div; k++)
                    {
                        double a = 2 * Math.PI * k / div;
                        m.Vertices.Add(pts[i] + r * (Math.Cos(a) * x + Math.Sin(a) * y));
                    }
                }
                for (int i = 0; i < segs; i++)
                    for (int k = 0, j = (i + 1) % n; k < div; k++)
                        m.Faces.AddFace(i * div + k, i * div + (k + 1) % div, j * div + (k + 1) % div, j * div + k);
                if (end && !closed)
                {
                    int c0 = m.Vertices.Add(pts[0]), c1 = m.Vertices.Add(pts[n - 1]);
                    for (int k = 0; k < div; k++)
                    {
                        m.Faces.AddFace(c0, (k + 1) % div, k);
                        m.Faces.AddFace(c1, (n - 1) * div + k, (n - 1) * div + (k + 1) % div);
                    }
                }
                m.Normals.ComputeNormals();
                res.Add(m);
            }
            return res;
        }

        /// <summary>
        /// Moves each vertex by the distance along its area-weighted normal (reversed with invert).
        /// With unweldedEdges, vertices at one place share a normal, so unwelded seams stay closed.
        /// </summary>
        public static Mesh OffsetMesh(Mesh mesh, double distance, bool unweldedEdges, bool invert)
        {
            var key = Enumerable.Range(0, mesh.Vertices.Count).Select(i => unweldedEdges ? (object)mesh.Vertices[i] : i).ToArray();
            var sum = key.Distinct().ToDictionary(k => k, k => Vector3d.Zero);
            foreach (var f in mesh.Faces)
            {
                Point3d a = mesh.Vertices[f.A], b = mesh.Vertices[f.B], c = mesh.Vertices[f.C], d = mesh.Vertices[f.D];
                var n = Vector3d.CrossProduct(c - a, d - b);
                foreach (int v in Ids(f)) sum[key[v]] += n;
            }
            var res = new Mesh();
            for (int i = 0; i < key.Length; i++)
            {
                var n = sum[key[i]];
                n.Unitize();
                res.Vertices.Add((Point3d)mesh.Vertices[i] + n * (invert ? -distance : distance));
            }
            foreach (var f in mesh.Faces) res.Faces.AddFace(f);
            res.Normals.ComputeNormals();
            return res;
        }
    }
}
