/*
 * Picks the elements of the shared 3D mesh that lie near a Brep surface or inside a closed solid
 * Brep, and outputs one text entry per Brep built from their element numbers. SolveInstance checks
 * the mesh dimension once. It then tests every element center from GlobalVariable.ElementArea
 * against each Brep and collects matches in selectedPoints for DrawViewportWires to show. The
 * right-click menu flips showPoints and forces a new solve. A Brep that selects no element ends
 * the solve with an error and no output.
 */
using System;
using System.Text;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.Geometry;
using Rhino.Display;
using static qtFQwLAxk4WbpnFRql.EfofmSLPJHniJMiEcV;

namespace NorraDex {
    /// <summary>
    /// 通过曲面或实体生成非设计域. 
    /// </summary>
    public abstract class NondesignDomain3D : Attribute.Ameba_Component {
        /// <summary>
        /// Only the display name and category vary between subclasses.
        /// </summary>
        protected NondesignDomain3D(string name, string category)
            : base(name, "NonDesign3D", "Non-design elements of a 3D mesh", category, "02 Domain") { }

        /// <summary>
        /// Toggled only by the context menu and read by the preview.
        /// </summary>
        private bool showPoints;
        private List<Point3d> selectedPoints = new List<Point3d>();
        /// <summary>
        /// Taken from the second input or else from GlobalVariable.Value. It serves both as the
        /// surface search radius and as a gate on the point preview.
        /// </summary>
        private double distance;
        //存储参考用户手册的文件的在线链接
        private readonly string helpPathZh = k6LGVL1Uk6(265);
        private readonly string helpPathEn = k6LGVL1Uk6(3353);

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddBrepParameter(k6LGVL1Uk6(4086), k6LGVL1Uk6(4098), k6LGVL1Uk6(4104), GH_ParamAccess.list);
            pManager.AddNumberParameter(k6LGVL1Uk6(426), k6LGVL1Uk6(448), k6LGVL1Uk6(4164), GH_ParamAccess.item);
            // When this input is left empty, the radius falls back to GlobalVariable.Value in
            // SolveInstance.
            Params.Input[1].Optional = true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddTextParameter(k6LGVL1Uk6(1508), k6LGVL1Uk6(1532), k6LGVL1Uk6(574), GH_ParamAccess.item);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu) {
            Menu_AppendSeparator(menu);
            // The label and icon follow the current state. Choosing the item flips showPoints,
            // records an undo step and expires the solution so the preview is redrawn.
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
                RecordUndoEvent(k6LGVL1Uk6(1052));
                ExpireSolution(true);
            },
                showPoints ? ud1ZLIGostHUeOMREn.eiew7yqeZ5WZHJZBV6.tgnDfoRRXI()
                : ud1ZLIGostHUeOMREn.eiew7yqeZ5WZHJZBV6.HNrD99IE7L());
            base.AppendAdditionalMenuItems(menu);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SolveInstance(IGH_DataAccess DA) {
            // Cleared first so the preview never mixes the results of two solves.
            selectedPoints.Clear();
            List<Brep> geo = new List<Brep>();
            List<string> res = new List<string>();

            if (!DA.GetDataList(0, geo))
                return;

            // A fallback of 0 is not reported here; it simply makes every surface test fail.
            if (!DA.GetData(1, ref distance)) {
                distance = GlobalVariable.Value;
            }

            // Both checks run once before the loop, so a wrong dimension stops the solve however
            // many Breps arrived.
            if (GlobalVariable.Dim == 0) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, k6LGVL1Uk6(702));
                return;
            }
            if (GlobalVariable.Dim != Dimension.Three) {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, k6LGVL1Uk6(4228));
                return;
            }

            // Maps each element center to its element number. The keys are listed once so that
            // each Brep is tested against them in the same order.
            Dictionary<Point3d, int> elements = GlobalVariable.ElementArea;
            List<Point3d> centers = elements.Keys.ToList();

            for (int i = 0; i < geo.Count; i++) {
                Surface temFace = null;

                // Surface conversion is tried first, so a Brep that converts is only tested for
                // nearness, never for containment.
                if (Grasshopper.Kernel.GH_Convert.ToSurface(geo[i], ref temFace, Grasshopper.Kernel.GH_Conversion.Both)) {
                    StringBuilder sb = new StringBuilder(5);
                    for (int j = 0; j < centers.Count; j++) {
                        double u, v;
                        if (temFace.ClosestPoint(centers[j], out u, out v)) {
                            // The comparison is strict. With distance 0.5, a center exactly 0.5
                            // away is not kept, and with distance 0 no center passes.
                            if (centers[j].DistanceTo(temFace.PointAt(u, v)) < distance) {
                                sb.Append(string.Format(k6LGVL1Uk6(798), elements[centers[j]]));
                                selectedPoints.Add(centers[j]);
                            }
                        }
                    }
                    // Returning here drops everything found for earlier Breps, because the output
                    // is never set.
                    if (sb.Length == 0) {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, k6LGVL1Uk6(810));
                        return;
                    }

                    res.Add(string.Format(k6LGVL1Uk6(1610), sb));
                    continue;
                }

                // Reached only when surface conversion fails. Breps that are neither convertible
                // nor solid are skipped without a message.
                if (geo[i].IsSolid) {
                    StringBuilder sb = new StringBuilder(5);
                    for (int j = 0; j < centers.Count; j++) {
                        // Passing false lets centers within the model tolerance of the boundary
                        // count as inside.
                        if (geo[i].IsPointInside(centers[j], RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, false)) {
                            sb.Append(string.Format(k6LGVL1Uk6(798), elements[centers[j]]));
                            selectedPoints.Add(centers[j]);
                        }
                    }
                    if (sb.Length == 0) {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, k6LGVL1Uk6(810));
                        return;
                    }

                    res.Add(string.Format(k6LGVL1Uk6(1610), sb));
                    continue;
                }
            }

            // Reached only when every handled Brep selected at least one element.
            DA.SetDataList(0, res);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DrawViewportWires(IGH_PreviewArgs args) {
            base.DrawViewportWires(args);
            // Points from an earlier solve are not drawn once the geometry input is unwired.
            if (Params.Input[0].SourceCount == 0) return;
            if (showPoints && distance != 0) {
                // Drawn smaller than in the 2D preview, and no Breps are shaded here.
                args.Display.DrawPoints(selectedPoints, PointStyle.Simple, 2, Color.Black);
            }
        }
        public override GH_Exposure Exposure {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return GH_Exposure.secondary; }
        }
        protected override System.Drawing.Bitmap Icon {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return ud1ZLIGostHUeOMREn.eiew7yqeZ5WZHJZBV6.TD6XpWu3TE(); }
        }
        public override Bitmap Icon_64x64 {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return ud1ZLIGostHUeOMREn.eiew7yqeZ5WZHJZBV6.tZvXhaoREJ(); }
        }
        protected override string HelpPath_zh {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return helpPathZh; }
        }
        protected override string HelpPath_en {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return helpPathEn; }
        }
    }
}
