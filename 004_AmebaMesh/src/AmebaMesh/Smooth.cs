/*
 * Grasshopper component that runs a Catmull-Clark routine on a mesh a given number of times. It
 * reads the mesh and rejects non-manifold input. It then loads an assembly by reflection and looks
 * up two methods on AmebaMesh_F.FreeFunction. Whether the MeshOptions input delivers a value
 * decides which method is called. Each pass gets a Plankton copy of the previous result, and the
 * last result is output.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using NorraDex;
using NorraDex.Attribute;
using PlanktonGh;
using System.Reflection;
using Grasshopper;

namespace AmebaMesh
{
    public class Smooth : Ameba_Component
    {
        public Smooth() : base("Smooth", "Smooth", "Smooths a mesh", "Ameba", "Mesh") { }


        readonly Guid componentGuid = new Guid("{0c0ab70c-4018-44ba-a653-4b9baba81dd4}");



        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to smooth.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Iterations", "I", "Number of smoothing iterations", GH_ParamAccess.item, 1);
            pManager.AddGenericParameter("MeshOptions", "MO", "Finetune the options with MeshOptions", GH_ParamAccess.item);
            // Because MeshOptions is optional, the component still solves without it and takes the
            // option-free branch below.
            Params.Input[2].Optional = true;
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // When this check fails, the component stops before reading any input and sets no
            // output.
            if (!AmebaAssembly.Verify(this)) { return; }

            int iterations = 0;
            Rhino.Geometry.Mesh mesh = new Rhino.Geometry.Mesh();
            AmebaMesh_F.MeshOptionsInfo Options = new AmebaMesh_F.MeshOptionsInfo();

            if (!DA.GetData(0, ref mesh)) { return; }

            if (mesh.DisjointMeshCount > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Mesh is not welded.");
            }

            

            // Converted before the loops; each iteration converts its result again, so the next
            // one subdivides it.
            var planktonMesh = PlanktonGh.RhinoSupport.ToPlanktonMesh(mesh);

            // Any nonzero result counts as non-manifold and ends the solve with an error and no
            // output.
            int NonManifold = AmebaMesh_F.MeshClass.isNonManifold(mesh);

            if (NonManifold != 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Mesh is non-manifold");
                return;
            }


            var api_Assembly = Assembly.Load(GlobalVariable.MeshAssembly.Assembly);

            Type type = api_Assembly.GetType("AmebaMesh_F.FreeFunction");

            // Both methods are later invoked with a null target, so they are called as static
            // methods.
            MethodInfo CatmullClarkMethod = type.GetMethod("CatmullClark");

            MethodInfo CatmullClarkMethod_With_Options = type.GetMethod("CatmullClark_With_Options");

            if (!DA.GetData(1, ref iterations)) { return; }

            // GetData returns false when MeshOptions has no data, so the default options object
            // above is never passed on; that case calls CatmullClark without options.
            if (!DA.GetData(2, ref Options))
            {

                // With Iterations = 2, the method runs on the Plankton form of the input, its
                // result is converted back, and the method runs again on that. A count of zero or
                // less skips the loop and outputs the input mesh.
                for (int iteration = 0; iteration < iterations; iteration++)
                {

                    mesh = (Rhino.Geometry.Mesh)CatmullClarkMethod.Invoke(null, new object[] { planktonMesh });
                    planktonMesh = PlanktonGh.RhinoSupport.ToPlanktonMesh(mesh);
                }
            }
            else
            {

                for (int iteration = 0; iteration < iterations; iteration++)
                {

                    mesh = (Rhino.Geometry.Mesh)CatmullClarkMethod_With_Options.Invoke(null, new object[] { planktonMesh,Options });
                    planktonMesh = PlanktonGh.RhinoSupport.ToPlanktonMesh(mesh);
                }


            }


            DA.SetData(0, mesh);
        }

        public override System.Drawing.Bitmap Icon_64x64 => Properties.Resources.Smooth1;

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Smooth;

        public override Guid ComponentGuid => componentGuid;

        protected override string HelpPath_zh => "https://docs.example/wiki/smooth";

        protected override string HelpPath_en => "";
    }
}
