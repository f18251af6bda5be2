// Stand-in for Rhino's Mesh: triangles and quads over a vertex list, with optional colours and normals.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public partial class Mesh : GeometryBase
    {
        public Mesh()
        {
            Vertices = new MeshVertexList(this);
            Faces = new MeshFaceList(this);
            VertexColors = new MeshVertexColorList(this);
            Normals = new MeshVertexNormalList(this);
        }

        public MeshVertexList Vertices { get; }
        public MeshFaceList Faces { get; }
        public MeshVertexColorList VertexColors { get; }
        public MeshVertexNormalList Normals { get; }

        internal int Version;

        internal Point3d Pt(int i) => Vertices[i];

        internal Point3d[] FacePoints(MeshFace f) =>
            (f.IsTriangle ? new[] { f.A, f.B, f.C } : new[] { f.A, f.B, f.C, f.D }).Select(Pt).ToArray();

        public override BoundingBox GetBoundingBox(bool accurate) => BoxIn(Plane.WorldXY);
        internal override BoundingBox BoxIn(Plane plane) => BoxOf(Vertices.Select(p => (Point3d)p), plane);

        public bool Compact()
        {
            Faces.List.RemoveAll(f => !f.IsValid());
            Version++;
            Vertices.CullUnused();
            return true;
        }

        // Orients faces consistently: a neighbour that runs a shared edge in the same direction is flipped.
        public int UnifyNormals()
        {
            var faces = Faces.ToArray();
            var tvs = Enumerable.Range(0, faces.Length).Select(TopologyVertices.IndicesFromFace).ToArray();
            var edges = TopologyEdges;
            var edgeOf = Enumerable.Range(0, edges.Count).ToDictionary(e => edges.Ends[e]);
            Func<int[], IEnumerable<(int, int)>> sides = v => v.Select((x, i) => (x, v[(i + 1) % v.Length]));
            var done = new bool[faces.Length];
            var flip = new bool[faces.Length];
            for (int s = 0; s < faces.Length; s++)
            {
                if (done[s]) continue;
                done[s] = true;
                var piece = new List<int> { s };
                var queue = new Queue<int>(piece);
                while (queue.Count > 0)
                {
                    int f = queue.Dequeue();
                    foreach (var (a, b) in sides(tvs[f]))
                        foreach (int g in edges.FacesOf[edgeOf[a < b ? (a, b) : (b, a)]])
                        {
                            if (done[g]) continue;
                            done[g] = true;
                            if (sides(tvs[g]).Contains((a, b)))
                            {
                                flip[g] = true;
                                tvs[g] = tvs[g].Take(1).Concat(tvs[g].Skip(1).Reverse()).ToArray();
                            }
                            piece.Add(g);
                            queue.Enqueue(g);
                        }
                }
                // Keeps the orientation most faces of the piece already have.
                if (piece.Count(i => flip[i]) * 2 > piece.Count) piece.ForEach(i => flip[i] = !flip[i]);
            }
            int flipped = 0;
            for (int i = 0; i < faces.Length; i++) if (flip[i]) { Faces[i] = faces[i].Flip(); flipped++; }
            return flipped;
        }

        public static Mesh CreateFromSphere(Sphere sphere, int xCount, int yCount)
        {
            var m = new Mesh();
            Point3d c = sphere.Center;
            double r = sphere.Radius;
            xCount = Math.Max(3, xCount);
            yCount = Math.Max(2, yCount);
            m.Vertices.Add(c.X, c.Y, c.Z - r);
            for (int j = 1; j < yCount; j++)
            {
                double phi = -Math.PI / 2 + Math.PI * j / yCount;
                for (int i = 0; i < xCount; i++)
                {
                    double th = 2 * Math.PI * i / xCount;
                    m.Vertices.Add(c.X + r * Math.Cos(phi) * Math.Cos(th), c.Y + r * Math.Cos(phi) * Math.Sin(th), c.Z + r * Math.Sin(phi));
                }
            }
            int top = m.Vertices.Add(c.X, c.Y, c.Z + r);
            Func<int, int, int> at = (j, i) => 1 + (j - 1) * xCount + (i % xCount);
            for (int i = 0; i < xCount; i++)
            {
                m.Faces.AddFace(0, at(1, i + 1), at(1, i));
                m.Faces.AddFace(top, at(yCount - 1, i), at(yCount - 1, i + 1));
                for (int j = 1; j < yCount - 1; j++)
                    m.Faces.AddFace(at(j, i), at(j, i + 1), at(j + 1, i + 1), at(j + 1, i));
            }
            m.Normals.ComputeNormals();
            return m;
        }
    }

    public struct MeshFace
    {
        public MeshFace(int a, int b, int c) : this(a, b, c, c) { }
        public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }

        public int A { get; set; }
        public int B { get; set; }
        public int C { get; set; }
        public int D { get; set; }
        public bool IsTriangle => C == D;

        public bool IsValid()
        {
            var ids = Ids;
            return ids.All(i => i >= 0) && ids.Distinct().Count() == ids.Length;
        }

        internal MeshFace Flip() => IsTriangle ? new MeshFace(A, C, B) : new MeshFace(A, D, C, B);

        internal int[] Ids => IsTriangle ? new[] { A, B, C } : new[] { A, B, C, D };
    }
}
