/*
 * Three Grasshopper mesh-repair components share MeshChecker.checkManifold, and FillHoles and
 * DualWithBoundary stop with an error when it returns more than 1. FillHoles caps naked-edge
 * loops: loops of up to four segments are meshed directly, and longer ones get a fan of triangles
 * from each matching boundary edge to the loop's center. The caps are appended to the input mesh,
 * which is then welded and normal-unified. MeshChecker welds its input at 0.01 and then reports
 * naked edges, non-manifold edge indices and flipped normals as text, lines and integers.
 * DualWithBoundary turns each interior vertex into a closed polyline through the centers of its
 * surrounding faces, ordered around a fitted plane, and can optionally also build cells for
 * boundary vertices from face centers, edge midpoints and the vertex itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using System.Drawing;

using Plankton;
using PlanktonGh;

using NorraDex;
using NorraDex.Attribute;

namespace Ameba
{
    /// <summary>
    /// Takes one mesh and outputs it with its holes capped by FillMeshHoles.
    /// </summary>
    public class FillHoles : Ameba_Component
    {
        public FillHoles() : base("FillHoles", "Fill", "Caps the holes of a manifold mesh", "Ameba", "Mesh") { }

        /// <summary>
        /// 此函数用于创建该电池在理电器上输入口的数量，类型和访问方式
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
        }
        /// <summary>
        /// 此函数用于创建该电池在理电器上输出口的数量，类型和访问方式
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh mesh = new Mesh();

            DA.GetData(0, ref mesh);

            //非流形或者有问题边直接输出
            if (MeshChecker.checkManifold(mesh) > 1)
            {
                // A result of 0 or 1 passes on to filling; anything higher stops here, so the
                // output stays empty.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Text: "This mesh has non-Manifold edges.");
                return;
            }
            // FillMeshHoles edits and returns the same mesh object it receives.
            DA.SetData(0, FillMeshHoles(mesh));
        }

        /// <summary>
        /// 大图标
        /// </summary>
        public override System.Drawing.Bitmap Icon_64x64
        {
            get { return Assets.FillHoles_01_64x64; }
        }
        /// <summary>
        /// 小图标
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Assets.FillHoles_01_24x24; }
        }
        /// <summary>
        /// 配置GUID
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper recognises the component in saved definitions by this GUID, so it must
            // stay fixed.
            get { return new Guid("6b77609c-07c4-4944-8835-1f532eb8cbae"); }
        }
        /// <summary>
        /// 配置暴光等级
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }
        /// <summary>
        /// 自定义的方法
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public static Mesh FillMeshHoles(Mesh m)
        {

            // GetNakedEdges returns null on a closed mesh; the empty array lets the method fall
            // through to welding and unifying the mesh without adding caps.
            Polyline[] nakededges = m.GetNakedEdges() ?? new Polyline[0];

            List<Polyline> triangleHoles = new List<Polyline>();
            List<Polyline> otherpolys = new List<Polyline>();

            foreach (Polyline pl in nakededges)
            {
                // In a closed loop the segment count equals the vertex count, so triangle and quad
                // holes (3 or 4 segments) are capped directly, while a loop of, say, 6 segments
                // goes to the fan-filling path.
                if (pl.SegmentCount <= 4)
                {
                    triangleHoles.Add(pl);
                }
                else
                {
                    otherpolys.Add(pl);
                }
            }

            Mesh newMesh = new Mesh();
            Mesh newFinalMesh = new Mesh();

            if (triangleHoles.Count != 0)
            {
                for (int i = 0; i < triangleHoles.Count; i++)
                {
                    Mesh hole = new Mesh();
                    // CreateFromClosedPolyline meshes the loop, and ConvertTrianglesToQuads (1
                    // radian angle tolerance, 0 diagonal ratio) merges triangle pairs into quads
                    // where possible, so a 4-segment hole can end up as a single quad.
                    hole = Mesh.CreateFromClosedPolyline(triangleHoles[i]);
                    hole.Faces.ConvertTrianglesToQuads(1, 0);
                    newMesh.Append(hole);
                }
            }
            //add a vertex at center  and build a pyramid (### this is not efficient(better to use plankton.).
            if (otherpolys.Count != 0)
            {
                // Boundary vertices are found on a half-edge copy of the whole mesh rather than on
                // the loops, so each mesh edge has to be matched back to a long loop by distance.
                PlanktonMesh planktonMesh = RhinoSupport.ToPlanktonMesh(m);
                List<Point3d> centers = new List<Point3d>();
                foreach (Polyline pl in otherpolys)
                {
                    // centers[j] lines up with otherpolys[j] and becomes the apex shared by every
                    // fan triangle of that loop.
                    Point3d c = pl.CenterPoint();
                    centers.Add(c);
                }
                for (int i = 0; i < planktonMesh.Vertices.Count; i++)
                {
                    if (planktonMesh.Vertices.IsBoundary(i))
                    {
                        PlanktonMesh triangle = new PlanktonMesh();
                        Mesh tempMesh = new Mesh();
                        // ptB is the end of vertex i's outgoing half-edge, found as the start of
                        // the next half-edge, so A–B is an edge that leaves vertex i.
                        int startEdgeIndex = planktonMesh.Vertices[i].OutgoingHalfedge;
                        int nextEdgeIndex = planktonMesh.Halfedges[startEdgeIndex].NextHalfedge;
                        Point3d ptA = RhinoSupport.ToPoint3d(planktonMesh.Vertices[i]);
                        Point3d ptB = RhinoSupport.ToPoint3d(planktonMesh.Vertices[planktonMesh.Halfedges[nextEdgeIndex].StartVertex]);

                        RhinoSupport.Add(triangle.Vertices, ptA);
                        RhinoSupport.Add(triangle.Vertices, ptB);

                        // An edge gets a triangle only if both of its ends lie within 0.01 of loop
                        // j, so edges of short loops, which are already capped, add nothing here.
                        // Example: a hexagonal hole gives six matching edges and six triangles
                        // that meet at its center.
                        for (int j = 0; j < otherpolys.Count; j++)
                        {
                            Point3d cpA = otherpolys[j].ClosestPoint(ptA);
                            Point3d cpB = otherpolys[j].ClosestPoint(ptB);
                            double distA = cpA.DistanceTo(ptA);
                            double distB = cpB.DistanceTo(ptB);
                            //add tolerance
                            if (distA < 0.01 && distB < 0.01)
                            {
                                RhinoSupport.Add(triangle.Vertices, centers[j]);
                                // Indices 0 and 1 are A and B, and 2 is the center just added; the
                                // winding A, center, B runs against A→B, and UnifyNormals at the
                                // end orients the faces consistently.
                                triangle.Faces.AddFace(0, 2, 1);
                            }
                        }
                        // Each fan triangle becomes its own Rhino mesh with its own vertex copies;
                        // the weld below is what joins them to the original.
                        tempMesh = RhinoSupport.ToRhinoMesh(triangle);
                        newFinalMesh.Append(tempMesh);
                    }
                }
            }

            // The caps are appended to the input mesh itself, so the caller's mesh is changed as
            // well as returned.
            m.Append(newMesh);
            m.Append(newFinalMesh);
            // Weld shares vertices along edges whose faces meet at less than 90 degrees, tying the
            // separately built caps to the original vertices before normals are unified.
            m.Weld(Math.PI / 2);
            m.UnifyNormals();
            return m;
        }

        protected override string HelpPath_zh
        {
            get { return "http://www.docs.example/tool/AmebaMeshRepair.html#fillholes"; }
        }
        protected override string HelpPath_en
        {
            get { return "http://www.docs.example/tool/AmebaMeshRepair.html#fillholes"; }
        }
    }

    //################################## Mesh checker! ##################################

    public partial class MeshChecker : Ameba_Component
    {
        public MeshChecker() : base("MeshChecker", "Check", "Welds a mesh and reports its naked and non-manifold edges and flipped normals", "Ameba", "Mesh") { }

        /// <summary>
        /// 此函数用于创建该电池在理电器上输入口的数量，类型和访问方式
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Input Mesh.", GH_ParamAccess.item);
        }
        /// <summary>
        /// 此函数用于创建该电池在理电器上输出口的数量，类型和访问方式
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "The reconstructed mesh.", GH_ParamAccess.item);
            pManager.AddTextParameter("Check", "C", "Problem Report", GH_ParamAccess.list);
            pManager.AddCurveParameter("BadEdges", "B", "Nakededge,Only report one of the problems,if over 10 edges,only report one.", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Index", "I", "Mesh vertex index.", GH_ParamAccess.list);
        }

        /// <summary>
        /// Fills four outputs in the order they were registered: the welded mesh, the text report,
        /// the naked-edge lines and the non-manifold indices.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Mesh mesh = new Mesh();
            DA.GetData(0, ref mesh);

            // Because the mesh is welded at 0.01 before any test, every report, line and index
            // refers to the welded mesh sent to output 0, not to the raw input.
            Mesh newMesh = new Mesh();
            //Two purpose!
            //1.Deal with unused vertices.
            //2.Or duplicated vertex.
            newMesh = MeshWeld.Weld(mesh, 0.01);

            List<Line> badEdges = new List<Line>();
            List<int> idxs = new List<int>();
            List<string> msgs = new List<string>();
            //Solve mesh problems
            int check = checkManifold(newMesh);
            // The value of check selects the report. At 0 there is no problem and normals are
            // unified; at 1 only naked edges are listed; any other value adds non-manifold edges
            // on top of the naked ones.
            if (check == 0)
            {
                msgs.Add("No problem is found on your mesh");
                msgs.Add("Compute unified normal");
                newMesh.UnifyNormals();
            }
            else if (check == 1)
            {
                // findNakedEdge gives topology edge indices, which are converted to lines for the
                // BadEdges output.
                List<int> badEdgesSet = findNakedEdge(newMesh);
                foreach (int i in badEdgesSet)
                {
                    badEdges.Add(newMesh.TopologyEdges.EdgeLine(i));
                }
                int badEdgesLength = badEdgesSet.Count;
                if (badEdgesLength > 1)
                {
                    msgs.Add("There're " + badEdgesLength + " naked edges detected. They have been outputted.");
                }
                else
                {
                    msgs.Add("There's 1 naked edge detected. It has been outputted.");
                }
            }
            else
            {
                List<int> badEdgesSet = findNakedEdge(newMesh);
                foreach (int i in badEdgesSet)
                {
                    badEdges.Add(newMesh.TopologyEdges.EdgeLine(i));
                }
                //plus mulple face edge
                idxs = findNonManifoldEdge(newMesh);
                int badEdgesLength = badEdgesSet.Count;
                // idxs goes to the Index output and stays empty unless check is above 1.
                int nonEdgesLength = idxs.Count;
                if (badEdgesLength > 1)
                {
                    msgs.Add("There're " + badEdgesLength + " naked edges detected. They have been outputted.");

                }
                else
                {
                    msgs.Add("There's 1 naked edge detected. It has been outputted.");
                }
                if (nonEdgesLength > 1)
                {
                    msgs.Add("There're " + nonEdgesLength + " noneManifold edges detected. They have been outputted.");
                }
                else
                {
                    msgs.Add("There's 1 noneManifold edge detected. They have been outputted.");
                }
            }
            //Check Flip Normals
            if (hasFlippedNormals(newMesh))
            {
                // The count adds up segments across all naked-edge polylines of the welded mesh; a
                // closed mesh gives 0.
                Polyline[] nakededges = newMesh.GetNakedEdges() ?? new Polyline[0];
                int total = 0;
                foreach (Polyline pl in nakededges)
                {
                    total += pl.SegmentCount;
                }
                msgs.Add("There're " + total + " naked edges detected.Please use Ameba_UnifyNormals to reorient faces normal.");
            }
            else
            {
                msgs.Add("No normal problem is found.");
            }

            DA.SetData(0, newMesh);
            DA.SetDataList(1, msgs);
            DA.SetDataList(2, badEdges);
            DA.SetDataList(3, idxs);
        }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        /// <summary>
        /// 大图标
        /// </summary>
        public override Bitmap Icon_64x64
        {
            get { return Assets.MeshCheck_02_64x64; }
        }
        /// <summary>
        /// 小图标
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get { return Assets.MeshCheck_02_24x24; }
        }
        /// <summary>
        /// 配置GUID
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("3ad091ed-a663-403a-8c9d-a7595b870d1d"); }
        }

        protected override string HelpPath_zh
        {
            get { return "http://www.docs.example/tool/AmebaMeshRepair.html#meshrebuild"; }
        }
        protected override string HelpPath_en
        {
            get { return "http://www.docs.example/tool/AmebaMeshRepair.html#meshrebuild"; }
        }


    }

    //################################## DualWithBoundary! ##################################

    public class DualWithBoundary : Ameba_Component
    {
        public DualWithBoundary() : base("DualWithBoundary", "Dual", "Dual polylines of a mesh, optionally around its boundary", "Ameba", "Mesh") { }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// 此函数用于创建该电池在理电器上输入口的数量，类型和访问方式
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh", GH_ParamAccess.item);
            // Defaults to false, in which case boundary vertices produce no cell at all.
            pManager.AddBooleanParameter("Join boundary cells", "Bc", "Connect the original boundary points with the center of the boundary cell.", GH_ParamAccess.item,false);
        }
        /// <summary>
        /// 此函数用于创建该电池在理电器上输出口的数量，类型和访问方式
        /// </summary>
        /// <param name="pManager"></param>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Dual Curves", "C", "Connect Vertex.", GH_ParamAccess.list);
        }

        /// <summary>
        /// Orders points by angle around their center. A plane is fitted to the points and moved to
        /// their average, and each point's closest-point parameter on a small circle in that plane
        /// becomes its sort key. For centers at (1,0), (0,1), (-1,0) and (0,-1) around the origin,
        /// the keys follow the circle and give a ring order whose direction depends on the fitted
        /// normal. pts is rewritten in place, and the returned list maps each new position to its
        /// old index.
        /// </summary>
        public List<int> sort_Points(ref List<Point3d> pts)
        {
            Point3d center = new Point3d();
            foreach (Point3d pt in pts)
            {
                center += pt;

            }
            Plane plane;
            Plane.FitPlaneToPoints(pts, out plane);
            // With the circle centered on the points' average, the closest-point parameter
            // measures each point's angle around the cluster.
            plane.Origin = center / pts.Count;

            // The radius does not affect the order, because only the angular parameter of each
            // point's projection onto the circle is used.
            Circle c = new Circle(plane, 0.1);
            Curve crv = c.ToNurbsCurve();

            var pointAndParam = new List<sortTemp>(pts.Count);



            List<int> sortedIndices = new List<int>();

            for (int i = 0; i < pts.Count; i++)
            {
                double param;
                crv.ClosestPoint(pts[i], out param);
                pointAndParam.Add(new sortTemp(pts[i], i, param));
            }

            pointAndParam.Sort();

            pts.Clear();
            foreach (var item in pointAndParam)
            {
                pts.Add(item.point);
                sortedIndices.Add(item.oldIndex);
            }

            return sortedIndices;
        }
        /// <summary>
        /// Uses the same reorder-and-return-indices scheme, but the key is each point's
        /// closest-point parameter along pl, so a point lying near the polyline slots in at its
        /// position along it.
        /// </summary>
        public List<int> sort_Points_AlongPolyline(ref List<Point3d> pts, Polyline pl)
        {
            Curve crv = pl.ToNurbsCurve();

            var pointAndParam = new List<sortTemp>(pts.Count);



            List<int> sortedIndices = new List<int>();

            for (int i = 0; i < pts.Count; i++)
            {
                double param;
                crv.ClosestPoint(pts[i], out param);
                pointAndParam.Add(new sortTemp(pts[i], i, param));
            }

            pointAndParam.Sort();

            pts.Clear();
            foreach (var item in pointAndParam)
            {
                pts.Add(item.point);
                sortedIndices.Add(item.oldIndex);
            }

            return sortedIndices;
        }


        /// <summary>
        /// Sort record compared only by param; List.Sort is unstable, so points with equal
        /// parameters may come out in either order.
        /// </summary>
        private class sortTemp : IComparable<sortTemp>
        {
            public Point3d point;

            public int oldIndex;

            public double param;

            public sortTemp(Point3d p, int o, double par)
            {
                point = p;
                oldIndex = o;
                param = par;
            }

            public int CompareTo(sortTemp other)
            {
                return param.CompareTo(other.param);
            }
        }
        /// <summary>
        /// Builds a copy whose vertices are the mesh's topology vertices, so coincident vertices
        /// collapse into one, and whose faces are re-indexed through IndicesFromFace; faces with
        /// neither 3 nor 4 indices are not copied.
        /// </summary>
        public static Mesh RepeatPoint(Mesh mesh)
        {
            Mesh mesh2 = new Mesh();
            mesh2.Vertices.AddVertices(mesh.TopologyVertices);

            for (int i = 0; i < mesh.Faces.Count; i++)
            {
                int[] a = mesh.TopologyVertices.IndicesFromFace(i);
                if (a.Length == 3)
                {
                    mesh2.Faces.AddFace(a[0], a[1], a[2]);
                }
                else if (a.Length == 4)
                {
                    mesh2.Faces.AddFace(a[0], a[1], a[2], a[3]);
                }

            }
            return mesh2;
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool withBoundaryPts = false;
            Mesh mesh = new Mesh();

            DA.GetData(0, ref mesh);

            if (MeshChecker.checkManifold(mesh) > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Text: "This mesh has non-Manifold edges.");
                return;
            }
            DA.GetData(1, ref withBoundaryPts);

            List<Polyline> d = new List<Polyline>();

            RepeatPoint(mesh);


            PlanktonMesh pM = RhinoSupport.ToPlanktonMesh(mesh);


            // Each vertex yields at most one closed polyline: interior vertices always do, and
            // boundary vertices only when withBoundaryPts is true.
            for (int index = 0; index < pM.Vertices.Count; index++)
            {
                
                List<Point3d> pts = new List<Point3d>();
                Point3d curPt = RhinoSupport.ToPoint3d(pM.Vertices[index]);
                //Interior point
                bool isBoundary = pM.Vertices.IsBoundary(index);
                if (!isBoundary)
                {
                    // The centers of the faces around an interior vertex, put in ring order by
                    // sort_Points and closed by repeating the first point, form its dual cell.
                    // Example: an interior vertex of a quad grid has four faces, giving a closed
                    // five-point square.
                    foreach (int fIndex in pM.Vertices.GetVertexFaces(index))
                    {
                        Point3d center = RhinoSupport.ToPoint3d(pM.Faces.GetFaceCenter(fIndex));

                        pts.Add(center);

                    }
                    sort_Points(ref pts);
                    Polyline poly = new Polyline(pts);
                    poly.Add(poly.First);
                    d.Add(poly);
                }
                

                //Boundary.
                if (isBoundary)
                {
                    if (withBoundaryPts)
                    {
                        // Negative face indices stand for no face and are removed before face
                        // centers are taken.
                        List<int> faceIdx = pM.Vertices.GetVertexFaces(index).ToList();
                        for (int i = 0; i < faceIdx.Count; i++)
                        {
                            if (faceIdx[i] < 0)
                            {
                                faceIdx.RemoveAt(i);
                            }
                        }
                        foreach (int fIndex in faceIdx)
                        {
                            Point3d center = RhinoSupport.ToPoint3d(pM.Faces.GetFaceCenter(fIndex));
                            pts.Add(center);
                        }
                        //add the midpoint!
                        foreach (int nIndex in pM.Vertices.GetVertexNeighbours(index))
                        {
                            Point3d neiPt = RhinoSupport.ToPoint3d(pM.Vertices[nIndex]);
                            if (pM.Vertices.IsBoundary(nIndex))
                            {
                                Point3d mid = (neiPt + RhinoSupport.ToPoint3d(pM.Vertices[index])) / 2;
                                pts.Add(mid);
                            }

                        }

                        sort_Points(ref pts);

                        // polyA serves only as a guide. The vertex itself is added next and
                        // re-sorted by its parameter along polyA, so it takes the place on the
                        // loop nearest to it and the cell reaches the original boundary point.
                        Polyline polyA = new Polyline(pts);
                        polyA.Add(polyA.First);

                        //插入重复的顶点
                        pts.Add(curPt);

                        sort_Points_AlongPolyline(ref pts, polyA);

                        Polyline polyB = new Polyline(pts);
                        polyB.Add(polyB.First);

                        d.Add(polyB);
                    }
                }

            }
            // Interior cells and any boundary cells go out together as one list, in vertex order.
            DA.SetDataList(0, d);

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Assets.MeshDual;
            }
        }

        public override System.Drawing.Bitmap Icon_64x64
        {
            get
            {
                return Assets.MeshDual_01_64x64;
            }
        }

        public override System.Guid ComponentGuid
        {
            get { return new Guid("ca95a99c-cd0f-4dcf-9fe4-346b03fddb4e"); }
        }

        protected override string HelpPath_zh
        {
            get { return "http://www.docs.example/tool/AmebaMeshRepair.html#meshdual"; }
        }

        protected override string HelpPath_en
        {
            get { return "http://www.docs.example/tool/AmebaMeshRepair.html#meshdual"; }
        }
    }

}
