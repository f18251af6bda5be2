/*
 * Turns geometry drawn on a 2D deck mesh into nodal loads by finding mesh vertices that a point,
 * curve, closed region or surface covers, and by writing one load string per input that lists
 * those vertices and the force each receives. SolveInstance reads the shared vertex lookup and
 * dimension flag from GlobalVariable and rejects the solve unless the mesh is 2D. It fills
 * loadEntries and matchedPoints, and the viewport drawing later reads those fields to place arrows
 * and vertex markers. Arrow bounds gathered while drawing feed ClippingBox, so the preview is not
 * clipped.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using System ;
using System.Drawing ;
using System.Collections.Generic ;
using System.Threading.Tasks ;
using NorraDex.Attribute ;
using Newtonsoft.Json ;
using System.Linq;
using System.Text;
using System.Windows.Forms ;

namespace NorraDex
{
    public abstract class Load2D:Ameba_Component
    {
        protected Load2D(string name, string category)
            : base(name, "Load2D", "Loads on the nodes of a 2D mesh", category, "03 Load") { }

        /// <summary>
        /// One entry per accepted input geometry, holding the raw Fx/Fy and the shape to draw. The
        /// list is rebuilt on every solve and read only by DrawViewportWires.
        /// </summary>
        List<LoadEntry> loadEntries = new List<LoadEntry>() ;
        /// <summary>
        /// Every mesh vertex matched by any input, in match order, so a vertex hit by two inputs
        /// appears twice. It is drawn as X markers when showArrow is on.
        /// </summary>
        List<Point3d> matchedPoints = new List<Point3d>() ;
        /// <summary>
        /// Kept as a field so the drawing pass can skip arrows when the last solve had epsilon 0.
        /// </summary>
        double epsilon ;
        bool showArrow = false ;
        /// <summary>
        /// Grown during DrawViewportWires for point and curve arrows only. It is reset at the start
        /// of each draw.
        /// </summary>
        BoundingBox arrowBox = BoundingBox.Empty ;
        protected override void RegisterInputParams ( GH_InputParamManager pManager )
        {
            pManager.AddGeometryParameter ( "Geometry" , "Geometry" , "Geometry with the load attached" , GH_ParamAccess.list ) ;
            pManager.AddNumberParameter ( "Fx" , "Fx" , "Load in X direction" , GH_ParamAccess.list , 0 ) ;
            pManager.AddNumberParameter ( "Fy" , "Fy" , "Load in Y direction" , GH_ParamAccess.list , 0 ) ;
            pManager.AddNumberParameter ( "Epsilon" , "Epsilon" , "Max distance between input geometry and deck vertices" , GH_ParamAccess.item ) ;

            // Only Epsilon is optional, so a missing value falls back to GlobalVariable.Value in
            // SolveInstance.
            Params.Input[ 3 ].Optional = true ;
        }

        protected override void RegisterOutputParams ( GH_OutputParamManager pManager )
        {
            LoadParameter load = new LoadParameter ( ) ;
            pManager.AddParameter ( load , "Load" , "Ld" , "Load" , GH_ParamAccess.list ) ;
        }

        protected override void SolveInstance ( IGH_DataAccess DA )
        {
            // Clearing here stops arrows and markers from an earlier solve surviving a solve that
            // returns early.
            loadEntries.Clear ( ) ;
            matchedPoints.Clear ( ) ;
            Message = null ;
            List<double> force_x = new List<double> ( ) ;
            List<double> force_y = new List<double> ( ) ;
            List<IGH_GeometricGoo> geometry_list = new List<IGH_GeometricGoo> ( ) ;
            List<LoadType> Ld = new List<LoadType> ( ) ;

            if ( ! DA.GetDataList<IGH_GeometricGoo> ( 0 , geometry_list ) ) return ;
            if ( ! DA.GetDataList ( 1 , force_x ) ) return ;
            if ( ! DA.GetDataList ( 2 , force_y ) ) return ;
            // With no Epsilon input, GlobalVariable.Value is used. A zero result from either
            // source stops the solve with a warning.
            if ( ! DA.GetData ( 3 , ref epsilon ) ) epsilon = GlobalVariable.Value ;
            if ( epsilon == 0 ) 
            {
                AddRuntimeMessage ( GH_RuntimeMessageLevel.Warning , "Epsilon can not be 0." ) ;
                return ;
            }

            // Dim 0 means no deck mesh has set up the shared state yet. Any value other than 2 is
            // refused, because only X and Y forces are handled.
            if ( GlobalVariable.Dim == 0 ) 
            {
                AddRuntimeMessage ( GH_RuntimeMessageLevel.Warning , "Please add dk component." ) ;
                return ;
            }
            if ( GlobalVariable.Dim != 2 )
            {
                AddRuntimeMessage ( GH_RuntimeMessageLevel.Error , "This is a AMEBA/2D component, please use AMEBA/3D component in other cases" ) ;
                return ;
            }

            // Keys are the deck vertices and values their node numbers, which become the "ptN"
            // labels in the load strings.
            Dictionary<Point3d , int> pointIndices = GlobalVariable.VerticesIndex ;
            List<Point3d> vertices = pointIndices.Keys.ToList ( ) ;

            int point_count = 0 ;
            int curve_count = 0 ;
            int surface_count = 0 ;

            for ( int i = 0 ; i < geometry_list.Count ; i ++ )
            {
                // Force lists shorter than the geometry list repeat their last value. For example,
                // with Fx = {5, 7} and three geometries, the inputs get 5, 7 and 7.
                double fx = i >= force_x.Count - 1 ? force_x[ force_x.Count - 1 ] : force_x[ i ] ;
                double fy = i >= force_y.Count - 1 ? force_y[ force_y.Count - 1 ] : force_y[ i ] ;
                LoadEntry res = new LoadEntry ( ) { ForceX = fx , ForceY = fy } ;

                Point3d point = Point3d.Unset ;
                Curve curve = null ;
                Line line = Line.Unset ;
                GH_Surface surface = null ;
                // The line test runs before the branch chain so a line-like input that fails
                // primary curve conversion still reaches the curve branch.
                bool is_line = GH_Convert.ToLine ( geometry_list[ i ] , ref line , GH_Conversion.Primary ) ;
                // Points are tried first, so anything convertible to a point never reaches the
                // curve or surface branches.
                if ( GH_Convert.ToPoint3d ( geometry_list[ i ] , ref point , GH_Conversion.Both ) )
                {
                    StringBuilder info = new StringBuilder ( 5 ) ;
                    Point3d point_near_singnal = new Point3d ( ) ;
                    double min_distance = Double.MaxValue ;
                    // Picks the nearest vertex by plain distance, with no epsilon cutoff, so a
                    // point always maps to exactly one vertex when the mesh has any.
                    foreach ( var point_to_compare in vertices )
                    {
                        double distance = point_to_compare.DistanceTo ( point ) ;
                        if ( distance < min_distance )
                        {
                            min_distance = distance ;
                            point_near_singnal = point_to_compare ;
                        }
                    }
                    info.Append ( $"pt{pointIndices[point_near_singnal]} " ) ;
                    matchedPoints.Add(point_near_singnal);
                    if ( info.Length == 0 ) {
                        AddRuntimeMessage ( GH_RuntimeMessageLevel.Warning , "No matching was found" ) ;
                        return ;
                    }

                    Ld.Add ( new LoadType ( $"{info} Fx {fx} Fy {fy}" ) ) ;

                    // The drawn location is the input point itself, not the matched vertex.
                    res.SetPoints ( new Point3d[] { point } ) ;
                    res.SetDisplayType ( DisplayGeoType.Point ) ;
                    loadEntries.Add(res);
                    point_count ++ ;
                }
                else if ( GH_Convert.ToCurve ( geometry_list[ i ] , ref curve , GH_Conversion.Primary ) || is_line )
                {
                    // A line is turned into a NURBS curve so the ClosestPoint, GetLength and
                    // DivideByCount calls below work on it.
                    if ( is_line ) curve = line.ToNurbsCurve ( ) ;
                    int curves_exist = 0 ;
                    StringBuilder info = new StringBuilder ( 5 ) ;


                    foreach ( var point_to_compare in vertices )
                    {
                        // ClosestPoint with a maximum distance returns true only when the vertex
                        // lies within epsilon of the curve, so epsilon sets the capture width.
                        bool flag = curve.ClosestPoint ( point_to_compare , out double t , epsilon ) ;
                        if ( flag )
                        {
                            info.Append ( $"pt{pointIndices[point_to_compare]} " ) ;
                            matchedPoints.Add(point_to_compare);
                            curves_exist++ ;
                        }
                    }
                    // A warning followed by return ends the whole solve, so later geometry is
                    // skipped and the Load output is not set for this run.
                    if ( info.Length == 0 ) {
                        AddRuntimeMessage ( GH_RuntimeMessageLevel.Warning , "No matching was found" ) ;
                        return ;
                    }

                    // The force is treated per unit length and spread evenly over the captured
                    // vertices. For example, Fx 10 on a curve of length 4 that captures 5 vertices
                    // gives 8 per vertex.
                    Ld.Add ( new LoadType ( $"{info} Fx {fx * curve.GetLength() / curves_exist } Fy {fy * curve.GetLength() / curves_exist }" ) ) ;

                    res.SetDisplayType ( DisplayGeoType.Curve ) ;
                    // Dividing into 4 segments with ends included gives 5 points, one arrow each
                    // in the preview.
                    curve.DivideByCount ( 4 , true , out Point3d[] divpoints ) ;
                    res.SetPoints ( divpoints ) ;
                    loadEntries.Add(res);
                    curve_count ++ ;
                }
                // 有面积
                else if ( GH_Convert.ToCurve ( geometry_list[ i ] , ref curve , GH_Conversion.Both ) )
                {
                    // An open curve that reaches this branch adds no load, no display entry and no
                    // warning.
                    if ( curve.IsClosed )
                    {
                        // The area is computed on a worker task while the vertices are tested, and
                        // then awaited before it is used.
                        Task < double > areaTask = Task.Run ( ( ) => AreaMassProperties.Compute ( curve ).Area ) ;
                        StringBuilder info = new StringBuilder ( 5 ) ;
                        int count = 0 ;
                        foreach ( var point_to_compare in vertices )
                        {
                            // Only strictly Inside counts, so vertices lying on the boundary curve
                            // are not loaded.
                            if ( curve.Contains ( point_to_compare ) == PointContainment.Inside )
                            {
                                matchedPoints.Add ( point_to_compare ) ;
                                info.Append ( $"pt{pointIndices[point_to_compare]} " ) ;
                                count ++ ;
                            }
                        }
                        if ( info.Length == 0 ) 
                        {
                            AddRuntimeMessage ( GH_RuntimeMessageLevel.Warning , "No matching was found" ) ;
                            return ;
                        }

                        areaTask.Wait ( ) ;
                        // The force is treated per unit area and split evenly. For example, Fx 2
                        // over an area of 6 with 3 inside vertices gives 4 per vertex.
                        Ld.Add ( new LoadType ( $"{info} Fx {fx * areaTask.Result / count } Fy {fy * areaTask.Result / count }" ) ) ;

                        Brep curveBrep = null ;
                        // The load string is already added above. If Brep conversion fails, the
                        // load is still output but nothing is drawn or counted for this region.
                        if ( GH_Convert.ToBrep ( geometry_list[ i ] , ref curveBrep , GH_Conversion.Both ) )
                        {
                            res.SetDisplayType ( DisplayGeoType.Surface ) ;
                            res.SetBrep ( curveBrep ) ;
                            loadEntries.Add(res);
                            surface_count ++ ;
                        }
                    }

                }
                else if ( GH_Convert.ToGHSurface ( geometry_list[ i ] , GH_Conversion.Both , ref surface ) )
                {
                    Task<double> areaTask = Task.Run ( ( ) => AreaMassProperties.Compute ( surface.Value ).Area ) ;
                    StringBuilder info = new StringBuilder ( 5 ) ;
                    int count = 0 ;
                    foreach ( var point_on_brep in vertices ) 
                    {
                        // A vertex is matched when its closest surface point lies within the
                        // active document's absolute tolerance. Epsilon plays no part here.
                        Point3d closest_point = surface.Value.ClosestPoint ( point_on_brep ) ;
                        if ( point_on_brep.DistanceTo ( closest_point ) <= RhinoDoc.ActiveDoc.ModelAbsoluteTolerance ) 
                        {
                            matchedPoints.Add ( point_on_brep ) ;
                            info.Append ( $"pt{pointIndices[point_on_brep]} " ) ;
                            count ++ ;
                        }
                    }
                    if ( info.Length == 0 )
                    {
                        AddRuntimeMessage ( GH_RuntimeMessageLevel.Warning , "No matching was found" ) ;
                        return ;
                    }

                    areaTask.Wait ( ) ;
                    // The same per-area split as the closed-curve branch, using the surface area.
                    Ld.Add ( new LoadType ( $"{info} Fx {fx*areaTask.Result/count} Fy {fy*areaTask.Result/count}" ) ) ;

                    Brep brep = null ;
                    if ( GH_Convert.ToBrep ( geometry_list[ i ] , ref brep , GH_Conversion.Both ) )
                    {
                        res.SetDisplayType ( DisplayGeoType.Surface ) ;
                        res.SetBrep ( brep ) ;
                        loadEntries.Add(res);
                        surface_count ++ ;
                    }
                }
                else
                {
                    // Unconvertible input only warns, and the loop goes on with the next geometry.
                    AddRuntimeMessage ( GH_RuntimeMessageLevel.Warning , "Error, can not convert the input" ) ;
                }
            }

            List<string> messages = new List<string> ( ) ;

            // The counts reflect display entries created, so a surface whose Brep conversion
            // failed is not counted.
            if ( point_count != 0 ) messages.Add ( $"Find {point_count} Point" ) ;
            if ( curve_count != 0 ) messages.Add ( $"Find {curve_count} Curve" ) ;
            if ( surface_count != 0 ) messages.Add ( $"Find {surface_count} Surface" ) ;
            if ( messages.Any() ) Message = String.Join ( " " , messages ) ;
            // Ld holds one string per successful input, in input order. An open curve in the
            // closed-curve branch contributes none.
            DA.SetDataList ( 0 , Ld ) ;
        }

        public override void AppendAdditionalMenuItems ( ToolStripDropDown menu )
        {
            Menu_AppendSeparator ( menu ) ;

            // The menu label and icon reflect the current state, so the item reads "Hide" while
            // the markers are shown.
            Menu_AppendItem ( menu , showArrow ? "Hide the arrow" : "Show the arrow" , ToggleArrow , showArrow ? SolverIcons.IconResources.GetToggleOnBitmap ( ) : SolverIcons.IconResources.GetToggleOffBitmap ( ) ) ;

            base.AppendAdditionalMenuItems ( menu ) ;
        }
        private void ToggleArrow ( object e , EventArgs f )
        {
            // Recording undo before the change lets Grasshopper undo the toggle.
            RecordUndoEvent ( "Show the arrow" ) ;
            if ( showArrow ) { showArrow = false ; }
            else { showArrow = true ; }
            // Expiring the solution recomputes and triggers a redraw, so the new showArrow state
            // appears in the viewport.
            ExpireSolution ( true ) ;
        }
        public override BoundingBox ClippingBox
        {
            // The union with arrowBox keeps arrow tips that stick out past the input geometry from
            // being clipped.
            get { var box = base.ClippingBox ; box.Union ( arrowBox ) ; return box ; }
        }
        public override void DrawViewportWires ( IGH_PreviewArgs args )
        {
            // Reset on every draw so the box tracks only the arrows drawn in this pass. It stays
            // empty when the geometry input has no data.
            arrowBox = BoundingBox.Empty ;
            if ( Params.Input[ 0 ].VolatileDataCount != 0 )       // 第一个输入参数
            {
                // showArrow governs only the X markers on matched vertices. The load arrows below
                // are drawn either way.
                if ( showArrow ) 
                {
                    args.Display.DrawPoints ( matchedPoints , PointStyle.X , 4 , Color.OrangeRed ) ;
                }
                // Arrow length scales with the mesh size. For example, a BrepSize of 100 gives
                // arrows 5 long with 1-unit heads.
                double brep_size = AmebaMesh.BrepSize ;
                foreach ( var item in loadEntries ) 
                {
                    // epsilon is the value left by the last solve, so it stays 0 after a solve
                    // stopped on a zero epsilon.
                    if ( epsilon != 0 )       // 如果传进来的力的epsilon不为0
                    {
                        if ( item.ForceX != 0 || item.ForceY != 0 )       // 如果力大小有一个不为0
                        {
                            // 画箭头
                            Vector3d t1 = Vector3d.XAxis * item.ForceX ;
                            Vector3d t2 = Vector3d.YAxis ;
                            t2 *= item.ForceY ;
                            Vector3d sum_of_forces = t1 + t2 ;
                            // Only the direction of the force is kept after unitizing. Every arrow
                            // has the same length whatever the force magnitude.
                            sum_of_forces.Unitize ( ) ;
                            sum_of_forces *= ( brep_size * 0.05 ) ;
                            if ( item.GetDisplayType() == DisplayGeoType.Surface )
                            {
                                Brep brep = item.GetBrep ( ) ;
                                // The line runs from the centroid against the force. Flipping it
                                // then puts the arrowhead on the centroid, pointing along the
                                // force.
                                Line arrow_line = new Line ( AreaMassProperties.Compute(brep).Centroid , -sum_of_forces ) ;
                                arrow_line.Flip () ;
                                Color wire_color = Attributes.Selected ? args.WireColour_Selected : Color.SteelBlue ;
                                Color arrow_color = Attributes.Selected ? args.WireColour_Selected : Color.FromArgb ( 50 , 50 , 50 ) ;
                                // Surface arrows are not added to arrowBox, unlike the point and
                                // curve arrows.
                                args.Display.DrawLineArrow ( arrow_line , arrow_color , 2 , arrow_line.Length * 0.2 ) ;
                                args.Display.DrawBrepWires( brep , wire_color ) ;
                            }
                            else 
                            {
                                foreach ( Point3d point in item.GetPoints( ) )       // 为曲线上，面上每一个点绘制力
                                {
                                    // The line starts at the point and runs against the force.
                                    // Flip below moves the arrowhead onto the point, pointing in
                                    // the force direction.
                                    Line arrow_line = new Line ( point , -sum_of_forces ) ;                   // 创建一条短线
                                    arrow_line.Flip ( ) ;
                                    arrowBox.Union(arrow_line.BoundingBox);
                                    Color arrow_color = Attributes.Selected ? args.WireColour_Selected : Color.FromArgb ( 50 , 50 , 50 ) ;
                                    args.Display.DrawLineArrow ( arrow_line , arrow_color , 2 , arrow_line.Length * 0.2 ) ;
                                }
                            }
                        }
                    }
                }
            }
        }

        public override GH_Exposure Exposure => GH_Exposure.primary ;
        protected override Bitmap Icon => SolverIcons.IconResources.ZEMAU7MdN0 ( ) ;
        public override Bitmap Icon_64x64 => SolverIcons.IconResources.GetLoad2DBitmap64 ( ) ;
        protected override string HelpPath_zh => @"https://help.example/wiki/load-2d-zh" ;
        protected override string HelpPath_en => @"https://help.example/wiki/load-2d-en" ;

        /// <summary>
        /// Holds per-input preview data only. ForceX and ForceY hold the raw input values, not the
        /// per-vertex shares written into the load strings.
        /// </summary>
        private class LoadEntry
        {
            //显示什么样的物体
            DisplayGeoType displayType ;
            //物体的坐标点
            Point3d[] points ;
            /// <summary>
            /// Set only for surface-type entries. Point and curve entries leave it null and rely on
            /// points.
            /// </summary>
            Brep brep ;
            //x方向力
            double forceX ;
            /// <summary>
            /// Raw Fy for this input, paired with forceX to set the arrow direction.
            /// </summary>
            double forceY ;

            /// <summary>
            /// DrawViewportWires branches on this value: Surface draws the Brep and one centroid
            /// arrow, and any other value draws an arrow at each stored point.
            /// </summary>
            public DisplayGeoType GetDisplayType()
            {
                return displayType ;
            }
            public void SetDisplayType(DisplayGeoType _DisplayTyper )
            {
                displayType  = _DisplayTyper ;
            }
            /// <summary>
            /// Null for surface entries, which set only the Brep.
            /// </summary>
            public Point3d[] GetPoints()
            {
                return points;
            }
            /// <summary>
            /// Point entries store the one input point, and curve entries store the five division
            /// points.
            /// </summary>
            public void SetPoints( Point3d[] value)
            {
                points  = value ;
            }
            public Brep GetBrep()
            {
                return brep;
            }
            /// <summary>
            /// Must be set for Surface entries, because the drawing code calls
            /// AreaMassProperties.Compute on it.
            /// </summary>
            public void SetBrep(Brep value )
            {
                brep  = value ;
            }
            /// <summary>
            /// Zero together with ForceY suppresses the arrow for this entry.
            /// </summary>
            public double ForceX
            {
                get
                {
                    return forceX;
                } 
                set
                {
                    forceX = value ;
                }
            }
            /// <summary>
            /// Combined with ForceX into one direction vector when drawn.
            /// </summary>
            public double ForceY
            {
                get
                {
                    return forceY;
                } 
                set
                {
                    forceY = value ;
                }
            }
        }
    }
}
