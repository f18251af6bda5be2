/*
 * Builds a voxel shell around a mesh. The mesh's bounding box in the given plane is inflated by
 * the offset and divided into cubic cells, each as wide as the box length over the grid count.
 * Each cell that the mesh surface crosses is kept as a box mesh. The boxes are merged, welded by
 * exact vertex position, and cleared of faces that two cells share, which leaves their outer
 * surface. Until Run is clicked or Auto is on, a solve only previews the grid box. A run tests the
 * cells on background tasks, then passes its shell back through _result and a second solve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino;
using Rhino.Geometry.Intersect;
using System.Runtime.CompilerServices;
using NorraDex;
using NorraDex.Attribute;

namespace Ameba
{
    public class Remeshing3d : Ameba_Component
    {
        public Remeshing3d() : base("Remeshing3d", "R3d", "Voxel shell of a mesh on a grid", "Ameba", "Mesh") { }

        /// <summary>
        /// Start is set by the Run menu item and cleared at the end of the solve it triggers, so
        /// one click starts one run. Auto instead lets every solve start a run.
        /// </summary>
        bool _start = false;
        bool _auto = false;
        /// <summary>
        /// Bounding box of the input mesh in the input plane, inflated by the offset; each solve
        /// overwrites it.
        /// </summary>
        Box boxReal;

        [MethodImpl(MethodImplOptions.NoInlining)] 
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to remesh and make it watertight \n欲進行網格化及製作水密的牆面網格", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "Plane to locate bouding box \n定位邊界框的基準平面", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddIntegerParameter("Grid Count(Max=60)", "C", "Grid count \n網格數", GH_ParamAccess.item);
            // The default of 0.1 is a single value. One value inflates all three axes, three or
            // more set X, Y and Z separately, and exactly two is rejected as an error.
            pManager.AddNumberParameter("Offset Value", "O", "Offset value decide the size of box's height, lenght, and width \n偏移值決定物件建構之高寬長",
                GH_ParamAccess.list, 0.1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "Run \n執行處理", Run);
            // The Auto item is drawn checked while Auto is true.
            Menu_AppendItem(menu, "Auto \n單一步驟開關", Auto_click, true, Auto);
            base.AppendAdditionalMenuItems(menu);
        }
        public override GH_Exposure Exposure
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get { return GH_Exposure.primary; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        private void Auto_click(object sender, EventArgs e)
        {
            // Flipping Auto and expiring the solution makes the change take effect at once, either
            // starting a run or falling back to the preview.
            if (Auto == true) { Auto = false; }else { Auto = true; }
            ExpireSolution(true);
            RecordUndoEvent("Auto \n單一步驟開關");
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        private void Run(object sender, EventArgs e)
        {
            // Start only lasts through the solve that ExpireSolution triggers here; SolveInstance
            // clears it after launching the run.
            Start = true;
            ExpireSolution(true);
            RecordUndoEvent("Run \n執行處理");
        }
        bool Start
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _start; }
            set { _start = value; }
        }
        bool Auto
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _auto; }
            set { _auto = value; }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)] 
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to remesh and make it watertight", GH_ParamAccess.item);
        }

        #region 新方法
        /// <summary>
        /// The input mesh of the last solve; AddboxCalculate hands it to each MatchBox task.
        /// </summary>
        Mesh _m;
        /// <summary>
        /// The shell of the last run, output by the solve that its task starts.
        /// </summary>
        Mesh _result;
        [MethodImpl(MethodImplOptions.NoInlining)] 
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Task<Mesh>> tasklist;

            Plane plane = Plane.Unset;
            int count = 0;
            List<double> offset = new List<double>();

            // The input mesh is stored in the field that AddboxCalculate hands to every MatchBox task.
            if (!DA.GetData(0, ref _m)) { return; }
            if (!DA.GetData(1, ref plane)) { return; }
            if (!DA.GetData(2, ref count)) { return; }
            if (!DA.GetDataList(3, offset)) { return; }

            if (count > 60)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Grid Count can NOT be larger than 60 \n網格數不可大於60");
                return;
            }

            // These extents are taken before inflation, so the cell counts below are grown to
            // cover the mesh itself, not the offset margin.
            _m.GetBoundingBox(plane, out boxReal);
            double givenLengthX = boxReal.X.Length;
            double givenLengthY = boxReal.Y.Length;
            double givenLengthZ = boxReal.Z.Length;
            
            // Inflate widens both ends of every axis. For example, an offset of 0.1 turns a
            // 10-long side into 10.2.
            if (offset.Count == 1) { boxReal.Inflate(offset[0]); }
            else if (offset.Count >= 3) { boxReal.Inflate(offset[0], offset[1], offset[2]); }//只有一個數時，長寬高統一偏移此數；有3個以上的數
            else 
            { 
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Offset should be either a list consisting of numbers, or a single number.\n偏移值應該為單一數值或數列");
                return; 
            }
            double length = boxReal.X.Length, width = boxReal.Y.Length, height = boxReal.Z.Length;
            //計算RhinoDoc.ActiveDoc.ModelAbsoluteTolerance在Object Browser顯示的字串長度，減去RhinoDoc.ActiveDoc.ModelAbsoluteTolerance在Object Browser顯示的字串中，小數點所在index + 1，
            //即可得到RhinoDoc.ActiveDoc.ModelAbsoluteTolerance在Object Browser顯示的字串中，小數點後數字的數量
            int digits = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance.ToString().Length - RhinoDoc.ActiveDoc.ModelAbsoluteTolerance.ToString().IndexOf(".") - 1;
            // The cell edge is length over the grid count, rounded to the number of decimals in
            // the model tolerance's string. For example, a tolerance of 0.001 gives 3 digits, and
            // length 10.2 with count 20 gives 0.51.
            double divisor = Math.Round(length / count, digits);
            // Rounding can reach zero when the quotient is below the tolerance's precision, for
            // example 0.0004 at 3 digits. Every later division and loop depends on a non-zero cell
            // edge.
            if (divisor == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Grid Count is too large for this mesh and the model tolerance \n網格數對此網格及模型公差過大");
                return;
            }
            // The same cell edge is used on all axes, so the cells are cubes. Convert.ToInt32
            // rounds to the nearest integer with ties to even; for example, 5.3 / 0.51 ≈ 10.39
            // gives 10.
            int widthCount = Convert.ToInt32(width / divisor), heightCount = Convert.ToInt32(height / divisor);

            // The grid's frame comes from the first face of the inflated box. It is read as a
            // rectangle's plane on Rhino 5 and earlier, and otherwise as a plane that is then
            // flipped.
            NurbsSurface ns = boxReal.ToBrep().Faces[0].ToNurbsSurface();
            Plane bboxPlane = Plane.Unset;

            if (RhinoApp.ExeVersion <= 5)
            {
                Rectangle3d bboxRect = Rectangle3d.Unset;
                GH_Convert.ToRectangle3d(ns, ref bboxRect, GH_Conversion.Both);
                bboxPlane = bboxRect.Plane;
            }
            else
            {
                GH_Convert.ToPlane(ns, ref bboxPlane, GH_Conversion.Both);
                bboxPlane.Flip();
            }


            #region Resize box
            //Get the count for X axis.
            while (count * divisor < givenLengthX)
            {
                // Each count grows until its cells cover the mesh's un-inflated extent. For
                // example, with widthCount 9 at 0.51, 4.59 < 5 gives 10, and 5.1 covers a width of
                // 5.
                count++;
            }
            while (widthCount * divisor < givenLengthY) { widthCount++; }
            while (heightCount * divisor < givenLengthZ) { heightCount++; }
            // On Rhino 6 the X and height counts trade places before both the grid box and the
            // cell tasks use them.
            if (RhinoApp.ExeVersion == 6) { int tempCount = count; count = heightCount; heightCount = tempCount; }
            // The grid box's intervals run X, then height, then width along the plane axes.
            // MatchBox builds each cell in the same order: x, then z, then y.
            Box box = new Box(bboxPlane, new Interval(0, count * divisor), new Interval(0, heightCount * divisor), new Interval(0, widthCount * divisor));
            #endregion

            // The solve that a finished run starts outputs its shell and starts no other run.
            if (_result != null) { DA.SetData(0, _result); _result = null; return; }
            // Without Run or Auto, the output is the grid box as one box mesh with a single face
            // per side, which shows the voxel extent before the costly run.
            if (!Start && !Auto) { Message = "auto"; DA.SetData(0, Mesh.CreateFromBox(box, 1, 1, 1)); return; }
            Message = "cooking \n準備中 \nPlease remind to check memory outage \n提醒注意過程是否記憶體溢出";

            // One task is started per cell, count × widthCount × heightCount in all, and they run
            // while SolveInstance goes on.
            tasklist = AddboxCalculate(bboxPlane, count, widthCount, heightCount, divisor);
            // The wait and the merge run on a background task so the UI is not blocked.
            // SolveInstance returns first; the task hands its result to the UI thread, whose new
            // solve outputs it.
            Task.Run(() =>
            {
                Task[] to = tasklist.ToArray();
                // WaitAll blocks only this background task until every cell test has finished.
                Task.WaitAll(to);
                Mesh inter_Meshtemp = new Mesh();
                foreach (var t in tasklist)
                {
                    // A null result marks a cell that the mesh surface does not cross.
                    Mesh tm = t.Result;
                    if (tm != null)
                        inter_Meshtemp.Append(tm);
                }
                // No cell crossed the mesh. _result stays null, so no shell is output and only the
                // error is shown.
                if (!inter_Meshtemp.Faces.Any())
                {
                    RhinoApp.InvokeOnUiThread(new Action(() =>
                    {
                        Message = "No mesh result";
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No mesh result");
                        OnDisplayExpired(true);
                    }));
                    return;
                }
                Mesh newMesh = new Mesh();
                // FixFaces is called with its defaults: exact welding and removal of shared faces.
                newMesh = FixFaces(inter_Meshtemp);
                int countDup = 0;
                // An edge with more than two connected faces is non-manifold, as where two kept
                // cubes touch only along an edge. Each such edge counts toward the message.
                for (int z = 0; z < newMesh.TopologyEdges.Count; z++)
                {
                    if (newMesh.TopologyEdges.GetConnectedFaces(z).Length > 2) { countDup++; }
                }
                // The component's state changes on the UI thread. Expiring the component solves it
                // again, which outputs the result and clears its messages, so they are added after.
                RhinoApp.InvokeOnUiThread(new Action(() =>
                {
                    _result = newMesh;
                    ExpireSolution(true);
                    if (countDup != 0)
                    {
                        AddRuntimeMessage(
                            GH_RuntimeMessageLevel.Error, 
                            $"Mesh is not watertight. Need to remesh \n網格結果有{countDup}個重疊的邊，需要進行網格化處理");
                    }
                    else
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Mesh is watertight! \n網格結果是次貼網格!");
                    }

                    Message = "cooked";
                    OnDisplayExpired(true);
                    RhinoDoc.ActiveDoc.Views.Redraw();
                }));
            });
            // Start is cleared as soon as the run is launched, before its tasks end. The solve
            // that later outputs _result therefore cannot start a second run, unless Auto is on.
            Start = false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] 
        public List<Task<Mesh>> AddboxCalculate(Plane plane, int xCount, int yCount, int zCount, double unit)
        {
            List<Task<Mesh>> taskList = new List<Task<Mesh>>();
            // The mesh is read from _m once, so every cell task tests the same mesh even if a
            // later solve replaces _m.
            Mesh mesh = _m;
            for (int i = 0; i < xCount; i++)
            {
                // The loop index is copied into a fresh local in each iteration. Each lambda then
                // captures its own value instead of the shared for variable, which would have
                // advanced by the time the task runs.
                int x = i;
                for (int j = 0; j < yCount; j++)
                {
                    int y = j;
                    for (int k = 0; k < zCount; k++)
                    {
                        int z = k;
                        taskList.Add(Task.Run(() => MatchBox(mesh, plane, x, y, z, unit)));
                    }
                }
            }
            return taskList;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] 
        public static Mesh MatchBox(Mesh mesh, Plane plane, int x, int y, int z, double unit)
        {
            // The cell spans [x·unit, (x+1)·unit] along the plane's X axis, z along its Y axis and
            // y along its Z axis. For example, unit 0.5 and x = 2 give [1.0, 1.5].
            Mesh inter_Mesh = Mesh.CreateFromBox(new Box(plane,
                                                       new Interval(unit * x, (x + 1) * unit), 
                                                       new Interval(unit * z, (z + 1) * unit), 
                                                       new Interval(unit * y, (y + 1) * unit)),
                                                 1, 1, 1);
            // Only cells whose faces cross the mesh surface produce intersection lines. A cell
            // lying wholly inside or outside the mesh is dropped.
            Line[] inter_MeshMeshIntersectMesh = Intersection.MeshMeshFast(mesh, inter_Mesh);
            if (inter_MeshMeshIntersectMesh.Length != 0)
                return inter_Mesh;
            else
                return null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] 
        static Mesh weldMesh(Mesh inputMesh)
        {
            // Each distinct vertex position is numbered in the order it is first seen. Points
            // merge only on exact float equality, so only exactly coinciding corners weld.
            Dictionary<Point3f, int> pv_vi = new Dictionary<Point3f, int>();
            int count = 0;
            Mesh newM = new Mesh();
            foreach (Point3f v in inputMesh.Vertices)
            {
                
                if (!pv_vi.ContainsKey(v))
                {
                    pv_vi.Add(v, count);
                    count++;
                }
                
            }
            newM.Vertices.AddVertices(pv_vi.Keys);

            foreach (MeshFace face in inputMesh.Faces)
            {
                // Every face is re-indexed through the position map. A triangle's D equals its C,
                // so triangles stay triangles.
                newM.Faces.AddFace(pv_vi[inputMesh.Vertices[face.A]], pv_vi[inputMesh.Vertices[face.B]], pv_vi[inputMesh.Vertices[face.C]], pv_vi[inputMesh.Vertices[face.D]]);
            }
            return newM;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] 
        static Mesh FixFaces(Mesh inputMesh, bool removeDup = true, bool weldBool = false)
        {
            // With weldBool, MeshWeld.Weld merges vertices within a tenth of the model tolerance;
            // by default the exact-position weldMesh is used.
            if (weldBool == true)
            { inputMesh = MeshWeld.Weld(inputMesh, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance / 10); }
            else
            { inputMesh = weldMesh(inputMesh); }

            #region 面去掉重複點
            Dictionary<string, List<MeshFace>> facedic = new Dictionary<string, List<MeshFace>>();
            for (int i = 0; i < inputMesh.Faces.Count; i++)
            {
                MeshFace meshFace = inputMesh.Faces[i];
                // Faces with the same vertex set share a key, whatever their winding or starting
                // corner. After the weld, the wall between two adjacent cells yields two such
                // faces.
                string key = FuncSortFace(meshFace);
                if (!facedic.ContainsKey(key))
                {
                    List<MeshFace> faceList = new List<MeshFace> { meshFace };
                    facedic.Add(key, faceList);
                }
                else
                {
                    facedic[key].Add(meshFace);
                }
            }
            
            // Only the faces are cleared; the welded vertices stay, so the indices of the kept
            // faces still point at them.
            inputMesh.Faces.Clear();
            if (removeDup == true)//把重疊面都FilterFaceList，添加進Mesh
            {
                foreach (var item in facedic)
                {
                    // A face whose vertex set occurs once lies on the outside. Shared walls occur
                    // at least twice and are dropped from both cells, which hollows the voxel
                    // block into its outer shell.
                    if (item.Value.Count < 2) { inputMesh.Faces.AddFace(item.Value[0]); }
                }
                // Only the first disjoint piece, in the order SplitDisjointPieces returns them, is
                // kept; any other pieces are discarded.
                inputMesh = inputMesh.SplitDisjointPieces()[0];//去掉懸浮的部分
            }
            else//將每個面添加一個到Mesh
            {
                foreach (var item in facedic)
                {
                    // Without removal, one face per vertex set is kept, so duplicates collapse but
                    // interior walls remain.
                    inputMesh.Faces.AddFace(item.Value[0]);
                }
            }
            #endregion
            return inputMesh;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] 
        static Point3f RoundPoint(Point3f p, double ma)
        {
            return new Point3f(float.Parse(p.X.ToString(ma.ToString())), float.Parse(p.Y.ToString(ma.ToString())), float.Parse(p.Z.ToString(ma.ToString())));
        }
        [MethodImpl(MethodImplOptions.NoInlining)] 
        static string FuncSortFace(MeshFace inputFace)
        {
            List<int> AsortFaceValue = new List<int> { inputFace.A, inputFace.B, inputFace.C, inputFace.D };
            AsortFaceValue.Sort();
            // The key is the four sorted indices joined by '-'. For example, faces (7,3,5,1) and
            // (1,5,3,7) both give "1-3-5-7".
            return AsortFaceValue[0] + "-" + AsortFaceValue[1] + "-" + AsortFaceValue[2] + "-" + AsortFaceValue[3];
        }
        #endregion
        protected override System.Drawing.Bitmap Icon
        {
            [MethodImpl(MethodImplOptions.NoInlining)] 
            get
            {
                //Return a 24x24 pixel bitmap to represent this GH component.
                return Properties.Resources._3d;
            }
        }
        public override System.Drawing.Bitmap Icon_64x64
        {
            [MethodImpl(MethodImplOptions.NoInlining)] 
            get
            {
                return Properties.Resources.remesh64;
            }
        }
        public override Guid ComponentGuid
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return new Guid("2b8287c8-e052-43b2-ba1f-074199b5ceb5"); }
            }

        protected override string HelpPath_zh
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "3d網格化.md"; }
        }
        protected override string HelpPath_en
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "Remeshing3d.md"; }
        }
    }
}
