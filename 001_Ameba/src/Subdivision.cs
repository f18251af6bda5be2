/*
 * Subdivides a mesh a given number of times with one of two schemes. Scheme 0 turns each face into
 * quads around a face point. Scheme 1 first cuts faces with more than three vertices and then
 * splits each triangle into four. SolveInstance tags each vertex with a VertexData record (anchor,
 * boundary, and mutual links to neighbours on the same crease or boundary), then calls SubD once
 * per iteration. Each SubD pass repositions the old vertices, adds one point per edge (plus one
 * per face for scheme 0), and builds faces from an edge-split copy of the mesh. The VertexData
 * list is passed by ref and grows with the mesh, keeping its indices equal to vertex indices.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using NorraDex.Attribute;
using Grasshopper.Kernel;
using Plankton;
using PlanktonGh;
using Rhino.Geometry;
using Rhino.Collections;
using AmebaMesh_F;

namespace Ameba
{
    public class Subdivision_Free : Ameba_Component
    {
        public Subdivision_Free() : base("Subdivision_Free", "SubD", "Subdivides a mesh", "Ameba", "Mesh") { }

        [MethodImpl (MethodImplOptions.NoInlining)]
        protected override void RegisterInputParams (GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter ("Mesh", "M", "Mesh", GH_ParamAccess.item);
            pManager.AddIntegerParameter ("Algorithm", "Alg", "SubD Algorithm:\n0: Catmell - Clark \n1: Doo - Sabin", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter ("Iterations", "Iter", "Number of Iterations to SubD.", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter ("Hold Free Boundaries", "HFB", "All free boundaries will be kept and won't be smoothed out", GH_ParamAccess.item, false);
            Params.Input [3].Optional = true;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        protected override void RegisterOutputParams (GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter ("Mesh", "M", "Mesh", GH_ParamAccess.item);
        }

        /// <summary>
        /// Builds the next level in three steps that must stay in this order: new positions for the
        /// old vertices (result indices 0..n-1), then one edge point per edge in edge order, then
        /// face points for scheme 0. splitMesh gets each edge split in the same order, so its new
        /// vertex indices equal the edge-point indices, and its face vertex lists serve directly as
        /// result face indices. VerticesData must hold one entry per source vertex on entry, and
        /// one entry is appended per added vertex.
        /// </summary>
        [MethodImpl (MethodImplOptions.NoInlining)]
        public PlanktonMesh SubD (int Algorithm, PlanktonMesh mesh, bool HardBoundaries, ref List<VertexData> VerticesData, List<Curve> Creases, List<bool> HardCreases)
        {
            // All weights read positions from sourceMesh, so no vertex sees another vertex's
            // updated position.
            PlanktonMesh sourceMesh = new PlanktonMesh (mesh);
            PlanktonMesh splitMesh = new PlanktonMesh (mesh);
            PlanktonMesh resultMesh = new PlanktonMesh ();
            for (int i = 0; i < sourceMesh.Vertices.Count; i++)
            {
                Point3d newPosition = default (Point3d);
                bool placed = false;
                VertexData vertexData = VerticesData [i];
                // Anchors keep their position exactly.
                if (vertexData.IsAnchor)
                {
                    newPosition = sourceMesh.Vertices [i].ToPoint3d ();
                    placed = true;
                }
                else if (vertexData.CreaseIndices.Count > 1)
                {
                    // A vertex with two or more crease links is smoothed only along them. It takes
                    // three quarters of its own position plus a quarter of the mean of the linked
                    // neighbours that link back and share the boundary or the crease. Example:
                    // vertex (1,1,0) with linked neighbours (0,0,0) and (2,0,0) goes to
                    // 0.75·(1,1,0)+0.25·(1,0,0) = (1,0.75,0).
                    int neighbourCount = 0;
                    Point3d neighbourSum = default (Point3d);
                    List<int> hardCreaseIds = new List<int> ();
                    for (int j = 0; j < vertexData.CreaseIndices.Count; j++)
                    {
                        int neighbour = vertexData.NeighbourIndices [j];
                        int crease = vertexData.CreaseIndices [j];
                        VertexData neighbourData = VerticesData [neighbour];
                        // Only links recorded in both directions count.
                        if (neighbourData.NeighbourIndices.Contains (i))
                        {
                            if ((vertexData.IsBoundary && neighbourData.IsBoundary) || (vertexData.CreaseIndices.Contains (crease) && neighbourData.CreaseIndices.Contains (crease)))
                            {
                                neighbourCount++;
                                neighbourSum += sourceMesh.Vertices [neighbour].ToPoint3d ();
                                // Only interior vertices on a hard crease are later pulled onto a
                                // crease curve.
                                if (!vertexData.IsBoundary && HardCreases [crease])
                                {
                                    hardCreaseIds.Add (crease);
                                }
                            }
                        }
                    }
                    newPosition = sourceMesh.Vertices [i].ToPoint3d () * 0.75;
                    newPosition += neighbourSum / neighbourCount * 0.25;
                    // With several hard creases, the closest points on each curve are averaged,
                    // and that average replaces the smoothed position.
                    if (hardCreaseIds.Count > 0)
                    {
                        Point3d projected = default (Point3d);
                        foreach (int creaseId in hardCreaseIds)
                        {
                            double t;
                            Creases [creaseId].ClosestPoint (newPosition, out t);
                            projected += Creases [creaseId].PointAt (t) / hardCreaseIds.Count;
                        }
                        newPosition = projected;
                    }
                    placed = true;
                }
                if (!placed)
                {
                    // Scheme 0 weights for valence n: the vertex keeps 1 − 3/(2n) − 1/(4n), each
                    // incoming edge's start vertex adds 3/(2n²), and each vertex reached through
                    // the previous halfedge adds 1/(4n²). For n = 4: 0.5625 + 4·0.09375 +
                    // 4·0.015625 = 1.
                    if (Algorithm == 0)
                    {
                        int[] incomingHalfedges = sourceMesh.Vertices.GetIncomingHalfedges (i);
                        double edgeWeight = 3.0 / (2 * incomingHalfedges.Length);
                        double faceWeight = 0.25 / incomingHalfedges.Length;
                        double edgeShare = edgeWeight / incomingHalfedges.Length;
                        double faceShare = faceWeight / incomingHalfedges.Length;
                        newPosition = sourceMesh.Vertices [i].ToPoint3d () * (1.0 - edgeWeight - faceWeight);
                        foreach (int halfedge in incomingHalfedges)
                        {
                            newPosition += sourceMesh.Vertices [sourceMesh.Halfedges [halfedge].StartVertex].ToPoint3d () * edgeShare;
                            // The previous halfedge of an incoming halfedge starts one vertex
                            // further back around that face, which is the diagonal corner in a
                            // quad.
                            newPosition += sourceMesh.Vertices [sourceMesh.Halfedges [sourceMesh.Halfedges [halfedge].PrevHalfedge].StartVertex].ToPoint3d () * faceShare;
                        }
                    }
                    else
                    {
                        int[] vertexNeighbours = sourceMesh.Vertices.GetVertexNeighbours (i);
                        int valence = vertexNeighbours.Length;
                        // Scheme 1 computes beta = 5/8 − (3 + 2·cos(2π/n))²/64 and spreads it
                        // evenly over the n neighbours. For n = 6: cos = 0.5, so beta = 0.625 −
                        // 0.25 = 0.375, the vertex keeps 0.625, and each neighbour adds 0.0625.
                        double beta = 0.625 - 0.015625 * Math.Pow(3.0 + 2.0 * Math.Cos(6.2831853071795862 / valence), 2.0);
                        double neighbourWeight = beta / valence;
                        newPosition = sourceMesh.Vertices [i].ToPoint3d () * (1.0 - beta);
                        foreach (int neighbour in vertexNeighbours)
                        {
                            newPosition += sourceMesh.Vertices [neighbour].ToPoint3d () * neighbourWeight;
                        }
                    }
                }
                // Added in source order, so result index i is the new position of source vertex i.
                resultMesh.Vertices.Add (newPosition);
            }
            // Steps by two so each edge's pair of halfedges is handled once.
            for (int k = 0; k < sourceMesh.Halfedges.Count; k += 2)
            {
                int pair = sourceMesh.Halfedges.GetPairHalfedge (k);
                int prevHalfedge = sourceMesh.Halfedges [k].PrevHalfedge;
                int pairPrevHalfedge = sourceMesh.Halfedges [pair].PrevHalfedge;
                int startVertex = sourceMesh.Halfedges [k].StartVertex;
                int endVertex = sourceMesh.Halfedges [pair].StartVertex;
                // The split adds a vertex to splitMesh whose index equals that of the edge point
                // added to resultMesh at the end of this pass. This holds because both meshes
                // start with the same vertex count and gain one vertex per edge.
                splitMesh.Halfedges.SplitEdge (k);
                if (sourceMesh.Halfedges [pair].AdjacentFace > -1)
                {
                    // Points the pair's face at the halfedge the split just created. The face
                    // loops below read corners at even positions of each face's vertex list and
                    // edge points at odd ones.
                    splitMesh.Faces [sourceMesh.Halfedges [pair].AdjacentFace].FirstHalfedge = splitMesh.Halfedges.Count - 1;
                }
                VertexData startData = VerticesData [startVertex];
                VertexData endData = VerticesData [endVertex];
                VertexData edgeData = new VertexData (false, sourceMesh.Halfedges.IsBoundary (k));
                Point3d edgePoint = Point3d.Origin;
                bool onCrease = false;
                // The edge lies on a crease or boundary only when both ends list each other with
                // the same crease id. Its point is then the plain midpoint, pulled onto the curve
                // if that crease is hard.
                if (startData.NeighbourIndices.Contains (endVertex) && endData.NeighbourIndices.Contains (startVertex))
                {
                    int index = startData.NeighbourIndices.IndexOf (endVertex);
                    int crease = startData.CreaseIndices [index];
                    if (crease == endData.CreaseIndices [endData.NeighbourIndices.IndexOf (startVertex)])
                    {
                        edgePoint = sourceMesh.Vertices [startVertex].ToPoint3d () * 0.5 + sourceMesh.Vertices [endVertex].ToPoint3d () * 0.5;
                        edgeData.CreaseIndices.Add (crease);
                        edgeData.CreaseIndices.Add (crease);
                        edgeData.NeighbourIndices.Add (startVertex);
                        edgeData.NeighbourIndices.Add (endVertex);
                        // Both ends now link to the new edge point, at the index it is about to
                        // receive, instead of to each other, so crease links follow the halved
                        // edges in the next pass.
                        startData.NeighbourIndices [startData.NeighbourIndices.IndexOf (endVertex)] = resultMesh.Vertices.Count;
                        endData.NeighbourIndices [endData.NeighbourIndices.IndexOf (startVertex)] = resultMesh.Vertices.Count;
                        // The crease > -1 test keeps boundary links (id -1) from indexing
                        // HardCreases.
                        if (crease > -1 && HardCreases [crease])
                        {
                            double t2;
                            Creases [crease].ClosestPoint (edgePoint, out t2);
                            edgePoint = Creases [crease].PointAt (t2);
                        }
                        onCrease = true;
                    }
                }
                if (!onCrease)
                {
                    if (Algorithm == 0)
                    {
                        // Scheme 0 edge point: 3/8 of each end, plus 1/16 of the vertex after the
                        // end and 1/16 of the vertex before the start in each adjacent face. The
                        // weights sum to 1.
                        edgePoint = sourceMesh.Vertices [startVertex].ToPoint3d () * 0.375 + sourceMesh.Vertices [endVertex].ToPoint3d () * 0.375 + sourceMesh.Vertices [sourceMesh.Halfedges [sourceMesh.Halfedges.GetPairHalfedge (sourceMesh.Halfedges [k].NextHalfedge)].StartVertex].ToPoint3d () * 0.0625 + sourceMesh.Vertices [sourceMesh.Halfedges [sourceMesh.Halfedges [k].PrevHalfedge].StartVertex].ToPoint3d () * 0.0625 + sourceMesh.Vertices [sourceMesh.Halfedges [sourceMesh.Halfedges.GetPairHalfedge (sourceMesh.Halfedges [pair].NextHalfedge)].StartVertex].ToPoint3d () * 0.0625 + sourceMesh.Vertices [sourceMesh.Halfedges [sourceMesh.Halfedges [pair].PrevHalfedge].StartVertex].ToPoint3d () * 0.0625;
                    }
                    else
                    {
                        // Scheme 1 edge point: 3/8 of each end plus 1/8 of the vertex opposite the
                        // edge in each adjacent triangle.
                        edgePoint = sourceMesh.Vertices [startVertex].ToPoint3d () * 0.375 + sourceMesh.Vertices [endVertex].ToPoint3d () * 0.375 + sourceMesh.Vertices [sourceMesh.Halfedges [prevHalfedge].StartVertex].ToPoint3d () * 0.125 + sourceMesh.Vertices [sourceMesh.Halfedges [pairPrevHalfedge].StartVertex].ToPoint3d () * 0.125;
                    }
                }
                // Appending keeps VerticesData aligned with resultMesh indices.
                VerticesData.Add (edgeData);
                resultMesh.Vertices.Add (edgePoint);
            }
            if (Algorithm == 0)
            {
                for (int l = 0; l < sourceMesh.Faces.Count; l++)
                {
                    int centerIndex = resultMesh.Vertices.Count;
                    resultMesh.Vertices.Add (sourceMesh.Faces.GetFaceCenter (l).ToPoint3d ());
                    VerticesData.Add (new VertexData (false, false));
                    int [] faceVertices = splitMesh.Faces.GetFaceVertices (l);
                    for (int m = 0; m < faceVertices.Length; m += 2)
                    {
                        int previous = m - 1;
                        if (m == 0)
                        {
                            previous = faceVertices.Length - 1;
                        }
                        // Each corner m gets a quad of corner, following edge point, face point
                        // and preceding edge point, with m = 0 wrapping to the last entry. A
                        // triangle split into 6 entries gives (0,1,c,5), (2,3,c,1), (4,5,c,3).
                        resultMesh.Faces.AddFace (faceVertices [m], faceVertices [m + 1], centerIndex, faceVertices [previous]);
                    }
                }
            }
            else
            {
                for (int n = 0; n < sourceMesh.Faces.Count; n++)
                {
                    int [] faceVertices = splitMesh.Faces.GetFaceVertices (n);
                    // Three corner triangles plus a middle one from edge points 1, 3 and 5. This
                    // needs six entries per face, which relies on the cutting done in
                    // SolveInstance for scheme 1.
                    resultMesh.Faces.AddFace (faceVertices [0], faceVertices [1], faceVertices [5]);
                    resultMesh.Faces.AddFace (faceVertices [2], faceVertices [3], faceVertices [1]);
                    resultMesh.Faces.AddFace (faceVertices [4], faceVertices [5], faceVertices [3]);
                    resultMesh.Faces.AddFace (faceVertices [1], faceVertices [3], faceVertices [5]);
                }
            }
            return resultMesh;
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        protected override void SolveInstance (IGH_DataAccess DA)
        {
            int algorithm = 0;
            int subdCount = 0;
            Mesh mesh = new Mesh();
            List<Point3d> anchors = new List<Point3d> ();
            List<Curve> creases = new List<Curve> ();
            List<Curve> creaseTargets = new List<Curve> ();
            List<bool> hardCreases = new List<bool> ();
            bool hardBoundaries = false;
            // A vertex closer than this counts as lying on an anchor point or crease curve.
            double tolerance = 0.01;

            if (!DA.GetData<Mesh> (0, ref mesh))
            {
                return;
            }

            if (mesh.GetInvalidFace () != 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Mesh is invalid.\nFaces comprised of less than 3 vertices are still found in the Mesh.");
                return;
            }

            if (!DA.GetData<int> (1, ref algorithm))
            {
                return;
            }

            if (!DA.GetData<int> (2, ref subdCount))
            {
                return;
            }

            // Input 3 is optional. Without a value, the crease lists, the hard-boundary flag and
            // the tolerance go back to their defaults.
            if (!DA.GetData<bool> (3, ref hardBoundaries))
            {
                anchors = new List<Point3d> ();
                creases = new List<Curve> ();
                creaseTargets = new List<Curve> ();
                hardCreases = new List<bool> ();
                hardBoundaries = false;
                tolerance = 0.01;
            }

            PlanktonMesh planktonMesh = mesh.ToPlanktonMesh ();
            int faceCount;
            if (algorithm == 1)
            {
                // faceCount is read first so the faces added by the cuts are not visited. A quad
                // becomes two triangles.
                faceCount = planktonMesh.Faces.Count;
                for (int i = 0; i < faceCount; i++)
                {
                    if (planktonMesh.Faces.GetFaceVertices (i).Length > 3)
                    {
                        int[] halfedges = planktonMesh.Faces.GetHalfedges (i);
                        planktonMesh.Faces.SplitFace (halfedges [3], halfedges [1]);
                    }
                }
            }
            List<VertexData> verticesData = new List<VertexData> ();
            Point3dList anchorList = new Point3dList (anchors);
            List<List<int>> vertexCreases = new List<List<int>> ();
            // HardCreases needs at least one entry so Last() has a value. Missing flags copy the
            // last flag, e.g. three creases with flags [true] become [true, true, true]. A missing
            // target defaults to the crease curve itself.
            if (hardCreases.Count == 0)
            {
                hardCreases.Add (false);
            }
            for (int j = 0; j < creases.Count; j++)
            {
                creases [j].Domain = new Interval (0.0, 1.0);
                if (j + 1 > creaseTargets.Count)
                {
                    creaseTargets.Add (creases [j]);
                }
                else
                {
                    creaseTargets [j].Domain = new Interval (0.0, 1.0);
                }
                if (j + 1 > hardCreases.Count)
                {
                    hardCreases.Add (hardCreases.Last<bool> ());
                }
            }
            List<int> creaseVertices = new List<int> ();
            for (int k = 0; k < planktonMesh.Vertices.Count; k++)
            {
                Point3d position = planktonMesh.Vertices [k].ToPoint3d ();
                bool isAnchor = false;
                bool isBoundary = planktonMesh.Vertices.IsBoundary (k);
                List<int> creaseIds = new List<int> ();
                // Boundary vertices carry crease id -1 and become anchors when boundaries are
                // held.
                if (isBoundary)
                {
                    isAnchor = hardBoundaries;
                    creaseIds.Add (-1);
                }
                if (!isAnchor)
                {
                    // The > -1 check skips the distance test when no anchor index is found.
                    int closestIndex = anchorList.ClosestIndex (position);
                    if (closestIndex > -1 && position.DistanceTo (anchors [closestIndex]) < tolerance)
                    {
                        isAnchor = true;
                    }
                }
                for (int l = 0; l < creases.Count; l++)
                {
                    double param;
                    creases [l].ClosestPoint (position, out param);
                    if (position.DistanceTo (creases [l].PointAt (param)) < tolerance)
                    {
                        creaseIds.Add (l);
                        // A vertex on a hard crease becomes an anchor and is moved to the closest
                        // point on that crease's target curve. A vertex that is already an anchor
                        // stays where it is.
                        if (!isAnchor)
                        {
                            isAnchor = hardCreases [l];
                            if (isAnchor)
                            {
                                double t;
                                creaseTargets [l].ClosestPoint (position, out t);
                                planktonMesh.Vertices.SetVertex (k, creaseTargets [l].PointAt (t));
                            }
                        }
                    }
                }
                vertexCreases.Add (creaseIds);
                if (creaseIds.Count > 0)
                {
                    creaseVertices.Add (k);
                }
                verticesData.Add (new VertexData (isAnchor, isBoundary));
            }
            // Links each crease or boundary vertex with neighbours that share one of its ids,
            // storing both directions at matching list positions. The Contains check stops the
            // pair from being added again on the neighbour's turn. For id -1 the link is made only
            // across a boundary edge, since two boundary vertices can also be joined by an
            // interior edge.
            foreach (int vertexIndex in creaseVertices)
            {
                VertexData vertexData = verticesData [vertexIndex];
                int[] vertexNeighbours = planktonMesh.Vertices.GetVertexNeighbours (vertexIndex);
                foreach (int creaseIndex in vertexCreases [vertexIndex])
                {
                    foreach (int neighbour in vertexNeighbours)
                    {
                        VertexData neighbourData = verticesData [neighbour];
                        if (vertexCreases [neighbour].Contains (creaseIndex))
                        {
                            if (!neighbourData.NeighbourIndices.Contains (vertexIndex))
                            {
                                if (planktonMesh.Halfedges.IsBoundary (planktonMesh.Halfedges.FindHalfedge (vertexIndex, neighbour)) || creaseIndex != -1)
                                {
                                    vertexData.CreaseIndices.Add (creaseIndex);
                                    vertexData.NeighbourIndices.Add (neighbour);
                                    neighbourData.CreaseIndices.Add (creaseIndex);
                                    neighbourData.NeighbourIndices.Add (vertexIndex);
                                }
                            }
                        }
                    }
                }
            }
            for (int m = 0; m < subdCount; m++)
            {
                // verticesData grows inside SubD, so its indices match the new mesh on the next
                // pass.
                planktonMesh = SubD (algorithm, planktonMesh, hardBoundaries, ref verticesData, creaseTargets, hardCreases);
            }
            DA.SetData (0, planktonMesh.ToRhinoMesh ());
        }

        protected override Bitmap Icon
        {
            [MethodImpl (MethodImplOptions.NoInlining)]
            get
            {
                return Properties.Resources.Subdivision;
            }
        }

        public override Bitmap Icon_64x64
        {
            [MethodImpl (MethodImplOptions.NoInlining)]
            get
            {
                return Properties.Resources.Subdivision_64;
            }
        }

        public override GH_Exposure Exposure
        {
            [MethodImpl (MethodImplOptions.NoInlining)]
            get
            {
                return GH_Exposure.secondary;
            }
        }

        public override Guid ComponentGuid
        {
            [MethodImpl (MethodImplOptions.NoInlining)]
            get
            {
                // Grasshopper finds this component in saved files by this fixed identity, so
                // changing it breaks existing definitions.
                return new Guid ("1ce5181f-e3f6-4bb3-9ee2-e1ecb3e0f6d0");
            }
        }

        protected override string HelpPath_zh
        {
            [MethodImpl (MethodImplOptions.NoInlining)]
            get
            {
                return "鏇茬溃/缁嗗垎缃戞牸.md";
            }
        }

        protected override string HelpPath_en
        {
            [MethodImpl (MethodImplOptions.NoInlining)]
            get
            {
                return "Curve&Surface/Subdivision.md";
            }
        }
    }
}
