/*
 * Base Grasshopper component that matches element center points from a shared 3D grid, read
 * through GlobalVariable, against input Breps. A Brep that converts to a surface collects the
 * centers lying closer to it than the roof factor, and a solid Brep collects the centers inside
 * it. Each Brep with matches adds one log string of its element numbers. The matched points are
 * kept in ptList, which SolveInstance refills and the preview draws when the context-menu toggle
 * is on. The roof factor input is optional and falls back to a global value.
 */
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using SolverIcons;

using NorraDex.Attribute;
namespace NorraDex
{
    public abstract class Domain3D : Ameba_Component
    {
        protected Domain3D(string name, string category)
            : base(name, "Domain3D", "Elements of the 3D design domain", category, "02 Domain")
        {
            // Both languages use the same page, so HelpPath_zh and HelpPath_en return identical
            // paths.
            helpPathZh = "NorraDex.Domain3D.html";
            helpPathEn = "NorraDex.Domain3D.html";
        }

        #region Members
        /// <summary>
        /// Whether the found points are drawn in the viewport preview.
        /// </summary>
        private bool active = false;

        /// <summary>
        /// Storage field for all points that were found near surfaces or inside solids in the latest solution.
        /// </summary>
        private List<Point3d> ptList = new List<Point3d>(); //Used to keep track of points for DrawViewportWires

        /// <summary>
        /// Roof factor
        /// </summary>
        private double RoofFactor = 0;

        private readonly string helpPathZh;
        private readonly string helpPathEn;
        #endregion

        #region Override methods
        [MethodImpl(MethodImplOptions.NoInlining)]protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // List access delivers every Brep in one solve, which SolveInstance reads as input
            // index 0.
            pManager.AddBrepParameter("Model", "m", "Model to search for solid", GH_ParamAccess.list);
            pManager.AddNumberParameter(NorraDex.Message.RoofFactor, NorraDex.Message.RoofFactor, "FactorNote", GH_ParamAccess.item);
            // When the roof factor is unwired, DA.GetData returns false and SolveInstance
            // substitutes GlobalVariable.Value.
            Params.Input[1].Optional = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter(NorraDex.Message.Log, NorraDex.Message.Log, "LogsNote", GH_ParamAccess.item);
        }

        /// <summary>
        /// Adds "Active" menu item to context menu of the component, as well as default menu items from base class.
        /// </summary>
        /// <param name="menu"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            // The label and icon show the current toggle state, and clicking runs eActive.
            Menu_AppendItem(menu, active ? NorraDex.Message.BM032 : NorraDex.Message.BM031, eActive, active ? IconResources.GetToggleOnBitmap() : IconResources.GetToggleOffBitmap());
            base.AppendAdditionalMenuItems(menu);
        }

        /// <summary>
        /// Handles "Active" menu item click events.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]private void eActive(Object sender, EventArgs e)
        {
            //Toggle the current value of the property.
            active = !active;

            RecordUndoEvent(NorraDex.Message.BM031);
            // Passing true re-solves the component and triggers a redraw, so DrawViewportWires
            // sees the new toggle value.
            ExpireSolution(true);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Clearing first stops points from an earlier solve from being drawn again; an early
            // return below still leaves the points matched before it.
            ptList.Clear();
            List<Brep> BREPS = new List<Brep>();
            List<string> VOLUME = new List<string>();
            if (!DA.GetDataList(0, BREPS)) return;
            // RoofFactor is a field rather than a local because DrawViewportWires also checks it.
            if (!DA.GetData(1, ref RoofFactor))  RoofFactor = GlobalVariable.Value;
            // A Dim of 0 means no center grid exists yet, which gives a warning; any other non-3D
            // dimension gives an error.
            if (GlobalVariable.Dim == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, NorraDex.Message.ElementCenterPtarehasnotbeencreated);
                return;
            }
            else if (GlobalVariable.Dim != Dimension.Three)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, NorraDex.Message.ElementCenterPtArrayIsnot3D);
                return;
            }
            // Keys are center points and values are element numbers, and the lookups below use
            // keys taken from this same dictionary.
            Dictionary<Point3d, int> point = GlobalVariable.ElementArea;
            var centers = point.Keys.ToList();

            for (int i = 0; i < BREPS.Count; i++)
            {
                Surface SFC = null;

                // A Brep that neither converts to a surface nor is solid is skipped and adds no
                // log entry.
                if (GH_Convert.ToSurface(BREPS[i], ref SFC, GH_Conversion.Both))//is surface
                {

                    StringBuilder found = new StringBuilder(5);

                    for (int b = 0; b < centers.Count; b++)
                    {
                        double dU1, dV1;

                        if (SFC.ClosestPoint(centers[b], out dU1, out dV1))
                        {
                            // The test is strict, so with a factor of 0.5 a center 0.3 away
                            // matches and one 0.5 away does not; a factor of 0 matches nothing.
                            if (centers[b].DistanceTo(SFC.PointAt(dU1, dV1)) < RoofFactor)
                            {
                                // Each match appends "n , ", so two matches log as "Element No: [3
                                // , 7 , ]".
                                found.Append(string.Format("{0} , ", point[centers[b]]));
                                ptList.Add(centers[b]);
                            }
                        }
                    }

                    // A single Brep with no matches ends the whole solve with a warning and sets
                    // no output, even when earlier Breps matched.
                    if (found.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, NorraDex.Message.EUF008);
                        return;
                    }

                    VOLUME.Add(string.Format("Element No: [{0}]", found));
                }
                else if (BREPS[i].IsSolid)
                {
                    StringBuilder found = new StringBuilder(5);
                    for (int b = 0; b < centers.Count; b++)
                    {
                        // Passing false for strictlyIn lets centers within the document tolerance
                        // of the boundary count as inside.
                        if (BREPS[i].IsPointInside(centers[b], RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, false))
                        {
                            found.Append(string.Format("{0} , ", point[centers[b]]));
                            ptList.Add(centers[b]);
                        }
                    }

                    if (found.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, NorraDex.Message.EUF008);
                        return;
                    }

                    VOLUME.Add(string.Format("Element No: [{0}]", found));
                }
            }
            // Holds one string per matched Brep, in input order.
            DA.SetDataList(0, VOLUME);

        }

        /// <summary>
        /// Viewport preview, draws found points as dots.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);
            // Nothing is drawn while Model is unwired, even if ptList still holds points.
            if (Params.Input[0].SourceCount == 0) return;
            // A roof factor of 0 hides the preview, including matches from solids, which do not
            // use the factor.
            if (active && RoofFactor != 0)
            {
                var color = new Color();
                color = System.Drawing.Color.Black;
                args.Display.DrawPoints(ptList, PointStyle.Simple, 2, color);
            }
        }
        #endregion

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        #region object properties and info
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        protected override System.Drawing.Bitmap Icon { [MethodImpl(MethodImplOptions.NoInlining)] get => IconResources.GetDomain3DBitmap(); }
        public override Bitmap Icon_64x64 { [MethodImpl(MethodImplOptions.NoInlining)] get => IconResources.GetDomain3DBitmap64(); }
        protected override string HelpPath_zh { [MethodImpl(MethodImplOptions.NoInlining)] get => helpPathZh; }
        protected override string HelpPath_en { [MethodImpl(MethodImplOptions.NoInlining)] get => helpPathEn; }
        #endregion
    }
}
