/*
 * Turns geometry inputs and force components into nodal load records for a 3D analysis, and
 * previews those loads as arrows in the viewport. SolveInstance matches each point, curve, surface
 * or solid brep against the node dictionary in GlobalVariable.VerticesIndex and emits one LoadType
 * per input, formatted from the matched node indices and the forces. While it does so it fills
 * loadItems and loadedPoints. DrawViewportWires and ClippingBox later read those lists, so drawing
 * always reflects the most recent solve. The tolerance field is also shared, and a zero tolerance
 * suppresses every arrow.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing;
using NorraDex.Attribute;
using NorraDex.Properties;
using SolverIcons;

namespace NorraDex
{
    /// <summary>
    /// Base component for 3D loads; the help paths it returns are set once in the constructor.
    /// </summary>
    public abstract class Load3D : Ameba_Component
    {
        /// <summary>
        /// Both help path fields get the same page name, so the Chinese and English help point to
        /// one file.
        /// </summary>
        protected Load3D(string name, string category)
            : base(name, "Load3D", "Loads on the nodes of a 3D mesh", category, "03 Load")
        {
            helpPathZh = "NorraDex.Load3D.html";
            helpPathEn = "NorraDex.Load3D.html";
        }

        /// <summary>
        /// Toggled from the context menu; when true, DrawViewportWires also draws the matched
        /// nodes.
        /// </summary>
        private bool showPoints = false;
        /// <summary>
        /// One entry per accepted input, rebuilt on every solve and read only for arrow drawing.
        /// </summary>
        private List<LoadItem> loadItems = new List<LoadItem>();
        /// <summary>
        /// Nodes matched by curves, surfaces and breps, plus the raw input location for point
        /// inputs.
        /// </summary>
        private List<Point3d> loadedPoints = new List<Point3d>();
        /// <summary>
        /// Grown while arrows are drawn so ClippingBox can include them; it is reset at the start
        /// of each draw.
        /// </summary>
        private BoundingBox arrowBox = BoundingBox.Empty;

        /// <summary>
        /// Kept as a field rather than a local because DrawViewportWires checks it after the solve.
        /// </summary>
        private double tolerance = 0;

        private readonly string helpPathZh;

        private readonly string helpPathEn;

        #region 函数部分

        /// <summary>
        /// Input order matters: SolveInstance reads geometry, Fx, Fy, Fz and tolerance by index 0
        /// to 4.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter(Resources.Geometry, Resources.GeometryShort, Resources.LoadGeoIcit, GH_ParamAccess.list);
            pManager.AddNumberParameter(Resources.Fx, Resources.Fx, Resources.FxDes, GH_ParamAccess.list, 0);
            pManager.AddNumberParameter(Resources.Fy, Resources.Fy, Resources.FyDes, GH_ParamAccess.list, 0);
            pManager.AddNumberParameter(Resources.Fz, Resources.Fz, Resources.FzDes, GH_ParamAccess.list, 0);
            pManager.AddNumberParameter(Resources.SearchTolerance, Resources.SearchToleranceShort, Resources.SearchToleranceDesLoad3D, GH_ParamAccess.item);
            // Only the tolerance may be left empty; SolveInstance then falls back to
            // GlobalVariable.Value.
            Params.Input[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            var loadparam = new LoadParameter();
            pManager.AddParameter(loadparam, loadparam.Name, loadparam.NickName, loadparam.Description, GH_ParamAccess.list);
        }


        /// <summary>
        /// The label and icon reflect the current showPoints state, so the entry reads Hide while
        /// points are shown.
        /// </summary>
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, showPoints ? Resources.Hide : Resources.Show, ToggleShowPoints, showPoints ? IconResources.GetToggleOnBitmap() : IconResources.GetToggleOffBitmap());
            base.AppendAdditionalMenuItems(menu);
        }

        /// <summary>
        /// Records an undo step before flipping the flag, then expires the solution so the preview
        /// is redrawn.
        /// </summary>
        private void ToggleShowPoints(object sender, EventArgs e)
        {
            RecordUndoEvent(Resources.Show);
            if (showPoints)
            {
                showPoints = false;
            }
            else
            {
                showPoints = true;
            }
            ExpireSolution(true);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Clearing first keeps previews from a previous solve from surviving an early return
            // below.
            loadItems.Clear();
            loadedPoints.Clear();
            Message = null;
            List<IGH_GeometricGoo> input = new List<IGH_GeometricGoo>();
            List<double> inputFx = new List<double>();
            List<double> inputFy = new List<double>();
            List<double> inputFz = new List<double>();
            List<LoadType> getLoads = new List<LoadType>();
            // A missing geometry or force list ends the solve with no output.
            if (!DA.GetDataList(0, input)) return;
            if (!DA.GetDataList(1, inputFx)) return;
            if (!DA.GetDataList(2, inputFy)) return;
            if (!DA.GetDataList(3, inputFz)) return;
            // A zero dimension only raises a warning and any other non-3D dimension raises an
            // error; both stop before output is set.
            if (GlobalVariable.Dim == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, Resources.AnalysisNot);
                return;
            }
            if (GlobalVariable.Dim != Dimension.Three)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Resources.CheckAnalysis3D);
                return;
            }
            // A tolerance of exactly zero, whether supplied or taken from the global default, is
            // rejected just below.
            if (!DA.GetData(4, ref tolerance))
            {
                tolerance = GlobalVariable.Value;
            }
            if (tolerance == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, Resources.InvalidSearchTolerance);
                return;
            }
            // Keys are node coordinates and values are the node indices written into the load
            // text.
            var gvp = GlobalVariable.VerticesIndex;
            var gvpList = gvp.Keys.ToList();
            int typepoint = 0;
            int typecurve = 0;
            int typesurface = 0;
            int typebrep = 0;
            for (int i = 0; i < input.Count; i++)
            {
                Surface surface = null;
                // When a force list is shorter than the geometry list, the remaining inputs reuse
                // its last item. For example, with Fx = {5, 2} and four inputs, input 0 gets 5 and
                // inputs 1 to 3 get 2.
                var fx = inputFx[i >= inputFx.Count - 1 ? inputFx.Count - 1 : i];
                var fy = inputFy[i >= inputFy.Count - 1 ? inputFy.Count - 1 : i];
                var fz = inputFz[i >= inputFz.Count - 1 ? inputFz.Count - 1 : i];

                var loadItem = new LoadItem { Fx = fx, Fy = fy, Fz = fz };
                var getPoint = Point3d.Unset;
                var getCurve = (Curve)null;
                var getBrep = (Brep)null;
                var getLine = Line.Unset;
                // Evaluated before the point test so the curve branch can accept lines that
                // ToCurve does not convert.
                bool isLine = GH_Convert.ToLine(input[i], ref getLine, GH_Conversion.Both);
                // A point never uses the tolerance: it snaps to the single nearest node, however
                // far away that node is.
                if (GH_Convert.ToPoint3d(input[i], ref getPoint, GH_Conversion.Primary))
                {
                    StringBuilder sb = new StringBuilder(5);
                    Point3d tempPoint = new Point3d();
                    double value = double.MaxValue;
                    foreach (var p in gvpList)
                    {
                        var currD = p.DistanceTo(getPoint);
                        if (p.DistanceTo(getPoint) < value)
                        {
                            value = currD;
                            tempPoint = p;
                        }
                    }
                    // The index is followed by a comma, matching the list format the other
                    // branches build.
                    sb.Append(string.Format("{0},", gvp[tempPoint]));

                    // The input location, not the snapped node, is stored for display.
                    loadedPoints.Add(getPoint);
                    if (sb.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, Resources.NoMeshPoints);
                        return;
                    }
                    getLoads.Add(new LoadType(string.Format(Resources.PointType, sb, fx, fy, fz)));
                    loadItem.SetGeoType(DisplayGeoType.Point);
                    loadItem.SetPoints(new Point3d[] { getPoint });
                    loadItems.Add(loadItem);
                    typepoint++;
                }
                else if (GH_Convert.ToCurve(input[i], ref getCurve, GH_Conversion.Both) || isLine)
                {
                    // Lines are converted to NURBS so that ClosestPoint and GetLength work the
                    // same as for any curve.
                    if (isLine)
                    {
                        getCurve = getLine.ToNurbsCurve();
                    }
                    StringBuilder sb = new StringBuilder(5);
                    int count = 0;
                    foreach (var p in gvpList)
                    {
                        // ClosestPoint with a maximum distance returns true only when the node
                        // lies within tolerance of the curve.
                        if (getCurve.ClosestPoint(p, out double t, tolerance))
                        {
                            sb.Append(string.Format("{0},", gvp[p]));
                            loadedPoints.Add(p);
                            count++;
                        }
                    }
                    // An empty match ends the whole solve, so loads from earlier inputs are never
                    // output, though their previews stay in loadItems.
                    if (sb.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, Resources.NoMeshPoints);
                        return;
                    }

                    // The forces are treated as per length and shared equally among the matched
                    // nodes. For example, Fz = 2 on a curve of length 10 touching 5 nodes gives 2
                    // × 10 / 5 = 4 per node.
                    getLoads.Add(new LoadType(string.Format(Resources.PointType, sb, fx * getCurve.GetLength() / count, fy * getCurve.GetLength() / count, fz * getCurve.GetLength() / count)));
                    {
                        // The display points come from splitting the curve into four segments with
                        // the ends included, so an open curve gets five arrows.
                        getCurve.DivideByCount(4, true, out Point3d[] extraPoints);
                        loadItem.SetPoints(extraPoints);
                        loadItem.SetGeoType(DisplayGeoType.Curve);
                        loadItems.Add(loadItem);
                        typecurve++;
                    }
                }
                else if (GH_Convert.ToSurface(input[i], ref surface, GH_Conversion.Primary))
                {
                    // The area is computed on a worker thread while the node scan runs; Result
                    // blocks until it is ready.
                    Task<double> areaTask = Task.Run(() => AreaMassProperties.Compute(surface).Area);
                    StringBuilder sb = new StringBuilder(5);
                    int count = 0;
                    foreach (var p in gvpList)
                    {
                        // A node counts only if its distance to the closest surface point is
                        // within tolerance.
                        if (surface.ClosestPoint(p, out double u, out double v) && p.DistanceTo(surface.PointAt(u, v)) <= tolerance)
                        {
                            sb.Append(string.Format("{0},", gvp[p]));
                            loadedPoints.Add(p);
                            count++;
                        }
                    }
                    if (sb.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, Resources.NoMeshPoints);
                        return;
                    }
                    // The forces are treated as per area: each matched node gets force × area /
                    // count. For example, Fx = 1 on an area of 12 spread over 6 nodes gives 2 per
                    // node.
                    getLoads.Add(new LoadType(string.Format(Resources.PointType, sb, fx * areaTask.Result / count, fy * areaTask.Result / count, fz * areaTask.Result / count)));
                    {
                        var dom1 = surface.Domain(0);
                        var dom2 = surface.Domain(1);
                        // N = 3 samples parameters 0, 1/3, 2/3 and 1 in each direction, giving a 4
                        // × 4 grid of 16 arrow points.
                        int N = 3;
                        var pointsList = new List<Point3d>();
                        for (int iu = 0; iu <= N; iu++)
                        {
                            var u = dom1.ParameterAt(iu / (double)N);
                            for (int iv = 0; iv <= N; iv++)
                            {
                                var v = dom2.ParameterAt(iv / (double)N);
                                pointsList.Add(surface.PointAt(u, v));
                            }
                        }

                        loadItem.SetPoints(pointsList.ToArray());
                        loadItem.SetGeoType(DisplayGeoType.Surface);
                        loadItems.Add(loadItem);
                        typesurface++;
                    }
                }
                else if (GH_Convert.ToBrep(input[i], ref getBrep, GH_Conversion.Primary))
                {
                    // Non-solid breps fall through silently, with no load and no warning.
                    if (getBrep.IsSolid)
                    {
                        StringBuilder sb = new StringBuilder(5);
                        foreach (var p in gvpList)
                        {
                            // This uses the document's absolute tolerance rather than the search
                            // tolerance, and with strict set to false, nodes on the boundary also
                            // count.
                            if (getBrep.IsPointInside(p, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, false))
                            {
                                sb.Append(string.Format("{0},", gvp[p]));
                                loadedPoints.Add(p);
                            }
                        }
                        if (sb.Length == 0)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, Resources.NoMeshPoints);
                            return;
                        }

                        // Unlike curves and surfaces, the forces are applied unscaled to every
                        // node inside the solid.
                        getLoads.Add(new LoadType(string.Format(Resources.PointType, sb, fx, fy, fz)));
                        loadItem.SetGeoType(DisplayGeoType.Brep);
                        loadItem.SetBrep(getBrep);
                        loadItems.Add(loadItem);
                        typebrep++;
                    }
                }
                else
                {
                    // An unsupported input only warns; the loop continues with the next item.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, Resources.NoAvailInputLoad);
                }
            }
            // Builds a summary of counts per geometry kind, showing only the kinds that occurred.
            var sbm = new List<string>();
            if (typepoint != 0) sbm.Add(string.Format(Resources.TypePoint, typepoint));
            if (typecurve != 0) sbm.Add(string.Format(Resources.TypeCurve, typecurve));
            if (typesurface != 0) sbm.Add(string.Format(Resources.TypeSurface, typesurface));
            if (typebrep != 0) sbm.Add(string.Format(Resources.TypeBrep, typebrep));
            if (sbm.Any()) Message = string.Join(Resources.Comma, sbm);
            DA.SetDataList(0, getLoads);
        }

        /// <summary>
        /// Builds a closed slab by offsetting the surface by ±value, lofting each pair of matching
        /// edges into side walls, and joining with tolerance 0.1. It relies on both offsets listing
        /// their edges in the same order, and it returns only the first joined brep.
        /// </summary>
        public static Brep CreateSoildFormSurface(Surface surface, double value)
        {
            var ofs1 = surface.Offset(value, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * 10);
            var ofs2 = surface.Offset(-value, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * 10);
            var ofs1Edges = ofs1.ToBrep().Edges;
            var ofs2Edges = ofs2.ToBrep().Edges;
            var breps = new List<Brep>() { ofs1.ToBrep(), ofs2.ToBrep() };
            for (int i = 0; i < ofs1Edges.Count; i++)
            {
                breps.AddRange(Brep.CreateFromLoft(new Curve[] { ofs1Edges[i].DuplicateCurve(), ofs2Edges[i].DuplicateCurve() }, Point3d.Unset, Point3d.Unset, LoftType.Normal, false));
            }
            return Brep.JoinBreps(breps, 0.1)[0];
        }

        /// <summary>
        /// Adds the arrow extents so that arrows reaching beyond the geometry are not clipped; the
        /// box reflects the arrows gathered during the most recent draw.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get { var box = base.ClippingBox; box.Union(arrowBox); return box; }
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Reset here because the loop below grows the box again for every point arrow.
            arrowBox = BoundingBox.Empty;
            base.DrawViewportWires(args);
            // No input data means loadItems is stale or empty, so nothing is drawn beyond the base
            // preview.
            if (Params.Input[0].VolatileDataCount == 0) return;
            if (showPoints)
            {
                args.Display.DrawPoints(loadedPoints, PointStyle.Simple, 4, Color.OrangeRed);
            }
            double size = AmebaMesh.BrepSize;
            foreach (var p in loadItems)
            {
                // The tolerance is zero only when the last solve was rejected, so no arrows are
                // drawn then.
                if (tolerance == 0) continue;
                if (p.Fx != 0 || p.Fy != 0 || p.Fz != 0)
                {
                    var Fxv = Vector3d.XAxis * p.Fx;
                    var Fyv = Vector3d.YAxis;
                    Fyv *= p.Fy;
                    var Fzv = Vector3d.ZAxis;
                    Fzv *= p.Fz;
                    // The force components are summed into one direction and scaled to 5% of
                    // AmebaMesh.BrepSize, so arrow length does not depend on force magnitude. For
                    // example, (3, 0, −4) with size 100 becomes the unit vector (0.6, 0, −0.8) and
                    // then (3, 0, −4).
                    var length = Fxv + Fyv + Fzv;
                    length.Unitize();
                    length *= size * 0.05;
                    if (p.GetGeoType() == DisplayGeoType.Brep)
                    {
                        var getbrep = p.GetBrep();
                        // The line starts at the centroid and runs against the force; Flip then
                        // makes it end at the centroid, so the arrowhead sits on the centroid and
                        // points along the force.
                        var line = new Line(VolumeMassProperties.Compute(getbrep).Centroid, -length);
                        line.Flip();
                        var drawingColor = Attributes.Selected ? args.WireColour_Selected : Color.SteelBlue;
                        var newColor = Attributes.Selected ? args.WireColour_Selected : Color.FromArgb(50, 50, 50);
                        args.Display.DrawLineArrow(line, newColor, 2, line.Length * 0.2);
                        args.Display.DrawBrepWires(getbrep, drawingColor);
                    }
                    else
                    {
                        foreach (var pt in p.GetPoints())
                        {
                            // As for breps, the flip places the arrowhead on the point itself.
                            // With the vector (3, 0, −4) at the origin, the arrow runs from (−3,
                            // 0, 4) to (0, 0, 0).
                            var line = new Line(pt, -length);
                            line.Flip();
                            // Only point-based arrows extend arrowBox; brep arrows are not added.
                            arrowBox.Union(line.BoundingBox);
                            var newColor = Attributes.Selected ? args.WireColour_Selected : Color.FromArgb(50, 50, 50);
                            args.Display.DrawLineArrow(line, newColor, 2, line.Length * 0.2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Preview data for one input: the forces, the geometry kind, and either a brep (for
        /// solids) or the points that carry the arrows.
        /// </summary>
        private class LoadItem
        {
            private DisplayGeoType geoType;

            private Brep brep;

            private Point3d[] points;

            public double Fx { get; set; }

            public double Fy { get; set; }

            public double Fz { get; set; }


            public DisplayGeoType GetGeoType()
            {
                return geoType;
            }

            public void SetGeoType(DisplayGeoType value)
            {
                geoType = value;
            }

            public Brep GetBrep()
            {
                return brep;
            }

            public void SetBrep(Brep value)
            {
                brep = value;
            }

            public Point3d[] GetPoints()
            {
                return points;
            }

            public void SetPoints(Point3d[] value)
            {
                points = value;
            }
        }

        #endregion

        #region 基础设置
        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override Bitmap Icon => IconResources.Load3D;
        public override Bitmap Icon_64x64 => IconResources.GetLoad3DBitmap64();

        protected override string HelpPath_zh => helpPathZh;

        protected override string HelpPath_en => helpPathEn;
        #endregion

    }
}
