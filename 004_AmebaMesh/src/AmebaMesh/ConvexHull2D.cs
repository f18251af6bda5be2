/*
 * Reads a list of points, passes them to an external convex hull routine and outputs the returned
 * hull points as one closed polyline. Fewer than three points end the solve with a warning.
 * Otherwise the returned array is copied into a new list, and its first point is appended again so
 * the polyline closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using NorraDex;
using NorraDex.Attribute;

namespace AmebaMesh
{
    /// <summary>
    /// 2D凸包
    /// </summary>
    public class ConvexHull2D : Ameba_Component
    {
        public ConvexHull2D() : base("ConvexHull2D", "Hull2D", "Closed polyline around points seen from above", "Ameba", "Mesh") { }

        //参数注册
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "判定为2D的点集合", GH_ParamAccess.list);
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }
        //输出
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("TessellationPolyline", "TPoly", "2D凸包", GH_ParamAccess.item);
        }

        //逻辑实现
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> pts = new List<Point3d>();
            Point3d[] output = null;
            DA.GetDataList(0, pts);
            // Fewer than three points cannot enclose an area, so the solve returns here with a
            // warning and sets no output.
            if (pts.Count < 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "至少应有3个点");
                return;
            }
            else
            {
                output = AmebaMesh_F.MeshClass.ConvexHull2D(pts.ToArray());
            }
            // The hull array replaces the input list, so the polyline is built only from hull
            // points, in the order the routine returns them.
            pts = new List<Point3d>(output);
            // Appending the first point closes the loop: hull points A, B, C become A, B, C, A, a
            // polyline with three segments.
            pts.Add(output[0]);
            Polyline polyline = new Polyline(pts);
            DA.SetData(0, polyline);

        }

        protected override Bitmap Icon
        {
            get
            {
                return AmebaMesh.Properties.Resources.ConvexHull2D_24;
            }
        }

        /// <summary>
        /// 组件Guid
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper uses this Guid to find the component in saved definitions, so changing
            // it orphans existing instances.
            get { return new Guid("{1156C0E3-2CC4-4CC8-99CA-11695D85CA85}"); }
        }

        //帮助
        protected override string HelpPath_zh
        {
            get { return "Convex2D/Chinese/history.md"; }
        }

        protected override string HelpPath_en
        {
            get { return "Convex2D/English/history.md"; }
        }

    }
}
