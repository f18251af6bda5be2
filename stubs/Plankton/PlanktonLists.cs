// Stand-in for Plankton's vertex, half-edge and face lists: half-edges come in pairs (k, k ^ 1).
using System.Collections.Generic;
using System.Linq;

namespace Plankton
{
    public class PlanktonVertexList
    {
        readonly PlanktonMesh mesh;
        internal readonly List<PlanktonVertex> List = new List<PlanktonVertex>();
        internal PlanktonVertexList(PlanktonMesh m) { mesh = m; }

        public int Count => List.Count;
        public PlanktonVertex this[int i] => List[i];
        internal int Add(double x, double y, double z) { List.Add(new PlanktonVertex(x, y, z)); return List.Count - 1; }

        // Outgoing half-edges, each followed by the one after its pair; a boundary vertex starts at its open side.
        public int[] GetHalfedges(int v)
        {
            var res = new List<int>();
            int h0 = List[v].OutgoingHalfedge, h = h0;
            if (h < 0) return res.ToArray();
            do { res.Add(h); h = mesh.Halfedges[h ^ 1].NextHalfedge; } while (h != h0);
            return res.ToArray();
        }

        public int[] GetIncomingHalfedges(int v) => GetHalfedges(v).Select(h => h ^ 1).ToArray();
        public int[] GetVertexNeighbours(int v) => GetHalfedges(v).Select(h => mesh.Halfedges[h ^ 1].StartVertex).ToArray();
        public int[] GetVertexFaces(int v) => GetHalfedges(v).Select(h => mesh.Halfedges[h].AdjacentFace).ToArray();
        public int GetValence(int v) => GetHalfedges(v).Length;
        public bool IsBoundary(int v) => List[v].OutgoingHalfedge >= 0 && mesh.Halfedges[List[v].OutgoingHalfedge].AdjacentFace < 0;
    }

    public class PlanktonHalfEdgeList
    {
        readonly PlanktonMesh mesh;
        internal readonly List<PlanktonHalfedge> List = new List<PlanktonHalfedge>();
        internal readonly Dictionary<(int, int), int> Index = new Dictionary<(int, int), int>();
        internal PlanktonHalfEdgeList(PlanktonMesh m) { mesh = m; }

        public int Count => List.Count;
        public PlanktonHalfedge this[int i] => List[i];
        public int GetPairHalfedge(int h) => h ^ 1;
        public bool IsBoundary(int h) => List[h].AdjacentFace < 0 || List[h ^ 1].AdjacentFace < 0;
        public int FindHalfedge(int start, int end) => Index.TryGetValue((start, end), out int h) ? h : -1;

        internal int AddPair(int a, int b)
        {
            int h = List.Count;
            List.Add(new PlanktonHalfedge { StartVertex = a });
            List.Add(new PlanktonHalfedge { StartVertex = b });
            Index[(a, b)] = h;
            Index[(b, a)] = h + 1;
            var vs = mesh.Vertices.List;
            if (vs[a].OutgoingHalfedge < 0) vs[a].OutgoingHalfedge = h;
            if (vs[b].OutgoingHalfedge < 0) vs[b].OutgoingHalfedge = h + 1;
            return h;
        }

        internal void Link(int a, int b) { List[a].NextHalfedge = b; List[b].PrevHalfedge = a; }

        // Links an open half-edge to the open half-edge leaving its end vertex, found by turning through the faces there.
        internal void CloseBoundary(int hin)
        {
            int o = hin ^ 1;
            while (List[o = List[o].PrevHalfedge ^ 1].AdjacentFace >= 0) { }
            Link(hin, o);
            mesh.Vertices[List[o].StartVertex].OutgoingHalfedge = o;
        }

