/*
 * Turns input curves into normal nodal loads on a 2D mesh and previews them in the viewport.
 * SolveInstance matches each line or circle against the vertex positions in
 * GlobalVariable.VerticesIndex and emits one LoadType per curve, made of space-separated
 * "index,x,y" entries. SolveInstance also refills _draw, _points and _tol, which
 * DrawViewportMeshes reads on later redraws. The context-menu toggle priType only controls whether
 * the matched nodes are drawn as points, and it triggers a recompute.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NorraDex.Attribute;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using SolverIcons;

namespace NorraDex
{
    public abstract class NormalLoad2D : Ameba_Component
    {
        protected NormalLoad2D(string name, string category)
            : base(name, "NormalLoad2D", "Loads normal to lines and circles of a 2D mesh", category, "03 Load")
        {
            // _draw and _points are cleared and refilled on each solve, and DrawViewportMeshes
            // reads the latest contents.
            _draw = new List<LoadItem>();
            _points = new List<Point3d>();
            HelpPathZh = "NorraDex.NormalLoad2D.html";
            HelpPathEn = "NorraDex.NormalLoad2D.html";
        }

        /// <summary>
        /// Holds one accepted curve for preview, with its drawing kind and its start and end force
        /// values. Only non-zero loads are stored.
        /// </summary>
        private class LoadItem
        {
            public DisplayGeoType Display { get; set; }

            private Curve curve { get; set; }

            public double StartValue { get; set; }

            public double EndValue { get; set; }

            public Curve GetCurve()
            {
                return curve;
            }

            public void SetCurve(Curve value)
            {
                curve = value;
            }
        }

        private List<LoadItem> _draw;

        private List<Point3d> _points;

        private double _tol;

        /// <summary>
        /// When true, the viewport also draws every matched node as an orange-red point. It has no
        /// effect on the computed loads.
        /// </summary>
        private bool priType = false;

        private readonly string HelpPathZh;

        private readonly string HelpPathEn;

        #region 注册输入输出端

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "加载节点的曲线", GH_ParamAccess.list);
            pManager.AddNumberParameter("Forces_First", "F0", "施加在轴线正方向上对应垂直方向的集中力", GH_ParamAccess.list);
            pManager.AddNumberParameter("Forces_First", "F1", "施加在轴线正方向上对应垂直方向的集中力", GH_ParamAccess.list, 0.0);
            pManager.AddNumberParameter("Tolarate", "T", "用于判断曲线与端点间距的容差", GH_ParamAccess.item);
            pManager[3].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            LoadParameter name = new LoadParameter();
            pManager.AddParameter(name, "Nodes", "Nodes", "带有力荷载的节点", GH_ParamAccess.list);
        }
        #endregion

        #region 数据与绘制
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            _draw.Clear();
            _points.Clear();
            var curves = new List<Curve>();
            var first = new List<double>();
            var second = new List<double>();

            if (!DA.GetDataList(0, curves)) return;
            if (!DA.GetDataList(1, first)) return;
            if (!DA.GetDataList(2, second)) return;

            // If no tolerance is supplied, the value falls back to GlobalVariable.Value.
            if (!DA.GetData(3, ref _tol))
            {
                _tol = GlobalVariable.Value;
            }

            // A zero tolerance stops the solve before any output is set. Preview drawing is also
            // skipped while _tol is zero.
            if (_tol == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "未提供容差或输入的容差错误！");
                return;
            }

            // Mesh vertex positions are the dictionary keys, and each maps to the node index
            // written into the load string.
            var indexDic = GlobalVariable.VerticesIndex;
            var points = indexDic.Keys.ToList();
            var loads  = new List<LoadType>();

            if (curves.Count <= 0) return;
            var lineCount = 0;
            var circleCount = 0;
            // Each curve produces at most one LoadType, so the output list follows the order of
            // the accepted curves.
            for (var i = 0; i < curves.Count; i++)
            {
                // When there are fewer force values than curves, the last value is reused. For
                // example, with F0 = [5, 3] and four curves, the curves get 5, 3, 3 and 3.
                var tempFirst =  i >= first.Count - 1 ? first[first.Count - 1] : first[i];
                var tempSecond = i >= second.Count - 1 ? second[second.Count - 1] : second[i];

                // A curve whose two values are both zero makes no load and no preview, and it is
                // not counted for Message.
                if (tempFirst == 0.0 && tempSecond == 0.0) continue;
                var entry = new LoadItem { StartValue = tempFirst, EndValue = tempSecond };
                var c = Circle.Unset;
                var l = Line.Unset;
                // Circle conversion is tried before line conversion, so a curve that converts as a
                // circle is always loaded radially.
                if (GH_Convert.ToCircle(curves[i], ref c, GH_Conversion.Both))
                {
                    var center = c.Center;
                    var temps = new List<string>();
                    foreach (var point in points)
                    {
                        // Only F0 is used for circles. A node gets a load when its closest point
                        // on the circle lies within _tol.
                        var flag = c.ClosestParameter(point, out var t);
                        if (!flag) continue;
                        var tP = c.PointAt(t);
                        if (!(point.DistanceTo(tP) <= _tol) || tempFirst == 0.0) continue;
                        // The force direction runs radially from the centre through the projected
                        // point. A positive F0 gives an outward vector, and a negative F0 gives an
                        // inward one.
                        var vec = tP - center;
                        vec.Unitize();
                        vec *= tempFirst;
                        // The components are written with two decimals, for example
                        // "12,3.00,-4.00".
                        temps.Add($"{indexDic[point]},{vec.X:f2},{vec.Y:f2}");
                        _points.Add(point);
                    }
                    loads.Add(new LoadType(string.Join(" ", temps)));
                    entry.SetCurve(c.ToNurbsCurve());
                    entry.Display = DisplayGeoType.Circle;
                    _draw.Add(entry);
                    circleCount += 1;
                }

                else if (GH_Convert.ToLine(curves[i], ref l, GH_Conversion.Both))
                {
                    var temps = new List<string>();
                    // The force varies linearly from F0 at the line start to F1 at its end.
                    var k = tempSecond - tempFirst;
                    foreach (var point in points)
                    {
                        var t = l.ClosestParameter(point);
                        // Parameters outside 0..1 mean the node projects beyond an end of the
                        // segment, so it is ignored.
                        if (t < 0.0 || t > 1.0) continue;
                        var tP = l.PointAt(t);
                        if (!(point.DistanceTo(tP) <= _tol)) continue;
                        // The plane normal is Direction × Z. For a line along +X this gives
                        // (0,-1,0), so a positive value pushes to the right of the direction of
                        // travel.
                        var vec = new Plane(l.From, l.Direction, Vector3d.ZAxis).ZAxis;
                        vec.Unitize();
                        // For example, with F0 = 2, F1 = 6 and t = 0.25, the magnitude is 2 +
                        // 4·0.25 = 3.
                        vec *= tempFirst + k * t;
                        temps.Add($"{indexDic[point]},{vec.X:f2},{vec.Y:f2}");
                        _points.Add(point);
                    }
                    loads.Add(new LoadType(string.Join(" ", temps)));
                    entry.SetCurve(l.ToNurbsCurve());
                    entry.Display= DisplayGeoType.Line;
                    _draw.Add(entry);
                    lineCount += 1;
                }
                else
                {
                    // A curve that is neither a circle nor a line stops the solve with a warning.
                    // Output is never set, and any loads collected so far are dropped.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "输入的加载节点不合法！");
                    return;
                }
            }
            // Message is set only when at least one curve was accepted. Otherwise it keeps its
            // previous text.
            if (lineCount != 0 || circleCount != 0)
            {
                if (lineCount != 0 && circleCount == 0)
                {
                    Message = "作用于梁格";
                }
                else if (lineCount == 0 && circleCount != 0)
                {
                    Message = "作用于板面";
                }
                else
                {
                    Message = "作用于板和梁(不支持)";
                }
            }
            // Each entry is one space-joined string per curve. A curve that matched no node gives
            // an empty string.
            DA.SetDataList(0, loads);
        }

        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override Bitmap Icon => IconResources.GetNormalLoad2DBitmap();

        public override Bitmap Icon_64x64 =>  IconResources.GetNormalLoad2DBitmap64();
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            // The item's label and toggle icon reflect the current priType state.
            Menu_AppendItem(menu, priType ? "梁格" : "板面", Click, priType ? IconResources.GetToggleOnBitmap() : IconResources.GetToggleOffBitmap());
            base.AppendAdditionalMenuItems(menu);
        }

        private void Click(object sender, EventArgs e)
        {
            // The undo record is made before the toggle, so the toggle can be undone.
            RecordUndoEvent("板面");
            if (priType)
            {
                priType = false;
            }
            else
            {
                priType = true;
            }
            // Expiring the solution recomputes the component and redraws the preview with the new
            // point setting.
            ExpireSolution(true);
        }

        protected override string HelpPath_zh => HelpPathZh;

        protected override string HelpPath_en => HelpPathEn;

        private BoundingBox _clippingBox;

        /// <summary>
        /// The viewport uses the box that the most recent DrawViewportMeshes call grew around the
        /// arrows it drew.
        /// </summary>
        public override BoundingBox ClippingBox => _clippingBox;

        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            try
            {
                // Nothing is drawn unless the Curves input has at least one source.
                if (Params.Input[0].SourceCount != 0)
                {
                    double t = 0.02;
                    // The arrow length is 2% of AmebaMesh.BrepSize, so the preview scales with the
                    // model size.
                    var scale = AmebaMesh.BrepSize * t;
                    if (_tol != 0 && scale != 0)
                    {
                        // The box is rebuilt from scratch on every draw, then grown by each arrow
                        // or line drawn below.
                        _clippingBox = new BoundingBox();
                        if (priType)
                            args.Display.DrawPoints(_points, PointStyle.Simple, 4, Color.OrangeRed);
                        foreach (var entry in _draw)
                        {
                            switch (entry.Display)
                            {
                                case DisplayGeoType.Circle:
                                    {
                                        // Circles are stored as NURBS curves, so the circle is
                                        // recovered here. An entry that cannot be recovered is
                                        // skipped.
                                        if (!entry.GetCurve().TryGetCircle(out var c)) continue;
                                        var points = ValteVanculate.DivFromCurveLength(c.ToNurbsCurve(), true);
                                        foreach (var point in points)
                                        {
                                            var v = point - c.Center;
                                            // The arrow length shows only the sign of StartValue,
                                            // not its magnitude.
                                            var length = entry.StartValue > 0 ? scale : -scale;
                                            var l = new Line(point, v, length);
                                            // Flipping moves the arrowhead onto the circle, so
                                            // each arrow ends at the loaded edge.
                                            l.Flip();
                                            _clippingBox.Union(l.BoundingBox);
                                            args.Display.DrawLineArrow(l, Color.FromArgb(50, 50, 50), 2, l.Length * 0.2);
                                        }
                                        break;
                                    }
                                case DisplayGeoType.Line:
                                    {
                                        var f0 = entry.StartValue;
                                        var f1 = entry.EndValue;

                                        var s = 2.0;
                                        if (entry.StartValue == 0.0 && entry.EndValue == 0.0)
                                        {
                                            return;
                                        }
                                        double o, x;

                                        // The end with the larger value gets an offset of twice
                                        // the scale, and the other end gets one scale, signed. For
                                        // example, f0 = 1 and f1 = 4 give o = scale and x =
                                        // 2·scale. A zero value gives no offset.
                                        if (f0 > f1)
                                        {
                                            o = f0 == 0 ? 0 : (f0 > 0 ? scale * s : -scale * s);
                                            x = f1 == 0 ? 0 : (f1 > 0 ? scale : -scale);
                                        }
                                        else if (f0 < f1)
                                        {
                                            x = f1 == 0 ? 0 : (f1 > 0 ? scale * s : -scale * s);
                                            o = f0 == 0 ? 0 : (f0 > 0 ? scale : -scale);
                                        }
                                        else
                                        {
                                            // Equal values give both ends one scale length, each
                                            // with the sign of its own value.
                                            x = f1 > 0 ? scale : -scale;
                                            o = f0 > 0 ? scale : -scale;
                                        }

                                        var curve = entry.GetCurve();
                                        var baseLine = new Line(curve.PointAtStart, curve.PointAtEnd);
                                        var points = ValteVanculate.DivFromCurve(baseLine.ToNurbsCurve(), 7, true);
                                        // Using -Z as the plane's Y axis makes plane.ZAxis point
                                        // opposite to the load normal used in SolveInstance. The
                                        // offset line therefore sits on the far side, and the
                                        // arrows drawn back toward the base line point along the
                                        // load.
                                        var plane = new Plane(baseLine.From, baseLine.Direction, -Vector3d.ZAxis);
                                        var l1 = new Line(baseLine.From, plane.ZAxis, o);
                                        var l2 = new Line(baseLine.To, plane.ZAxis, x);
                                        // l3 joins the two offset ends and forms the outline of
                                        // the force diagram.
                                        var l3 = new Line(l1.To, l2.To);
                                        _clippingBox.Union(l3.BoundingBox);
                                        args.Display.DrawLine(l3,
                                            Attributes.Selected
                                                ? args.WireColour_Selected
                                                : Color.Black);
                                        // l3 is divided into the same number of segments as the
                                        // base line, so pl4[j] pairs with points[j] for each
                                        // arrow.
                                        var pl4 = ValteVanculate.DivFromCurve(l3.ToNurbsCurve(), points.Count - 1, true);
                                        for (var j = 0; j < points.Count; j++)
                                        {
                                            var l5 = new Line(pl4[j], points[j]);
                                            // Where an offset is zero, the arrow would have no
                                            // length, so it is skipped.
                                            if (!(l5.Length != 0.0)) continue;
                                            // Selected components draw their arrows in the
                                            // selection wire colour. Otherwise the arrows are dark
                                            // grey.
                                            if (Attributes.Selected)
                                            {
                                                _clippingBox.Union(l5.BoundingBox);
                                                args.Display.DrawLineArrow(l5, args.WireColour_Selected, 2,
                                                                        l5.Length * 0.2);
                                            }
                                            else
                                            {
                                                _clippingBox.Union(l5.BoundingBox);
                                                args.Display.DrawLineArrow(l5, Color.FromArgb(50, 50, 50), 2,
                                                                        l5.Length * 0.2);
                                            }
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // The base preview is drawn after the load preview, even if an exception stopped the
            // load preview partway.
            base.DrawViewportMeshes(args);
        }
        #endregion

    }

}
