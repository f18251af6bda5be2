/*
 * Builds 3D support boundary conditions for a Grasshopper solver component. Each input geometry (a
 * point, a curve or line, a surface, or a closed solid) is matched against the shared
 * vertex-to-index map in GlobalVariable. The matched indices and the three displacement strings
 * are packed into one SupportsType text per geometry. As side state, SolveInstance fills
 * DrawPositionPoints and SupportRawData, which DrawViewportMeshes later reads to draw matched
 * vertices and X, Y and Z arrows. arrowBox grows while the arrows are drawn and is merged into
 * ClippingBox, and the context-menu toggle flips DrawInOriginal and re-solves.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Rhino.Display;
using Rhino.Geometry;
using Rhino;
using NorraDex;
using NorraDex.Properties;
using SolverIcons;

namespace NorraDex
{
    /// <summary>
    /// 3D版本的支撑约束组件抽象基类
    /// 处理几何支撑约束（点、曲线、曲面、体）的GrassHopper组件
    /// </summary>
    public abstract class Support3D : Attribute.Ameba_Component
    {
        /// <summary>
        /// Derived classes supply only the display name and category; the nickname, the description
        /// and the "04 Support" subcategory are fixed here.
        /// </summary>
        protected Support3D(string name, string category)
            : base(name, "Support3D", "Supported nodes of a 3D mesh", category, "04 Support") { }

        /// <summary>是否在材料域显示绘制支撑</summary>
        private bool DrawInOriginal = false;
        /// <summary>用于绘制支撑位置的点列表</summary>
        private List<Point3d> DrawPositionPoints = new List<Point3d>();
        /// <summary>绘制的箭头所占范围，用于 ClippingBox</summary>
        private BoundingBox arrowBox = BoundingBox.Empty;
        /// <summary>初始化用的支撑原始数据</summary>
        private List<SupportDisplayItem> SupportRawData = new List<SupportDisplayItem>();
        /// <summary>最小投影背景距离判断条件</summary>
        private double minDistance;
        /// <summary>中文帮助文档路径</summary>
        private readonly string HelpPathZh = "";
        /// <summary>英文帮助文档路径</summary>
        private readonly string HelpPathEn = "";
        /// <summary>组件暴露级别</summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>组件图标</summary>
        protected override Bitmap Icon => IconResources.Support3D;
        /// <summary>组件大图标</summary>
        public override Bitmap Icon_64x64 => IconResources.GetSupport3DBitmap64();

        /// <summary>
        /// 注册并初始化输入变量
        /// </summary>
        /// <param name="pManager">参数管理器，用于管理输入变量</param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // 添加输入参数：支撑几何（支持单体）
            pManager.AddGeometryParameter("Geometry", "Geom", "Support geometry can select Point,Curve,Surface,Solid", GH_ParamAccess.list);

            // x方向位移条件（支持单体）
            var uxParam = new DisplacementParameter();
            // Seeding a default DisplacementType as persistent data lets an unconnected
            // displacement input still supply one value; Uy and Uz are set up the same way below.
            uxParam.SetPersistentData(new DisplacementType());
            pManager.AddParameter(uxParam, "Ux", "Ux", "X displacement", GH_ParamAccess.list);

            // y方向位移条件（支持单体）
            var uyParam = new DisplacementParameter();
            uyParam.SetPersistentData(new DisplacementType());
            pManager.AddParameter(uyParam, "Uy", "Uy", "Y displacement", GH_ParamAccess.list);

            // z方向位移条件（支持单体）
            var uzParam = new DisplacementParameter();
            uzParam.SetPersistentData(new DisplacementType());
            pManager.AddParameter(uzParam, "Uz", "Uz", "Z displacement", GH_ParamAccess.list);

            // 添加输入参数：最小投影背景距离
            pManager.AddNumberParameter("Min Distance", "Dis", "If you use the curve or surface or solid as supports,you can set the minimum distance when projecting onto the background vertices", GH_ParamAccess.item);
            // Index 4 is the Min Distance input registered just above; making it optional lets
            // GetData fail quietly, so SolveInstance can fall back to GlobalVariable.Value.
            Params.Input[4].Optional = true;
        }

        /// <summary>
        /// 输出变量命名和初始化
        /// </summary>
        /// <param name="pManager">参数管理器，用于管理输出变量</param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // 支撑边界条件
            var supportsParam = new SupportsParameter();
            // Single output: the SupportsType texts, one per accepted geometry, in input order.
            pManager.AddParameter(supportsParam, "Supports", "Supports", "The loading condition", GH_ParamAccess.list);
        }

        /// <summary>
        /// 重写右键菜单附加选项
        /// </summary>
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            // 在材料域显示绘制选项
            Menu_AppendSeparator(menu);
            // The label and the on/off icon both follow DrawInOriginal, so the menu item shows the
            // current state each time the menu opens.
            Menu_AppendItem(menu, DrawInOriginal ? Resources.MenuDisplayInDisplacement : Resources.MenuDisplayInMaterialDomain, ChangeDrawInOriginal, DrawInOriginal ? IconResources.GetToggleOnBitmap() : IconResources.GetToggleOffBitmap());
            base.AppendAdditionalMenuItems(menu);
        }

        /// <summary>
        /// 是否在材料域显示绘制选项点击事件
        /// </summary>
        private void ChangeDrawInOriginal(object sender, EventArgs e)
        {
            // The undo record is made before the toggle so the toggle can be undone like any
            // other change.
            RecordUndoEvent(Resources.MenuDisplayInMaterialDomain);
            // In this class the flag is read only by this menu item and by DrawViewportMeshes,
            // where it decides whether the matched vertices are drawn.
            if (DrawInOriginal)
                DrawInOriginal = false;
            else
                DrawInOriginal = true;
            // Expiring with recompute re-runs SolveInstance and refreshes the viewport, so the
            // vertex points appear or vanish at once.
            ExpireSolution(true);
        }

        /// <summary>
        /// 组件主求解方法
        /// </summary>
        /// <param name="DA">数据访问接口，用于获取输入和设置输出</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // 清空绘制数据
            SupportRawData.Clear();
            // Both lists and the message are cleared before any early return so the preview never
            // shows supports from a previous solve.
            DrawPositionPoints.Clear();
            Message = null;

            // 获取输入数据
            List<IGH_GeometricGoo> geomInput = new List<IGH_GeometricGoo>();
            List<DisplacementType> xDisInput = new List<DisplacementType>();
            List<DisplacementType> yDisInput = new List<DisplacementType>();
            List<DisplacementType> zDisInput = new List<DisplacementType>();

            // 将数据存入上述各项中
            if (!DA.GetDataList(0, geomInput)) return;
            // Any of the first four inputs yielding no data ends the solve with the output unset;
            // the preview lists were already emptied above.
            if (!DA.GetDataList(1, xDisInput)) return;
            if (!DA.GetDataList(2, yDisInput)) return;
            if (!DA.GetDataList(3, zDisInput)) return;

            // 检查维度必须已定义为3D
            if (GlobalVariable.Dim == default)
            {
                // A Dim still at its enum default means no design domain has set it yet, which is
                // only a warning; any other non-3D dimension is an error. Both stop before any
                // geometry is matched.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Please add your design domain at first");
                return;
            }
            else if (GlobalVariable.Dim != Dimension.Three)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "This Ameba component only process 3D element");
                return;
            }

            // 最小投影背景距离
            if (!DA.GetData(4, ref minDistance))
            {
                // With the optional input empty, the shared GlobalVariable.Value is used instead;
                // either way the value stays in the minDistance field.
                minDistance = GlobalVariable.Value;
            }
            // Only an exact zero stops the solve here; the point and solid branches below do not
            // use minDistance at all.
            if (minDistance == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Please set min distacne is not 0");
                return;
            }

            // 输入组件的处理逻辑片段，点/线/面/体

            // 获取体素索引
            var vertices = GlobalVariable.VerticesIndex;
            // vertices maps each background vertex position to its index; the keys are copied
            // once, so every geometry is tested against the same list and the lookups below reuse
            // these exact keys.
            List<Point3d> verticesList = vertices.Keys.ToList();
            // supportsTypes collects one text per accepted geometry; the four counters below feed
            // only the Message summary after the loop.
            List<SupportsType> supportsTypes = new List<SupportsType>();
            // 错误信息
            int point = default;
            int curve = default;
            int surface = default;
            int brep = default;

            // Inside the loop, a displacement list shorter than the geometry list reuses its last
            // item. Example: with 3 Ux values and 5 geometries, geometries 0 and 1 take their own
            // values, and geometries 2, 3 and 4 all take the third value.
            for (int i = 0; i < geomInput.Count; i++)
            {
                // 位移条件数量不足时取最后一个输入
                string xDis = i >= xDisInput.Count - 1 ? xDisInput[xDisInput.Count - 1].Value : xDisInput[i].Value;
                string yDis = i >= yDisInput.Count - 1 ? yDisInput[yDisInput.Count - 1].Value : yDisInput[i].Value;
                string zDis = i >= zDisInput.Count - 1 ? zDisInput[zDisInput.Count - 1].Value : zDisInput[i].Value;

                // 记录用于预览的支撑数据
                var oneSupport = new SupportDisplayItem
                {
                    ValueX = xDis,
                    ValueY = yDis,
                    ValueZ = zDis
                };

                Point3d pt = Point3d.Unset;
                Curve crv = null;
                Surface srf = null;
                Brep brep1 = null;
                Line ln = Line.Unset;
                // This conversion is primary-only, and its result is used only in the curve
                // branch, where a line is rebuilt as a NURBS curve.
                var resultLine = GH_Convert.ToLine(geomInput[i], ref ln, GH_Conversion.Primary);
                // Branches are tried in the order point, curve, surface, solid, so input that
                // converts to several kinds takes the first that succeeds; point conversion here
                // also allows secondary conversions.
                if (GH_Convert.ToPoint3d(geomInput[i], ref pt, GH_Conversion.Both) == true)
                {
                    StringBuilder indexText = new StringBuilder(5);
                    Point3d cp = default;
                    {
                        // This is a linear nearest-vertex search; the strict less-than keeps the
                        // first vertex met when two are equally close. Example: vertices at
                        // distance 2 and then 1 from pt move temp from MaxValue to 2 and then to
                        // 1, so cp ends on the second vertex.
                        double temp = double.MaxValue;
                        foreach (Point3d result in verticesList)
                        {
                            var distance = result.DistanceTo(pt);
                            if (result.DistanceTo(pt) < temp)
                            {
                                temp = distance;
                                cp = result;
                            }
                        }
                    }
                    // Each index is written as the index, a comma and CRLF, the same per-index
                    // form the other branches use.
                    indexText.Append(string.Format("{0},\r\n", vertices[cp]));
                    // The preview marks the matched vertex cp, as the other branches do.
                    DrawPositionPoints.Add(cp);
                    if (indexText.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "There is no vertices too close to curve!");
                        return;
                    }

                    // The text is "[", the index lines, xDis and yDis, "]", a line break, zDis and
                    // a final line break. Example: index 7 gives "[7," CRLF, then xDis, yDis, "]"
                    // CRLF, zDis and CRLF.
                    supportsTypes.Add(new SupportsType(string.Format("[{0}{1}{2}]\r\n{3}\r\n", indexText, xDis, yDis, zDis)));

                    oneSupport.SetDisplayType(DisplayGeoType.Point);
                    // The display item keeps the user's original point as the arrow anchor, while
                    // DrawPositionPoints holds the snapped vertex.
                    oneSupport.SetPoints(new Point3d[] { pt });
                    SupportRawData.Add(oneSupport);

                    point++;
                }
                else if (GH_Convert.ToCurve(geomInput[i], ref crv, GH_Conversion.Primary) || resultLine)
                {
                    // A line input is rebuilt as a NURBS curve so that ClosestPoint and
                    // DivideByCount below work on a Curve either way.
                    if (resultLine)
                        crv = ln.ToNurbsCurve();
                    StringBuilder indexText = new StringBuilder(5);
                    foreach (Point3d result in verticesList)
                    {
                        // minDistance is the maximum search distance, so this returns true only for
                        // vertices within minDistance of the curve.
                        if (crv.ClosestPoint(result, out double cp, minDistance))
                        {
                            indexText.Append(string.Format("{0},\r\n", vertices[result]));
                            DrawPositionPoints.Add(result);
                        }
                    }
                    // An empty match ends the whole solve without setting the output, so supports
                    // already built for earlier geometries in the list are not output either; the
                    // surface and solid branches do the same.
                    if (indexText.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "There is no vertices too close to curve!");
                        return;
                    }

                    supportsTypes.Add(new SupportsType(string.Format("[{0}{1}{2}]\r\n{3}\r\n", indexText, xDis, yDis, zDis)));

                    // Four segments with ends included give the preview anchors: five points on an
                    // open curve.
                    crv.DivideByCount(4, true, out Point3d[] tpt);
                    oneSupport.SetPoints(tpt);
                    oneSupport.SetDisplayType(DisplayGeoType.Curve);
                    SupportRawData.Add(oneSupport);

                    curve++;
                }
                else if (GH_Convert.ToSurface(geomInput[i], ref srf, GH_Conversion.Both))
                {
                    StringBuilder indexText = new StringBuilder(5);
                    foreach (Point3d result in verticesList)
                    {
                        if (srf.ClosestPoint(result, out double u, out double v))
                        {
                            // Surface ClosestPoint has no distance limit, so the minDistance test is
                            // applied separately to the distance from the foot point.
                            if (result.DistanceTo(srf.PointAt(u, v)) <= minDistance)
                            {
                                indexText.Append(string.Format("{0},\r\n", vertices[result]));
                                DrawPositionPoints.Add(result);
                            }
                        }
                    }
                    if (indexText.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "There is no vertices too close to curve!");
                        return;
                    }

                    supportsTypes.Add(new SupportsType(string.Format("[{0}{1}{2}]\r\n{3}\r\n", indexText, xDis, yDis, zDis)));

                    // Anchors are sampled over the surface's own parameter domains, so the grid
                    // covers the whole surface whatever its parameterisation.
                    Interval U = srf.Domain(0);
                    Interval V = srf.Domain(1);
                    // p is a double so that j / p gives 0, 1/3, 2/3 and 1 rather than integer
                    // results; j and k each run 0 to 3, storing a 4 by 4 grid of 16 anchors.
                    double p = 3;
                    {
                        List<Point3d> tpt = new List<Point3d>();
                        for (var j = 0; j <= p; j++)
                        {
                            var uv = U.ParameterAt(j / p);
                            for (var k = 0; k <= p; k++)
                            {
                                var vv = V.ParameterAt(k / p);
                                tpt.Add(srf.PointAt(uv, vv));
                            }
                        }

                        oneSupport.SetPoints(tpt.ToArray());
                        oneSupport.SetDisplayType(DisplayGeoType.Surface);
                        SupportRawData.Add(oneSupport);

                        surface++;
                    }
                }
                else if (GH_Convert.ToBrep(geomInput[i], ref brep1, GH_Conversion.Both))
                {
                    // Only closed solids are matched; an open Brep adds no support, no count and
                    // no warning.
                    if (brep1.IsSolid)
                    {
                        StringBuilder indexText = new StringBuilder(5);
                        foreach (Point3d vertice in verticesList)
                        {
                            // Containment uses the active Rhino document's absolute tolerance, and
                            // passing false for strictlyIn also accepts vertices that lie on the
                            // solid's boundary within that tolerance.
                            if (brep1.IsPointInside(vertice, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, false))
                            {
                                indexText.Append(string.Format("{0},\r\n", vertices[vertice]));
                                DrawPositionPoints.Add(vertice);
                            }
                        }
                        if (indexText.Length == 0)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "There is no vertices too close to curve!");
                            return;
                        }

                        supportsTypes.Add(new SupportsType(string.Format("[{0}{1}{2}]\r\n{3}\r\n", indexText, xDis, yDis, zDis)));

                        oneSupport.SetDisplayType(DisplayGeoType.Brep);
                        // Only the Brep is stored; the arrow anchors for solids are derived from
                        // it at draw time.
                        oneSupport.SetBrep(brep1);
                        SupportRawData.Add(oneSupport);

                        brep++;
                    }
                }
                else
                {
                    // Unsupported geometry only adds a warning, and the loop moves on to the next
                    // item.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Not supported geometry type!");
                }
            }

            // 提示输出框里输入栏的信息
            List<string> messages = new List<string>();

            // Message lists the supports counted; with none it stays cleared.
            if (point != default)
                messages.Add(string.Format("Select {0} point support(s)", point));
            if (curve != default)
                messages.Add(string.Format("Select {0} curve support(s)", curve));
            if (surface != default)
                messages.Add(string.Format("Select {0} surface support(s)", surface));
            if (brep != default)
                messages.Add(string.Format("Select {0} solid support(s)", brep));
            // Kinds with a zero count are left out, and the lines are joined with newlines.
            if (messages.Any())
            {
                Message = string.Join("\n", messages);
            }

            DA.SetDataList(0, supportsTypes);
        }

        /// <summary>
        /// 帮助文档路径
        /// </summary>
        protected override string HelpPath_zh => HelpPathZh;

        protected override string HelpPath_en => HelpPathEn;

        public override BoundingBox ClippingBox
        {
            // Merging arrowBox keeps arrows that reach beyond the input geometry from being
            // clipped; arrowBox is rebuilt while drawing, so it reflects the most recent draw.
            get { var box = base.ClippingBox; box.Union(arrowBox); return box; }
        }

        /// <summary>
        /// 重写预览绘制方法
        /// </summary>
        /// <param name="args">预览参数</param>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // Reset here so the box grows only from arrows drawn in this pass.
            arrowBox = BoundingBox.Empty;
            // Nothing from SupportRawData is drawn while Geometry has no wired source, but base
            // drawing still runs at the end.
            if (Params.Input[0].SourceCount != 0)
            {
                // 在材料域绘制支撑位置点
                if (DrawInOriginal)
                {
                    args.Display.DrawPoints(DrawPositionPoints, PointStyle.Simple, 4, Color.OrangeRed);
                }

                foreach (var data in SupportRawData)
                {
                    if (data.GetDisplayType() == DisplayGeoType.Brep)
                    {
                        // For solids the anchors are recomputed on every draw from the Brep's
                        // vertices; when there are none, the volume centroid becomes the single
                        // anchor.
                        data.SetPoints(data.GetBrep().DuplicateVertices());
                        if (data.GetPoints() == default || data.GetPoints().Count() == default)
                        {
                            data.SetPoints(new Point3d[] { VolumeMassProperties.Compute(data.GetBrep()).Centroid });
                        }
                    }

                    if (data.GetPoints() != null)
                    {
                        foreach (Point3d p in data.GetPoints())
                        {
                            // Arrow length is 2.5% of AmebaMesh.BrepSize. For example, a size of
                            // 200 gives a length of 5 and an end ball of radius 1.
                            double length = AmebaMesh.BrepSize * 0.025;
                            if (data.ValueX != null)
                            {
                                var color = Attributes.Selected ? args.WireColour_Selected : Color.Red;
                                // Each arrow starts at the anchor and runs along the negative axis
                                // to a sphere of 0.2 times its length. Red, green and steel blue
                                // mark X, Y and Z unless the component is selected, and an arrow
                                // is drawn only when that axis's displacement string is not null.
                                Line line = new Line(p, -Vector3d.XAxis, length);
                                arrowBox.Union(line.BoundingBox);
                                args.Display.DrawLine(line, color, 3);
                                var pt = line.To;
                                Mesh cone = Mesh.CreateFromSphere(new Sphere(pt, line.Length * 0.2), 15, 15);
                                arrowBox.Union(cone.GetBoundingBox(false));
                                cone.VertexColors.CreateMonotoneMesh(color);
                                args.Display.DrawMeshFalseColors(cone);
                            }
                            if (data.ValueY != null)
                            {
                                var color = Attributes.Selected ? args.WireColour_Selected : Color.ForestGreen;
                                Line line = new Line(p, -Vector3d.YAxis, length);
                                arrowBox.Union(line.BoundingBox);
                                args.Display.DrawLine(line, color, 3);
                                var pt = line.To;
                                Mesh cone = Mesh.CreateFromSphere(new Sphere(pt, line.Length * 0.2), 15, 15);
                                arrowBox.Union(cone.GetBoundingBox(false));
                                cone.VertexColors.CreateMonotoneMesh(color);
                                args.Display.DrawMeshFalseColors(cone);
                            }
                            if (data.ValueZ != null)
                            {
                                var color = Attributes.Selected ? args.WireColour_Selected : Color.SteelBlue;
                                Line line = new Line(p, -Vector3d.ZAxis, length);
                                arrowBox.Union(line.BoundingBox);
                                args.Display.DrawLine(line, color, 3);
                                var pt = line.To;
                                Mesh cone = Mesh.CreateFromSphere(new Sphere(pt, line.Length * 0.2), 15, 15);
                                arrowBox.Union(cone.GetBoundingBox(false));
                                cone.VertexColors.CreateMonotoneMesh(color);
                                args.Display.DrawMeshFalseColors(cone);
                            }
                        }
                    }
                }
            }
            // The inherited preview is drawn after the arrows.
            base.DrawViewportMeshes(args);
        }

        /// <summary>
        /// 支撑几何类型的私有类
        /// </summary>
        private class SupportDisplayItem
        {
            /// <summary>
            /// 显示几何类型
            /// </summary>
            private DisplayGeoType type;

            /// <summary>
            /// Brep
            /// </summary>
            private Brep brep;

            /// <summary>
            /// 点数组
            /// </summary>
            private Point3d[] point3ds;

            /// <summary>
            /// X轴方向位移
            /// </summary>
            private string ux;
            public string ValueX
            {
                get { return ux; }
                set { ux = value; }
            }

            /// <summary>
            /// Y轴方向位移
            /// </summary>
            private string uy;
            public string ValueY
            {
                get { return uy; }
                set { uy = value; }
            }
            /// <summary>
            /// Z轴方向位移
            /// </summary>
            private string uz;
            public string ValueZ
            {
                get { return uz; }
                set { uz = value; }
            }

            // 以下为封装get/set方法
            /// <summary>类型</summary>
            public DisplayGeoType GetDisplayType() { return type; }
            public void SetDisplayType(DisplayGeoType value) { type = value; }

            /// <summary>Brep</summary>
            public Brep GetBrep() { return brep; }
            public void SetBrep(Brep value) { brep = value; }

            /// <summary>Points</summary>
            public Point3d[] GetPoints() { return point3ds; }
            /// <summary>
            /// This is a per-geometry preview record. SolveInstance sets its displacement strings,
            /// its display kind and either anchor points or a Brep, and DrawViewportMeshes reads
            /// them and replaces the points of Brep items on each draw.
            /// </summary>
            public void SetPoints(Point3d[] value) { point3ds = value; }
        }
    }
}
