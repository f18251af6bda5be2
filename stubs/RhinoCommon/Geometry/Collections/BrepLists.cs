// Stand-in for Rhino's Brep face, edge and vertex lists.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Rhino.Geometry.Collections
{
    public class BrepFaceList : ReadOnlyCollection<BrepFace>
    {
        internal BrepFaceList(IList<BrepFace> faces) : base(faces) { }
    }

    public class BrepEdgeList : ReadOnlyCollection<BrepEdge>
    {
        internal BrepEdgeList(IList<BrepEdge> edges) : base(edges) { }
    }

    public class BrepVertexList : ReadOnlyCollection<BrepVertex>
    {
        internal BrepVertexList(IList<BrepVertex> vertices) : base(vertices) { }
    }
}
