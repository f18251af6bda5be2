// Stand-in for Rhino's mesh topology: coincident vertices joined, and the edges between them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Collections
{
    public class MeshTopologyVertexList : IEnumerable<Point3f>
    {
        private readonly Mesh mesh;
        internal readonly List<Point3f> Points = new List<Point3f>();
        internal readonly int[] TopoOf;

        internal MeshTopologyVertexList(Mesh m)
        {
            mesh = m;
            var ids = new Dictionary<Point3f, int>();
            TopoOf = m.Vertices.Select(p =>
            {
                if (!ids.TryGetValue(p, out int i)) { ids[p] = i = Points.Count; Points.Add(p); }
                return i;
            }).ToArray();
        }

        public int Count => Points.Count;
        public Point3f this[int i] => Points[i];
        public int TopologyVertexIndex(int vertexIndex) => TopoOf[vertexIndex];
        public int[] IndicesFromFace(int faceIndex) => mesh.Faces[faceIndex].Ids.Select(i => TopoOf[i]).ToArray();

        public IEnumerator<Point3f> GetEnumerator() => Points.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MeshTopologyEdgeList
    {
        private readonly MeshTopologyVertexList tv;
        internal readonly List<(int, int)> Ends = new List<(int, int)>();
        internal readonly List<List<int>> FacesOf = new List<List<int>>();

        internal MeshTopologyEdgeList(Mesh m)
        {
            tv = m.TopologyVertices;
            var ids = new Dictionary<(int, int), int>();
            for (int f = 0; f < m.Faces.Count; f++)
            {
                var v = tv.IndicesFromFace(f);
                for (int k = 0; k < v.Length; k++)
                {
                    int a = v[k], b = v[(k + 1) % v.Length];
                    var key = a < b ? (a, b) : (b, a);
                    if (!ids.TryGetValue(key, out int e)) { ids[key] = e = Ends.Count; Ends.Add(key); FacesOf.Add(new List<int>()); }
                    FacesOf[e].Add(f);
                }
            }
        }

        public int Count => Ends.Count;
        public Line EdgeLine(int topologyEdgeIndex) => new Line(tv[Ends[topologyEdgeIndex].Item1], tv[Ends[topologyEdgeIndex].Item2]);
        public int[] GetConnectedFaces(int topologyEdgeIndex) => FacesOf[topologyEdgeIndex].ToArray();
    }
}
