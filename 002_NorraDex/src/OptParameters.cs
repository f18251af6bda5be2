/*
 * Gathers optimisation settings into one underscore-joined text item: threshold, constraint
 * weight, face-pushing distance and a Min/Max flag. It checks that threshold and weight are within
 * 0 to 1. When no distance is supplied, it falls back to three times GlobalVariable.Value.
 */
using System;
using Grasshopper.Kernel;
using NorraDex.Attribute;
using SolverIcons;
using System.Runtime.CompilerServices;

namespace NorraDex
{
    public abstract class OptParameters : Ameba_Component
    {
        protected OptParameters(string name, string category)
            : base(name, "OptParameters", "Parameters of the optimisation", category, "00 Tool")
        {
            helpZH = "NorraDex.OptParameters.html";
            helpEN = "NorraDex.OptParameters.html";
        }

        private readonly string helpZH;
        private readonly string helpEN;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Defaults are 1 (Max), 0.5 and 0.05. FacePushingDistance has no default, so it is
            // made optional by index 3, which depends on this registration order.
            pManager.AddIntegerParameter("MinOrMax", "MinOrMax", "Minimize(0) or Maximize(1)", GH_ParamAccess.item, 1 );
            pManager.AddNumberParameter("Threshold", "Threshold", "The termination criterion.", GH_ParamAccess.item, 0.5 );
            pManager.AddNumberParameter("ConstrainWeight", "ConstrainWeight", "Constraint coefficient.", GH_ParamAccess.item, 0.05);
            pManager.AddNumberParameter("FacePushingDistance", "FacePushingDistance", "The distance of shape offset inward, the value should be greater than Landmark GridSize", GH_ParamAccess.item);
            this.Params.Input[3].Optional = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("OptParameters", "OptParams", "OptParams", GH_ParamAccess.item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var o = "";
            int min_max = 1;
            var min_or_max = "";
            double threshold = 0;
            double weight = 0;
            double dist = 4;
            // Any required input without data ends the solve with no output.
            if (!DA.GetData("MinOrMax", ref min_max)) return;
            if (!DA.GetData("Threshold", ref threshold)) return;
            // Inclusive range check: values of 0 and 1 pass, while 1.2 gives a warning and no
            // output.
            if (threshold < 0 || threshold > 1) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Threshold only within [0~1]");
                return;
            }
            if (!DA.GetData("ConstrainWeight", ref weight)) return;
            if (weight < 0 || weight > 1) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Threshold only within [0~1]");
                return;
            }
            // With no distance wired in, dist becomes GlobalVariable.Value × 3, for example 2 → 6.
            if (!DA.GetData("FacePushingDistance", ref dist)) dist = GlobalVariable.Value * 3;

            // Only 0 means Min; any other integer, such as 2 or -1, gives Max.
            if (min_max == 0) min_or_max = "Min";
            else min_or_max = "Max";

            // With the defaults and a fallback distance of 6, the result is "0.5_0.05_6_Max". The
            // numbers use the current culture's formatting.
            o = String.Format("{0}_{1}_{2}_{3}", threshold, weight, dist, min_or_max);

            DA.SetData(0, o);
        }


        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override System.Drawing.Bitmap Icon => IconResources.GetOptParametersBitmap();

        public override System.Drawing.Bitmap Icon_64x64 => IconResources.GetOptParametersBitmap64();

        protected override string HelpPath_zh => helpZH;

        protected override string HelpPath_en => helpEN;
    }
}
