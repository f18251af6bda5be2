// Stand-in for PlanktonGh.RhinoSupport: conversions between Rhino meshes and Plankton meshes.
using Plankton;
using Rhino.Geometry;

namespace PlanktonGh
{
    public static class RhinoSupport
    {
        // Coincident vertices become one Plankton vertex.
        public static PlanktonMesh ToPlanktonMesh(this Mesh mesh)
        {
            var p = new PlanktonMesh();
            var tv = mesh.TopologyVertices;
            foreach (var v in tv) p.Vertices.Add(v.X, v.Y, v.Z);
            for (int f = 0; f < mesh.Faces.Count; f++) p.Faces.AddFace(tv.IndicesFromFace(f));
            return p;
        }

        public static Mesh ToRhinoMesh(this PlanktonMesh p)
        {
            var m = new Mesh();
            foreach (var v in p.Vertices.List) m.Vertices.Add(v.X, v.Y, v.Z);
            for (int f = 0; f < p.Faces.Count; f++)
            {
                var v = p.Faces.GetFaceVertices(f);
                // N-gons keep only their first four vertices here; PlanktonGh triangulates them
                // round an added centre vertex.
                if (v.Length == 3) m.Faces.AddFace(v[0], v[1], v[2]);
                else m.Faces.AddFace(v[0], v[1], v[2], v[3]);
            }
            return m;
        }

        public static Point3d ToPoint3d(this PlanktonVertex v) => new Point3d(v.X, v.Y, v.Z);
        public static Point3d ToPoint3d(this PlanktonXYZ v) => new Point3d(v.X, v.Y, v.Z);
        public static int Add(this PlanktonVertexList list, Point3d p) => list.Add(p.X, p.Y, p.Z);

        public static void SetVertex(this PlanktonVertexList list, int i, Point3d p)
        {
            list[i].X = p.X;
            list[i].Y = p.Y;
            list[i].Z = p.Z;
        }

        public static void MoveVertex(this PlanktonVertexList list, int i, Vector3d d) => list.SetVertex(i, list[i].ToPoint3d() + d);
    }
}
