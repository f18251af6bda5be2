/*
 * Turns a list of lines and planes into one text output, one comma-separated row per usable item,
 * and appends the plane spacing as a final "Distance=" row. Each item is tried as a line first and
 * then as a plane; any other item raises a warning and is skipped. The spacing comes from the
 * optional Distance input or, when that is unwired, from GlobalVariable.Value, and a zero fallback
 * stops the solve.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace NorraDex
{
    /// <summary>
    /// 模型对称工具
    /// </summary>
    public abstract class Symmetry : NorraDex.Attribute.Ameba_Component
    {
        protected Symmetry(string name, string category)
            : base(name, "Symmetry", "Symmetry of the optimisation", category, "00 Tool") { }

        /// <summary>
        /// Both help paths point at the same page.
        /// </summary>
        private readonly string helpPathZh = @"NorraDex.Symmetry.html";
        private readonly string helpPathEn = @"NorraDex.Symmetry.html";

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

            pManager.AddGeometryParameter("Geometry", "Geometry", "输入结点线或者平面", GH_ParamAccess.list);
            pManager.AddNumberParameter("Distance", "Distance", "输入对称物理平面之间的距离", GH_ParamAccess.item);
            // Optional, so the component can solve with Distance unwired and use the global
            // fallback instead.
            pManager[1].Optional = true;


        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Emits a single text item that holds every row joined by newlines.
            pManager.AddTextParameter("Geometry", "Geometry", @"将结点传到下一个组件中，格式为a,b,c,d,e,f将返回n组这样的结果a,b为Point2d
且所表达的是a，b中心点origin的某一坐标,将平面坐标的距离倍数化到原平面上", GH_ParamAccess.item);



        }
        public override GH_Exposure Exposure
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GH_Exposure.secondary;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<object> Geometry = new List<object>();
            double distance = 0;

            if (!DA.GetDataList(0, Geometry)) return;
            // GetData fails when Distance has no value; only then is GlobalVariable.Value read and
            // checked for zero. A wired value, including 0, is used as given.
            if (!DA.GetData(1, ref distance))
            {
                distance = GlobalVariable.Value;
                if (distance == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "请给定输入平面之间的距离");
                    return;
                }
            }

            string resultString = null;
            // Every row except the one for the last item gets a trailing newline, so rows are
            // separated without one at the end.
            for (int i = 0; i < Geometry.Count; i++)
            {
                Plane plane = Plane.Unset;
                Line line = Line.Unset;
                // The line conversion is tried first, so an item that converts to both a line and
                // a plane is written as a line row.
                if ((GH_Convert.ToLine(Geometry[i], ref line, GH_Conversion.Secondary)))
                {
                    if (i == Geometry.Count - 1)
                    {
                        // Only X and Y of each end are written; e.g. a line from (0,0,5) to
                        // (1,2,5) gives "0,0,1,2".
                        resultString += string.Format("{0},{1},{2},{3}", line.From.X, line.From.Y, line.To.X, line.To.Y);//1,1,1,2  只包含两个坐标
                    }
                    else
                    {
                        resultString += string.Format("{0},{1},{2},{3}", line.From.X, line.From.Y, line.To.X, line.To.Y) + "\n";//1,1,1,2  只包含两个坐标
                    }
                }
                else if ((GH_Convert.ToPlane(Geometry[i], ref plane, GH_Conversion.Secondary)))
                {
                    if (i == Geometry.Count - 1)
                    {
                        // Plane rows hold the normal and then the origin; the world XY plane moved
                        // to (0,0,3) gives "0,0,1,0,0,3".
                        resultString += string.Format("{0},{1},{2},{3},{4},{5}", plane.ZAxis.X, plane.ZAxis.Y, plane.ZAxis.Z, plane.OriginX, plane.OriginY, plane.OriginZ);
                    }
                    else
                    {
                        resultString += string.Format("{0},{1},{2},{3},{4},{5}", plane.ZAxis.X, plane.ZAxis.Y, plane.ZAxis.Z, plane.OriginX, plane.OriginY, plane.OriginZ) + "\n";
                    }
                }

                else
                {
                    // The warning is added once for each failing item, and the skipped item adds
                    // no row, so there can be fewer rows than inputs.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "请参照第一个编号结点输入格式输入");//输入格式包括平面法向量和零点坐标型  x,y,z,Ox,Oy,Oz->变量取名distance
                }
            }
            // Distance always ends up as the last line. With no usable items the output is only a
            // newline followed by "Distance=" and the value, e.g. "\nDistance=2". A row's newline
            // left by a skipped last item is trimmed, so no empty row comes before it.
            resultString = string.Format("{0}" + "\n" + "Distance=" + "{1}", resultString?.TrimEnd('\n'), distance); //两个%0,%1%为占位符

            // Example: one line from (0,0) to (1,2) with distance 2 gives "0,0,1,2\nDistance=2".
            DA.SetData(0, resultString);

        }
        protected override Bitmap Icon
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return SolverIcons.IconResources.Symmetry;
            }
        }

        public override Bitmap Icon_64x64
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return SolverIcons.IconResources.GetSymmetryBitmap64();
            }
        }



        protected override string HelpPath_zh => helpPathZh;

        protected override string HelpPath_en => helpPathEn;
    }
}
