// Stand-in for Rhino's GeometryBase (base of curves, surfaces, breps and meshes).
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public abstract partial class GeometryBase
    {
        public abstract BoundingBox GetBoundingBox(bool accurate);

        // Bounding box in the coordinates of the given plane; exact when the plane is world aligned.
        internal virtual BoundingBox BoxIn(Plane plane) => BoxOf(GetBoundingBox(true).GetCorners(), plane);

        internal static BoundingBox BoxOf(IEnumerable<Point3d> points, Plane plane) =>
            new BoundingBox(points.Select(p => { plane.RemapToPlaneSpace(p, out var q); return q; }));

        public BoundingBox GetBoundingBox(Plane plane, out Box worldBox)
        {
            var box = BoxIn(plane);
            worldBox = new Box(plane, box);
            return box;
        }
    }

    public enum PointContainment { Unset, Inside, Outside, Coincident }
}
