/*
 * Welds mesh vertices within a distance: the mesh and tolerance (default 0.01) are read and passed
 * to FreeFunction.WeldClass.Weld, whose result becomes the output.
 */
using System;


using Grasshopper.Kernel;
using Rhino.Geometry;

using NorraDex.Attribute;
using AmebaMesh_F;

namespace AmebaMesh
{
    public class weldclass : Ameba_Component
    {
        public weldclass() : base("weldclass", "Weld", "Welds mesh vertices within a tolerance", "Ameba", "Mesh") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "_mesh", "Mesh", GH_ParamAccess.item);
            pManager.AddNumberParameter("Tolerance", "Tol", "焊接顶点的距离", GH_ParamAccess.item, 0.01);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "_mesh", "Mesh", GH_ParamAccess.item);
        }
        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Mesh starts null and GetData results are not checked, so Weld receives null when no
            // mesh arrives and 0.01 when no tolerance arrives.
            Mesh Mesh = null;
            double Tolerance = 0.01;

            DA.GetData(0, ref Mesh);
            DA.GetData(1, ref Tolerance);

            // The variable is reassigned to the value Weld returns, and that value is what the
            // output carries.
            Mesh = FreeFunction.WeldClass.Weld(Mesh, Tolerance);
            DA.SetData(0, Mesh);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.MeshWeld;

        public override Guid ComponentGuid => new Guid("{115AE268-7007-411E-8DEC-B7D0E24AA89F}");

        protected override string HelpPath_zh => @"WIP/MeshWeld_zh.xaml";
        protected override string HelpPath_en => @"WIP/MeshWeld_en.xaml";
    }
}
