/*
 * Picks the elements of the shared 2D mesh that each input geometry marks as non-design, and
 * outputs one text entry per geometry built from their element numbers. SolveInstance reads
 * element centers and numbers from GlobalVariable.ElementArea. It tests every center against each
 * curve, closed curve or surface, and fills selectedPoints and breps as it goes. DrawViewportWires
 * draws those two lists, so the preview reflects the last solve. The right-click menu flips
 * showPoints and forces a new solve.
 */
using System;
using System.Text;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Rhino.Display;
using static qtFQwLAxk4WbpnFRql.EfofmSLPJHniJMiEcV;

namespace NorraDex {
    /// <summary>
    /// 对二维非设计域进行定义. 
    /// </summary>
    public abstract class NondesignDomain2D : Attribute.Ameba_Component {
        /// <summary>
        /// Only the display name and category vary between subclasses. The nickname, description
        /// and subcategory are fixed here.
        /// </summary>
        protected NondesignDomain2D(string name, string category)
            : base(name, "NonDesign2D", "Non-design elements of a 2D mesh", category, "02 Domain") { }

        //存储参考用户手册的文件的在线链接
        private readonly string helpPathZh = k6LGVL1Uk6(265);
        private readonly string helpPathEn = k6LGVL1Uk6(3352);
        /// <summary>
        /// Breps made from closed curves and surfaces in the last solve. They are kept only for the
        /// shaded preview in DrawViewportWires.
        /// </summary>
        private List<Brep> breps = new List<Brep>();
        /// <summary>
        /// Element centers selected in the last solve, drawn as points when showPoints is on.
        /// </summary>
        private List<Point3d> selectedPoints = new List<Point3d>();
        /// <summary>
        /// Search radius for curve inputs, taken from the second input or else from
        /// GlobalVariable.Value. The preview also reads it.
        /// </summary>
        private double distance;
        /// <summary>
        /// Toggled only from the context menu.
        /// </summary>
        private bool showPoints;

        protected override string HelpPath_zh {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return helpPathZh; }
        }
        protected override string HelpPath_en {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return helpPathEn; }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddGeometryParameter(k6LGVL1Uk6(268), k6LGVL1Uk6(284), k6LGVL1Uk6(1368), GH_ParamAccess.list);
            pManager.AddNumberParameter(k6LGVL1Uk6(426), k6LGVL1Uk6(448), k6LGVL1Uk6(1448), GH_ParamAccess.item);
            // When the second input is left empty, SolveInstance falls back to
            // GlobalVariable.Value.
            Params.Input[1].Optional = true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddTextParameter(k6LGVL1Uk6(1508), k6LGVL1Uk6(1532), k6LGVL1Uk6(574), GH_ParamAccess.list);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SolveInstance(IGH_DataAccess DA) {
            // Both preview lists are rebuilt on every solve, so an early return leaves them
            // holding only what was found before it.
            selectedPoints.Clear();
            breps.Clear();
            List<string> res = new List<string>();
            List<IGH_GeometricGoo> geo = new List<IGH_GeometricGoo>();

            if (!DA.GetDataList(0, geo))
                return;

            // A wired value is used as given. A supplied 0 is accepted and then selects only
            // centers lying exactly on the curve.
            bool hasDistance = DA.GetData(1, ref distance);
            if (!hasDistance) {
                distance = GlobalVariable.Value;
            }

            // Counts the curves handled so far. The zero-distance check below acts only before the
            // first one.
            int c = 0;
            for (int x = 0; x < geo.Count; x++) {
                // These checks sit inside the loop, so they run only once some geometry has
                // arrived, and either one stops the whole solve.
                if (GlobalVariable.Dim == 0) {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, k6LGVL1Uk6(702));
                    return;
                }
                if (GlobalVariable.Dim != 2) {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, k6LGVL1Uk6(1544));
                    return;
                }

                // Maps each element center to its element number. The keys are listed so that each
                // center is tested in turn.
                Dictionary<Point3d, int> elements = GlobalVariable.ElementArea;
                Curve temCurve = null;
                Line temLine = Line.Unset;
                GH_Surface temSurface = null;

                List<Point3d> centers = elements.Keys.ToList();


                // Only primary conversion is tried here. Lines and curves proper take this branch,
                // and geometry that needs a secondary conversion falls through to the closed-curve
                // branch.
                bool convertSuccess = Grasshopper.Kernel.GH_Convert.ToLine(geo[x], ref temLine, GH_Conversion.Primary);
                if (Grasshopper.Kernel.GH_Convert.ToCurve(geo[x], ref temCurve, GH_Conversion.Primary) || convertSuccess) {
                    // A line is turned into a NURBS curve so the same closest-point test serves
                    // both cases.
                    if (convertSuccess) temCurve = temLine.ToNurbsCurve();

                    // When no radius was wired and the fallback is 0, an error is raised instead
                    // of running the search.
                    if (!hasDistance && distance == 0 && c == 0) {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, k6LGVL1Uk6(614));
                        return;
                    }

                    StringBuilder sb = new StringBuilder(5);
                    for (int i = 0; i < centers.Count; i++) {
                        double t;
                        // A center is kept when its gap to the nearest curve point is at most
                        // distance, boundary included. For example, with distance 0.5 a center 0.4
                        // from the curve is kept and one 0.6 away is not.
                        if (temCurve.ClosestPoint(centers[i], out t)) {
                            if (centers[i].DistanceTo(temCurve.PointAt(t)) <= distance) {
                                sb.Append(string.Format(k6LGVL1Uk6(798), elements[centers[i]]));
                                selectedPoints.Add(centers[i]);
                            }
                        }
                    }

