/*
 * Builds pipe meshes around input curves. Each curve is converted to a polyline, and the whole set
 * goes to GetPiped along with the subdivision, radius, self-intersection and end-cap settings. One
 * curve that is not a polyline stops the solve with a warning and no output. Each returned Mesh is
 * wrapped in a GH_Mesh before the list is output.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using NorraDex;
using NorraDex.Attribute;

namespace AmebaMesh
{
    public class MeshPipe : Ameba_Component
    {
        public MeshPipe() : base("MeshPipe", "Pipe", "Pipe meshes around polylines", "Ameba", "Mesh") { }

        //参数注册
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Curve", "输入的曲线组", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Subdivision", "S", "每个曲线的细分数或记录点位置（从0开始计数）默认为4", GH_ParamAccess.item, 4);
            pManager.AddNumberParameter("Radius", "R", "额外半径 默认为1", GH_ParamAccess.item, 1.0);
            pManager.AddBooleanParameter("IfSelfInter", "self", "默认为True 如果曲线存在自相交将导致管径变细", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("End", "E", "默认为True 输出Mesh是否封堵端口", GH_ParamAccess.item, true);
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }
        //输出
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "生成的管道", GH_ParamAccess.list);
        }

        //逻辑实现
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> curves = new List<Curve>();
            List<Polyline> polylines = new List<Polyline>();
            // These local values match the registered defaults and remain in place if a GetData
            // call yields nothing.
            int div = 4;
            double radius = 1.0;
            bool selfInter = false;
            bool end = true;
            // If the curve list cannot be read, no other input is read and the output stays empty.
            if (DA.GetDataList(0, curves))
            {
                // Inputs are fetched by index, so reading them in a different order from their
                // registration has no effect.
                DA.GetData(3, ref selfInter);
                DA.GetData(1, ref div);
                DA.GetData(4, ref end);

                // Pipes are built only when a radius is read. The registered default of 1.0
                // supplies one when nothing is connected.
                if (DA.GetData(2, ref radius))
                {
                    //检查curve是否为polyline 暂不支持曲线
                    foreach (Curve curve in curves)
                    {
                        Polyline polyline = new Polyline();
                        // TryGetPolyline succeeds for curves with straight segments, such as a
                        // PolylineCurve. A smooth arc fails. The first failure returns at once and
                        // discards the polylines already collected, so one bad curve means no
                        // output at all.
                        if (!curve.TryGetPolyline(out polyline))
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "输入不是Polyline");
                            return;
                        }

                        polylines.Add(polyline);
                    }


                    List<Grasshopper.Kernel.Types.GH_Mesh> meshes = new List<Grasshopper.Kernel.Types.GH_Mesh>();
                    // All polylines go to GetPiped in a single call. How many meshes come back,
                    // and how they map to curves, is decided there.
                    foreach (Mesh mesh in AmebaMesh_F.FreeFunction.GetPiped(polylines, div, radius,selfInter,end))
                    {
                        // Wrapping in GH_Mesh gives the output list Grasshopper goo items rather
                        // than raw Rhino meshes.
                        meshes.Add(new Grasshopper.Kernel.Types.GH_Mesh(mesh));
                    }


                    DA.SetDataList(0, meshes);

                }


            }
        }

        public override Bitmap Icon_64x64
        {
            get
            {
                return AmebaMesh.Properties.Resources.MeshPipe_64;
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return AmebaMesh.Properties.Resources.MeshPipe_24;
            }
        }

        /// <summary>
        /// 组件Guid
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper uses this Guid to find the component in saved definitions, so changing
            // it orphans existing instances.
            get { return new Guid("{86D01295-4CE7-4C31-9D03-9A69BF6CAAB9}"); }
        }

        //帮助
        protected override string HelpPath_zh
        {
            get { return "MeshPipe/Chinese/history.md"; }
        }

        protected override string HelpPath_en
        {
            get { return "MeshPipe/English/history.md"; }
        }

    }
}
