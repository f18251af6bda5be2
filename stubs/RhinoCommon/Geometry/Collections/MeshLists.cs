// Stand-in for Rhino's mesh vertex, face, colour and normal lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Rhino.Geometry.Collections
{
    public class MeshVertexList : IEnumerable<Point3f>
    {
        private readonly Mesh mesh;
        internal readonly List<Point3f> List = new List<Point3f>();
        internal MeshVertexList(Mesh m) { mesh = m; }

        public int Count => List.Count;
        public Point3f this[int i] { get => List[i]; set { List[i] = value; mesh.Version++; } }
        public int Add(Point3f p) { List.Add(p); mesh.Version++; return List.Count - 1; }
        public int Add(Point3d p) => Add((Point3f)p);
        public int Add(double x, double y, double z) => Add(new Point3d(x, y, z));
        public void AddVertices(IEnumerable<Point3f> vertices) { foreach (var p in vertices.ToList()) Add(p); }

        // Drops vertices no face uses; colours and normals kept per vertex are dropped with them.
        public int CullUnused()
        {
            var used = new bool[Count];
            foreach (var f in mesh.Faces) foreach (int i in f.Ids) used[i] = true;
            var map = new int[Count];
            int n = 0;
            for (int i = 0; i < Count; i++) map[i] = used[i] ? n++ : -1;
            int removed = Count - n;
            if (removed == 0) return 0;
            Keep(List, used);
            if (mesh.VertexColors.List.Count == used.Length) Keep(mesh.VertexColors.List, used);
            if (mesh.Normals.List.Count == used.Length) Keep(mesh.Normals.List, used);
            for (int i = 0; i < mesh.Faces.Count; i++)
            {
                var f = mesh.Faces[i];
                mesh.Faces[i] = new MeshFace(map[f.A], map[f.B], map[f.C], map[f.D]);
            }
            return removed;
        }

        private static void Keep<T>(List<T> list, bool[] used)
        {
            var kept = list.Where((x, i) => used[i]).ToList();
            list.Clear();
            list.AddRange(kept);
        }

        public IEnumerator<Point3f> GetEnumerator() => List.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MeshFaceList : IEnumerable<MeshFace>
    {
        private readonly Mesh mesh;
        internal readonly List<MeshFace> List = new List<MeshFace>();
        internal MeshFaceList(Mesh m) { mesh = m; }

        public int Count => List.Count;
        public MeshFace this[int i] { get => List[i]; set { List[i] = value; mesh.Version++; } }
        public MeshFace GetFace(int i) => List[i];
        public int AddFace(MeshFace f) { List.Add(f); mesh.Version++; return List.Count - 1; }
        public int AddFace(int a, int b, int c) => AddFace(new MeshFace(a, b, c));
        public int AddFace(int a, int b, int c, int d) => AddFace(new MeshFace(a, b, c, d));
        public void Clear() { List.Clear(); mesh.Version++; }

        // Greedily joins pairs of triangles across a shared edge into quads when their normals differ by
        // less than the angle and the shorter diagonal is at least the ratio times the longer one.
        public bool ConvertTrianglesToQuads(double angleToleranceRadians, double minimumDiagonalLengthRatio)
        {
            var used = new bool[Count];
            var result = new List<MeshFace>();
            for (int i = 0; i < Count; i++)
            {
                if (used[i] || !List[i].IsTriangle) continue;
                for (int j = i + 1; j < Count && !used[i]; j++)
                {
                    if (used[j] || !List[j].IsTriangle) continue;
                    var q = Join(List[i], List[j]);
                    if (q == null) continue;
                    var n = new[] { List[i], List[j] }.Select(f => BrepMath.Unit(BrepMath.Normal(mesh.FacePoints(f)))).ToArray();
                    var p = mesh.FacePoints(q.Value);
                    double d1 = p[0].DistanceTo(p[2]), d2 = p[1].DistanceTo(p[3]);
                    if (Math.Acos(Math.Max(-1, Math.Min(1, n[0] * n[1]))) >= angleToleranceRadians) continue;
                    if (Math.Min(d1, d2) < minimumDiagonalLengthRatio * Math.Max(d1, d2)) continue;
                    used[i] = used[j] = true;
                    result.Add(q.Value);
                }
            }
            if (result.Count == 0) return false;
            var rest = List.Where((f, i) => !used[i]).ToList();
            List.Clear();
            List.AddRange(rest.Concat(result));
            mesh.Version++;
            return true;
        }

        // Quad from two triangles that share an edge running in opposite directions.
        private static MeshFace? Join(MeshFace s, MeshFace t)
        {
            int[] a = s.Ids, b = t.Ids;
            for (int k = 0; k < 3; k++)
                for (int m = 0; m < 3; m++)
                    if (a[k] == b[(m + 1) % 3] && a[(k + 1) % 3] == b[m])
                        return new MeshFace(a[k], b[(m + 2) % 3], a[(k + 1) % 3], a[(k + 2) % 3]);
            return null;
        }

        public IEnumerator<MeshFace> GetEnumerator() => List.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MeshVertexColorList : IEnumerable<Color>
    {
        private readonly Mesh mesh;
        internal readonly List<Color> List = new List<Color>();
        internal MeshVertexColorList(Mesh m) { mesh = m; }

        public int Count => List.Count;
        public Color this[int i] { get => List[i]; set => List[i] = value; }
        public int Add(Color c) { List.Add(c); return List.Count - 1; }

        public bool CreateMonotoneMesh(Color c)
        {
            List.Clear();
            List.AddRange(Enumerable.Repeat(c, mesh.Vertices.Count));
            return true;
        }

        public IEnumerator<Color> GetEnumerator() => List.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MeshVertexNormalList
    {
        private readonly Mesh mesh;
        internal readonly List<Vector3d> List = new List<Vector3d>();
        internal MeshVertexNormalList(Mesh m) { mesh = m; }

        // Each vertex gets the unit sum of the area-weighted normals of its faces.
        public bool ComputeNormals()
        {
            var sum = new Vector3d[mesh.Vertices.Count];
            foreach (var f in mesh.Faces)
            {
                Vector3d n = BrepMath.Normal(mesh.FacePoints(f));
                foreach (int i in f.Ids) sum[i] += n;
            }
            List.Clear();
            List.AddRange(sum.Select(BrepMath.Unit));
            return true;
        }
    }
}
