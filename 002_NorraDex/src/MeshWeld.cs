/*
 * Merges mesh vertices that lie closer than a tolerance and rebuilds the faces on the merged
 * vertices. Weld hands the mesh to WeldMesh, which walks the vertices in order. For each one it
 * asks a WeldIndex for an earlier kept vertex within tolerance, then either reuses that vertex's
 * index or appends the vertex and inserts it into the index. WeldIndex owns a growable octree of
 * OctreeNode cells whose leaves store IndexedPoint entries; each node reads tolerance and leaf
 * capacity from its owning WeldIndex and records itself as the owner's pendingNode when it takes a
 * new point. Each vertex is looked up before it is inserted, so welded indices come out in
 * first-seen order, and faces are remapped only after every vertex has been handled.
 */
using Grasshopper;
using Grasshopper.Kernel;

using Rhino;
using Rhino.Collections;
using Rhino.Geometry;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace NorraDex
{
    /// <summary>
    /// Holds the public weld entry point; the work is done by the nested VertexWelder.
    /// </summary>
    public class MeshWeld
    {
        /// <summary>
        /// Returns a new mesh and only reads the input. Vertices strictly closer than tol are
        /// merged, so a tol of 0 merges nothing.
        /// </summary>
        public static Mesh Weld(Mesh mesh, double tol)
        {
            // A fresh index is built on each call, so nothing is kept between calls.
            return VertexWelder.WeldMesh(mesh, tol);
        }

        /// <summary>
        /// Groups the weld routine with the private spatial index types it uses.
        /// </summary>
        internal class VertexWelder
        {
            /// <summary>
            /// Builds the welded mesh in two passes: the vertex pass fills vertexMap from each
            /// input index to its welded index, and the face pass then rewrites faces through that
            /// map. With vertices 0, 1 and 2, where 2 lies within tol of 0, the map is [0, 1, 0]
            /// and a face (0, 1, 2) becomes (0, 1, 0).
            /// </summary>
            internal static Mesh WeldMesh(Mesh mesh, double tol)
            {
                // Any() is true when at least one colour is present. The colour branch then reads
                // VertexColors[i] for every vertex index, so it needs one colour per vertex.
                bool hasColors = mesh.VertexColors.Any();
                Mesh welded = new Mesh();
                // Indexed by input vertex and holding the welded vertex index. The vertex pass
                // writes every slot before the face pass reads any.
                int[] vertexMap = new int[mesh.Vertices.Count];
                int[] colorMap = new int[mesh.VertexColors.Count];
                // The mesh's approximate bounding box becomes the root cell up front, so most
                // inserts land inside it without growing the root.
                WeldIndex spatialOctree = new WeldIndex(tol, mesh.GetBoundingBox(accurate: false));
                // Always equal to the welded vertex count, which is also the index the next
                // appended vertex receives.
                int nextIndex = 0;
                if (hasColors)
                {
                    for (int i = 0; i < mesh.Vertices.Count; i++)
                    {
                        // Only the kept vertex's position and colour reach the new mesh; later
                        // vertices welded to it contribute nothing but an entry in vertexMap.
                        Point3f point = mesh.Vertices[i];
                        IndexedPoint found = spatialOctree.FindVertexWithColor(point, mesh.VertexColors[i]);
                        // Null means no kept vertex lies strictly within tol, so this vertex
                        // starts a new welded vertex.
                        if (found == null)
                        {
                            welded.Vertices.Add(point);
                            welded.VertexColors.Add(mesh.VertexColors[i]);
                            // The point is stored with its welded index so a later match returns
                            // that index directly. The append and the insert use the same
                            // nextIndex, which keeps the index in step with welded.Vertices.
                            spatialOctree.Insert(new IndexedPoint(nextIndex, point.X, point.Y, point.Z));
                            vertexMap[i] = nextIndex;
                            // Post-increment: both maps get the current index, then nextIndex
                            // moves on to the new welded count.
                            colorMap[i] = nextIndex++;
                        }
                        else
                        {
                            vertexMap[i] = found.Index;
                            colorMap[i] = found.Index;
                        }
                    }
                }
                else
                {
                    // Same lookup-then-insert flow as the colour branch, without copying colours.
                    for (int j = 0; j < mesh.Vertices.Count; j++)
                    {
                        Point3f point = mesh.Vertices[j];
                        IndexedPoint found = spatialOctree.FindVertex(point);
                        if (found == null)
                        {
                            welded.Vertices.Add(point);
                            spatialOctree.Insert(new IndexedPoint(nextIndex, point.X, point.Y, point.Z));
                            vertexMap[j] = nextIndex++;
                        }
                        else
                        {
                            vertexMap[j] = found.Index;
                        }
                    }
                }
                // Faces keep their original order. A face that fails IsValid is skipped, so the
                // result can hold fewer faces than the input.
                for (int k = 0; k < mesh.Faces.Count; k++)
                {
                    MeshFace face = mesh.Faces.GetFace(k);
                    if (face.IsValid())
                    {
                        int a = vertexMap[face.A];
                        int b = vertexMap[face.B];
                        int c = vertexMap[face.C];
                        // A triangle uses only A, B and C; D is read and mapped only for quads.
                        if (face.IsTriangle)
                        {
                            welded.Faces.AddFace(a, b, c);
                            continue;
                        }
                        // The fourth corner of a quad goes through the same map as the other
                        // three.
                        int d = vertexMap[face.D];
                        welded.Faces.AddFace(a, b, c, d);
                    }
                }
                // Compact drops vertices no face refers to and renumbers the faces to match, so
                // final vertex indices can differ from the values in vertexMap.
                welded.Compact();
                return welded;
            }

            /// <summary>
            /// Point index over an octree whose root is either given up front or created lazily,
            /// and which can grow outward. It also keeps pendingNode, the node that most recently
            /// accepted a new point, as a shortcut for lookups and inserts.
            /// </summary>
            private class WeldIndex
            {
                /// <summary>
                /// Null until the constructor gets a valid box or the first Insert builds one;
                /// every lookup returns null while it is null.
                /// </summary>
                protected OctreeNode root;

                /// <summary>
                /// Set by OctreeNode.Add each time a leaf takes a point. That node may later split,
                /// and Find and Add on it then descend into its children.
                /// </summary>
                internal OctreeNode pendingNode;

                /// <summary>
                /// Serves both as the weld distance in leaf searches and as the margin by which
                /// Contains and the octant tests reach past a box face or split plane.
                /// </summary>
                internal double tolerance;

                /// <summary>
                /// Half the edge of the cube built around the first point when no root exists: a
                /// point at the origin gives a root from -50 to 50 on each axis.
                /// </summary>
                protected double initialPadding;

                /// <summary>
                /// Largest count a leaf holds before the next distinct point makes it split.
                /// </summary>
                internal int leafCapacity;

                /// <summary>
                /// Leaves root null, so the first Insert creates it from initialPadding.
                /// </summary>
                public WeldIndex(double tol)
                {
                    leafCapacity = 200;
                    initialPadding = 50.0;
                    tolerance = tol;
                }

                /// <summary>
                /// When the box is not valid, root stays null and Insert later builds it around the
                /// first point, as with the single-argument constructor.
                /// </summary>
                public WeldIndex(double tol, BoundingBox rootBox)
                {
                    leafCapacity = 200;
                    initialPadding = 50.0;
                    tolerance = tol;
                    if (rootBox.IsValid)
                    {
                        root = new OctreeNode(rootBox.Min.X, rootBox.Max.X, rootBox.Min.Y, rootBox.Max.Y, rootBox.Min.Z, rootBox.Max.Z, this);
                    }
                }

                /// <summary>
                /// Returns the first stored point strictly within tolerance of point, or null. The
                /// last-touched node is tried first when point lies within tolerance of its box; a
                /// miss there falls back to a full search from root, which may visit that node
                /// again.
                /// </summary>
                internal IndexedPoint FindVertex(Point3d point)
                {
                    double x = point.X;
                    double y = point.Y;
                    double z = point.Z;
                    if (root == null)
                    {
                        return null;
                    }
                    // Contains includes the tolerance margin, so a query just outside the last
                    // node's box still tries that node first.
                    if (pendingNode != null && pendingNode.Contains(x, y, z))
                    {
                        IndexedPoint found = pendingNode.Find(x, y, z);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                    return root.Find(x, y, z);
                }

                /// <summary>
                /// Same search as the Point3d overload; the float coordinates are widened to double
                /// before any comparison.
                /// </summary>
                internal IndexedPoint FindVertex(Point3f point)
                {
                    double x = point.X;
                    double y = point.Y;
                    double z = point.Z;
                    if (root == null)
                    {
                        return null;
                    }
                    if (pendingNode != null && pendingNode.Contains(x, y, z))
                    {
                        IndexedPoint found = pendingNode.Find(x, y, z);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                    return root.Find(x, y, z);
                }

                /// <summary>
                /// Same root and pendingNode search as FindVertex, returning the first stored point
                /// within tolerance of point, or null.
                /// </summary>
                internal IndexedPoint FindVertexWithColor(Point3f point, Color color)
                {
                    double x = point.X;
                    double y = point.Y;
                    double z = point.Z;
                    if (root == null)
                    {
                        return null;
                    }
                    if (pendingNode != null && pendingNode.Contains(x, y, z))
                    {
                        IndexedPoint found = pendingNode.Find(x, y, z);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                    return root.Find(x, y, z);
                }

                /// <summary>
                /// Creates the root around the first point, or routes a point lying inside
                /// pendingNode's box straight there. Otherwise it grows the root when the point
                /// lies more than tolerance outside it, and then hands the point to root.Add.
                /// </summary>
                internal void Insert(IndexedPoint point)
                {
                    double x = point.X;
                    double y = point.Y;
                    double z = point.Z;
                    if (root == null)
                    {
                        // With padding 50, a first point at (3, 4, 5) gets a root spanning x -47
                        // to 53, y -46 to 54 and z -45 to 55.
                        double minX = x - initialPadding;
                        double maxX = x + initialPadding;
                        double minY = y - initialPadding;
                        double maxY = y + initialPadding;
                        double minZ = z - initialPadding;
                        double maxZ = z + initialPadding;
                        root = new OctreeNode(minX, maxX, minY, maxY, minZ, maxZ, this);
                        root.Add(point);
                        return;
                    }
                    // A point inside the last leaf's box goes straight there, skipping the root
                    // bounds check and any growth. One only near the box would sit on the wrong
                    // side of a split plane, where a search from root may not reach it.
                    if (pendingNode != null && pendingNode.MinDistanceSquared(x, y, z) == 0.0)
                    {
                        pendingNode.Add(point);
                        return;
                    }
                    // Contains allows tolerance past each face, so a point up to tolerance outside
                    // the root box is added without growth. The mid comparisons in Add then route
                    // it into an edge octant.
                    if (!root.Contains(x, y, z))
                    {
                        // Each step builds a parent whose box extends the old root by size on each
                        // axis toward the side the point lies on. The old root is attached as the
                        // child in the opposite corner.
                        while (!root.Contains(x, y, z))
                        {
                            // The step length is taken from the X extent alone. For a root from 0
                            // to 100 on X growing toward positive X, size is 100, the new root
                            // spans 0 to 200, and the old root sits in a low X slot.
                            double size = root.maxX - root.minX;
                            // This first test decides the Z direction: extending up keeps the old
                            // root in a LowZ slot, and the final else branches extend down and use
                            // a HighZ slot.
                            if (z > root.minZ && z - root.minZ > tolerance)
                            {
                                if (z > root.maxZ)
                                {
                                    if (y > root.maxZ && y - root.minY > tolerance)
                                    {
                                        if (x > root.minX && x - root.minX > tolerance)
                                        {
                                            root = new OctreeNode(root.minX, root.maxX + size, root.minY, root.maxY + size, root.minZ, root.maxZ + size, this)
                                            {
                                                ChildLowXLowYLowZ = root
                                            };
                                        }
                                        else
                                        {
                                            root = new OctreeNode(root.minX - size, root.maxX, root.minY, root.maxY + size, root.minZ, root.maxZ + size, this)
                                            {
                                                ChildHighXLowYLowZ = root
                                            };
                                        }
                                    }
                                    else if (x > root.maxZ && x - root.minX > tolerance)
                                    {
                                        root = new OctreeNode(root.minX, root.maxX + size, root.minY - size, root.maxY, root.minZ, root.maxZ + size, this)
                                        {
                                            ChildLowXHighYLowZ = root
                                        };
                                    }
                                    else
                                    {
                                        root = new OctreeNode(root.minX - size, root.maxX, root.minY - size, root.maxY, root.minZ, root.maxZ + size, this)
                                        {
                                            ChildHighXHighYLowZ = root
                                        };
                                    }
                                }
                                else if (y > root.minY && y - root.minY > tolerance)
                                {
                                    if (y > root.maxY)
                                    {
                                        if (x > root.minX && x - root.minX > tolerance)
                                        {
                                            root = new OctreeNode(root.minX, root.maxX + size, root.minY, root.maxY + size, root.minZ, root.maxZ + size, this)
                                            {
                                                ChildLowXLowYLowZ = root
                                            };
                                        }
                                        else
                                        {
                                            root = new OctreeNode(root.minX - size, root.maxX, root.minY, root.maxY + size, root.minZ, root.maxZ + size, this)
                                            {
                                                ChildHighXLowYLowZ = root
                                            };
                                        }
                                    }
                                    else if (x > root.minX && x - root.minX > tolerance)
                                    {
                                        root = new OctreeNode(root.minX, root.maxX + size, root.minY, root.maxY + size, root.minZ, root.maxZ + size, this)
                                        {
                                            ChildLowXLowYLowZ = root
                                        };
                                    }
                                    else
                                    {
                                        root = new OctreeNode(root.minX - size, root.maxX, root.minY, root.maxY + size, root.minZ, root.maxZ + size, this)
                                        {
                                            ChildHighXLowYLowZ = root
                                        };
                                    }
                                }
                                else if (x > root.minX && x - root.minX > tolerance)
                                {
                                    root = new OctreeNode(root.minX, root.maxX + size, root.minY - size, root.maxY, root.minZ, root.maxZ + size, this)
                                    {
                                        ChildLowXHighYLowZ = root
                                    };
                                }
                                else
                                {
                                    root = new OctreeNode(root.minX - size, root.maxX, root.minY - size, root.maxY, root.minZ, root.maxZ + size, this)
                                    {
                                        ChildHighXHighYLowZ = root
                                    };
                                }
                            }
                            else if (y > root.minY && y - root.minY > tolerance)
                            {
                                if (x > root.minX && z - root.minX > tolerance)
                                {
                                    root = new OctreeNode(root.minX, root.maxX + size, root.minY, root.maxY + size, root.minZ - size, root.maxZ, this)
                                    {
                                        ChildLowXLowYHighZ = root
                                    };
                                }
                                else
                                {
                                    root = new OctreeNode(root.minX - size, root.maxX, root.minY, root.maxY + size, root.minZ - size, root.maxZ, this)
                                    {
                                        ChildHighXLowYHighZ = root
                                    };
                                }
                            }
                            else if (x > root.minX && z - root.minX > tolerance)
                            {
                                root = new OctreeNode(root.minX, root.maxX + size, root.minY - size, root.maxY, root.minZ - size, root.maxZ, this)
                                {
                                    ChildLowXHighYHighZ = root
                                };
                            }
                            else
                            {
                                root = new OctreeNode(root.minX - size, root.maxX, root.minY - size, root.maxY, root.minZ - size, root.maxZ, this)
                                {
                                    ChildHighXHighYHighZ = root
                                };
                            }
                            // A parent built here has only the old root as a child and an empty
                            // point list. It must be marked subdivided so Add and Find descend
                            // into its slots instead of scanning that empty list.
                            root.isSubdivided = true;
                            // Add on the grown root routes the point by the new mid values and
                            // creates the octant it falls in when that slot is empty.
                            root.Add(point);
                            return;
                        }
                        root.Add(point);
                        return;
                    }
                    // Reached when the point is within tolerance of the current root box.
                    root.Add(point);
                }
            }

            /// <summary>
            /// A stored vertex position together with its index in the welded mesh. Find returns it
            /// so the caller can reuse Index.
            /// </summary>
            private class IndexedPoint
            {
                internal double X;

                internal double Y;

                internal double Z;

                /// <summary>
                /// Welded vertex index. Add uses it to skip a repeat insert into the same leaf, and
                /// Remove uses it to pick the entry to delete.
                /// </summary>
                internal int Index;

                internal IndexedPoint(int index, double x, double y, double z)
                {
                    Index = index;
                    X = x;
                    Y = y;
                    Z = z;
                }
            }

            /// <summary>
            /// Axis-aligned cell that is either a leaf with a point list or a subdivided node with
            /// up to eight children created on demand. Its mid values split it into octants, and it
            /// reads tolerance and leaf capacity from the owning WeldIndex.
            /// </summary>
            private class OctreeNode
            {
                /// <summary>
                /// Once true, Add routes points to children and Find no longer scans this node's
                /// own list.
                /// </summary>
                internal bool isSubdivided;

                private readonly WeldIndex owner;

                /// <summary>
                /// Slot mapping shared by Add, Distribute, Find, Remove and the root growth in
                /// Insert: ChildLowXLowY* holds low X and low Y, ChildHighXLowY* holds high X and
                /// low Y, ChildLowXHighY* holds low X and high Y, and ChildHighXHighY* holds high X
                /// and high Y. Z low or high follows the suffix. Changing one of these methods
                /// alone would send points and searches to different octants.
                /// </summary>
                internal OctreeNode ChildLowXLowYLowZ;

                internal OctreeNode ChildHighXLowYLowZ;

                internal OctreeNode ChildLowXHighYLowZ;

                internal OctreeNode ChildHighXHighYLowZ;

                internal OctreeNode ChildLowXLowYHighZ;

                internal OctreeNode ChildHighXLowYHighZ;

                internal OctreeNode ChildLowXHighYHighZ;

                internal OctreeNode ChildHighXHighYHighZ;

                /// <summary>
                /// The mid values are computed from these bounds once, in the constructor, so
                /// changing a bound later would leave them stale.
                /// </summary>
                internal double minX;

                internal double maxX;

                internal double minY;

                internal double maxY;

                internal double minZ;

                internal double maxZ;

                /// <summary>
                /// Split planes shared by Add, Distribute, Find and Remove; a coordinate equal to
                /// the mid value counts as low.
                /// </summary>
                internal double midX;

                internal double midY;

                internal double midZ;

                /// <summary>
                /// Leaf contents, kept in insertion order; emptied when the node splits.
                /// </summary>
                protected List<IndexedPoint> points;

                /// <summary>
                /// Starts as a leaf with no children and an empty point list.
                /// </summary>
                public OctreeNode(double minX, double maxX, double minY, double maxY, double minZ, double maxZ, WeldIndex owner)
                {
                    points = new List<IndexedPoint>();
                    this.owner = owner;
                    ChildLowXLowYLowZ = null;
                    ChildHighXLowYLowZ = null;
                    ChildLowXHighYLowZ = null;
                    ChildHighXHighYLowZ = null;
                    ChildLowXLowYHighZ = null;
                    ChildHighXLowYHighZ = null;
                    ChildLowXHighYHighZ = null;
                    ChildHighXHighYHighZ = null;
                    this.minX = minX;
                    this.maxX = maxX;
                    this.minY = minY;
                    this.maxY = maxY;
                    this.minZ = minZ;
                    this.maxZ = maxZ;
                    midX = (minX + maxX) / 2.0;
                    midY = (minY + maxY) / 2.0;
                    midZ = (minZ + maxZ) / 2.0;
                }

                /// <summary>
                /// Box test padded by tolerance on every side, so a point on a face or up to
                /// tolerance past it counts as inside. With minX 0, maxX 10 and tolerance 0.5, x =
                /// 10.5 is inside and x = 10.6 is not.
                /// </summary>
                public bool Contains(double x, double y, double z)
                {
                    if (x < minX && minX - x > owner.tolerance)
                    {
                        return false;
                    }
                    if (x > maxX && x - maxX > owner.tolerance)
                    {
                        return false;
                    }
                    if (y < minY && minY - y > owner.tolerance)
                    {
                        return false;
                    }
                    if (y > maxY && y - maxY > owner.tolerance)
                    {
                        return false;
                    }
                    if (z < minZ && minZ - z > owner.tolerance)
                    {
                        return false;
                    }
                    if (z > maxZ && z - maxZ > owner.tolerance)
                    {
                        return false;
                    }
                    return true;
                }

                /// <summary>
                /// Returns the first point strictly within tolerance of the query, which is not
                /// necessarily the nearest one.
                /// </summary>
                internal IndexedPoint Find(double x, double y, double z)
                {
                    // A child is searched when the query lies on its side of every split plane or
                    // within tolerance of that plane, so near the centre up to eight children are
                    // visited. With midX 10 and tolerance 0.5, x = 10.3 searches both the low X
                    // and high X children, while x = 11 searches only high X.
                    if (isSubdivided)
                    {
                        IndexedPoint found;
                        // Low Z children are tried before high Z, low Y before high Y and low X
                        // before high X; the first hit ends the search.
                        if (z <= midZ || z - midZ <= owner.tolerance)
                        {
                            if (y <= midY || y - midY <= owner.tolerance)
                            {
                                if (x <= midX || x - midX <= owner.tolerance)
                                {
                                    // Children are created only when a point lands in them, so
                                    // null slots are skipped.
                                    if (ChildLowXLowYLowZ != null)
                                    {
                                        found = ChildLowXLowYLowZ.Find(x, y, z);
                                        if (found != null)
                                        {
                                            return found;
                                        }
                                    }
                                }
                                if (x > midX || midX - x <= owner.tolerance)
                                {
                                    if (ChildHighXLowYLowZ != null)
                                    {
                                        found = ChildHighXLowYLowZ.Find(x, y, z);
                                        if (found != null)
                                        {
                                            return found;
                                        }
                                    }
                                }
                            }
                            if (y > midY || midY - y <= owner.tolerance)
                            {
                                if (x <= midX || x - midX <= owner.tolerance)
                                {
                                    if (ChildLowXHighYLowZ != null)
                                    {
                                        found = ChildLowXHighYLowZ.Find(x, y, z);
                                        if (found != null)
                                        {
                                            return found;
                                        }
                                    }
                                }
                                if (x > midX || midX - x <= owner.tolerance)
                                {
                                    if (ChildHighXHighYLowZ != null)
                                    {
                                        found = ChildHighXHighYLowZ.Find(x, y, z);
                                        if (found != null)
                                        {
                                            return found;
                                        }
                                    }
                                }
                            }
                        }
                        if (z > midZ || midZ - z <= owner.tolerance)
                        {
                            if (y <= midY || y - midY <= owner.tolerance)
                            {
                                if (x <= midX || x - midX <= owner.tolerance)
                                {
                                    if (ChildLowXLowYHighZ != null)
                                    {
                                        found = ChildLowXLowYHighZ.Find(x, y, z);
                                        if (found != null)
                                        {
                                            return found;
                                        }
                                    }
                                }
                                if (x > midX || midX - x <= owner.tolerance)
                                {
                                    if (ChildHighXLowYHighZ != null)
                                    {
                                        found = ChildHighXLowYHighZ.Find(x, y, z);
                                        if (found != null)
                                        {
                                            return found;
                                        }
                                    }
                                }
                            }
                            if (y > midY || midY - y <= owner.tolerance)
                            {
                                if (x <= midX || x - midX <= owner.tolerance)
                                {
                                    if (ChildLowXHighYHighZ != null)
                                    {
                                        found = ChildLowXHighYHighZ.Find(x, y, z);
                                        if (found != null)
                                        {
                                            return found;
                                        }
                                    }
                                }
                                if (x > midX || midX - x <= owner.tolerance)
                                {
                                    if (ChildHighXHighYHighZ != null)
                                    {
                                        // The last candidate's result is returned directly,
                                        // whether a point or null.
                                        return ChildHighXHighYHighZ.Find(x, y, z);
                                    }
                                }
                            }
                        }
                        return null;
                    }
                    // Squared distances avoid a square root, and the partial sum is checked after
                    // each axis so a far candidate is dropped early. The test is strict: with
                    // tolerance 0.1 and a candidate at the origin, a query at (0.06, 0.06, 0.06)
                    // gives 0.0108, which is not below 0.01, so it does not match.
                    double toleranceSquared = owner.tolerance * owner.tolerance;
                    for (int i = 0; i < points.Count; i++)
                    {
                        IndexedPoint candidate = points[i];
                        double dx = x - candidate.X;
                        dx *= dx;
                        if (dx < toleranceSquared)
                        {
                            double dy = y - candidate.Y;
                            double distanceSquared = dx + dy * dy;
                            if (distanceSquared < toleranceSquared)
                            {
                                double dz = z - candidate.Z;
                                distanceSquared += dz * dz;
                                if (distanceSquared < toleranceSquared)
                                {
                                    return points[i];
                                }
                            }
                        }
                    }
                    return null;
                }

                /// <summary>
                /// Routes a point down to the leaf for its octant, creating each missing child with
                /// the matching half of this box on every axis, and stores the point there.
                /// </summary>
                public void Add(IndexedPoint point)
                {
                    if (isSubdivided)
                    {
                        if (point.Z <= midZ)
                        {
                            if (point.Y <= midY)
                            {
                                if (point.X <= midX)
                                {
                                    if (ChildLowXLowYLowZ == null)
                                    {
                                        ChildLowXLowYLowZ = new OctreeNode(minX, midX, minY, midY, minZ, midZ, owner);
                                    }
                                    ChildLowXLowYLowZ.Add(point);
                                    return;
                                }
                                if (ChildHighXLowYLowZ == null)
                                {
                                    ChildHighXLowYLowZ = new OctreeNode(midX, maxX, minY, midY, minZ, midZ, owner);
                                }
                                ChildHighXLowYLowZ.Add(point);
                                return;
                            }
                            if (point.X <= midX)
                            {
                                if (ChildLowXHighYLowZ == null)
                                {
                                    ChildLowXHighYLowZ = new OctreeNode(minX, midX, midY, maxY, minZ, midZ, owner);
                                }
                                ChildLowXHighYLowZ.Add(point);
                                return;
                            }
                            if (ChildHighXHighYLowZ == null)
                            {
                                ChildHighXHighYLowZ = new OctreeNode(midX, maxX, midY, maxY, minZ, midZ, owner);
                            }
                            ChildHighXHighYLowZ.Add(point);
                            return;
                        }
                        if (point.Y <= midY)
                        {
                            if (point.X <= midX)
                            {
                                if (ChildLowXLowYHighZ == null)
                                {
                                    ChildLowXLowYHighZ = new OctreeNode(minX, midX, minY, midY, midZ, maxZ, owner);
                                }
                                ChildLowXLowYHighZ.Add(point);
                                return;
                            }
                            if (ChildHighXLowYHighZ == null)
                            {
                                ChildHighXLowYHighZ = new OctreeNode(midX, maxX, minY, midY, midZ, maxZ, owner);
                            }
                            ChildHighXLowYHighZ.Add(point);
                            return;
                        }
                        if (point.X <= midX)
                        {
                            if (ChildLowXHighYHighZ == null)
                            {
                                ChildLowXHighYHighZ = new OctreeNode(minX, midX, midY, maxY, midZ, maxZ, owner);
                            }
                            ChildLowXHighYHighZ.Add(point);
                            return;
                        }
                        if (ChildHighXHighYHighZ == null)
                        {
                            ChildHighXHighYHighZ = new OctreeNode(midX, maxX, midY, maxY, midZ, maxZ, owner);
                        }
                        ChildHighXHighYHighZ.Add(point);
                        return;
                    }
                    // A point whose Index is already in this leaf is ignored, and pendingNode
                    // keeps its earlier value.
                    bool exists = false;
                    for (int i = 0; i < points.Count; i++)
                    {
                        if (points[i].Index == point.Index)
                        {
                            exists = true;
                            break;
                        }
                    }
                    if (!exists)
                    {
                        // This is set before the capacity check, so pendingNode still points at
                        // this node when it splits right after.
                        owner.pendingNode = this;
                        // A leaf holds up to leafCapacity points. The next one makes it split.
                        // With a capacity of 200, the 201st point triggers Distribute. Points
                        // that all coincide (tolerance 0 welds none) cannot be split apart, so
                        // the leaf keeps them.
                        if (points.Count < owner.leafCapacity || points.TrueForAll(p => p.X == point.X && p.Y == point.Y && p.Z == point.Z))
                        {
                            points.Add(point);
                            return;
                        }
                        // The new point joins the list first so Distribute spreads it with the
                        // rest. The list is cleared only afterwards because Distribute reads it
                        // while building the children.
                        points.Add(point);
                        Distribute(points);
                        points.Clear();
                    }
                }

                /// <summary>
                /// Deletes the leaf entry with the given index and reports whether it did. The
                /// descent visits every child within tolerance of the position, much like Find.
                /// Only the first match is removed, and children left empty stay in place.
                /// </summary>
                public bool Remove(long index, double x, double y, double z)
                {
                    if (isSubdivided)
                    {
                        if (z <= midZ || z - midZ <= owner.tolerance)
                        {
                            if (y <= midY || y - midY <= owner.tolerance)
                            {
                                if (x <= midX || x - midX <= owner.tolerance)
                                {
                                    if (ChildLowXLowYLowZ != null && ChildLowXLowYLowZ.Remove(index, x, y, z))
                                    {
                                        return true;
                                    }
                                }
                                if (x > midX || midX - x <= owner.tolerance)
                                {
                                    if (ChildHighXLowYLowZ != null && ChildHighXLowYLowZ.Remove(index, x, y, z))
                                    {
                                        return true;
                                    }
                                }
                            }
                            if (y > midY || y - midY <= owner.tolerance)
                            {
                                if (x <= midX || x - midX <= owner.tolerance)
                                {
                                    if (ChildLowXHighYLowZ != null && ChildLowXHighYLowZ.Remove(index, x, y, z))
                                    {
                                        return true;
                                    }
                                }
                                if (x > midX || midX - x <= owner.tolerance)
                                {
                                    if (ChildHighXHighYLowZ != null && ChildHighXHighYLowZ.Remove(index, x, y, z))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                        if (z > midZ || midZ - z <= owner.tolerance)
                        {
                            if (y <= midY || y - midY <= owner.tolerance)
                            {
                                if (x <= midX || x - midX <= owner.tolerance)
                                {
                                    if (ChildLowXLowYHighZ != null && ChildLowXLowYHighZ.Remove(index, x, y, z))
                                    {
                                        return true;
                                    }
                                }
                                if (x > midX || midX - x <= owner.tolerance)
                                {
                                    if (ChildHighXLowYHighZ != null && ChildHighXLowYHighZ.Remove(index, x, y, z))
                                    {
                                        return true;
                                    }
                                }
                            }
                            if (y > midY || midY - y <= owner.tolerance)
                            {
                                if (x <= midX || x - midX <= owner.tolerance)
                                {
                                    if (ChildLowXHighYHighZ != null && ChildLowXHighYHighZ.Remove(index, x, y, z))
                                    {
                                        return true;
                                    }
                                }
                                if (x > midX || midX - x <= owner.tolerance)
                                {
                                    if (ChildHighXHighYHighZ != null)
                                    {
                                        // The last candidate's result is returned directly.
                                        return ChildHighXHighYHighZ.Remove(index, x, y, z);
                                    }
                                }
                            }
                        }
                        return false;
                    }
                    // Matching here is by index alone; the coordinates only steer the descent.
                    for (int i = 0; i < points.Count; i++)
                    {
                        if (points[i].Index == index)
                        {
                            points.Remove(points[i]);
                            return true;
                        }
                    }
                    return false;
                }

                /// <summary>
                /// Rebuilds this node from list. A small enough list stays here as a leaf; a larger
                /// one splits into octants, and each non-empty octant gets a new child that
                /// receives its own list recursively.
                /// </summary>
                public void Distribute(List<IndexedPoint> list)
                {
                    // Earlier children are dropped, so the list must hold every point meant for
                    // this subtree.
                    ChildLowXLowYLowZ = null;
                    ChildHighXLowYLowZ = null;
                    ChildLowXHighYLowZ = null;
                    ChildHighXHighYLowZ = null;
                    ChildLowXLowYHighZ = null;
                    ChildHighXLowYHighZ = null;
                    ChildLowXHighYHighZ = null;
                    ChildHighXHighYHighZ = null;
                    // A list that fits within capacity, or whose points all coincide, makes
                    // this node a leaf holding those points.
                    if (list.Count <= owner.leafCapacity || list.TrueForAll(p => p.X == list[0].X && p.Y == list[0].Y && p.Z == list[0].Z))
                    {
                        // Items are appended to this node's own list, which is empty on a newly
                        // built child.
                        for (int i = 0; i < list.Count; i++)
                        {
                            points.Add(list[i]);
                        }
                        return;
                    }
                    // The caller's list is only read from here on; each octant's points go into a
                    // new list of their own.
                    isSubdivided = true;
                    List<IndexedPoint> lowXLowYLowZ = new List<IndexedPoint>();
                    List<IndexedPoint> highXLowYLowZ = new List<IndexedPoint>();
                    List<IndexedPoint> lowXHighYLowZ = new List<IndexedPoint>();
                    List<IndexedPoint> highXHighYLowZ = new List<IndexedPoint>();
                    List<IndexedPoint> lowXLowYHighZ = new List<IndexedPoint>();
                    List<IndexedPoint> highXLowYHighZ = new List<IndexedPoint>();
                    List<IndexedPoint> lowXHighYHighZ = new List<IndexedPoint>();
                    List<IndexedPoint> highXHighYHighZ = new List<IndexedPoint>();
                    for (int j = 0; j < list.Count; j++)
                    {
                        IndexedPoint point = list[j];
                        double x = point.X;
                        double y = point.Y;
                        double z = point.Z;
                        // As in Add, a point counts as high when it lies above the mid value, so
                        // it sits on its own side of the plane and Find, which searches both sides
                        // within tolerance, reaches it.
                        if (z > midZ)
                        {
                            if (y > midY)
                            {
                                if (x > midX)
                                {
                                    highXHighYHighZ.Add(list[j]);
                                }
                                else
                                {
                                    lowXHighYHighZ.Add(list[j]);
                                }
                            }
                            else if (x > midX)
                            {
                                highXLowYHighZ.Add(list[j]);
                            }
                            else
                            {
                                lowXLowYHighZ.Add(list[j]);
                            }
                        }
                        else if (y > midY)
                        {
                            if (x > midX)
                            {
                                highXHighYLowZ.Add(list[j]);
                            }
                            else
                            {
                                lowXHighYLowZ.Add(list[j]);
                            }
                        }
                        else if (x > midX)
                        {
                            highXLowYLowZ.Add(list[j]);
                        }
                        else
                        {
                            lowXLowYLowZ.Add(list[j]);
                        }
                    }
                    // Only non-empty octants get a child; Add creates the others later if a point
                    // lands there. For a box from 0 to 8 on each axis, the all-low child spans 0
                    // to 4 and the all-high child spans 4 to 8. A child receiving more than
                    // leafCapacity distinct points splits again in its own Distribute.
                    if (lowXLowYLowZ.Count > 0)
                    {
                        ChildLowXLowYLowZ = new OctreeNode(minX, midX, minY, midY, minZ, midZ, owner);
                        ChildLowXLowYLowZ.Distribute(lowXLowYLowZ);
                    }
                    if (highXLowYLowZ.Count > 0)
                    {
                        ChildHighXLowYLowZ = new OctreeNode(midX, maxX, minY, midY, minZ, midZ, owner);
                        ChildHighXLowYLowZ.Distribute(highXLowYLowZ);
                    }
                    if (lowXHighYLowZ.Count > 0)
                    {
                        ChildLowXHighYLowZ = new OctreeNode(minX, midX, midY, maxY, minZ, midZ, owner);
                        ChildLowXHighYLowZ.Distribute(lowXHighYLowZ);
                    }
                    if (highXHighYLowZ.Count > 0)
                    {
                        ChildHighXHighYLowZ = new OctreeNode(midX, maxX, midY, maxY, minZ, midZ, owner);
                        ChildHighXHighYLowZ.Distribute(highXHighYLowZ);
                    }
                    if (lowXLowYHighZ.Count > 0)
                    {
                        ChildLowXLowYHighZ = new OctreeNode(minX, midX, minY, midY, midZ, maxZ, owner);
                        ChildLowXLowYHighZ.Distribute(lowXLowYHighZ);
                    }
                    if (highXLowYHighZ.Count > 0)
                    {
                        ChildHighXLowYHighZ = new OctreeNode(midX, maxX, minY, midY, midZ, maxZ, owner);
                        ChildHighXLowYHighZ.Distribute(highXLowYHighZ);
                    }
                    if (lowXHighYHighZ.Count > 0)
                    {
                        ChildLowXHighYHighZ = new OctreeNode(minX, midX, midY, maxY, midZ, maxZ, owner);
                        ChildLowXHighYHighZ.Distribute(lowXHighYHighZ);
                    }
                    if (highXHighYHighZ.Count > 0)
                    {
                        ChildHighXHighYHighZ = new OctreeNode(midX, maxX, midY, maxY, midZ, maxZ, owner);
                        ChildHighXHighYHighZ.Distribute(highXHighYHighZ);
                    }
                }

                /// <summary>
                /// Square root of MaxDistanceSquared.
                /// </summary>
                public double MaxDistance(double x, double y, double z)
                {
                    return Math.Sqrt(MaxDistanceSquared(x, y, z));
                }

                /// <summary>
                /// Measures on each axis to the farther face: a coordinate below the middle
                /// measures to the max face, one above it to the min face, and one exactly at the
                /// middle uses half the extent. With minX 0 and maxX 10, x = 3 gives dx = 7 and x =
                /// 15 gives dx = 15.
                /// </summary>
                public double MaxDistanceSquared(double x, double y, double z)
                {
                    double dx = midX - minX;
                    double dy = midY - minY;
                    double dz = midZ - minZ;
                    if (x < midX)
                    {
                        dx = maxX - x;
                    }
                    else if (x > midX)
                    {
                        dx = x - minX;
                    }
                    if (y < midY)
                    {
                        dy = maxY - y;
                    }
                    else if (y > midY)
                    {
                        dy = y - minY;
                    }
                    if (z < midZ)
                    {
                        dz = maxZ - z;
                    }
                    else if (z > midZ)
                    {
                        dz = z - minZ;
                    }
                    return dx * dx + dy * dy + dz * dz;
                }

                /// <summary>
                /// Square root of MinDistanceSquared.
                /// </summary>
                public double MinDistance(double x, double y, double z)
                {
                    return Math.Sqrt(MinDistanceSquared(x, y, z));
                }

                /// <summary>
                /// Zero for a point inside the box or on its faces, which is the test Insert uses
                /// to route into pendingNode. Outside, each axis adds its gap to the nearer face:
                /// with minX 0, maxX 10, x = 12 and y and z inside, the result is 4.
                /// </summary>
                public double MinDistanceSquared(double x, double y, double z)
                {
                    double dx = 0.0;
                    double dy = 0.0;
                    double dz = 0.0;
                    if (x < minX)
                    {
                        dx = minX - x;
                    }
                    else if (x > maxX)
                    {
                        dx = x - maxX;
                    }
                    if (y < minY)
                    {
                        dy = minY - y;
                    }
                    else if (y > maxY)
                    {
                        dy = y - maxY;
                    }
                    if (z < minZ)
                    {
                        dz = minZ - z;
                    }
                    else if (z > maxZ)
                    {
                        dz = z - maxZ;
                    }
                    return dx * dx + dy * dy + dz * dz;
                }

                /// <summary>
                /// Lists the min, max and mid corners in that order, with separator text taken from
                /// the shared string table.
                /// </summary>
                public override string ToString()
                {
                    return string.Concat(new object[]
                    {
                        Strings.StringTable.Jmt5To9Ky0(22228), minX,
                        Strings.StringTable.Jmt5To9Ky0(22246), minY,
                        Strings.StringTable.Jmt5To9Ky0(22246), minZ,
                        Strings.StringTable.Jmt5To9Ky0(22256), maxX,
                        Strings.StringTable.Jmt5To9Ky0(22246), maxY,
                        Strings.StringTable.Jmt5To9Ky0(22246), maxZ,
                        Strings.StringTable.Jmt5To9Ky0(22256), midX,
                        Strings.StringTable.Jmt5To9Ky0(22246), midY,
                        Strings.StringTable.Jmt5To9Ky0(22246), midZ
                    });
                }
            }
        }
    }
}
