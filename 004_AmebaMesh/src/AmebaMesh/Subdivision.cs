/*
 * Subdivides a mesh a chosen number of times. The algorithm index is documented on the input as 0
 * Catmull Clark, 1 Doo Sabin, 2 Loop. The mesh is converted to a PlanktonMesh, and each vertex is
 * marked hard or not from boundaries, anchor points and set crease curves within a 0.01 tolerance;
 * hard crease vertices are moved onto their target curves. Neighbouring vertices that share a
 * crease id are linked in their VertexData entries. These records, the target curves and the hard
 * flags are then passed to a QuadRemesh method found by reflection, once per step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Reflection;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Collections;

using NorraDex.Attribute;

using Plankton;
using PlanktonGh;

using AmebaMesh_F;


namespace AmebaMesh
{
    public class Subdivision : Ameba_Component
    {
        public Subdivision() : base("Subdivision", "SubD", "Subdivides a mesh", "Ameba", "Mesh") { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "_mesh", "Mesh", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Algorithm", "Algo", "0 - Catmull Clark\n1 - Doo Sabin\n2 - Loop", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("SubdivisionSteps", "Steps", "细分次数", GH_ParamAccess.item, 1);
            pManager.AddGenericParameter("MeshOpt_", "MeshOpt", "易变网格参数", GH_ParamAccess.item);
            pManager[3].Optional = true;
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "_mesh", "Mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // If verification fails the solve ends here with no output.
            if (!AmebaAssembly.Verify(this))
            {
                return;
            }
            
            int _algorithmInput = 0, _subdSteps = 0;
            Mesh _mesh = new Mesh();
            MeshOptionsInfo Opt = new MeshOptionsInfo();
            List<Point3d> _anchors = new List<Point3d>();

            List<Curve> _setCrvs = new List<Curve>();
            List<Curve> _targetCrvs = new List<Curve>();
            List<bool> _hardCrease = new List<bool>();
            bool hardBoundaries = false;
            double tolerance = 0.01;

            if (!(DA.GetData(0, ref _mesh)))
            {
                return;
            }

            // Disjoint meshes only raise a message; a non-manifold mesh, checked next, stops the
            // solve.
            if (_mesh.DisjointMeshCount > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Warning_AmMsh.DisjointMesh);
            }

            var Problems = MeshClass.isNonManifold(_mesh);
            if (Problems >0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, Warning_AmMsh.NonManifoldMesh);
                return;
            }

            if (!(DA.GetData(1, ref _algorithmInput)))
            {
                return;
            }

            if (!(DA.GetData(2, ref _subdSteps)))
            {
                return;
            }

            // tolerance is never taken from the options, so it stays 0.01 whether or not options
            // arrive.
            if (!(DA.GetData(3, ref Opt)))
            {
                //Default
                _anchors = new List<Point3d>();
                _setCrvs = new List<Curve>();
                _targetCrvs = new List<Curve>();
                _hardCrease = new List<bool>();
                hardBoundaries = false;
                tolerance = 0.01;
            }
            else
            {
                // These lists are taken by reference, so the Domain changes and Add calls further
                // down also alter the lists held inside Opt.
                _anchors = Opt.Anchors;
                _setCrvs = Opt.SetCreases;
                _targetCrvs = Opt.TargetCreases;
                _hardCrease = Opt.HardCreases;
                hardBoundaries = Opt.HardBoundaries;
            }


            PlanktonMesh p = _mesh.ToPlanktonMesh();


            // For Doo Sabin, each face with more than three vertices is split once between
            // halfedges 3 and 1. The count f is fixed before the loop, so faces created by the
            // splits are not visited again.
            if (_algorithmInput == 1)
            {
                //quadrangulation for DooSubd
                for (int i = 0, f = p.Faces.Count; i < f; i++)
                {
                    if (p.Faces.GetFaceVertices(i).Length > 3)
                    {
                        var hes = p.Faces.GetHalfedges(i);
                        p.Faces.SplitFace(hes[3], hes[1]);
                    }
                }
            }


            var vertexDataList = new List<VertexData>();
            var anchorpts = new Point3dList(_anchors);

            var vertexCreaseIds = new List<List<int>>();

            // A single false entry guarantees that Last() below has an element to copy.
            if (_hardCrease.Count == 0)
            {
                _hardCrease.Add(false);
            }
            // Each set curve gets the domain 0 to 1, and the target and hard lists are padded to
            // the set count. For example, with 3 set curves, 1 target and hard [true], targets
            // become [t0, s1, s2] and hard becomes [true, true, true].
            for (int i = 0; i < _setCrvs.Count; i++)
            {
                _setCrvs[i].Domain = new Interval(0, 1);

                if (i + 1 > _targetCrvs.Count)
                {
                    _targetCrvs.Add(_setCrvs[i]);
                }
                else
                {
                    _targetCrvs[i].Domain = new Interval(0, 1);
                }

                if (i + 1 > _hardCrease.Count)
                {
                    _hardCrease.Add(_hardCrease.Last());
                }
            }


            var creasedIndices = new List<int>();
            for (int i = 0; i < p.Vertices.Count; i++)
            {
                var vertix = p.Vertices[i].ToPoint3d();
                var ishard = false;
                var isBoundary = p.Vertices.IsBoundary(i);
                var Crvindex = new List<int>();

                // A boundary vertex records the pseudo crease id -1 and takes its hardness from
                // hardBoundaries.
                if (isBoundary)
                {
                    ishard = hardBoundaries;
                    Crvindex.Add(-1);
                }

                if (!ishard)
                {
                    // Returns -1 when there are no anchors, which the check below guards. A vertex
                    // within tolerance of its nearest anchor becomes hard.
                    var pindex = anchorpts.ClosestIndex(vertix);
                    if (pindex > -1 && vertix.DistanceTo(_anchors[pindex]) < tolerance)
                    {
                        ishard = true;
                    }
                }

                for (int j = 0; j < _setCrvs.Count; j++)
                {
                    double t;
                    // Every set curve passing within tolerance of the vertex adds its index, so
                    // one vertex can carry several crease ids.
                    _setCrvs[j].ClosestPoint(vertix, out t);
                    if (vertix.DistanceTo(_setCrvs[j].PointAt(t)) < tolerance)
                    {
                        Crvindex.Add(j);
                        if (!ishard)
                        {
                            // Only the first hard curve found moves the vertex. Anchored vertices,
                            // hard boundary vertices and vertices already made hard keep their
                            // position, though later curves still record their ids.
                            ishard = (_hardCrease[j]);

                            if (ishard)
                            {
                                double t2;
                                _targetCrvs[j].ClosestPoint(vertix, out t2);
                                // The vertex moves to the point on the target curve closest to its
                                // original position.
                                p.Vertices.SetVertex(i, _targetCrvs[j].PointAt(t2));
                            }
                        }
                    }
                }

                // vertexCreaseIds stays index-aligned with the vertices, one list each, including
                // empty ones.
                vertexCreaseIds.Add(Crvindex);
                if (Crvindex.Count > 0)
                {
                    creasedIndices.Add(i);
                }

                // vertexDataList is filled in vertex order, so its index matches the vertex index
                // used in the pairing pass below.
                vertexDataList.Add(new VertexData(ishard, isBoundary));


            }

            // For each creased vertex and each of its ids, every neighbour carrying the same id is
            // linked both ways. The Contains check on the neighbour's list stops a pair from being
            // linked again when it is visited from the other end, so a pair is linked once, under
            // the first id that matches.
            if (creasedIndices.Count > 0)
            {
                foreach (var index in creasedIndices)
                {
                    var vertix = p.Vertices[index].ToPoint3d();
                    var v1 = vertexDataList[index];

                    var nVertixIndex = p.Vertices.GetVertexNeighbours(index);
                    foreach (var item in vertexCreaseIds[index])
                    {
                        foreach (var nIndex in nVertixIndex)
                        {
                            var v2 = vertexDataList[nIndex];
                            if (vertexCreaseIds[nIndex].Contains(item))
                            {
                                if ((!v2.NeighbourIndices.Contains(index)))
                                {
                                    // Id -1 links two boundary vertices only when the edge between
                                    // them is a boundary halfedge; a curve id links any two
                                    // adjacent vertices that share it.
                                    if (p.Halfedges.IsBoundary(p.Halfedges.FindHalfedge(index, nIndex))
                                        || (item != -1))
                                    {
                                        v1.CreaseIndices.Add(item);
                                        v1.NeighbourIndices.Add(nIndex);

                                        v2.CreaseIndices.Add(item);
                                        v2.NeighbourIndices.Add(index);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // QuadRemesh is looked up on a type named InnerClassName plus ".PlanktonMesh" in the
            // assembly given by NorraDex settings, and invoked as a static method with a null
            // target.
            var nonQuadSubD = Assembly.Load(
                NorraDex.GlobalVariable.MeshAssembly.Assembly).GetType(NorraDex.GlobalVariable.MeshAssembly.InnerClassName
                + ".PlanktonMesh").GetMethod("QuadRemesh");
            // Each step feeds its output mesh back in with the same vertex data, targets and
            // flags. With zero or negative steps the loop never runs and the converted mesh is
            // returned, already split for Doo Sabin.
            for (int i = 0; i < _subdSteps; i++)
            {
                p = (PlanktonMesh)nonQuadSubD.Invoke(null, new object[]
                {
                    _algorithmInput, p, hardBoundaries, vertexDataList, _targetCrvs, _hardCrease
                });
            }

            DA.SetData(0, p.ToRhinoMesh());
        }



        public override Bitmap Icon_64x64 => Properties.Resources.Subdivision_64x64;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.Subdivision;
        public override Guid ComponentGuid => new Guid("{766ABA09-3C70-4D9D-A2AE-C885BFDB588D}");

        protected override string HelpPath_zh => @"Subdivision_MeshOptions/Subdivision_zh.xaml";
        protected override string HelpPath_en => @"Subdivision_MeshOptions/Subdivision_en.xaml";
    }
}
