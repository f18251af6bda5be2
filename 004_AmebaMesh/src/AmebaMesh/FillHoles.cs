using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;
using NorraDex.Attribute;
using Rhino.Geometry.Collections;
using PlanktonGh;
using Plankton;

namespace AmebaMesh
{
    /// <summary>
    /// Caps open boundaries of a mesh: short loops are filled with a polyline cap, longer ones with
    /// triangle fans to the loop's centre.
    /// </summary>
    public class FillHoles : Ameba_Component
    {
        public FillHoles() : base("FillHoles", "Fill", "Caps the holes of a mesh", "Ameba", "Mesh") { }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "フィルするメッシュ", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "", GH_ParamAccess.item);
        }

        /// <summary>
        /// Sets the exposure for this component.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var input = new Mesh();
            DA.GetData(0, ref input);
            // Only a warning in effect: processing continues for disjoint input.
            if (input.DisjointMeshCount > 1) this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "入力メッシュの形状が分割されているため、意図した結果を返したいことがあります。");
            // Non-manifold input stops here, because the Plankton conversion and the boundary walk
            // below assume manifold half-edges.
            if (AmebaMesh_F.MeshClass.isNonManifold(input) != 0)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "非多様体を含んでいる。");
                return;
            }

            PlanktonMesh mPl;
            // A closed mesh has no naked edges (null): nothing is capped and it passes through.
            var edges = input.GetNakedEdges() ?? new Polyline[0];

            // split polylines
            List<Polyline> closedPl = new List<Polyline>();
            List<Polyline> openPl = new List<Polyline>();
            foreach (Polyline pl in edges)
            {
                // Loops of at most 4 segments, that is triangle or quad holes, get a direct cap;
                // the rest get fans.
                if (pl.SegmentCount <= 4) closedPl.Add(pl);
                else openPl.Add(pl);
            }

            Mesh inputCapM = new Mesh();
            Mesh inputOpenM = new Mesh();

            // close
            if (closedPl.Count != 0)
            {
                for (int i = 0; i < closedPl.Count; i++)
                {
                    Mesh mClose = Mesh.CreateFromClosedPolyline(closedPl[i]);
                    // Pairs of cap triangles are merged into quads where possible.
                    mClose.Faces.ConvertTrianglesToQuads(1.0, 0.0);
                    inputCapM.Append(mClose);
                }
            }

            // open edge hole close
            if (openPl.Count != 0)
            {
                mPl = input.ToPlanktonMesh();

                // make a/several closed polyline of 1 hole.
                List<Point3d> centers = new List<Point3d>();
                foreach (Polyline pl in openPl)
                {
                    centers.Add(pl.CenterPoint());
                }

                // Each boundary vertex gives one fan triangle per open loop that contains both ends
                // of its outgoing boundary edge within 0.01: that edge joined to the loop's centre.
                for (int i = 0; i < mPl.Vertices.Count; i++)
                {
                    if (mPl.Vertices.IsBoundary(i))
                    {
                        PlanktonMesh newP = new PlanktonMesh();

                        // current edges.
                        int currentHe = mPl.Vertices[i].OutgoingHalfedge;
                        // Boundary vertex i is taken as the start of a boundary edge, and the next
                        // half-edge's start as its other end.
                        int nextHe = mPl.Halfedges[currentHe].NextHalfedge;

                        Point3d p1 = mPl.Vertices[i].ToPoint3d();
                        Point3d p2 = mPl.Vertices[mPl.Halfedges[nextHe].StartVertex].ToPoint3d();

                        newP.Vertices.Add(p1);
                        newP.Vertices.Add(p2);

                        for (int j = 0; j < openPl.Count; j++)
                        {
                            Point3d closest = openPl[j].ClosestPoint(p1);
                            Point3d closest2 = openPl[j].ClosestPoint(p2);
                            double distance = closest.DistanceTo(p1);
                            double distance2 = closest2.DistanceTo(p2);

                            if (distance < 0.01 && distance2 < 0.01)
                            {
                                newP.Vertices.Add(centers[j]);
                                // Each match appends its loop's centre and joins the edge to it.
                                newP.Faces.AddFace(0, newP.Vertices.Count - 1, 1);
                            }
                        }
                        // Per-vertex fragments have duplicate vertices; the Weld at the end joins
                        // them.
                        Mesh m2 = newP.ToRhinoMesh();
                        inputOpenM.Append(m2);
                    }
                }
            }

            input.Append(inputCapM);
            input.Append(inputOpenM);
            // Weld at 90 degrees merges coincident vertices across seams up to that angle, joining
            // caps and fans to the input.
            input.Weld(Rhino.RhinoMath.ToRadians(90));
            // Caps and fans are built with arbitrary winding; unifying lines their normals up with
            // the input.
            input.UnifyNormals();

            DA.SetData(0, input);
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override System.Guid ComponentGuid => new Guid("{0311ff2b-8c8a-438d-9043-acebbce10d43}");

        public override Bitmap Icon_64x64 => Properties.Resources.FillHoles;

        protected override Bitmap Icon => Properties.Resources.FillHoles_24x24;


        /// <summary>
        /// Gets the Help Url for Chinese. Do not change this URL after release.
        /// </summary>
        protected override string HelpPath_zh => @"1600\01_I_Am-a_Zh.html";

        /// <summary>
        /// Gets the Help Url for English. Do not change this URL after release.
        /// </summary>
        protected override string HelpPath_en => @"1600\01_I_Am-a.html";

    }
}
