// Stand-in for Rhino's Brep: a set of planar polygon faces (a box is 6 faces, a planar surface 1).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public enum LoftType { Normal, Loose, Tight, Straight, Developable, Uniform }

    public partial class Brep : GeometryBase
    {
        // Each loop is an open list of corners (the first is not repeated). Shared edges are found within tol.
        // Holes are inner loops of the first face.
        internal Brep(IEnumerable<IEnumerable<Point3d>> loops, double tol = 1e-6, IEnumerable<IEnumerable<Point3d>> holes = null)
        {
            var polys = loops.Select(Clean).Where(l => l.Count >= 3).ToList();
            var inner = (holes ?? Enumerable.Empty<IEnumerable<Point3d>>()).Select(Clean).ToList();
            var verts = new List<Point3d>();
            Func<Point3d, int> vid = p =>
            {
                int i = verts.FindIndex(q => q.DistanceTo(p) <= tol);
                if (i < 0) { verts.Add(p); i = verts.Count - 1; }
                return i;
            };
            var ids = polys.Select(l => l.Select(vid).ToList()).ToList();
            Orient(ids);
            var hids = inner.Select(l => l.Select(vid).ToList()).ToList();
            var faces = ids.Select((l, i) => new BrepFace(this, i, l.Select(k => verts[k]).ToArray(), i == 0 ? inner.Select(h => h.ToArray()).ToArray() : null)).ToList();
            var edges = new Dictionary<(int, int), BrepEdge>();
            foreach (var l in ids.Concat(hids))
                for (int i = 0; i < l.Count; i++)
                {
                    var key = (Math.Min(l[i], l[(i + 1) % l.Count]), Math.Max(l[i], l[(i + 1) % l.Count]));
                    if (!edges.TryGetValue(key, out var e)) edges[key] = e = new BrepEdge(edges.Count, verts[key.Item1], verts[key.Item2]);
                    e.Valence++;
                }
            Faces = new BrepFaceList(faces);
            Edges = new BrepEdgeList(edges.Values.ToList());
            Vertices = new BrepVertexList(verts.Select(p => new BrepVertex(p)).ToList());
            if (IsSolid && SignedVolume() < 0)
                Faces = new BrepFaceList(faces.Select(f => new BrepFace(this, f.FaceIndex, f.Loop.Reverse().ToArray())).ToList());
        }

        public BrepFaceList Faces { get; private set; }
        public BrepEdgeList Edges { get; }
        public BrepVertexList Vertices { get; }

        public bool IsSolid => Faces.Count > 0 && Edges.All(e => e.Valence == 2);

        static List<Point3d> Clean(IEnumerable<Point3d> loop)
        {
            var l = new List<Point3d>();
            foreach (var p in loop)
                if (l.Count == 0 || l[l.Count - 1].DistanceTo(p) > 1e-12) l.Add(p);
            if (l.Count > 1 && l[0].DistanceTo(l[l.Count - 1]) <= 1e-12) l.RemoveAt(l.Count - 1);
            return l;
        }

        // Makes neighbouring faces run their shared edge in opposite directions.
        static void Orient(List<List<int>> ids)
        {
            var done = new bool[ids.Count];
            Func<List<int>, IEnumerable<(int, int)>> sides = l => l.Select((v, i) => (v, l[(i + 1) % l.Count]));
            for (int s = 0; s < ids.Count; s++)
            {
                if (done[s]) continue;
                done[s] = true;
                var queue = new Queue<int>(new[] { s });
                while (queue.Count > 0)
                {
                    var f = ids[queue.Dequeue()];
                    foreach (var (a, b) in sides(f))
                        for (int g = 0; g < ids.Count; g++)
                        {
                            if (done[g]) continue;
                            var sg = sides(ids[g]).ToList();
                            bool same = sg.Contains((a, b));
                            if (!same && !sg.Contains((b, a))) continue;
                            if (same) ids[g].Reverse();
                            done[g] = true;
                            queue.Enqueue(g);
                        }
                }
            }
        }

        double SignedVolume() => Faces.Sum(f => Fan(f.Loop).Sum(t => t.Item1));

        // Tetrahedra from the world origin over a face's fan triangles: (signed volume, centroid).
        internal static IEnumerable<(double, Point3d)> Fan(Point3d[] l)
        {
            for (int i = 1; i + 1 < l.Length; i++)
                yield return ((Vector3d)l[0] * Vector3d.CrossProduct((Vector3d)l[i], (Vector3d)l[i + 1]) / 6, (l[0] + l[i] + l[i + 1]) / 4);
        }

        public double GetVolume() => Math.Abs(SignedVolume());

        public double GetArea() => AreaMassProperties.Compute(this).Area;

        public Point3d[] DuplicateVertices() => Vertices.Select(v => v.Location).ToArray();

        /// <summary>
        /// A brep with no faces gives the origin here, while Rhino returns Point3d.Unset when it
        /// finds no closest point.
        /// </summary>
        public Point3d ClosestPoint(Point3d testPoint) =>
            Faces.Select(f => BrepMath.ClosestOnPolygon(f.Loop, testPoint)).OrderBy(p => p.DistanceTo(testPoint)).FirstOrDefault();

        public bool IsPointInside(Point3d point, double tolerance, bool strictlyIn)
        {
            if (!IsSolid) return false;
            if (ClosestPoint(point).DistanceTo(point) <= tolerance) return !strictlyIn;
            var dir = new Vector3d(0.4372, 0.2861, 0.8527);
            return Faces.Count(f => !double.IsNaN(BrepMath.RayHit(f.Loop, point, dir))) % 2 == 1;
        }

        public override BoundingBox GetBoundingBox(bool accurate) => BoxIn(Plane.WorldXY);
        internal override BoundingBox BoxIn(Plane plane) => BoxOf(DuplicateVertices(), plane);

        // Corners 0-3 go round the bottom, 4-7 round the top. The first face is the y-min side, from corner 1 upwards:
        // its frame (x up, y along -x) flipped runs along -x and up from corner 1, its normal into the box.
        public static Brep CreateFromBox(IEnumerable<Point3d> corners)
        {
            // Fewer than eight corners throw here; Rhino returns null instead.
            var c = corners.ToArray();
            int[][] f = { new[] { 1, 5, 4, 0 }, new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 1, 2, 6, 5 }, new[] { 2, 3, 7, 6 }, new[] { 3, 0, 4, 7 } };
            return new Brep(f.Select(l => l.Select(i => c[i])));
        }

        public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops) => CreatePlanarBreps(inputLoops, RhinoMath.ZeroTolerance);

        // One single-face brep per closed curve that lies in a plane within tolerance; a loop inside other loops
        // of its plane is a hole of the smallest of them.
        public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops, double tolerance)
        {
            var res = new List<(List<Point3d>, Plane)>();
            Func<Plane, List<Point3d>, bool> inPlane = (pl, pts) => pts.All(p => pl.ClosestPoint(p).DistanceTo(p) <= Math.Max(tolerance, 1e-9));
            foreach (var c in inputLoops)
            {
                if (c == null || !c.IsClosed) continue;
                var pts = Corners(c);
                if (Plane.FitPlaneToPoints(pts, out var pl) == PlaneFitResult.Failure) continue;
                if (inPlane(pl, pts))
                    res.Add((pts, pl));
            }
            var outer = res.Select(l => res.Where(o => o.Item1 != l.Item1 && inPlane(o.Item2, l.Item1) && BrepMath.Inside(o.Item1, o.Item2.ZAxis, l.Item1[0]))
                .OrderBy(o => BrepMath.Area(o.Item1)).Select(o => o.Item1).FirstOrDefault()).ToList();
            return res.Where((l, i) => outer[i] == null).Select(l => new Brep(new[] { l.Item1 }, holes: res.Where((h, k) => outer[k] == l.Item1).Select(h => h.Item1)))
                .Where(b => b.Faces.Count > 0).ToArray();
        }

        /// <summary>
        /// A curve that is not a polyline becomes 64 sampled corners, so its edges are straight
        /// chords, unlike Rhino's exact curved edges.
        /// </summary>
        internal static List<Point3d> Corners(Curve c) => c.TryGetPolyline(out var pl) ? pl.ToList() : c.Sample(64);

        // Ruled faces between consecutive curves, corner by corner (curves with equal point counts).
        public static Brep[] CreateFromLoft(IEnumerable<Curve> curves, Point3d start, Point3d end, LoftType loftType, bool closed)
        {
            // Unlike Rhino, start, end and loftType are ignored, and every loft is ruled straight
            // between matching corners.
            var cs = curves.Select(Corners).ToList();
            if (closed && cs.Count > 2) cs.Add(cs[0]);
            var faces = new List<Point3d[]>();
            for (int k = 0; k + 1 < cs.Count; k++)
            {
                List<Point3d> a = cs[k], b = cs[k + 1];
                for (int i = 0; i + 1 < Math.Min(a.Count, b.Count); i++)
                    faces.Add(new[] { a[i], a[i + 1], b[i + 1], b[i] });
            }
            return faces.Count > 0 ? new[] { new Brep(faces) } : new Brep[0];
        }

        // Groups the faces of all breps into pieces connected through shared edges.
        public static Brep[] JoinBreps(IEnumerable<Brep> brepsToJoin, double tolerance)
        {
            var loops = brepsToJoin.Where(b => b != null).SelectMany(b => b.Faces.Select(f => f.Loop)).ToList();
            var group = Enumerable.Range(0, loops.Count).ToArray();
            Func<int, int> root = null;
            root = i => group[i] == i ? i : group[i] = root(group[i]);
            Func<Point3d[], Point3d[], bool> touch = (p, q) =>
                p.Select((x, i) => (x, p[(i + 1) % p.Length])).Any(e => q.Select((y, j) => (y, q[(j + 1) % q.Length]))
                    .Any(g => (e.Item1.DistanceTo(g.Item1) <= tolerance && e.Item2.DistanceTo(g.Item2) <= tolerance)
                        || (e.Item1.DistanceTo(g.Item2) <= tolerance && e.Item2.DistanceTo(g.Item1) <= tolerance)));
            for (int i = 0; i < loops.Count; i++)
                for (int j = i + 1; j < loops.Count; j++)
                    if (root(i) != root(j) && touch(loops[i], loops[j])) group[root(i)] = root(j);
            return Enumerable.Range(0, loops.Count).GroupBy(root).Select(g => new Brep(g.Select(i => loops[i]), tolerance)).ToArray();
        }
    }

    public class BrepFace
    {
        internal BrepFace(Brep brep, int index, Point3d[] loop, Point3d[][] holes = null) { Brep = brep; FaceIndex = index; Loop = loop; Holes = holes ?? new Point3d[0][]; }

        internal Brep Brep { get; }
        // Corners of the outer loop, in order, oriented so that the Newell normal points out of a solid.
        internal Point3d[] Loop { get; }
        // Corners of each inner loop.
        internal Point3d[][] Holes { get; }
        public int FaceIndex { get; }

        public Surface DuplicateSurface() => new Surface(Loop);
        public NurbsSurface ToNurbsSurface() => new NurbsSurface(DuplicateSurface());
    }

    public class BrepEdge
    {
        internal BrepEdge(int index, Point3d from, Point3d to) { EdgeIndex = index; From = from; To = to; }

        internal Point3d From { get; }
        internal Point3d To { get; }
        internal int Valence { get; set; }
        public int EdgeIndex { get; }

        public double GetLength() => From.DistanceTo(To);
        public Curve DuplicateCurve() => new NurbsCurve(new[] { From, To });
    }

    public class BrepVertex
    {
        internal BrepVertex(Point3d location) { Location = location; }
        public Point3d Location { get; }
    }
}
