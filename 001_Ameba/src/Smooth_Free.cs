/*
 * Moves each mesh vertex toward the average of its neighbours, repeated a chosen number of times,
 * optionally leaving free-boundary vertices in place. SolveInstance reads the mesh and rejects it
 * if it has invalid faces. Each pass then converts the mesh to a Plankton half-edge mesh and hands
 * it to LaplacianSmoothNoMof, which returns a Rhino mesh for the next pass. All displacements of a
 * pass are computed from the old positions before any vertex moves.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using NorraDex.Attribute;
using Grasshopper.Kernel;
using Plankton;
using PlanktonGh;
using Rhino.Geometry;

namespace Ameba
{
    public class Smooth_Free : Ameba_Component
    {
        public Smooth_Free() : base("Smooth_Free", "Smooth", "Laplacian smoothing of a mesh", "Ameba", "Mesh") { }

        [MethodImpl (MethodImplOptions.NoInlining)]
        protected override void RegisterInputParams (GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter ("Mesh", "M", "Mesh", GH_ParamAccess.item);
            pManager.AddIntegerParameter ("Iterations", "Iter", "Number of Iterations to smooth.", GH_ParamAccess.item, 1);
            pManager.AddBooleanParameter ("Hold Free Boundaries", "HFB", "All free boundaries will be kept and won't be smoothed out", GH_ParamAccess.item, false);
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        protected override void RegisterOutputParams (GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter ("Mesh", "M", "Mesh", GH_ParamAccess.item);
        }

        /// <summary>
        /// Works in two passes over the vertices. First, each used vertex that is not held gets a
        /// displacement equal to the mean of its neighbours minus its own position. Then every
        /// vertex is moved by its entry. Example: a vertex at (0,0,1) with neighbours (±1,0,0) and
        /// (0,±1,0) has mean (0,0,0), so it moves by (0,0,−1) and the bump flattens. The Plankton
        /// mesh passed in is changed in place before it is converted.
        /// </summary>
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static Mesh LaplacianSmoothNoMof (PlanktonMesh P, bool holdingBoundaries)
        {
            int count = P.Vertices.Count;
            // Entries stay at the zero default for unused or held vertices, so those vertices do
            // not move.
            Vector3d[] displacements = new Vector3d[count];
            for (int i = 0; i < count; i++)
            {
                if (!P.Vertices[i].IsUnused)
                {
                    int[] vertexNeighbours = P.Vertices.GetVertexNeighbours (i);
                    Point3d position = P.Vertices [i].ToPoint3d ();
                    Point3d sum = default (Point3d);
                    Smooth_Free.VertexP vertexP = new Smooth_Free.VertexP (position);
                    // Boundary vertices are held only when the flag is set.
                    if (holdingBoundaries && P.Vertices.IsBoundary (i))
                    {
                        vertexP.Held = true;
                    }
                    if (!vertexP.Held)
                    {
                        for (int j = 0; j < vertexNeighbours.Length; j++)
                        {
                            sum += P.Vertices [vertexNeighbours [j]].ToPoint3d ();
                        }
                        displacements [i] = sum * (1.0 / P.Vertices.GetValence (i)) - position;
                    }
                }
            }
            // Moving only after every displacement is known keeps each average based on old
            // positions. Moving inside the first loop would let later vertices see neighbours that
            // have already shifted.
            for (int l = 0; l < P.Vertices.Count; l++)
            {
                P.Vertices.MoveVertex (l, displacements [l]);
            }
            return P.ToRhinoMesh ();
        }

        [MethodImpl (MethodImplOptions.NoInlining)]
        protected override void SolveInstance (IGH_DataAccess DA)
        {
            int iterations = 0;
            Mesh mesh = new Mesh();
            bool holdingBoundaries = false;

            if (!DA.GetData<Mesh> (0, ref mesh))
            {
                return;
            }

            // A nonzero result stops the solve with an error before any conversion.
            if (mesh.GetInvalidFace () != 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Mesh is invalid.\nFaces comprised of less than 3 vertices are still found in the Mesh.");
                return;
            }

            // A count of zero or less skips the smoothing loop, and the input mesh is output as
            // read.
            if (!DA.GetData<int> (1, ref iterations))
            {
                return;
            }

            // If no value is read, holdingBoundaries stays false.
            DA.GetData<bool> (2, ref holdingBoundaries);

            for (int i = 0; i < iterations; i++)
            {
                // Each pass builds a fresh half-edge mesh, since LaplacianSmoothNoMof returns a
                // Rhino mesh.
                mesh = LaplacianSmoothNoMof (mesh.ToPlanktonMesh (), holdingBoundaries);
            }

            DA.SetData (0, mesh);
        }

        protected override Bitmap Icon
        {
            [MethodImpl (MethodImplOptions.NoInlining)]
            get
            {
                return Properties.Resources.Smooth;
            }
        }

        public override Bitmap Icon_64x64
        {
            [MethodImpl (MethodImplOptions.NoInlining)]
            get
            {
                return Properties.Resources.Smooth_64;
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
                return new Guid ("85e486af-2f8b-4932-8151-68735a48175e");
            }
        }

        protected override string HelpPath_zh
        {
            [MethodImpl (MethodImplOptions.NoInlining)]
            get
            {
                return "鏇茬溃/鏇茬溃鍖栫綉鏍?md";
            }
        }

        protected override string HelpPath_en
        {
            [MethodImpl (MethodImplOptions.NoInlining)]
            get
            {
                return "Curve&Surface/Smooth Mesh.md";
            }
        }

        /// <summary>
        /// Per-vertex record of a position and a hold flag. LaplacianSmoothNoMof builds one per
        /// used vertex and reads only Held.
        /// </summary>
        public class VertexP
        {
            public Point3d p;
            public bool Held;

            [MethodImpl (MethodImplOptions.NoInlining)]
            public VertexP (Point3d point)
            {
                p = point;
                Held = false;
            }
        }
    }
}
