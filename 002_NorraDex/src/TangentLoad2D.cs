/*
 * Turns 2D mesh vertices into tangential load records. Each input curve is read as a circle or a
 * line, and vertices from the shared vertex index that lie within a capture radius of it are
 * collected into one formatted load text per curve, emitted as a LoadType. SolveInstance fills two
 * per-instance lists, the preview entries and the captured points, which DrawViewportMeshes then
 * reads to draw arrows along each curve and, when toggled from the context menu, the captured
 * vertices. Drawing also rebuilds the box that ClippingBox returns, so that box follows the last
 * draw, not the last solve.
 */
using Grasshopper.Kernel;
using Grasshopper.GUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using NorraDex.Attribute;
using Rhino.Geometry;

namespace NorraDex
{
    /// <summary>
    /// Abstract: derived components pass in the name and category, while the nickname, description
    /// and the "03 Load" subcategory are fixed here.
    /// </summary>
    public abstract class TangentLoad2D : Ameba_Component
    {
        protected TangentLoad2D(string name, string category)
            : base(name, "TangentLoad2D", "Loads tangent to curves of a 2D mesh", category, "03 Load")
        {
            previewEntries = new List<LoadEntry>();
            loadedPoints = new List<Point3d>();
            m_help_zh = "NorraDex.TangentLoad2D.html";
            m_help_en = "NorraDex.TangentLoad2D.html";
        }

