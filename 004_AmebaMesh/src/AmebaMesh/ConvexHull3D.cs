/*
 * Builds the convex hull mesh of a list of points. SolveInstance checks that at least four points
 * arrive and hands the work to AmebaMesh_F.MeshClass.ConvexHull3D; with fewer points it reports an
 * error and outputs null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;

namespace AmebaMesh
{
    public class ConvexHull3D : NorraDex.Attribute.Ameba_Component
    {
        public ConvexHull3D() : base("ConvexHull3D", "Hull3D", "Convex hull mesh of points", "Ameba", "Mesh") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "Points", "Points", GH_ParamAccess.list);
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "Convex Hull", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> myCloud = new List<Point3d>();
            Mesh out_Mesh = null;

            // The return value is ignored, so an unconnected or empty input gives a count of 0 and
            // falls into the error branch.
            DA.GetDataList(0, myCloud);
            // Four is the fewest points that can span a volume, since three or fewer always lie in
            // one plane.
            if (myCloud.Count < 4)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Requires at least 4 points.");
            }
            else
            {
                out_Mesh = AmebaMesh_F.MeshClass.ConvexHull3D(myCloud.ToArray());
            }

            // This runs on both branches, so the error case still writes a null item to the
            // output.
            DA.SetData(0, out_Mesh);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.ConvexHull3D;

        /// <summary>
        /// The GUID identifies the component in saved definitions and must stay unchanged.
        /// </summary>
        public override Guid ComponentGuid => new Guid("12d62462-6e63-4a76-bd15-bcc3ac139f9c");

        protected override string HelpPath_zh =>
                 "https://ameba-docs.example/#/cn/V11-Mesh-F0-ConvexHull3D";
        protected override string HelpPath_en =>
                 "https://ameba-docs.example/#/en/V11-Mesh-F0-ConvexHull3D";
    }
}
