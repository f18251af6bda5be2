// Stand-in for Rhino's _ExportSelected: writes the selected planar breps and surfaces (with their holes) as a gmsh .geo script.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Rhino.Geometry;

namespace Rhino
{
    public partial class RhinoDoc
    {
        /// <summary>
        /// Always writes gmsh .geo text, whatever the path's extension; Rhino's ExportSelected
        /// picks the file format from the extension.
        /// </summary>
        public bool ExportSelected(string path)
        {
            var geo = new StringBuilder();
            var pts = new List<Point3d>();
            var lines = new Dictionary<(int, int), int>();
            int surf = 0, vol = 0, loops = 0;
            int PointId(Point3d p)
            {
                int i = pts.FindIndex(q => q.DistanceTo(p) <= 1e-6) + 1;
                if (i > 0) return i;
                pts.Add(p);
                geo.AppendLine(string.Format(CultureInfo.InvariantCulture, "Point({0}) = {{{1}, {2}, {3}}};", pts.Count, p.X, p.Y, p.Z));
                return pts.Count;
            }
            int CurveLoop(Point3d[] corners)
            {
                var ids = corners.Select(PointId).ToList();
                var loop = new List<int>();
                for (int i = 0; i < ids.Count; i++)
                {
                    int a = ids[i], b = ids[(i + 1) % ids.Count];
                    if (lines.TryGetValue((b, a), out int back)) { loop.Add(-back); continue; }
                    if (!lines.TryGetValue((a, b), out int l))
                    {
                        lines[(a, b)] = l = lines.Count + 1;
                        geo.AppendLine($"Line({l}) = {{{a}, {b}}};");
                    }
                    loop.Add(l);
                }
                geo.AppendLine($"Curve Loop({++loops}) = {{{string.Join(", ", loop)}}};");
                return loops;
            }
            foreach (var o in Objects.GetSelectedObjects(false, false))
            {
                var brep = o.Geometry as Brep ?? (o.Geometry as Surface)?.ToBrep();
                if (brep == null) continue;
                var surfaces = new List<int>();
                foreach (var f in brep.Faces)
                {
                    surfaces.Add(++surf);
                    geo.AppendLine($"Plane Surface({surf}) = {{{string.Join(", ", new[] { f.Loop }.Concat(f.Holes).Select(CurveLoop))}}};");
                }
                if (brep.IsSolid)
                {
                    vol++;
                    geo.AppendLine($"Surface Loop({vol}) = {{{string.Join(", ", surfaces)}}};");
                    geo.AppendLine($"Volume({vol}) = {{{vol}}};");
                }
            }
            if (surf == 0) return false;
            File.WriteAllText(path, geo.ToString());
            return true;
        }
    }
}
