/*
 * Offsets a mesh by a given distance. The mesh is read first and checked: a non-manifold mesh ends
 * the solve with an error, while a mesh with several disjoint pieces only gets an error message
 * and is still processed. The distance and two flags are then read and handed with the mesh to
 * FreeFunction.OffsetMesh, whose result is the output. A static helper, Normal, computes a unit
 * vertex normal on a PlanktonMesh from the edge vectors around a vertex.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;


using Grasshopper.Kernel;
using Rhino.Geometry;

using NorraDex.Attribute;

using AmebaMesh_F;

using PlanktonGh;
using Plankton;

namespace AmebaMesh
{
    public class OffsetMesh: Ameba_Component
    {
        public OffsetMesh() : base("OffsetMesh", "Offset", "Offsets a manifold mesh", "Ameba", "Mesh") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "_mesh", "目标网格", GH_ParamAccess.item);
            pManager.AddNumberParameter("_offsetValue", "_offsetV", "偏移值", GH_ParamAccess.item);
            pManager.AddBooleanParameter("_invertNormal_", "_invN?", "将法线反转。", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("_unweldedEdges?", "_unE?", "相同值及相同方向。", GH_ParamAccess.item, true);
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "_mesh", "偏移后的网格", GH_ParamAccess.item);
        }

        /// <summary>
        /// Builds a vector from V to each neighbour, then sums cross products of successive
        /// neighbour pairs (i+1, i), wrapping to 0 after the last. A pair counts only when halfedge
        /// i+1 has a face, so gaps at an open boundary add nothing. For example, an interior vertex
        /// of valence 4 sums four cross products before Unitize scales the total to length 1.
        /// </summary>
        public static Vector3d Normal(PlanktonMesh P, int V)
        {
            Point3d V_Point = P.Vertices[V].ToPoint3d();
            Vector3d N = new Vector3d();
            int[] He = P.Vertices.GetHalfedges(V), Vs = P.Vertices.GetVertexNeighbours(V);
            Vector3d[] Neis = new Vector3d[Vs.Length];
            int valence = P.Vertices.GetValence(V);
            for (int i = 0; i < valence; i++)
            {
                Neis[i] = P.Vertices[Vs[i]].ToPoint3d() - V_Point;
            }
            // The modulo on valence closes the fan: with valence 4, i = 3 pairs neighbour 0 with
            // neighbour 3.
            for (int i = 0; i < valence; i++)
            {
                if (P.Halfedges[He[(i + 1) % valence]].AdjacentFace != -1)
                {
                    N += Vector3d.CrossProduct(Neis[(i + 1) % valence], Neis[i]);
                }
            }
            N.Unitize();
            return N;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh _mesh = new Mesh();
            double _offsetValue = 0;
            bool _invertNormal = false;
            bool _unE = true;

            DA.GetData(0, ref _mesh);

            // isNonManifold returns a count of problems; any nonzero count stops the solve below,
            // before the offset inputs are read.
            int Problems = MeshClass.isNonManifold(_mesh);
            // A disjoint mesh only adds an error message; execution continues to the manifold
            // check and the offset.
            if (_mesh.DisjointMeshCount > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Warning_AmMsh.DisjointMesh);
            }
            if (Problems != 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Warning_AmMsh.NonManifoldMesh);
                // Returning here leaves the output unset, so nothing is passed downstream for a
                // non-manifold mesh.
                return;
            }
            DA.GetData(1, ref _offsetValue);
            DA.GetData(2, ref _invertNormal);
            DA.GetData(3, ref _unE);

            // Arguments go in the order mesh, distance, unwelded flag, invert flag, which differs
            // from the input order of the last two.
            Mesh _meshO = FreeFunction.OffsetMesh(_mesh, _offsetValue, _unE, _invertNormal);
            DA.SetData(0, _meshO);
        }

        public override System.Drawing.Bitmap Icon_64x64 => Properties.Resources.OffsetMesh_64x64;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.OffsetMesh;

        public override Guid ComponentGuid => new Guid("{24116b01-f453-4fcb-9bab-3c9fa1ee2488}");

        protected override string HelpPath_zh => @"Mesh_Checker_OffsetMesh/OffsetMesh_zh.xaml";
        protected override string HelpPath_en => @"Mesh_Checker_OffsetMesh/OffsetMesh_en.xaml";
    }
}
