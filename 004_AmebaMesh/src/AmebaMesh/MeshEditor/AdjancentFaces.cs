/*
 * Grasshopper component that reads one mesh and one integer index, hands both to
 * FreeFunction.AdjancentFaces and writes the integer list it returns to its single list output.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using NorraDex.Attribute;
using AmebaMesh_F;

namespace AmebaMesh.MeshEditor
{
    public class AdjancentFaces : Ameba_Component
    {
        public AdjancentFaces() : base("AdjancentFaces", "Adj", "Faces next to a face", "Ameba", "Mesh") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "让我加进您的Mesh", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Index", "I", "您最喜欢的第几个Face?", GH_ParamAccess.item);
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Index", "I", "Index", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh mesh = new Mesh();
            int index = 0;
            // The return values of GetData are not checked, so an unconnected input leaves the
            // empty mesh or the index 0 from above in place, and those values are still passed on.
            DA.GetData("Mesh", ref mesh);
            DA.GetData("Index", ref index);
            List<int> adjacentFaces = FreeFunction.AdjancentFaces(mesh, index);
            DA.SetDataList("Index", adjacentFaces);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.AdjancentFaces;
        public override System.Drawing.Bitmap Icon_64x64 => Properties.Resources.AdjancentFaces1;
        /// <summary>
        /// Saved Grasshopper definitions find the component by this identifier, so it has to stay
        /// the same.
        /// </summary>
        public override Guid ComponentGuid => new Guid("42aa3c7e-4232-484c-addc-cf74f1673dd3");
        protected override string HelpPath_zh => "https://docs.example/wiki/adjacent-faces";
        protected override string HelpPath_en => "";

    }
}