        // New vertex at the midpoint: k keeps its start, its pair now starts at the new vertex, the new pair is appended.
        public int SplitEdge(int k)
        {
            int p = k ^ 1, a = List[k].StartVertex, b = List[p].StartVertex, n = List.Count;
            var vs = mesh.Vertices.List;
            int m = mesh.Vertices.Add((vs[a].X + vs[b].X) / 2, (vs[a].Y + vs[b].Y) / 2, (vs[a].Z + vs[b].Z) / 2);
            List.Add(new PlanktonHalfedge { StartVertex = m, AdjacentFace = List[k].AdjacentFace });
            List.Add(new PlanktonHalfedge { StartVertex = b, AdjacentFace = List[p].AdjacentFace });
            List[p].StartVertex = m;
            Index.Remove((a, b));
            Index.Remove((b, a));
            Index[(a, m)] = k;
            Index[(m, b)] = n;
            Index[(b, m)] = n + 1;
            Index[(m, a)] = p;
            Link(n, List[k].NextHalfedge);
            Link(k, n);
            Link(List[p].PrevHalfedge, n + 1);
            Link(n + 1, p);
            if (vs[b].OutgoingHalfedge == p) vs[b].OutgoingHalfedge = n + 1;
            vs[m].OutgoingHalfedge = List[k].AdjacentFace < 0 ? n : p;
            return n;
        }
    }

    public class PlanktonFaceList
    {
        readonly PlanktonMesh mesh;
        internal readonly List<PlanktonFace> List = new List<PlanktonFace>();
        internal PlanktonFaceList(PlanktonMesh m) { mesh = m; }

        public int Count => List.Count;
        public PlanktonFace this[int i] => List[i];

        public int[] GetHalfedges(int f)
        {
            var res = new List<int>();
            int h0 = List[f].FirstHalfedge, h = h0;
            do { res.Add(h); h = mesh.Halfedges[h].NextHalfedge; } while (h != h0);
            return res.ToArray();
        }

        public int[] GetFaceVertices(int f) => GetHalfedges(f).Select(h => mesh.Halfedges[h].StartVertex).ToArray();

        public PlanktonXYZ GetFaceCenter(int f)
        {
            var vs = GetFaceVertices(f).Select(v => mesh.Vertices[v]).ToList();
            return new PlanktonXYZ(vs.Average(v => v.X), vs.Average(v => v.Y), vs.Average(v => v.Z));
        }

        // Refused (-1) when an edge already has a face on this side.
        public int AddFace(params int[] v)
        {
            var he = mesh.Halfedges;
            int n = v.Length, f = List.Count;
            var h = new int[n];
            var open = new int[n];
            for (int i = 0; i < n; i++)
            {
                h[i] = he.FindHalfedge(v[i], v[(i + 1) % n]);
                if (v[i] == v[(i + 1) % n] || h[i] >= 0 && he[h[i]].AdjacentFace >= 0) return -1;
            }
            for (int i = 0; i < n; i++)
            {
                // The open half-edge that ends at v[i] and needs a new successor.
                open[i] = h[i] < 0 ? (h[i] = he.AddPair(v[i], v[(i + 1) % n])) ^ 1 : he[h[i]].PrevHalfedge;
                he[h[i]].AdjacentFace = f;
            }
            List.Add(new PlanktonFace { FirstHalfedge = h[0] });
            for (int i = 0; i < n; i++) he.Link(h[i], h[(i + 1) % n]);
            foreach (int b in open)
                if (he[b].AdjacentFace < 0) he.CloseBoundary(b);
            return f;
        }

        // Cuts the face by a new edge between the start vertices of a and b; a stays in the old face, b goes to the new one.
        public int SplitFace(int a, int b)
        {
            var he = mesh.Halfedges;
            int pa = he[a].PrevHalfedge, pb = he[b].PrevHalfedge, g = List.Count;
            int x = he.AddPair(he[a].StartVertex, he[b].StartVertex);
            he.Link(pb, x + 1);
            he.Link(x + 1, a);
            he.Link(pa, x);
            he.Link(x, b);
            he[x + 1].AdjacentFace = he[a].AdjacentFace;
            List[he[a].AdjacentFace].FirstHalfedge = a;
            List.Add(new PlanktonFace { FirstHalfedge = b });
            foreach (int h in GetHalfedges(g)) he[h].AdjacentFace = g;
            return x;
        }
    }
}
