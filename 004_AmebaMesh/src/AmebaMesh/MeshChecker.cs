/*
 * Welds the input mesh with a fixed tolerance, then runs every check on the welded copy, and that
 * copy is also the first output. Text messages collect in info in a fixed order: manifold status
 * first, then whether the mesh is closed. Non-manifold edges are reported as lines built from the
 * welded mesh's topology edges. Normals are unified only on the branch where no non-manifold edge
 * is found.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Rhino.Geometry;
using NorraDex;
using NorraDex.Attribute;

namespace AmebaMesh
{
    public class MeshChecker : Ameba_Component
    {
        public MeshChecker() : base("MeshChecker", "Check", "Welds a mesh and reports non-manifold edges and whether it is closed", "Ameba", "Mesh") { }

        //参数注册
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "The Mesh need to Check", GH_ParamAccess.item);
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary; } }
        //输出
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "The Mesh Output", GH_ParamAccess.item);
            pManager.AddTextParameter("Info", "Info", "Info", GH_ParamAccess.list);
            pManager.AddCurveParameter("Mesh_NonManifoldEdge", "ME", "显示Mesh的非多样体边", GH_ParamAccess.list);
        }

        //逻辑实现
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh mesh = new Mesh();
            // The GetData result is not checked, so without input the mesh stays the empty Mesh
            // created above.
            DA.GetData(0, ref mesh);
            if (mesh.DisjointMeshCount > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "此Mesh非三维连续实体");
            }
            // 0.01 is the only weld setting. From here on, every check and output uses newMesh,
            // never the input mesh.
            Mesh newMesh = AmebaMesh_F.FreeFunction.WeldClass.Weld(mesh, 0.01);
            List<Line> linelist = new List<Line>();
            List<string> info = new List<string>();
            // A value of 0 counts as manifold. A value of 1 and any other value run identical edge
            // collection and messages.
            int nonManifoldCount = AmebaMesh_F.MeshClass.isNonManifold(newMesh);
            if (nonManifoldCount == 0)
            {
                info.Add("Mesh 为流形Mesh");
                info.Add("Mesh 法向已经统一");
                // UnifyNormals runs only on this branch, which keeps the "normals unified" message
                // true to the work done.
                newMesh.UnifyNormals();
            }
            else if (nonManifoldCount == 1)
            {
                // The indices are topology-edge indices of newMesh, so EdgeLine must be read from
                // this same welded mesh.
                List<int> indexlist = AmebaMesh_F.MeshClass.NonManifoldEdges(newMesh);
                foreach (int edgeIndex in indexlist)
                {
                    linelist.Add(newMesh.TopologyEdges.EdgeLine(edgeIndex));
                }
                var i = indexlist.Count;
                // The edge count picks the message. With 3 edges the text reports 3; with 0 or 1
                // edge it uses the note about boat-shaped structures instead.
                if (i > 1)
                {
                    info.Add("Mesh 为非流形Mesh," + "有" + i + "处非多样体边");
                }
                else
                {
                    info.Add("Mesh 为非流形Mesh" + ",注:船型结构往往局部也会有非流形点");

                }
            }
            else
            {
                List<int> indexlist = AmebaMesh_F.MeshClass.NonManifoldEdges(newMesh);
                foreach (int edgeIndex in indexlist)
                {
                    linelist.Add(newMesh.TopologyEdges.EdgeLine(edgeIndex));
                }
                var i = indexlist.Count;
                if (i > 1)
                {
                    info.Add("Mesh 为非流形Mesh," + "有" + i + "处非多样体边");
                }
                else
                {
                    info.Add("Mesh 为非流形Mesh" + ",注:船型结构往往局部也会有非流形点");

                }
            }
            // Closure is judged on the welded mesh, after the manifold messages have been added.
            if (AmebaMesh_F.MeshClass.hasBoundary(newMesh))
            {
                Polyline[] polylines = newMesh.GetNakedEdges();
                var i = 0;
                foreach (Polyline polyline in polylines)
                {
                    // Summing SegmentCount over every naked-edge polyline counts boundary edges:
                    // two open loops of 4 and 6 segments report 10.
                    i += polyline.SegmentCount;
                }
                info.Add("Mesh 不是一个闭曲面,且有" + i + "个边");
            }
            else
            {
                info.Add("Mesh 是闭曲面");
            }
            //赋值
            DA.SetData(0, newMesh);
            DA.SetDataList(1, info);
            DA.SetDataList(2, linelist);
        }

        /// <summary>
        /// 组件图标
        /// </summary>
        public override Bitmap Icon_64x64
        {
            get
            {
                return AmebaMesh.Properties.Resources.Mesh_Check_64;
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return AmebaMesh.Properties.Resources.Mesh_Check;
            }
        }
        /// <summary>
        /// 组件Guid
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper uses this Guid to find the component in saved definitions, so changing
            // it orphans existing instances.
            get { return new Guid("{A95A5085-EA2E-4FC1-B05F-435200673BDF}"); }
        }
        //帮助
        protected override string HelpPath_zh
        {
            get { return "MeshCheck/Chinese/history.md"; }
        }
        protected override string HelpPath_en
        {
            get { return "MeshCheck/English/history.md"; }
        }
    }
}
