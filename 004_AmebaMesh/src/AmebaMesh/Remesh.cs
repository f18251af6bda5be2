/*
 * Remeshes a flattened set of geometry by calling a Remesh method found by reflection in a
 * separately loaded assembly. SolveInstance gathers the geometry, optional radii and four numeric
 * settings, and rejects a zero iteration count. It then invokes AmebaMesh_F.MeshClass.Remesh with
 * those values plus a folder path and casts the result to a Mesh. Errors raised inside that method
 * appear as a warning and leave the output unset.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

namespace AmebaMesh
{
    public class Remesh : NorraDex.Attribute.Ameba_Component
    {
        public Remesh() : base("Remesh", "Remesh", "Remeshes geometry", "Ameba", "Mesh") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "Geometry", "", GH_ParamAccess.list);
            // Flatten mapping collapses any incoming tree into one list, so all the geometry is
            // remeshed together in a single solution.
            pManager[0].DataMapping = GH_DataMapping.Flatten;

            pManager.AddNumberParameter("Radii", "Radii", "", GH_ParamAccess.list);
            // Radii is optional, and its GetDataList result is not checked below, so an empty list
            // reaches the remesh method when nothing is connected.
            pManager[1].Optional = true;

            pManager.AddNumberParameter("Iteration", "Iteration", "", GH_ParamAccess.item);
            pManager.AddNumberParameter("Scale", "Scale", "", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("MaxValue", "MaxValue", "", GH_ParamAccess.item, 0.1);
            pManager.AddNumberParameter("MaxOffset", "MaxOffset", "", GH_ParamAccess.item, 0.1);

        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Stops silently, before any input is read, when AmebaAssembly.Verify returns false.
            if (!AmebaAssembly.Verify(this)) return;
            // Declaration
            List<IGH_GeometricGoo> OBJS = new List<IGH_GeometricGoo>();
            List<double> Radii = new List<double>();
            Mesh out_Mesh = new Mesh();

            // The reads below overwrite these starting values; Scale, MaxValue and MaxOffset have
            // registered defaults, so their reads succeed even when unconnected.
            double Scale = 5;
            double Iteration = 1;
            double MaxValue = 0;
            double MaxOffset = 0.1;


            // Input
            if (!DA.GetDataList("Geometry", OBJS)) return;
            DA.GetDataList("Radii", Radii);

            if (!DA.GetData("Iteration", ref Iteration)) return;
            if (!DA.GetData("Scale", ref Scale)) return;
            if (!DA.GetData("MaxValue", ref MaxValue)) return;
            if (!DA.GetData("MaxOffset", ref MaxOffset)) return;
            // Only an exact zero is rejected, so because Iteration is a double, a value such as
            // 0.5 passes.
            if (Iteration == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Iteration cannot equal to zero.");
                return;
            }


            // Run
            try
            {
                // The path combines the default assembly folder with the NorraDex_ and AmebaMesh_
                // version folder names and is passed as the last argument.
                string dll_Path = Path.Combine(Folders.DefaultAssemblyFolder, "NorraDex_v" +  NorraDex.GlobalVariable.AmebaVersion, "AmebaMesh_v" +  NorraDex.GlobalVariable.AmebaVersion);
                // A null invoke target requires a static method, and the argument array order must
                // match that method's parameter list.
                out_Mesh = (Mesh)System.Reflection.Assembly.Load(NorraDex.GlobalVariable.MeshAssembly.Assembly).GetType("AmebaMesh_F.MeshClass").GetMethod("Remesh").Invoke(null, new object[] { OBJS, Radii, Scale, Iteration, MaxValue , MaxOffset , dll_Path });
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                // Reflection wraps exceptions thrown by the invoked method in
                // TargetInvocationException, so the inner exception carries the actual message.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, e.InnerException.Message);
                return;
            }

            // Output 
            DA.SetData(0, out_Mesh);

        }
        public override System.Drawing.Bitmap Icon_64x64 => Properties.Resources.Remesh_64x64;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Remesh;
        public override Guid ComponentGuid => new Guid("CAEC1A45-9BFD-4EC4-BFA6-2055D62BBB82");

        protected override string HelpPath_zh =>
                 "https://ameba-docs.example/#/cn/V11-Mesh-F2-Remesh";
        protected override string HelpPath_en =>
                 "https://ameba-docs.example/#/en/V11-Mesh-F2-Remesh";
    }
}
