/*
 * Turns the closed boundary loops of a mesh into planar breps. SolveInstance reads the mesh and a
 * smoothing count, then collects the mesh's naked-edge polylines. It smooths each closed loop that
 * many times and converts it to a NURBS curve. All the curves go together into one
 * Brep.CreatePlanarBreps call, whose breps become the list output.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using NorraDex.Attribute;
using System.Runtime.CompilerServices;

namespace Ameba
{
    public class Rebuilding2d : Ameba_Component
    {
        public Rebuilding2d() : base("Rebuilding2d", "R2d", "Planar breps from the smoothed naked-edge loops of a mesh", "Ameba", "Mesh") { }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to rebuild naked edges.", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Smooth", "S", "Smooth time for rebuilding edges.", GH_ParamAccess.item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddBrepParameter("Brep", "B", "Brep", GH_ParamAccess.list);
        }
        public override GH_Exposure Exposure
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return GH_Exposure.primary; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh mesh = new Mesh();
            int smooth = 0;
            if (!DA.GetData(0, ref mesh)) { return; }
            if (!DA.GetData(1, ref smooth)) { return; }

            List<NurbsCurve> list = new List<NurbsCurve>();
            // GetNakedEdges can give null for a mesh without boundary edges; the empty array then
            // yields no loops and leads to the error below.
            foreach (Polyline polyline in mesh.GetNakedEdges() ?? new Polyline[0])
            {
                // Open naked-edge chains are skipped, because only closed loops can bound a planar
                // face.
                if(polyline.IsClosed)
                {
                    // Each pass calls Smooth(1) on the loop in place, so S passes compound. A
                    // count of zero or less leaves the loop unsmoothed.
                    for (int i = 0; i < smooth; i++)
                    {
                        polyline.Smooth(1);
                    }
                    list.Add(polyline.ToNurbsCurve());
                }
            }
            // When no closed loop was found, the component reports an error and sets no output.
            if(!list.Any())
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No naked edge!\t無洞口");
                return;
            }
            // All loops go to CreatePlanarBreps in a single call.
            DA.SetDataList(0, Brep.CreatePlanarBreps(list));
        }
        protected override System.Drawing.Bitmap Icon
        {
            [MethodImpl(MethodImplOptions.NoInlining)] 
            get
            {
                //Return a 24x24 pixel bitmap to represent this GH component.
                return Properties.Resources._2d;
            }
        }
        public override System.Drawing.Bitmap Icon_64x64 => null;
        public override Guid ComponentGuid
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return new Guid("4e305e73-7fd9-4a9c-b0c5-6351f9403833"); }
            }
        protected override string HelpPath_zh
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "2d修補.md"; }
        }
        protected override string HelpPath_en
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "Rebuilding2d.md"; }
        }
    }
}
