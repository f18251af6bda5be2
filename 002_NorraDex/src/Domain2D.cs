/*
 * Grasshopper component base that finds which 2D domain element points lie on or inside each input
 * geometry and outputs their element indices as text. SolveInstance reads a shared point-to-index
 * map from GlobalVariable and tests every point against each input. Inputs that are exactly curves
 * or lines match by distance within the tolerance, other inputs convertible to a closed curve
 * match by containment, and surfaces match by closest-point distance. Matched points and region
 * breps are stored in fields that DrawViewportWires reads afterwards, so the preview shows the
 * last solve. A context-menu toggle flips point display and re-solves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.CompilerServices;
using Rhino;
using Rhino.Geometry;
using Rhino.Display;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using NorraDex.Attribute;
using SolverIcons;

namespace NorraDex
{
    /// <summary>
    /// Abstract base for 2D domain components; subclasses supply only the display name and
    /// category.
    /// </summary>
    public abstract class Domain2D : Ameba_Component
    {
        protected Domain2D(string name, string category)
            : base(name, "Domain2D", "Elements of the 2D design domain", category, "02 Domain")
        {
            _helpPath_zh = "NorraDex.Domain2D.html";
            _helpPath_en = "NorraDex.Domain2D.html";
        }

        private readonly string _helpPath_zh;
        private readonly string _helpPath_en;
        /// <summary>
        /// Regions drawn shaded in the viewport; refilled on every solve.
        /// </summary>
        private List<Brep> breps = new List<Brep>();
        /// <summary>
        /// Matched element points, drawn as dots when display is toggled on.
        /// </summary>
        private List<Point3d> pts = new List<Point3d>();
        /// <summary>
        /// Distance tolerance for curve inputs; also suppresses point drawing when it is zero.
        /// </summary>
        private double tol;
        private bool _display;
        protected override string HelpPath_zh
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return _helpPath_zh; }
        }
        protected override string HelpPath_en
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return _helpPath_en; }
        }
        #region RegisterInputParams
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Pts", "Pts", "多重几何体", GH_ParamAccess.list);
            pManager.AddNumberParameter("Tol", "Tol", "筛选项点与域单元边界的距离容差", GH_ParamAccess.item);

            // Optional so that the GlobalVariable.Value fallback applies when nothing is wired in.
            pManager[1].Optional = true;
        }
        #endregion

        #region RegisterOutputParams
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Index", "Index", "Index", GH_ParamAccess.list);
        }
        #endregion

        #region SolveInstance
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Cleared first so the preview reflects only this run; an early return below leaves
            // whatever was gathered up to that point.
            pts.Clear();
            breps.Clear();
            List<string> index = new List<string>();

            List<IGH_GeometricGoo> geos = new List<IGH_GeometricGoo>();
            if (!DA.GetDataList<IGH_GeometricGoo>(0, geos)) return;
            bool get_tol = DA.GetData(1, ref tol);
            if (!get_tol) { tol = GlobalVariable.Value; }

            int insideP = 0;
            int insideB = 0;

            for (int i = 0; i < geos.Count; i++)
            {
                // Checked per input, so a missing or 1D domain aborts the whole solve without
                // setting any output.
                if (GlobalVariable.Dim == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "域单元未定义"); return; }
                if (GlobalVariable.Dim != 2) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "域单元维度不匹配，当前已定义的域单元为1D"); return; }
                // Keys are element points, values their indices; the keys are copied once per
                // input.
                Dictionary<Point3d, int> dict = GlobalVariable.ElementArea;
                List<Point3d> all_pts = dict.Keys.ToList();

                Curve c = null;
                Line l = Line.Unset;
                GH_Surface gsrf = null;
                // Exact conversion means only genuine lines and curves take this branch; other
                // geometry falls through to the looser checks.
                bool isline = GH_Convert.ToLine(geos[i], ref l, GH_Conversion.Exact);
                if (GH_Convert.ToCurve(geos[i], ref c, GH_Conversion.Exact) || isline)
                {
                    if (isline) { c = l.ToNurbsCurve(); }
                    // Warns and stops only on the first curve input when Tol was not supplied and
                    // the fallback is zero.
                    if (!get_tol && tol == 0 && insideP == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "距离容差未定义"); return; }
                    StringBuilder sb = new StringBuilder(5);
                    for (int j = 0; j < all_pts.Count; j++)
                    {
                        if (c.ClosestPoint(all_pts[j], out double t))
                        {
                            // Example: with tol 0.5, a point 0.3 from the curve matches and one
                            // 0.6 away does not.
                            if (all_pts[j].DistanceTo(c.PointAt(t)) <= tol)
                            {
                                // Each index is wrapped in braces, so indices 7 and 12 give
                                // "{7}{12}".
                                sb.Append(string.Format("{{{0}}}", dict[all_pts[j]]));
                                pts.Add(all_pts[j]);
                            }
                        }
                    }
                    // An input with no matches ends the solve, discarding indices collected from
                    // earlier inputs because output is never set.
                    if (sb.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "筛选项点为空"); return; }
                    index.Add(string.Format("单元索引：{0}", sb));

                    c.DivideByCount(4, true, out Point3d[] points);
                    insideP++;
                }
                else if (GH_Convert.ToCurve(geos[i], ref c, GH_Conversion.Both))
                {
                    if (c.IsClosed)
                    {
                        StringBuilder sb = new StringBuilder(5);
                        for (int j = 0; j < all_pts.Count; j++)
                        {
                            // Only strictly Inside counts, so points exactly on the boundary are
                            // excluded.
                            if (c.Contains(all_pts[j]) == PointContainment.Inside)
                            {
                                pts.Add(all_pts[j]);
                                sb.Append(string.Format("{{{0}}}", dict[all_pts[j]]));
                            }
                        }
                        if (sb.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "筛选项点为空"); return; }
                        index.Add(string.Format("单元索引：{0}", sb));

                        Brep b = null;
                        // The original geometry is converted for shading; if that fails, indices
                        // are still reported but nothing is previewed.
                        if (GH_Convert.ToBrep(geos[i], ref b, GH_Conversion.Both))
                        {
                            breps.Add(b);
                            insideB++;
                        }
                    }
                }
                else if (GH_Convert.ToGHSurface(geos[i], GH_Conversion.Both, ref gsrf))
                {
                    StringBuilder sb = new StringBuilder(5);
                    for (int j = 0; j < all_pts.Count; j++)
                    {
                        Point3d cp = gsrf.Value.ClosestPoint(all_pts[j]);
                        // Uses the document's absolute tolerance rather than the Tol input.
                        if (all_pts[j].DistanceTo(cp) <= RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                        {
                            pts.Add(all_pts[j]);
                            sb.Append(string.Format("{{{0}}}", dict[all_pts[j]]));
                        }
                    }
                    if (sb.Length == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "筛选项点为空"); return; }
                    index.Add(string.Format("单元索引：{0}", sb));

                    Brep b = null;
                    if (GH_Convert.ToBrep(geos[i], ref b, GH_Conversion.Both))
                    {
                        breps.Add(b);
                        insideB++;
                    }
                }
            }
            DA.SetDataList(0, index);
        }
        #endregion

        #region DisplayMenu
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            // The label and toggle icon both follow the current state of _display.
            Menu_AppendItem(menu, _display ? "Display useless point data" : "Display useful point data", Display, _display ? IconResources.GetToggleOnBitmap() : IconResources.GetToggleOffBitmap());
            base.AppendAdditionalMenuItems(menu);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Display(object sender, EventArgs e)
        {
            if (_display == true) { _display = false; } else { _display = true; }
            // Undo is recorded before the re-solve so the toggle can be reverted.
            RecordUndoEvent("Display useful point data");
            // Re-solving forces the viewport to redraw with the new setting.
            ExpireSolution(true);
        }
        #endregion

        #region DrawViewport
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);
            // Nothing is drawn while the input is disconnected, even if the fields still hold
            // data.
            if (Params.Input[0].SourceCount != 0)
            {
                // Points show only with the toggle on and a nonzero tolerance.
                if (_display && tol != 0)
                {
                    args.Display.DrawPoints(pts, PointStyle.RoundControlPoint, 3, Color.Black);
                }
                if (breps.Count != 0)
                {
                    foreach (Brep b in breps)
                    {
                        // Selected components use the selection colour; the material is half
                        // transparent.
                        Color color = Attributes.Selected ? args.WireColour_Selected : Color.Black;
                        args.Display.DrawBrepShaded(b, new DisplayMaterial(color, 0.5));
                    }
                }
            }
        }
        #endregion

        #region Exposure
        public override GH_Exposure Exposure
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return GH_Exposure.secondary; }
        }
        #endregion

        #region Icon
        protected override Bitmap Icon
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return IconResources.GetDomain2DBitmap(); }
        }

        public override Bitmap Icon_64x64
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return IconResources.GetDomain2DBitmap64(); }
        }
        #endregion
    }
}
