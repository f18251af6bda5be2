/*
 * Produces the dual of a mesh as a list of polylines by calling a method named Dual through
 * reflection, on an assembly loaded from GlobalVariable.MeshAssembly. The solve first runs
 * AmebaAssembly.Verify and then reads the mesh. It warns about disjoint parts or non-manifold
 * edges but does not stop for them. The mesh and the debug flag are then passed to the reflected
 * method, and its result is cast to List<Polyline> for output.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using NorraDex;
using NorraDex.Attribute;

namespace AmebaMesh
{
    public class DualWithBoundary : Ameba_Component
    {
        public DualWithBoundary() : base("DualWithBoundary", "Dual", "Dual of a mesh, with its boundary", "Ameba", "Mesh") { }

        //参数注册
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "需要坐标Dual", GH_ParamAccess.item);
            pManager.AddBooleanParameter("IfDebug", "If", "查看计算过程", GH_ParamAccess.item,false);
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }
        //输出
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "Curve", "曲线", GH_ParamAccess.list);
        }

        //逻辑实现
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // When verification fails, the solve returns before reading any input, so the output
            // stays empty.
            if (!AmebaAssembly.Verify(this)) return;
           
            bool debug = false;

            Mesh mesh = new Mesh();
            
            if (!DA.GetData(0, ref mesh)) return;
            
            // This is only a warning: a mesh made of several disjoint pieces still goes on to the
            // dual.
            if (mesh.DisjointMeshCount > 1)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "此Mesh非三维连续实体");

            // The debug input is read only when isNonManifold returns 0. With any other value,
            // debug stays false, yet the dual still runs on the non-manifold mesh.
            if (AmebaMesh_F.MeshClass.isNonManifold(mesh)!=0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "此Mesh存在非流形边!");
            }
            else
            DA.GetData(1, ref debug);
            

            // The type and method are looked up by string, so renaming them breaks only at run
            // time. Invoke gets null as its target, so Dual must be static and accept a Mesh
            // followed by a bool, in that order.
            var result = Assembly.Load(GlobalVariable.MeshAssembly.Assembly)
            .GetType(
                "AmebaMesh_F.FreeFunction.Dual")
            .GetMethod("Dual").Invoke(null, new object[] { mesh,debug});

            // The error message is added, but the solve continues to SetDataList. A result of any
            // type other than List<Polyline> also becomes null through the as-cast.
            if (result == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "函数执行发生了未知错误");
            }

            DA.SetDataList(0, (result as List<Polyline>));

        }

        public override Bitmap Icon_64x64
        {
            get
            {
                return AmebaMesh.Properties.Resources.DualWithBoundary_64;
            }
        }

        protected override Bitmap Icon
        {
            get
            {
                return AmebaMesh.Properties.Resources.DualWithBoundary;
            }
        }

        /// <summary>
        /// 组件Guid
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper uses this Guid to find the component in saved definitions, so changing
            // it orphans existing instances.
            get { return new Guid("{4EBF4EA6-0D1E-4E4D-9931-CA35C7162F78}"); }
        }

          //帮助
        protected override string HelpPath_zh
        {
            get { return "Dual/Chinese/history.md"; }
        }

        protected override string HelpPath_en
        {
            get { return "Dual/English/history.md"; }
        }

    }
}
