// Stand-in for Rhino's object reference: a document object id, optionally one face or edge of a brep.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public class ObjRef
    {
        readonly int faceIndex, edgeIndex;

        public ObjRef(Guid id, int faceIndex = -1, int edgeIndex = -1)
        {
            ObjectId = id;
            this.faceIndex = faceIndex;
            this.edgeIndex = edgeIndex;
        }

        public Guid ObjectId { get; }

        public RhinoObject Object() => RhinoDoc.ActiveDoc.Objects.FindId(ObjectId);

        public Brep Brep()
        {
            var g = Object()?.Geometry;
            return g is Surface s ? s.ToBrep() : g as Brep;
        }

        public BrepEdge Edge() => edgeIndex < 0 ? null : Brep()?.Edges[edgeIndex];

        public BrepFace Face()
        {
            var b = Brep();
            if (b == null) return null;
            if (faceIndex >= 0) return b.Faces[faceIndex];
            return b.Faces.Count == 1 ? b.Faces[0] : null;
        }

        public ObjectType ObjectType
        {
            get
            {
                if (edgeIndex >= 0) return ObjectType.Curve;
                if (faceIndex >= 0) return ObjectType.Surface;
                var g = Object()?.Geometry;
                if (g is Curve) return ObjectType.Curve;
                if (g is Surface) return ObjectType.Surface;
                if (g is Brep b) return b.Faces.Count == 1 ? ObjectType.Surface : ObjectType.Brep;
                if (g is Mesh) return ObjectType.Mesh;
                return ObjectType.None;
            }
        }
    }
}
