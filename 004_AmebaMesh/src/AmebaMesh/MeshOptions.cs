/*
 * Gathers anchor points, crease curves and a stiffness flag from Grasshopper inputs and packs them
 * into one MeshOptionsInfo item. The subdivision component reads that item through its optional
 * MeshOpt input. Anchor and set-curve lists that fail to arrive become empty lists. If no target
 * curves arrive, the target field holds the same list object as the set curves, so each set curve
 * acts as its own target.
 */
using System;
using System.Collections.Generic;

using Grasshopper.Kernel;

using Rhino.Geometry;
using Rhino.Collections;

using NorraDex.Attribute;

using AmebaMesh_F;


namespace AmebaMesh
{
    public class MeshOptions : Ameba_Component
    {
        public MeshOptions() : base("MeshOptions", "MeshOpt", "Anchors and creases for the subdivision tools", "Ameba", "Mesh") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("AnchorPoints_", "Pt_", "锚定点", GH_ParamAccess.list);
            pManager.AddCurveParameter("SetCreasingCurves", "CrvS", "设定细分边缘的曲线", GH_ParamAccess.list);
            pManager.AddCurveParameter("TargetCreasingCurves", "CrvT", "细分后边缘的曲线将朝向此处调整", GH_ParamAccess.list);
            pManager.AddBooleanParameter("AlwaysKeepSetCreasesStiff", "KeepS?", "为YES则设置的边缘一直坚挺", GH_ParamAccess.item, false);

            // Only inputs 0 to 2 are marked optional; the boolean at index 3 needs no flag because
            // it is registered with a default of false.
            for (int i = 0; i < 3; i++)
            {
                Params.Input[i].Optional = true;
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("MeshOpt_", "MeshOpt", "易变网格参数", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> _anchors = new List<Point3d>();
            List<Curve> _setCrvs = new List<Curve>();
            List<Curve> _targetCrvs = new List<Curve>();

            List<bool> _harden_creases = new List<bool>();

            // The initial true survives only if GetData at input 3 yields nothing; otherwise the
            // registered default false or a wired value replaces it.
            var keepCreasesStiff = true;

            if (!DA.GetDataList(0, _anchors))
            {
                // A new empty list replaces anything GetDataList may have left in the list when it
                // failed, so downstream code always gets a list.
                _anchors = new List<Point3d>();
            }

            if (!DA.GetDataList(1, _setCrvs))
            {
                _setCrvs = new List<Curve>();
            }
            if (!DA.GetDataList(2, _targetCrvs))
            {
                // This assigns the same list reference, not a copy, so any change Subdivision
                // makes to the target list also shows in the set list.
                _targetCrvs = _setCrvs;
            }
            DA.GetData(3, ref keepCreasesStiff);

            // One entry only: Subdivision copies the last value to every further curve, so input 3
            // makes all set creases hard or none.
            _harden_creases.Add(keepCreasesStiff);


            MeshOptionsInfo MeshOpt = new MeshOptionsInfo
            {
                // No input sets the boundary flag, so it is false as in Subdivision without options.
                HardBoundaries = false,
                HardCreases = _harden_creases,
                SetCreases = _setCrvs,
                TargetCreases = _targetCrvs,
                Anchors = _anchors

            };

            // The options leave through a generic parameter, so only a consumer that casts to
            // MeshOptionsInfo, like Subdivision's input 3, can use them.
            DA.SetData(0, MeshOpt);
        }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.MeshOptions_24x24;
        public override Guid ComponentGuid => new Guid("9DC2A216-564F-42F3-8E5F-A7F88D99D6AA");
        protected override string HelpPath_zh => @"Subdivision_MeshOptions/MeshOptions_zh.xaml";
        protected override string HelpPath_en => @"Subdivision_MeshOptions/MeshOptions_en.xaml";
    }
}
