// Stand-in for Plankton's half-edge mesh and its elements.
namespace Plankton
{
    public class PlanktonMesh
    {
        public PlanktonMesh()
        {
            Vertices = new PlanktonVertexList(this);
            Halfedges = new PlanktonHalfEdgeList(this);
            Faces = new PlanktonFaceList(this);
        }

        public PlanktonMesh(PlanktonMesh source) : this()
        {
            foreach (var v in source.Vertices.List) Vertices.List.Add(new PlanktonVertex(v.X, v.Y, v.Z) { OutgoingHalfedge = v.OutgoingHalfedge });
            foreach (var h in source.Halfedges.List)
                Halfedges.List.Add(new PlanktonHalfedge { StartVertex = h.StartVertex, AdjacentFace = h.AdjacentFace, NextHalfedge = h.NextHalfedge, PrevHalfedge = h.PrevHalfedge });
            foreach (var p in source.Halfedges.Index) Halfedges.Index.Add(p.Key, p.Value);
            foreach (var f in source.Faces.List) Faces.List.Add(new PlanktonFace { FirstHalfedge = f.FirstHalfedge });
        }

        public PlanktonVertexList Vertices { get; }
        public PlanktonHalfEdgeList Halfedges { get; }
        public PlanktonFaceList Faces { get; }
    }

    public class PlanktonVertex
    {
        internal PlanktonVertex(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public int OutgoingHalfedge { get; set; } = -1;
        public bool IsUnused => OutgoingHalfedge < 0;
    }

    public class PlanktonHalfedge
    {
        public int StartVertex { get; set; }
        public int AdjacentFace { get; set; } = -1;
        public int NextHalfedge { get; set; } = -1;
        public int PrevHalfedge { get; set; } = -1;
    }

    public class PlanktonFace
    {
        public int FirstHalfedge { get; set; }
    }

    public struct PlanktonXYZ
    {
        public PlanktonXYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }
}
