/*
 * Turns support geometry from a Grasshopper canvas into support records for a planar (2D) model,
 * and draws those supports in the Rhino viewport. SolveInstance matches each input point, curve,
 * closed curve or surface against the node points held in GlobalVariable.VerticesIndex. For each
 * input it emits one SupportsType string that lists the matched node indices with that input's X
 * and Y displacement values. While solving, it also fills two lists shared with
 * DrawViewportMeshes: the matched nodes and one SupportGeometry per drawable support. The drawing
 * pass reads those lists on every redraw, so it always shows the result of the most recent solve.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using MessageBox = System.Windows.MessageBox;

namespace NorraDex
{
    /// <summary>
    /// Abstract base for 2D support components; subclasses supply only the component name and the
    /// tab category, while the nickname, description, subcategory, icon and help pages are fixed
    /// here.
    /// </summary>
    public abstract class Support2D : NorraDex.Attribute.Ameba_Component
    {
        /// <summary>
        /// Stores exposure, icon and help paths in readonly fields because the overriding
        /// properties further down simply return these stored values.
        /// </summary>
        protected Support2D(string name, string category)
            : base(name, "Support2D", "Supported nodes of a 2D mesh", category, "04 Support")
        {
            exposure = GH_Exposure.primary;
            icon = SolverIcons.IconResources.Supports_param;
            helpPathZh = "NorraDex.Support2D.html";
            helpPathEn = "NorraDex.Support2D.html";
        }

        //显示用：点、交线、面；
        private List<SupportGeometry> StructDisplay_lst = new List<SupportGeometry>();
        //全部Node点
        private List<Point3d> AllVerticesPoint_lst = new List<Point3d>();


        /// <summary>
        /// Kept as a field so it persists between solves; each solve overwrites it from input T or
        /// from GlobalVariable.Value.
        /// </summary>
        private double tolerance;

        /// <summary>
        /// Toggled from the context menu; when true, DrawViewportMeshes also draws every node
        /// matched in the last solve.
        /// </summary>
        private bool ShowPoints = false;

        /// <summary>
        /// Rebuilt during each DrawViewportMeshes call and merged into ClippingBox, so the arrows
        /// drawn outside the component's own geometry are not clipped by the viewport.
        /// </summary>
        private BoundingBox arrowBox = BoundingBox.Empty;

        private readonly GH_Exposure exposure;
        private readonly Bitmap icon;
        private readonly string helpPathZh;
        private readonly string helpPathEn;

        #region 继承

        /// <summary>
        /// Inputs 1 and 2 receive a default DisplacementType as persistent data, so they can yield
        /// a value even when nothing is wired to them; only the tolerance input is marked optional.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("支座", "Supp", "支座，指定支座应放置的位置，可以是点或模型线、面", GH_ParamAccess.list);
            DisplacementParameter a = new DisplacementParameter();
            a.SetPersistentData(new DisplacementType());
            pManager.AddParameter(a, "XDisp", "XDisp", "沿X轴方向的位移", GH_ParamAccess.list);
            DisplacementParameter b = new DisplacementParameter();
            b.SetPersistentData(new DisplacementType());
            pManager.AddParameter(b, "YDisp", "YDisp", "沿Y轴方向的位移", GH_ParamAccess.list);
            pManager.AddNumberParameter("阈值", "T", "容差", GH_ParamAccess.item);
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            SupportsParameter a = new SupportsParameter();
            pManager.AddParameter(a, "Ss", "Ss", "平面结构中的支座设置信息", GH_ParamAccess.list);
        }

        /// <summary>
        /// Both display lists are cleared first so that an early return (bad tolerance, wrong
        /// dimension, unmatched support) leaves nothing from the previous solve on screen.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            StructDisplay_lst.Clear();
            AllVerticesPoint_lst.Clear();
            Message = null;

            List<IGH_GeometricGoo> Supp_lst = new List<IGH_GeometricGoo>();
            List<DisplacementType> XDisp_lst = new List<DisplacementType>();
            List<DisplacementType> YDisp_lst = new List<DisplacementType>();
            List<SupportsType> Ss_lst = new List<SupportsType>();
            if (!DA.GetDataList(0, Supp_lst)) return;
            if (!DA.GetDataList(1, XDisp_lst)) return;
            if (!DA.GetDataList(2, YDisp_lst)) return;
            // When T is not supplied, the global default tolerance is used; it is then used only
            // by the open-curve branch below.
            if (!DA.GetData(3, ref tolerance)) { tolerance = GlobalVariable.Value; }
            // A zero tolerance stops the solve with a warning, and no output list is set.
            if (tolerance == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "容差为0，可能无法捕捉点"); return; }

            //不为2D类型的模型，报错
            if (GlobalVariable.Dim == 0)
            {
                // A dimension of 0 is read as "no topology has been built yet", so this is a
                // warning rather than an error.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "模型不包含支座指示，请确认是否将点集连接到“拓扑”电池");
                return;
            }
            // Any dimension other than 2 is rejected, because the output strings carry only X and
            // Y displacement values.
            if (GlobalVariable.Dim != 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "此电池仅用于平面结构节点支撑识别！\r\n检查电池连线，“拓扑”或“刚度”是否连到起一维节点电池上；\r\n若识别三维模型，应使用Supports3D电池；");
                return;
            }

            //拓扑模型中的点及索引
            Dictionary<Point3d, int> EleVerts_dic = GlobalVariable.VerticesIndex;
            // The keys are the node positions and the values are their indices; every branch below
            // looks indices up through this dictionary by exact Point3d key.
            List<Point3d> vertex_lst = EleVerts_dic.Keys.ToList();

            //统计个数
            int PointCount = 0;
            // Per-kind counters feed the component's status message after the loop; closed curves
            // and surfaces both count as faces.
            int LineCount = 0;
            int FaceCount = 0;

            // Each input geometry becomes at most one SupportsType entry, so the output order
            // follows the input order, skipping items that fail to convert.
            for (int i = 0; i < Supp_lst.Count; i++)
            {
               // Displacement lists are matched to supports by index and clamped to their last
               // item; with three supports and XDisp {a, b}, supports 0, 1 and 2 receive a, b and
               // b.
               string x = i >= XDisp_lst.Count - 1 ? XDisp_lst[XDisp_lst.Count - 1].Value : XDisp_lst[i].Value;
               string y = i >= YDisp_lst.Count - 1 ? YDisp_lst[YDisp_lst.Count - 1].Value : YDisp_lst[i].Value;

               // The display record holds the displacement strings so that the drawing pass can
               // decide which arrows to show without reparsing the output.
               SupportGeometry Display_sp = new SupportGeometry { ValueX = x, ValueY = y };

                //转型
                Point3d pt = Point3d.Unset;
                Curve crv = null;
                Line lin = Line.Unset;
                GH_Surface ghSrf = null;
                // Line conversion is tried up front so that an input convertible to a line also
                // counts as an open-curve support in the second branch, even if curve conversion
                // alone fails.
                bool isLine = GH_Convert.ToLine(Supp_lst[i], ref lin, GH_Conversion.Primary);

                // Points are tried first with both primary and secondary conversion, so anything
                // convertible to a point is handled as a single-node support.
                if (GH_Convert.ToPoint3d(Supp_lst[i], ref pt, GH_Conversion.Both))
                {
                    StringBuilder sb_pt = new StringBuilder(5);
                    Point3d closestVertex = default(Point3d);
                    double closestDistance = double.MaxValue; // 初始设置为最大值
                    // Linear search for the nearest node; the tolerance is not applied, so a point
                    // always snaps to some node however far away it is.
                    foreach (Point3d vertex in vertex_lst)
                    {
                        double distance = vertex.DistanceTo(pt);
                        if (distance < closestDistance)
                        {
                            closestDistance = distance;
                            closestVertex = vertex;
                        }
                    }

                    // Entries are joined with a trailing separator; a point at node 5 with x "0"
                    // and y "1" produces "(5、;0;1)".
                    sb_pt.Append(string.Format("{0}、", EleVerts_dic[closestVertex]));
                    AllVerticesPoint_lst.Add(closestVertex);
                    if (sb_pt.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "支座输入值不是有效的模型或者几何，检查与输入节点是否相交；");
                        return;
                    }

                    Ss_lst.Add(new SupportsType(String.Format("({0};{1};{2})", sb_pt, x, y)));

                    // The arrows are drawn at the input point itself, not at the snapped node;
                    // that node is recorded separately for the ShowPoints overlay.
                    Display_sp.SetPoints(new Point3d[] { pt });
                    Display_sp.SetGeoType(DisplayGeoType.Point);
                    StructDisplay_lst.Add(Display_sp); PointCount++;
                }
                else if (GH_Convert.ToCurve(Supp_lst[i], ref crv, GH_Conversion.Primary) | isLine)
                {
                    if (isLine)
                        crv = lin.ToNurbsCurve();
                    StringBuilder sb_crv = new StringBuilder(5);
                    foreach (Point3d vertex in vertex_lst)
                    {
                        //判断位置
                        double t;
                        // A node is taken when it lies within the tolerance of the curve; several
                        // nodes may match, for example "(2、3、4、;0;0)".
                        if (crv.ClosestPoint(vertex, out t, tolerance))
                        {
                            sb_crv.Append(String.Format("{0}、", EleVerts_dic[vertex]));
                            AllVerticesPoint_lst.Add(vertex);
                        }
                    }
                    // A single support that matches no node aborts the whole solve, discarding the
                    // supports already collected in this run.
                    if (sb_crv.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "支座输入值不是有效的模型或者几何，检查与输入节点是否相交；");
                        return;
                    }

                    Ss_lst.Add(new SupportsType(String.Format("({0};{1};{2})", sb_crv, x, y)));

                    //提出点
                    Point3d[] uniformParams;
                    // Splitting into 4 segments with end points included gives 5 points along the
                    // curve, and an arrow pair is drawn at each of them.
                    crv.DivideByCount(4, true, out uniformParams);
                    Display_sp.SetPoints(uniformParams);
                    Display_sp.SetGeoType(DisplayGeoType.Curve);
                    StructDisplay_lst.Add(Display_sp); LineCount++;
                }
                else if (GH_Convert.ToCurve(Supp_lst[i], ref crv, GH_Conversion.Both))
                {
                    // Only closed curves are treated as regions; an open curve reaching this
                    // branch adds nothing and raises no message.
                    if (crv.IsClosed)
                    {
                        StringBuilder sb_crv = new StringBuilder(5);
                        foreach (Point3d vertex in vertex_lst)
                        {
                            // Only PointContainment.Inside counts, so nodes lying exactly on the
                            // boundary are excluded.
                            bool intersect = (crv.Contains(vertex) == PointContainment.Inside);
                            if (intersect)
                            {
                                AllVerticesPoint_lst.Add(vertex);
                                sb_crv.Append(String.Format("{0}、", EleVerts_dic[vertex]));
                            }
                        }
                        if (sb_crv.Length == 0)
                        {
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "支座输入值不是有效的模型或者几何，检查与输入节点是否相交；"); return;
                        }

                        Ss_lst.Add(new SupportsType(String.Format("({0};{1};{2})", sb_crv, x, y)));

                        //添加面
                        Brep srf = null;
                        // The region is drawn only if the input also converts to a Brep; otherwise
                        // its nodes still reach the output but nothing is drawn and the face count
                        // is not raised.
                        if (GH_Convert.ToBrep(Supp_lst[i], ref srf, GH_Conversion.Both))
                        {
                            Display_sp.SetGeoType(DisplayGeoType.Surface);
                            Display_sp.SetBrep(srf);
                            StructDisplay_lst.Add(Display_sp); FaceCount++;
                        }
                    }

                }
                else if (GH_Convert.ToGHSurface(Supp_lst[i], GH_Conversion.Both, ref ghSrf))
                {
                    StringBuilder sb_srf = new StringBuilder(5);
                    foreach (Point3d vertex in vertex_lst)
                    {
                        //判断位置
                        Point3d point = ghSrf.Value.ClosestPoint(vertex);
                        // Surface matching uses the Rhino document's absolute tolerance instead of
                        // input T, so T has no effect on surface supports.
                        if (vertex.DistanceTo(point) <= RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                        {
                            AllVerticesPoint_lst.Add(vertex);
                            sb_srf.Append(String.Format("{0}、", EleVerts_dic[vertex]));
                        }
                    }
                    if (sb_srf.Length == 0)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "支座输入值不是有效的模型或者几何，检查与输入节点是否相交；"); return;
                    }

                    Ss_lst.Add(new SupportsType(String.Format("({0};{1};{2})", sb_srf, x, y)));

                    //添加面
                    Brep srf = null;
                    if (GH_Convert.ToBrep(Supp_lst[i], ref srf, GH_Conversion.Both))
                    {
                        Display_sp.SetGeoType(DisplayGeoType.Surface);
                        Display_sp.SetBrep(srf);
                        StructDisplay_lst.Add(Display_sp); FaceCount++;
                    }
                }
                else
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "输入值不是有效的模型或者几何");
            }

            // Chooses a constraint label from the point and line counts; the fragment list below
            // replaces it whenever any count is non-zero.
            if (LineCount != 0 || PointCount != 0)
            {
                if (LineCount != 0 && PointCount == 0)
                    Message = "线约束";
                else if (PointCount != 0 && LineCount == 0)
                    Message = "点约束";
                else
                    Message = "约束";
            }

            // Builds a count summary such as "2点；1线" joined with a full-width semicolon; kinds
            // with a count of zero are left out.
            List<string> fragments = new List<string>();
            if (PointCount != 0)
            {
                fragments.Add(string.Format("{0}点", PointCount));
            }
            if (LineCount != 0)
            {
                fragments.Add(string.Format("{0}线", LineCount));
            }
            if (FaceCount != 0)
            {
                fragments.Add(string.Format("{0}面", FaceCount));
            }

            if (fragments.Any())
            {
                Message = String.Join("；", fragments);
            }

            // The output is set only when the loop finishes; every warning-and-return path above
            // leaves the output unset.
            DA.SetDataList(0, Ss_lst);
        }
        #endregion

        #region 菜单
        /// <summary>
        /// The menu text and icon reflect the current ShowPoints state, so the same item switches
        /// the overlay on or off.
        /// </summary>
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            //点显示
            Menu_AppendItem(menu, ShowPoints ? "关闭节点识别显示" : "开启节点识别显示", ToggleShowPoints, ShowPoints ? SolverIcons.IconResources.GetToggleOnBitmap() : SolverIcons.IconResources.GetToggleOffBitmap());
            base.AppendAdditionalMenuItems(menu);
        }

        private void ToggleShowPoints(object sender, EventArgs e)
        {
            // The undo record is made before the toggle, so the toggle can be undone.
            RecordUndoEvent("开启节点识别显示");
            if (ShowPoints)
            {
                ShowPoints = false;
            }
            else
            {
                ShowPoints = true;
            }
            // Expiring the solution forces a recompute and a redraw, so the overlay change shows
            // up immediately.
            ExpireSolution(true);
        }
        #endregion

        #region 显示

        public override GH_Exposure Exposure => exposure;

        protected override Bitmap Icon => icon;

        public override Bitmap Icon_64x64 => SolverIcons.IconResources.GetSupport2DBitmap64();

        protected override string HelpPath_zh => helpPathZh;
        protected override string HelpPath_en => helpPathEn;

        /// <summary>
        /// Reads the arrowBox left by the previous draw, which is how arrows outside the base
        /// geometry stay inside the viewport's clipping range.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get { var box = base.ClippingBox; box.Union(arrowBox); return box; }
        }

        //重绘
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            arrowBox = BoundingBox.Empty;
            // Nothing is drawn when input 0 has no wired sources, even if data remains from an
            // earlier solve.
            if (Params.Input[0].SourceCount != 0)
            {
                if (ShowPoints)
                {
                    //绘制所有可用的点
                    args.Display.DrawPoints(AllVerticesPoint_lst, PointStyle.Simple, 4, System.Drawing.Color.OrangeRed);
                }

                //绘制约束
                double displaylength = AmebaMesh.BrepSize * 0.025;
                foreach (SupportGeometry structdisplay in StructDisplay_lst)
                {
                    if (structdisplay.GetGeoType() == DisplayGeoType.Surface)
                    {
                        // Face supports get their arrow points rebuilt from the Brep vertices on
                        // every redraw; if none come back, the area centroid is used as a single
                        // anchor point.
                        structdisplay.SetPoints(structdisplay.GetBrep().DuplicateVertices());
                        if (structdisplay.GetPoints() == null || structdisplay.GetPoints().Count() == 0)
                            structdisplay.SetPoints(new Point3d[] { AreaMassProperties.Compute(structdisplay.GetBrep()).Centroid });
                    }
                 
                    // Open-region supports that reach this point without a Brep, or never had
                    // points set, have null points and are skipped.
                    if (structdisplay.GetPoints() != null)
                    {
                        //在视图中绘制X放心的两个方向约束
                        if (structdisplay.ValueX != "0")
                        {
                            // Selected components draw in the viewport's selection colour;
                            // otherwise X arrows are red and Y arrows are forest green.
                            System.Drawing.Color DispXColor = Attributes.Selected ? args.WireColour_Selected : System.Drawing.Color.Red;
                            foreach (Point3d pt in structdisplay.GetPoints())
                            {
                                //视图中显示长度、方向、颜色
                                Line lin = new Line(pt, -Vector3d.XAxis, displaylength);
                                arrowBox.Union(lin.BoundingBox);

                                args.Display.DrawLine(lin, DispXColor, 3);
                                //约束的方向
                                Mesh tempMesh_1 = Mesh.CreateFromSphere(new Sphere(lin.To, lin.Length * 0.2), 15, 15);
                                tempMesh_1.VertexColors.CreateMonotoneMesh(DispXColor);
                                args.Display.DrawMeshFalseColors(tempMesh_1);
                            }
                        }
                        if (structdisplay.ValueY != "0")
                        {
                            System.Drawing.Color DispYColor = Attributes.Selected ? args.WireColour_Selected : System.Drawing.Color.ForestGreen;
                            foreach (Point3d pt in structdisplay.GetPoints())
                            {
                                // Same construction as the X arrow, but along negative Y.
                                Line lin = new Line(pt, -Vector3d.YAxis, displaylength);
                                arrowBox.Union(lin.BoundingBox);

                                args.Display.DrawLine(lin, DispYColor, 3);
                                Mesh tempMesh_2 = Mesh.CreateFromSphere(new Sphere(lin.To, lin.Length * 0.2), 15, 15);
                                tempMesh_2.VertexColors.CreateMonotoneMesh(DispYColor);
                                args.Display.DrawMeshFalseColors(tempMesh_2);
                            }
                        }
                    }
                }
            }

            // The base drawing runs after the arrows so that the component's own preview is still
            // rendered.
            base.DrawViewportMeshes(args);
        }
        #endregion

        /// <summary>
        /// Display-only record for one support: the kind of geometry, the anchor points for arrows,
        /// an optional Brep for faces, and the X and Y displacement strings.
        /// </summary>
        class SupportGeometry
        {
            private DisplayGeoType DisplayType { get; set; }
            private Point3d[] UniformPoints;
            private Brep Srf { get; set; }

            private string Uxvalue;

            private string Uyvalue;



            public DisplayGeoType GetGeoType() { return DisplayType; }
            public void SetGeoType(DisplayGeoType value) { DisplayType = value; }
            /// <summary>
            /// Returns the array stored by reference; face supports replace it on each redraw,
            /// while point and curve supports keep the array set during the solve.
            /// </summary>
            public Point3d[] GetPoints() { return UniformPoints; }
            public void SetPoints(Point3d[] value) { UniformPoints = value; }

            public Brep GetBrep() { return Srf; }
            public void SetBrep(Brep value) { Srf = value; }

            public string ValueX { get { return Uxvalue; } set { Uxvalue = value; } }

            public string ValueY { get { return Uyvalue; } set { Uyvalue = value; } }
        }
    }
}