        /// <summary>
        /// Defaults to false, so vertex markers stay hidden until the menu item flips it.
        /// </summary>
        private bool showPoints;
        private List<LoadEntry> previewEntries;
        private List<Point3d> loadedPoints;
        /// <summary>
        /// Keeps the last solved radius between solves. DrawViewportMeshes draws no arrows while it
        /// is zero.
        /// </summary>
        private double Radius = 0;
        readonly string m_help_zh;
        readonly string m_help_en;
        /// <summary>
        /// Reset to Empty at the start of every draw and grown by each arrow drawn.
        /// </summary>
        private Rhino.Geometry.BoundingBox boundingBoxInternal;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter(Strings.StringTable.Jmt5To9Ky0(306), Strings.StringTable.Jmt5To9Ky0(322), Strings.StringTable.Jmt5To9Ky0(3182), GH_ParamAccess.list);
            pManager.AddNumberParameter(Strings.StringTable.Jmt5To9Ky0(3236), Strings.StringTable.Jmt5To9Ky0(3236), Strings.StringTable.Jmt5To9Ky0(3242), GH_ParamAccess.list, 0);
            pManager.AddNumberParameter(Strings.StringTable.Jmt5To9Ky0(464), Strings.StringTable.Jmt5To9Ky0(486), Strings.StringTable.Jmt5To9Ky0(2010), GH_ParamAccess.item);
            // Only the radius input is optional. When it is left empty, SolveInstance falls back
            // to GlobalVariable.Value instead of failing.
            pManager[2].Optional = true;
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            LoadParameter aParam = new LoadParameter();
            pManager.AddParameter(aParam, Strings.StringTable.Jmt5To9Ky0(598), Strings.StringTable.Jmt5To9Ky0(598), Strings.StringTable.Jmt5To9Ky0(612), GH_ParamAccess.list);
        }


        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);

            // The label and the toggle icon both show the current state of showPoints.
            Menu_AppendItem(menu, showPoints ? Strings.StringTable.Jmt5To9Ky0(1122) : Strings.StringTable.Jmt5To9Ky0(1090), Menu_DirLabel, showPoints ? SolverIcons.IconResources.GetToggleOnBitmap() : SolverIcons.IconResources.GetToggleOffBitmap());

            base.AppendAdditionalMenuItems(menu);
        }
        /// <summary>
        /// Toggles the captured-vertex markers. The undo record comes before the toggle so that the
        /// toggle can be undone, and the expiry then forces a redraw.
        /// </summary>
        private void Menu_DirLabel(object sender, EventArgs e)
        {
            RecordUndoEvent(Strings.StringTable.Jmt5To9Ky0(1090));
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
            // Clearing first means every early return below leaves no stale arrows or markers from
            // the previous solve.
            previewEntries.Clear();
            loadedPoints.Clear();
            List<double> Value = new List<double>();
            List<Curve> Input = new List<Curve>();
            List<LoadType> Loads = new List<LoadType>();
            if (!DA.GetDataList(0, Input)) return;
            if (!DA.GetDataList(1, Value)) return;
            // A supplied value of zero is not replaced by the global value; it reaches the check
            // below and stops the solve with a warning.
            if (!DA.GetData(2, ref Radius)) Radius = GlobalVariable.Value;
            if (Radius == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, Strings.StringTable.Jmt5To9Ky0(652));
                return;
            }

            // Keys are vertex positions and values their indices. Lookups below use points taken
            // from these same keys, so exact Point3d equality always finds them.
            Dictionary<Point3d, int> VertexDir = GlobalVariable.VerticesIndex;
            List<Point3d> VerticeSource = VertexDir.Keys.ToList();
            if (Input.Count > 0)
            {
                int curveNum = 0;
                int circleNum = 0;
                for (int i = 0; i < Input.Count; i++)
                {
                    double Force;
                    // Curves beyond the value list reuse its last value. With Value = [5, 8] and
                    // three curves, i = 0 gets 5, while i = 1 and i = 2 both get 8.
                    if (i >= Value.Count - 1)
                    {
                        Force = Value[Value.Count - 1];
                    }
                    else
                    {
                        Force = Value[i];
                    }
                    LoadEntry Tangent_Preview = new LoadEntry() { Magnitude = Force };
                    Circle circle = Circle.Unset;
                    Line line = Line.Unset;
                    // Circle conversion is tried first, so a curve that converts to a circle never
                    // reaches the line branch.
                    if (GH_Convert.ToCircle(Input[i], ref circle, GH_Conversion.Both))
                    {
                        List<string> LoadTextList = new List<string>();
                        foreach (Point3d point in VerticeSource)
                        {
                            // Each vertex is measured against its own closest point, and a
                            // distance equal to Radius still counts as captured.
                            if (circle.ClosestParameter(point, out double t))
                            {
                                if (point.DistanceTo(circle.PointAt(t)) <= Radius)
                                {
                                    // The tangent is taken at each vertex's closest parameter, so
                                    // vertices around a circle get different load directions.
                                    Vector3d tangentLoad = circle.TangentAt(t);
                                    tangentLoad.Unitize();

                                    tangentLoad = tangentLoad * Force;
                                    // Only X and Y enter the text, matching a 2D model; the Z
                                    // component is dropped.
                                    LoadTextList.Add(string.Format(Strings.StringTable.Jmt5To9Ky0(2062), VertexDir[point], tangentLoad.X, tangentLoad.Y));

                                    loadedPoints.Add(point);
                                }
                            }
                        }
                        // Each circle yields exactly one LoadType, whose per-vertex entries are
                        // joined with a separator. A circle that captures no vertex still adds
                        // one, built from an empty list.
                        Loads.Add(new LoadType(String.Join(Strings.StringTable.Jmt5To9Ky0(1084), LoadTextList)));

                        Tangent_Preview.SetCurve(circle.ToNurbsCurve());
                        Tangent_Preview.Display = DisplayGeoType.Circle;
                        previewEntries.Add(Tangent_Preview);
                        circleNum += 1;
                        continue;
                    }
                    else if (GH_Convert.ToLine(Input[i], ref line, GH_Conversion.Both))
                    {
                        // The 5 is only an initial capacity; the builder grows as indices are
                        // appended.
                        StringBuilder VerticesDireStr = new StringBuilder(5);
                        foreach (Point3d point in VerticeSource)
                        {
                            var pl = line.ClosestParameter(point);
                            // Requiring pl between 0 and 1 keeps capture to the segment itself. A
                            // vertex past the end point has pl > 1 and is skipped, even if it lies
                            // within Radius of the extended line.
                            if (pl >= 0 && pl <= 1 && point.DistanceTo(line.PointAt(pl)) <= Radius)
                            {
                                VerticesDireStr.Append(string.Format(Strings.StringTable.Jmt5To9Ky0(836), VertexDir[point]));

                                loadedPoints.Add(point);
                            }
                        }

                        // A line's tangent is constant, so one vector serves every captured vertex
                        // and is written once, after all the indices.
                        Vector3d tangentLoad = line.UnitTangent;
                        tangentLoad = tangentLoad * Force;
                        Loads.Add(new LoadType(string.Format(Strings.StringTable.Jmt5To9Ky0(3260), VerticesDireStr, tangentLoad.X, tangentLoad.Y)));

                        Tangent_Preview.SetCurve(line.ToNurbsCurve());
                        Tangent_Preview.Display = DisplayGeoType.Line;
                        previewEntries.Add(Tangent_Preview);
                        curveNum++;
                        continue;
                    }
                    // An input that is neither circle nor line aborts the whole solve. Loads built
                    // for earlier curves are discarded and no output is set.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Strings.StringTable.Jmt5To9Ky0(2122));
                    return;
                }
                // The message reports whether only lines, only circles or both kinds were read.
                if (curveNum != 0 || circleNum != 0)
                {
                    if (curveNum != 0 && circleNum == 0)
                    {
                        Message = Strings.StringTable.Jmt5To9Ky0(2180);
                    }
                    else if (curveNum == 0 && circleNum != 0)
                    {
                        Message = Strings.StringTable.Jmt5To9Ky0(2192);
                    }
                    else
                    {
                        Message = Strings.StringTable.Jmt5To9Ky0(2208);
                    }
                }

            }
            else
            {
                // An empty curve list ends the solve with no output and no message.
                return;
            }
            DA.SetDataList(0, Loads);
        }


        public override GH_Exposure Exposure => GH_Exposure.primary;
        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override Bitmap Icon
        {
            get
            {
                return SolverIcons.IconResources.GetTangentLoad2DBitmap();
            }
        }
        public override System.Drawing.Bitmap Icon_64x64 { get { return SolverIcons.IconResources.GetTangentLoad2DBitmap64(); } }

        protected override string HelpPath_zh
        {
            get { return m_help_zh; }
        }
        protected override string HelpPath_en
        {
            get { return m_help_en; }
        }
        public override BoundingBox ClippingBox
        {
            get
            {
                // Holds whatever the last DrawViewportMeshes call accumulated, which is Empty
                // until a draw has run.
                return boundingBoxInternal;
            }
        }
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            boundingBoxInternal = BoundingBox.Empty;
            // Nothing is drawn while the curve input has no source, even if preview lists remain
            // from an earlier solve.
            if (Params.Input[0].SourceCount != 0)
            {
                if (showPoints)
                {
                    args.Display.DrawPoints(loadedPoints, Rhino.Display.PointStyle.Simple, 4, Color.OrangeRed);
                }
                // Arrows need both a non-zero radius and at least one preview entry from the last
                // solve.
                if (Radius != 0 && previewEntries.Any())
                {
                    for (int m = 0; m < previewEntries.Count; m++)
                    {
                        // Zero-magnitude loads get no arrows.
                        if (previewEntries[m].Magnitude != 0)
                        {
                            if (previewEntries[m].GetCurve().IsCircle() || previewEntries[m].GetCurve().IsLinear())
                            {

                                // tList holds the curve parameter of each division point at the
                                // same index, which the tangent lookup below depends on.
                                List<Point3d> divisionPoints = ValteVanculate.DivFromCurveLengthOutT(previewEntries[m].GetCurve(), true, out double[] tList);


                                // The second argument is the average spacing between arrows. A
                                // curve of length 10 divided into 5 points passes 2.
                                double centerSize = ValteVanculate.ChangeSize(previewEntries[m].Magnitude, previewEntries[m].GetCurve().GetLength() / divisionPoints.Count);
                                if (showPoints)
                                {
                                    args.Display.DrawPoints(loadedPoints, Rhino.Display.PointStyle.Simple, 3, Color.SteelBlue);
                                }


                                for (int i = 0; i < divisionPoints.Count; i++)
                                {
                                    // The plane's Z axis is the unit tangent, so the line below
                                    // runs one arrow size along the tangent from the division
                                    // point.
                                    Plane plane = new Plane(divisionPoints[i], previewEntries[m].GetCurve().TangentAt(tList[i]));
                                    Line line = new Line(plane.Origin, plane.ZAxis, centerSize);
                                    // After flipping, the arrow's tail sits one size along the
                                    // tangent and its head lands on the division point.
                                    line.Flip();
                                    // Both branches grow the clipping box the same way; only the
                                    // colour depends on selection.
                                    if (this.Attributes.Selected)
                                    {
                                        boundingBoxInternal.Union(line.BoundingBox);
                                        args.Display.DrawLineArrow(line, args.WireColour_Selected, 2, line.Length * 0.2);
                                    }
                                    else
                                    {
                                        boundingBoxInternal.Union(line.BoundingBox);
                                        args.Display.DrawLineArrow(line, Color.FromArgb(50, 50, 50), 2, line.Length * 0.2);
                                    }

                                }
                            }
                        }
                    }
                }
            }
            //Allow the base class to draw the rest.
            base.DrawViewportMeshes(args);
        }

        /// <summary>
        /// Holds the curve, display kind and magnitude of one solved load so that drawing can run
        /// without solving again.
        /// </summary>
        private class LoadEntry
        {
            public DisplayGeoType Display { get; set; }
            public Curve GetCurve() { return LocalCurve; }
            public void SetCurve(Curve value) { LocalCurve = value; }
            public double Magnitude { get; set; }

            private Curve LocalCurve;
        }
    }
}
