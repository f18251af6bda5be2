/*
 * A Grasshopper component that reads a mesh, an integer radRing and a boolean fill, passes all
 * three unchanged to AmebaMesh_F.FreeFunction.CornerFaces, and outputs the returned integers as
 * the list CF. SolveInstance looks up inputs and the output by their registered names, so those
 * strings must stay identical in both places. The remaining members only supply the icons, the
 * exposure tier, the GUID and the help paths.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;

using AmebaMesh.Properties;
using System.Runtime.CompilerServices;
using NorraDex.Attribute;

namespace AmebaMesh.MeshEditor
{
    public class CornerFaces : Ameba_Component
    {
        /// <summary>
        /// Arguments are name, nickname, description, then the tab "Ameba" and panel "Mesh" where
        /// the component appears.
        /// </summary>
        public CornerFaces() : base("CornerFaces", "Corner", "Faces around the corners of a mesh", "Ameba", "Mesh") { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("mesh", "M", "Mesh", GH_ParamAccess.item);
            pManager.AddIntegerParameter("radRing", "radRing", "radRing", GH_ParamAccess.item);
            // Only fill has a default (false); mesh and radRing have none.
            pManager.AddBooleanParameter("fill", "fill", "fill", GH_ParamAccess.item, false);    
        }

        public override GH_Exposure Exposure
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GH_Exposure.secondary; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("CornerFaces", "CF", "CornerFaces", GH_ParamAccess.list);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The GetData results are ignored, so a missing input keeps these defaults. An empty
            // mesh or a radRing of 0 is still passed to CornerFaces.
            Mesh mesh = new Mesh(); int radRing = 0; bool fill = false;
            DA.GetData("mesh", ref mesh);
            DA.GetData("radRing", ref radRing);
            DA.GetData("fill", ref fill);
            // The list goes out unchanged; an empty result produces an empty CF output.
            List<int> cornerFaces = AmebaMesh_F.FreeFunction.CornerFaces(mesh, radRing, fill);
            DA.SetDataList("CornerFaces", cornerFaces);
        }


        override protected System.Drawing.Bitmap Icon
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Resources.CornerFaces; }
        }

        public override System.Drawing.Bitmap Icon_64x64
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Resources.CornerFaces_64x64; }
        }

        /// <summary>
        /// Grasshopper uses this fixed GUID to find the component in saved definitions, so changing
        /// it breaks existing files.
        /// </summary>
        public override Guid ComponentGuid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new Guid("c0f3603b-0fb5-4a28-9be6-8fa4037ef16d"); }
        }

        /// <summary>
        /// The Chinese and English help paths point to the same page under MeshEditor, Mesh Faces.
        /// </summary>
        protected override string HelpPath_zh
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "网格编辑/网格面片/CornerFaces边缘面片"; }
        }

        protected override string HelpPath_en
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "MeshEditor/Mesh Faces/CornerFaces"; }
        }
    }
}