                    // Returning here also drops the entries found for earlier geometry, because
                    // the output is never set.
                    if (sb.Length == 0) {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, k6LGVL1Uk6(810));
                        return;
                    }

                    // One output entry per geometry, wrapping the element numbers appended above.
                    res.Add(string.Format(k6LGVL1Uk6(1610), sb));
                    c++;
                    continue;
                }

                // Reached only when the primary curve conversion failed. Open curves in this
                // branch are skipped without a message.
                if (Grasshopper.Kernel.GH_Convert.ToCurve(geo[x], ref temCurve, GH_Conversion.Both)) {
                    if (temCurve.IsClosed) {
                        StringBuilder tmp = new StringBuilder(5);
                        Brep temBrep;
                        for (int i = 0; i < centers.Count; i++) {
                            // Only Inside counts, so centers lying on the curve itself are left
                            // out.
                            if (temCurve.Contains(centers[i]) == PointContainment.Inside) {
                                selectedPoints.Add(centers[i]);
                                tmp.Append(string.Format(k6LGVL1Uk6(798), elements[centers[i]]));
                            }
                        }
                        if (tmp.Length == 0) {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, k6LGVL1Uk6(810));
                            return;
                        }

                        res.Add(string.Format(k6LGVL1Uk6(1610), tmp));
                        // The Brep conversion only feeds the shaded preview. If it fails, the
                        // selection and output are unchanged.
                        temBrep = null;
                        if (Grasshopper.Kernel.GH_Convert.ToBrep(geo[x], ref temBrep, GH_Conversion.Both)) {
                            breps.Add(temBrep);
                        }
                    }
                    continue;
                }

                // A center is kept only when it lies on the surface within the model's absolute
                // tolerance. The radius input plays no part here.
                if (Grasshopper.Kernel.GH_Convert.ToGHSurface(geo[x], GH_Conversion.Both, ref temSurface)) {
                    StringBuilder tmp = new StringBuilder(5);
                    Brep temBrep;
                    for (int i = 0; i < centers.Count; i++) {
                        Point3d closest = temSurface.Value.ClosestPoint(centers[i]);
                        if (centers[i].DistanceTo(closest) <= RhinoDoc.ActiveDoc.ModelAbsoluteTolerance) {
                            selectedPoints.Add(centers[i]);
                            tmp.Append(string.Format(k6LGVL1Uk6(798), elements[centers[i]]));
                        }
                    }
                    if (tmp.Length == 0) {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, k6LGVL1Uk6(810));
                        return;
                    }

                    res.Add(string.Format(k6LGVL1Uk6(1610), tmp));
                    temBrep = null;
                    if (Grasshopper.Kernel.GH_Convert.ToBrep(geo[x], ref temBrep, GH_Conversion.Both)) {
                        breps.Add(temBrep);
                    }
                }
            }

            // Reached only if every handled geometry selected at least one element.
            DA.SetDataList(0, res);
        }
        /// <summary>
        /// Appends additional menu items to the given menu, which is displayed when the right mouse button is clicked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu) {
            Menu_AppendSeparator(menu);
            // The label and icon follow the current state, and the menu is rebuilt each time it
            // opens.
            Menu_AppendItem(menu, showPoints
                ? k6LGVL1Uk6(1084)
                : k6LGVL1Uk6(1052), (s, a) =>
            {
                if (showPoints) {
                    showPoints = false;
                }
                else {
                    showPoints = true;
                }
                // Records an undo step and expires the solution so the preview is redrawn with the
                // new setting.
                RecordUndoEvent(k6LGVL1Uk6(1052));
                ExpireSolution(true);
            },
                showPoints ? ud1ZLIGostHUeOMREn.eiew7yqeZ5WZHJZBV6.tgnDfoRRXI()
                : ud1ZLIGostHUeOMREn.eiew7yqeZ5WZHJZBV6.HNrD99IE7L());
            base.AppendAdditionalMenuItems(menu);
        }
        /// <summary>
        /// Draws additional Wires for preview in Rhino viewport.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DrawViewportWires(IGH_PreviewArgs args) {
            base.DrawViewportWires(args);
            // With nothing wired to the geometry input, results left from an earlier solve are not
            // drawn.
            if (Params.Input[0].SourceCount == 0) return;
            // Points stay hidden while distance is 0, even if showPoints is on.
            if (showPoints && distance != 0) {
                args.Display.DrawPoints(selectedPoints, PointStyle.Simple, 3, Color.Black);
            }

            foreach (Brep item in breps) {
                // The shading color follows the component's selection state, and 0.5 transparency
                // keeps the mesh visible underneath.
                Color color = Attributes.Selected ? args.WireColour_Selected : Color.Black;
                DisplayMaterial material = new DisplayMaterial(color, 0.5);
                args.Display.DrawBrepShaded(item, material);
            }
        }


        public override GH_Exposure Exposure {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return GH_Exposure.secondary; }
        }
        protected override System.Drawing.Bitmap Icon {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return ud1ZLIGostHUeOMREn.eiew7yqeZ5WZHJZBV6.YO7DzGU55T(); }
        }
        public override Bitmap Icon_64x64 {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return ud1ZLIGostHUeOMREn.eiew7yqeZ5WZHJZBV6.lZvXD3NDV9(); }
        }
    }
}
