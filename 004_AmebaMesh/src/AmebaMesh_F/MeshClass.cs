using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace AmebaMesh_F
{
    /// <summary>
    /// Edge tests and convex hulls. Edges are topology edges: coincident vertices count as one.
    /// </summary>
    public static class MeshClass
    {
        /// <summary>
        /// Edges with one face.
        /// </summary>
        public static List<int> NakedEdges(Mesh mesh)
        {
            List<int> nakedEdges = new List<int>();
            for (int edge = 0; edge < mesh.TopologyEdges.Count; edge++)
            {
                if (mesh.TopologyEdges.GetConnectedFaces(edge).Length == 1) { nakedEdges.Add(edge); }
            }
            return nakedEdges;
        }

        /// <summary>
        /// Edges shared by more than two faces.
        /// </summary>
        public static List<int> NonManifoldEdges(Mesh mesh)
        {
            List<int> nonManifoldEdges = new List<int>();
            for (int edge = 0; edge < mesh.TopologyEdges.Count; edge++)
            {
                if (mesh.TopologyEdges.GetConnectedFaces(edge).Length > 2) { nonManifoldEdges.Add(edge); }
            }
            return nonManifoldEdges;
        }

        /// <summary>
        /// The number of edges shared by more than two faces: 0 when the mesh is manifold.
        /// </summary>
        public static int isNonManifold(Mesh mesh)
        {
            return NonManifoldEdges(mesh).Count;
        }

        public static bool hasBoundary(Mesh mesh)
        {
            return NakedEdges(mesh).Count > 0;
        }

        /// <summary>
        /// Hull of the points seen from above (XY), counter-clockwise, without repeating the first point.
        /// </summary>
        public static Point3d[] ConvexHull2D(Point3d[] pts)
        {
            List<Point3d> sorted = new List<Point3d>(pts);
            sorted.Sort((a, b) => a.X != b.X ? a.X.CompareTo(b.X) : a.Y.CompareTo(b.Y));
            List<Point3d> hull = new List<Point3d>();
            // The lower chain from left to right, then the upper chain back; each chain drops its
            // last point, which starts the other.
            for (int pass = 0; pass < 2; pass++)
            {
                int start = hull.Count;
                foreach (Point3d point in sorted)
                {
                    while (hull.Count >= start + 2 && Turn(hull[hull.Count - 2], hull[hull.Count - 1], point) <= 0)
                    {
                        hull.RemoveAt(hull.Count - 1);
                    }
                    hull.Add(point);
                }
                hull.RemoveAt(hull.Count - 1);
                sorted.Reverse();
            }
            return hull.ToArray();
        }

        /// <summary>
        /// Positive when origin, a, b turn counter-clockwise in XY.
        /// </summary>
        private static double Turn(Point3d origin, Point3d a, Point3d b)
        {
            return (a.X - origin.X) * (b.Y - origin.Y) - (a.Y - origin.Y) * (b.X - origin.X);
        }

        /// <summary>
        /// Incremental hull: triangles facing outwards; points on the hull's faces are left out.
        /// Null when all points lie in one plane.
        /// </summary>
        public static Mesh ConvexHull3D(Point3d[] pts)
        {
            // The first tetrahedron: point 0, the point farthest from it, the point farthest from
            // that line and the point farthest from that plane.
            int first = 0;
            int second = 0;
            for (int i = 0; i < pts.Length; i++)
            {
                if (pts[i].DistanceTo(pts[first]) > pts[second].DistanceTo(pts[first])) { second = i; }
            }
            double tolerance = 1e-9 * Math.Max(1, pts[first].DistanceTo(pts[second]));
            int third = 0;
            for (int i = 0; i < pts.Length; i++)
            {
                if (Vector3d.CrossProduct(pts[second] - pts[first], pts[i] - pts[first]).Length >
                    Vector3d.CrossProduct(pts[second] - pts[first], pts[third] - pts[first]).Length) { third = i; }
            }
            Vector3d normal = Vector3d.CrossProduct(pts[second] - pts[first], pts[third] - pts[first]);
            int fourth = 0;
            for (int i = 0; i < pts.Length; i++)
            {
                if (Math.Abs(normal * (pts[i] - pts[first])) > Math.Abs(normal * (pts[fourth] - pts[first]))) { fourth = i; }
            }
            double height = normal * (pts[fourth] - pts[first]);
            if (Math.Abs(height) <= tolerance * Math.Max(tolerance, normal.Length)) { return null; }
            if (height > 0)
            {
                int swap = second;
                second = third;
                third = swap;
            }
            List<int[]> faces = new List<int[]>
            {
                new[] { first, second, third }, new[] { first, fourth, second },
                new[] { second, fourth, third }, new[] { third, fourth, first }
            };
            for (int i = 0; i < pts.Length; i++)
            {
                // Each face the point lies outside of goes; a side of those faces whose reverse is
                // not among them is on the horizon and gets a face to the point.
                HashSet<(int, int)> sides = new HashSet<(int, int)>();
                for (int f = faces.Count - 1; f >= 0; f--)
                {
                    int[] face = faces[f];
                    Vector3d faceNormal = Vector3d.CrossProduct(pts[face[1]] - pts[face[0]], pts[face[2]] - pts[face[0]]);
                    faceNormal.Unitize();
                    if (faceNormal * (pts[i] - pts[face[0]]) > tolerance)
                    {
                        sides.Add((face[0], face[1]));
                        sides.Add((face[1], face[2]));
                        sides.Add((face[2], face[0]));
                        faces.RemoveAt(f);
                    }
                }
                foreach ((int start, int end) in sides)
                {
                    if (!sides.Contains((end, start))) { faces.Add(new[] { start, end, i }); }
                }
            }
            Mesh mesh = new Mesh();
            Dictionary<int, int> meshVertex = new Dictionary<int, int>();
            foreach (int[] face in faces)
            {
                int[] vertices = new int[3];
                for (int j = 0; j < 3; j++)
                {
                    if (!meshVertex.TryGetValue(face[j], out vertices[j]))
                    {
                        vertices[j] = mesh.Vertices.Add(pts[face[j]]);
                        meshVertex.Add(face[j], vertices[j]);
                    }
                }
                mesh.Faces.AddFace(vertices[0], vertices[1], vertices[2]);
            }
            return mesh;
        }
    }
}
