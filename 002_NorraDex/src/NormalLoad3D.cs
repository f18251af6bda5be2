/*
 * Builds normal-direction vertex loads for a shared analysis mesh from input surfaces and values,
 * and draws preview arrows for them. SolveInstance first clears the preview lists. For each
 * surface with a nonzero value, it finds the mesh vertices within the radius and writes one
 * space-separated load string. It also samples a 5 by 5 grid of surface points with unit normals
 * for display. DrawViewportMeshes reads the lists left by the last solve, and the context menu
 * toggles whether matched vertices are drawn.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Display;
using Rhino.Geometry;
using NorraDex.Attribute;
using System.Windows.Forms;
using System.Drawing;
using Rhino;
using SolverIcons;

namespace NorraDex
{
    public abstract class NormalLoad3D : Ameba_Component
    {
        protected NormalLoad3D(string name, string category)
            : base(name, "NormalLoad3D", "Loads normal to surfaces of a 3D mesh", category, "03 Load") { }

        /// <summary>
        /// Preview samples from the last solve, one per surface that was not skipped;
        /// DrawViewportMeshes reads these.
        /// </summary>
        private List<LoadSample> loadCases = new List<LoadSample>();
        /// <summary>
        /// Mesh vertices that fell within the radius of any surface, drawn only when visibility is
        /// on.
        /// </summary>
        private List<Point3d> showPoints = new List<Point3d>();
        /// <summary>
        /// Radius is shared between the solve and the draw, and drawing is skipped while it is
        /// zero.
        /// </summary>
        private double radius;
        /// <summary>
        /// Rebuilt on every draw from the arrow lines, so it reflects the arrows last drawn.
        /// </summary>
        private BoundingBox clippingBox;
        private bool visibility = false;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddSurfaceParameter("Surfaces", "Srf", "Surface(s) that define normally applied load", GH_ParamAccess.list);
            pManager.AddNumberParameter("Values", "Values", "Value(s) of load applied in normal direction", GH_ParamAccess.list);
            pManager.AddNumberParameter("Radius", "R", "Radius of influence of the load", GH_ParamAccess.item);
            // When no radius is supplied, SolveInstance falls back to GlobalVariable.Value.
            pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            var p = new LoadParameter();
            pManager.AddParameter(p, "Loads", "Loads", "Loads resulting from components for structural analysis", GH_ParamAccess.list);
        }
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            GH_DocumentObject.Menu_AppendSeparator(menu);
            GH_DocumentObject.Menu_AppendItem(menu, visibility ? "Hide Points" : "Show Points", Item_Click, visibility ? IconResources.GetToggleOnBitmap() : IconResources.GetToggleOffBitmap());
            base.AppendAdditionalMenuItems(menu);
        }
        /// <summary>
        /// Flips the point display flag, then expires the solution so the viewport redraws with the
        /// new setting.
        /// </summary>
        private void Item_Click(object sender, EventArgs e)
        {
            if (visibility)
                visibility = false;
            else
                visibility = true;

            RecordUndoEvent("Show Points");
            ExpireSolution(true);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Fresh lists on each solve stop preview data from a previous run being drawn again.
            loadCases = new List<LoadSample>();
            showPoints = new List<Point3d>();
            var surfaces = new List<Surface>();
            var values = new List<double>();
            if (!DA.GetDataList(0, surfaces)) return;
            if (!DA.GetDataList(1, values)) return;
            // Vertex lookup needs the shared mesh, so the solve stops here if it has not been set.
            if (GlobalVariable.ExternalMesh == null) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "External load input and base mesh are required before assigning local load.");return; }
            bool hasR = DA.GetData(2, ref radius);
            if (!hasR) radius = GlobalVariable.Value;
            // Only the fallback radius is rejected when zero, so a supplied zero passes and
            // matches only vertices lying exactly on a surface.
            if (!hasR && radius == 0) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Vertex number must be positive value."); return; }
            var verticesIndex = GlobalVariable.VerticesIndex;
            // Keys are the vertex points, so each matched point can be looked up in verticesIndex
            // to get its index.
            var vertices = verticesIndex.Keys.ToList();
            var loads = new List<LoadType>(); 
            if (surfaces.Count > 0)
            {
                for (int i = 0; i < surfaces.Count; i++)
                {
                    double value;
                    // Surfaces past the end of the values list reuse the last value. With values
                    // {5, 8} and three surfaces, i=0 takes 5, i=1 meets 1 >= 1 and takes 8, and
                    // i=2 also takes 8.
                    if (i >= values.Count - 1)
                        value = values[values.Count - 1];
                    else
                        value = values[i];
                    // A zero value adds neither a load string nor a preview sample for that
                    // surface.
                    if (value == 0) continue;

                    LoadSample lc = new LoadSample();
                    List<string> neighboring = new List<string>();
                    Surface sur = surfaces[i];
                    foreach (Point3d vertex in vertices)
                    {
                        double u, v;
                        if (sur.ClosestPoint(vertex, out u, out v))
                        {
                            // Distance is measured to the closest surface point, so only vertices
                            // within radius of the surface get this surface's load.
                            if (vertex.DistanceTo(sur.PointAt(u, v)) <= radius)
                            {
                                Vector3d normal = sur.NormalAt(u, v);
                                normal.Unitize();
                                // The normal is unitized before scaling, so the load vector's
                                // length equals the value, and a negative value reverses it.
                                normal *= value;
                                // For example, value 2, unit normal (0,0,1) and vertex index 5
                                // give "E,5,0,0,2", with a point as decimal separator in any culture.
                                neighboring.Add(string.Format(CultureInfo.InvariantCulture, "E,{0},{1},{2},{3}", verticesIndex[vertex], normal.X, normal.Y, normal.Z));
                                showPoints.Add(vertex);
                            }
                        }
                    }
                    // One LoadType is added per non-skipped surface, even when no vertex matched
                    // and the string is empty.
                    loads.Add(new LoadType(string.Join(" ", neighboring)));
                    Interval I = sur.Domain(0);
                    Interval I1 = sur.Domain(1);
                    // Indices run 0 to 4 inclusive in each direction, giving 25 samples at
                    // fractions 0, 0.25, 0.5, 0.75 and 1 of each domain.
                    var n = 4.0;
                    List<Point3d> pts = new List<Point3d>();
                    List<Vector3d> vecs = new List<Vector3d>();
                    for (int j = 0; j <= n; j++)
                    {
                        double u = I.ParameterAt(j / n);
                        for (int k = 0; k <= n; k++)
                        {
                            double v = I1.ParameterAt(k / n);
                            pts.Add(sur.PointAt(u, v));
                            Vector3d vec = sur.NormalAt(u, v);
                            vec *= value;
                            // Unitizing after scaling keeps preview arrows the same length; only
                            // the sign of the value survives, so -3 gives a unit vector opposite
                            // the normal.
                            vec.Unitize();
                            vecs.Add(vec);
                        }
                    }
                    lc.SetPoints(pts);
                    lc.Directions = vecs;
                    loadCases.Add(lc);
                }
            }
            else return;
            Message = "3D Load";
            DA.SetDataList(0, loads);
        }
        protected override Bitmap Icon => IconResources.NormalLoad3D;
        public override Bitmap Icon_64x64 => IconResources.GetNormalLoad3DBitmap64();
        public override GH_Exposure Exposure => GH_Exposure.primary;
        protected override string HelpPath_zh => "https://docs.example/Ameba/Tutorial/Load/%E8%B4%9F%E8%BD%BD%20Value.md";
        protected override string HelpPath_en => null;
        public override BoundingBox ClippingBox => clippingBox;
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // Nothing is drawn unless the surface input has a source.
            if (Params.Input[0].SourceCount != 0)
            {
                // Arrow length is 5% of AmebaMesh.BrepSize, whatever the load value.
                double size = AmebaMesh.BrepSize * 0.05;
                if (radius != 0)
                {
                    clippingBox = new BoundingBox();
                    if (visibility)
                        args.Display.DrawPoints(showPoints, PointStyle.ControlPoint, 2, Color.SteelBlue);
                    for (int i = 0; i < loadCases.Count; i++)
                    {
                        if (loadCases[i].Directions.Any())
                        {
                            for (int j = 0; j < loadCases[i].GetPoints().Count; j++)
                            {
                                var vec = loadCases[i].Directions[j] * size;
                                // The line runs from the sample point to the point minus vec;
                                // flipping it makes it end at the surface. The arrowhead therefore
                                // touches the surface and points along the stored direction.
                                var s = new Line(loadCases[i].GetPoints()[j], -vec);
                                s.Flip();
                                clippingBox.Union(s.BoundingBox);
                                if (Attributes.Selected)
                                {
                                    args.Display.DrawLineArrow(s, args.WireColour_Selected, 2, s.Length * 0.2);
                                }
                                else
                                {
                                    args.Display.DrawLineArrow(s, System.Drawing.Color.FromArgb(50, 50, 50), 2, s.Length * 0.2);
                                }
                            }
                        }
                    }
                }
            }
            base.DrawViewportMeshes(args);
        }
        /// <summary>
        /// Holds one surface's preview samples; entry j of the points list pairs with entry j of
        /// Directions, and SolveInstance fills both with 25 entries.
        /// </summary>
        private class LoadSample
        {
            private List<Point3d> pts;
            private List<Vector3d> vecs;
            public List<Point3d> GetPoints() { return pts; }
            public void SetPoints(List<Point3d> points) { pts = points; }
            public List<Vector3d> Directions { get => vecs; set => vecs = value; }
        }

    }
}
