using System.Linq;
using Rhino.Geometry;

namespace Ameba
{
    public static class MeshExtensions
    {
        // The count of faces that are not valid triangles or quads.
        public static int GetInvalidFace(this Mesh mesh) => mesh.Faces.Count(f => !f.IsValid());
    }
}
