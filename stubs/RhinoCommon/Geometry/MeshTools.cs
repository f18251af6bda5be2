// Stand-in for Rhino's Mesh: topology, joining, welding, splitting, closest point and mesh builders.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public partial class Mesh
    {
        MeshTopologyVertexList tv;
        MeshTopologyEdgeList te;
        int tvVersion = -1, teVersion = -1;

        public MeshTopologyVertexList TopologyVertices
        {
            get { if (tvVersion != Version) { tv = new MeshTopologyVertexList(this); tvVersion = Version; } return tv; }
        }

        public MeshTopologyEdgeList TopologyEdges
        {
            get { if (teVersion != Version) { te = new MeshTopologyEdgeList(this); teVersion = Version; } return te; }
        }

        internal IEnumerable<Point3d[]> Triangles() => Faces.SelectMany(f => f.IsTriangle
            ? new[] { new[] { Pt(f.A), Pt(f.B), Pt(f.C) } }
            : new[] { new[] { Pt(f.A), Pt(f.B), Pt(f.C) }, new[] { Pt(f.A), Pt(f.C), Pt(f.D) } });

        public void Append(Mesh other)
        {
            int n = Vertices.Count;
            bool colors = VertexColors.Count == n && other.VertexColors.Count == other.Vertices.Count;
            var faces = other.Faces.ToList();
            var cols = other.VertexColors.ToList();
            Vertices.AddVertices(other.Vertices);
            if (colors) VertexColors.List.AddRange(cols); else VertexColors.List.Clear();
            Normals.List.Clear();
            foreach (var f in faces) Faces.AddFace(f.A + n, f.B + n, f.C + n, f.D + n);
        }

        // Corners at one place share a vertex when their faces meet along an edge at less than the angle.
        public void Weld(double angleToleranceRadians)
        {
            var corners = Faces.SelectMany((f, i) => f.Ids.Select(v => (i, v))).ToList();
            var group = Enumerable.Range(0, corners.Count).ToArray();
            Func<int, int> root = null;
            root = i => group[i] == i ? i : group[i] = root(group[i]);
            var at = new Dictionary<(int, int), int>();
            for (int i = 0; i < corners.Count; i++) at[(corners[i].Item1, TopologyVertices.TopoOf[corners[i].Item2])] = i;
            var normal = Faces.Select(f => BrepMath.Unit(BrepMath.Normal(FacePoints(f)))).ToArray();
            for (int e = 0; e < TopologyEdges.Count; e++)
            {
                var fs = TopologyEdges.FacesOf[e];
                foreach (int f in fs)
                    foreach (int g in fs)
                        if (f < g && Math.Acos(Math.Max(-1, Math.Min(1, normal[f] * normal[g]))) < angleToleranceRadians)
                            foreach (int t in new[] { TopologyEdges.Ends[e].Item1, TopologyEdges.Ends[e].Item2 })
                                group[root(at[(f, t)])] = root(at[(g, t)]);
            }
            var pts = Vertices.ToList();
            var cols = VertexColors.Count == pts.Count ? VertexColors.ToList() : null;
            var faces = Faces.ToList();
            var newId = new Dictionary<int, int>();
            Vertices.List.Clear();
            VertexColors.List.Clear();
            Normals.List.Clear();
            Faces.Clear();
            int c = 0;
            foreach (var f in faces)
            {
                var ids = f.Ids.Select(v =>
                {
                    int r = root(c++);
                    if (!newId.TryGetValue(r, out int k))
                    {
                        newId[r] = k = Vertices.Add(pts[v]);
                        if (cols != null) VertexColors.Add(cols[v]);
                    }
                    return k;
                }).ToArray();
                Faces.AddFace(ids.Length == 3 ? new MeshFace(ids[0], ids[1], ids[2]) : new MeshFace(ids[0], ids[1], ids[2], ids[3]));
            }
        }

        // Faces grouped into pieces that share vertices (coincident vertices count as shared).
        List<List<int>> Pieces()
        {
            var group = Enumerable.Range(0, TopologyVertices.Count).ToArray();
            Func<int, int> root = null;
            root = i => group[i] == i ? i : group[i] = root(group[i]);
            for (int f = 0; f < Faces.Count; f++)
            {
                var v = TopologyVertices.IndicesFromFace(f);
                foreach (int k in v) group[root(k)] = root(v[0]);
            }
            return Enumerable.Range(0, Faces.Count).GroupBy(f => root(TopologyVertices.TopoOf[Faces[f].A])).Select(g => g.ToList()).ToList();
        }

        public int DisjointMeshCount => Pieces().Count;

        public Mesh[] SplitDisjointPieces() => Pieces().Select(piece =>
        {
            var m = new Mesh();
            var map = new Dictionary<int, int>();
            bool colors = VertexColors.Count == Vertices.Count;
            Func<int, int> id = v =>
            {
                if (!map.TryGetValue(v, out int k)) { map[v] = k = m.Vertices.Add(Vertices[v]); if (colors) m.VertexColors.Add(VertexColors[v]); }
                return k;
            };
            foreach (int f in piece)
            {
                var face = Faces[f];
                m.Faces.AddFace(id(face.A), id(face.B), id(face.C), id(face.D));
            }
            return m;
        }).ToArray();

        public Point3d ClosestPoint(Point3d testPoint) =>
            Triangles().Select(t => BrepMath.ClosestOnPolygon(t, testPoint)).OrderBy(p => p.DistanceTo(testPoint)).DefaultIfEmpty(Point3d.Unset).First();

        // Naked edges (used by one face) chained into polylines; null when there are none.
        public Polyline[] GetNakedEdges()
        {
            var edges = TopologyEdges;
            var naked = Enumerable.Range(0, edges.Count).Where(e => edges.FacesOf[e].Count == 1).ToList();
            var at = naked.SelectMany(e => new[] { (edges.Ends[e].Item1, e), (edges.Ends[e].Item2, e) }).ToLookup(x => x.Item1, x => x.Item2);
            var used = new HashSet<int>();
            var res = new List<Polyline>();
            foreach (int e0 in naked)
            {
                if (!used.Add(e0)) continue;
                var chain = new List<int> { edges.Ends[e0].Item1, edges.Ends[e0].Item2 };
                for (int side = 0; side < 2 && chain[0] != chain[chain.Count - 1]; side++)
                {
                    while (chain[0] != chain[chain.Count - 1])
                    {
                        int last = chain[chain.Count - 1];
                        int next = at[last].Where(e => !used.Contains(e)).DefaultIfEmpty(-1).First();
                        if (next < 0) break;
                        used.Add(next);
                        chain.Add(edges.Ends[next].Item1 == last ? edges.Ends[next].Item2 : edges.Ends[next].Item1);
                    }
                    if (chain[0] != chain[chain.Count - 1]) chain.Reverse();
                }
                res.Add(new Polyline(chain.Select(i => (Point3d)TopologyVertices[i])));
            }
            return res.Count == 0 ? null : res.ToArray();
        }

        // Ear clipping of the loop, seen along its Newell normal.
        public static Mesh CreateFromClosedPolyline(Polyline polyline)
        {
            if (polyline == null || !polyline.IsClosed) return null;
            var pts = polyline.Take(polyline.Count - 1).ToList();
            var n = BrepMath.Unit(BrepMath.Normal(pts));
            var m = new Mesh();
            pts.ForEach(p => m.Vertices.Add(p));
            var idx = Enumerable.Range(0, pts.Count).ToList();
            while (idx.Count > 3)
            {
                int cut = -1;
                for (int i = 0; i < idx.Count && cut < 0; i++)
                {
                    int a = idx[(i + idx.Count - 1) % idx.Count], b = idx[i], c = idx[(i + 1) % idx.Count];
                    var tri = new[] { pts[a], pts[b], pts[c] };
                    if (Vector3d.CrossProduct(pts[b] - pts[a], pts[c] - pts[b]) * n > 0 &&
                        !idx.Any(j => j != a && j != b && j != c && BrepMath.Inside(tri, n, pts[j]))) cut = i;
                }
                if (cut < 0) cut = 0;
                m.Faces.AddFace(idx[(cut + idx.Count - 1) % idx.Count], idx[cut], idx[(cut + 1) % idx.Count]);
                idx.RemoveAt(cut);
            }
            if (idx.Count == 3) m.Faces.AddFace(idx[0], idx[1], idx[2]);
            return m;
        }

        // Quads on the six sides of the box, xCount by yCount by zCount, with shared vertices.
        public static Mesh CreateFromBox(Box box, int xCount, int yCount, int zCount)
        {
            var count = new[] { Math.Max(1, xCount), Math.Max(1, yCount), Math.Max(1, zCount) };
            var m = new Mesh();
            var ids = new Dictionary<(int, int, int), int>();
            Func<int[], int> id = g =>
            {
                var key = (g[0], g[1], g[2]);
                if (!ids.TryGetValue(key, out int k))
                    ids[key] = k = m.Vertices.Add(box.PointAt((double)g[0] / count[0], (double)g[1] / count[1], (double)g[2] / count[2]));
                return k;
            };
            for (int d = 0; d < 3; d++)
                for (int s = 0; s < 2; s++)
                {
                    int u = (d + 1) % 3, v = (d + 2) % 3;
                    for (int i = 0; i < count[u]; i++)
                        for (int j = 0; j < count[v]; j++)
                        {
                            var q = new[] { (i, j), (i + 1, j), (i + 1, j + 1), (i, j + 1) }.Select(c =>
                            {
                                var g = new int[3];
                                g[d] = s * count[d]; g[u] = c.Item1; g[v] = c.Item2;
                                return id(g);
                            }).ToArray();
                            if (s == 0) Array.Reverse(q);
                            m.Faces.AddFace(q[0], q[1], q[2], q[3]);
                        }
                }
            return m;
        }
    }
}
