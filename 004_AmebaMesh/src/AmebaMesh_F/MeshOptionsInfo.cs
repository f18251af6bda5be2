using System.Collections.Generic;
using Rhino.Geometry;

namespace AmebaMesh_F
{
    /// <summary>
    /// Anchors and creases that MeshOptions packs for the subdivision tools.
    /// </summary>
    public class MeshOptionsInfo
    {
        public bool HardBoundaries { get; set; }
        public List<bool> HardCreases { get; set; }
        public List<Curve> SetCreases { get; set; }
        public List<Curve> TargetCreases { get; set; }
        public List<Point3d> Anchors { get; set; }
    }
}
