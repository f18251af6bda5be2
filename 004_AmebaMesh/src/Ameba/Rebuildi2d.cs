/*
 * Turns the closed naked-edge loops of a mesh into planar Breps. SolveInstance reads a mesh and a
 * pass count, smooths each closed boundary polyline that many times, converts each one to a NURBS
 * curve and passes the whole set to Brep.CreatePlanarBreps. When no closed loop exists, it posts a
 * warning and writes nothing to the output.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Ameba
{
    public class Rebuildi2d : NorraDex.Attribute.Ameba_Component
    {
        public Rebuildi2d() : base("Rebuildi2d", "R2d", "Planar surfaces from the smoothed closed borders of a mesh", "Ameba", "Mesh") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "", GH_ParamAccess.item);
            pManager.AddIntegerParameter("RebuildCount", "RebuildCount", "", GH_ParamAccess.item);
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "Brep", "Brep", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh mesh = new Mesh();
            int RebuildCount = 0;

            if(!DA.GetData(0, ref mesh)) { return; }
            // Both inputs are required, and a missing one ends the solution before any output is
            // written.
            if(!DA.GetData(1, ref RebuildCount)) { return; }

            List<NurbsCurve> nurbsCurves = new List<NurbsCurve>();

            // The fallback turns a null result into an empty array, so a mesh with no open
            // boundary reaches the warning below instead of failing in the loop.
            Polyline[] nakedEdges = mesh.GetNakedEdges() ?? new Polyline[0];

            foreach(var polyline in nakedEdges)
            {
                // Open boundary chains are skipped because only closed loops can enclose a planar
                // region.
                if(polyline.IsClosed)
                {
                    // Each pass smooths the same polyline again, so passes add up: a RebuildCount
                    // of 3 gives three passes, while 0 or a negative count leaves the raw boundary
                    // unchanged.
                    for(int i = 0; i < RebuildCount; i++)
                    {
                        polyline.Smooth(1);
                    }
                    nurbsCurves.Add(polyline.ToNurbsCurve());
                }
            }

            if(!nurbsCurves.Any())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No curve generated, check mesh type or adjust rebuild count.");
                return;
            }

            // All loops go into one call with a fixed tolerance of 0.01.
            var breps = Brep.CreatePlanarBreps(nurbsCurves, 0.01);
            DA.SetDataList(0, breps);
        }

        protected override System.Drawing.Bitmap Icon => AmebaMesh.Properties.Resources.Rebuildi2d;

        public override System.Drawing.Bitmap Icon_64x64 => null;

        /// <summary>
        /// The GUID identifies the component in saved definitions and must stay unchanged.
        /// </summary>
        public override Guid ComponentGuid => new Guid("187825c4-8b00-4bca-be96-a024de1ceff1");

        protected override string HelpPath_zh =>
                 "https://ameba-docs.example/#/cn/V11-Mesh-F2-Rebuildi2d";
        protected override string HelpPath_en =>
                 "https://ameba-docs.example/#/en/V11-Mesh-F2-Rebuildi2d";
    }
}
