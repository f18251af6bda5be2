/*
 * Meshes one curve, planar surface or solid Brep for a Grasshopper canvas. It exports the geometry
 * to a STEP file and runs an external mesh.exe, then turns the resulting .msh file into mesh.xml
 * and draws it as a wire preview. The menu handlers set ActionMode, arm updateFlag and expire the
 * solution. SolveInstance then classifies the input, picks dimension 2 or 3 and calls CreateMesh,
 * which runs the mesher only when the flag is armed and otherwise reloads an existing mesh.xml.
 * The mesher runs on a background task that posts progress back to the UI thread, where
 * RestartLoadSupport expires dependent components. The static externalMesh and the GlobalVariable
 * fields set by ReadXmlToShow carry the loaded mesh to the preview, the clipping box and other
 * components.
 */
using System.Windows.Forms;
using GH_IO.Serialization;
using System;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;
using System.IO;
using System.Drawing;
using System.Xml;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SolverIcons;

namespace NorraDex
{
    /// <summary>
    /// Abstract base: subclasses supply only the component name and category, and everything else
    /// is shared.
    /// </summary>
    public abstract class AmebaMesh : Attribute.Ameba_Component
    {
        /// <summary>
        /// Fixes the nickname "Mesh", the description and the subcategory "01 Mesh". The category
        /// given here is also used to find mesh.exe and the dependants to expire.
        /// </summary>
        protected AmebaMesh(string name, string category)
            : base(name, "Mesh", "Meshes the design domain with the external mesher", category, "01 Mesh") { }

        /// <summary>
        /// Holds "create", "display" or "CleanAll", set by the menu handlers and read by RunExe to
        /// choose the command-line form. Any other value, including the initial empty string, gets
        /// the keyword form.
        /// </summary>
        private string ActionMode = "";
        /// <summary>
        /// Armed only by a menu click and passed by ref into CreateMesh, which clears it. Only the
        /// first solve after a click starts the mesher.
        /// </summary>
        private bool updateFlag = false;
        /// <summary>
        /// Static, so every instance of every subclass shares and draws the same last-loaded mesh.
        /// It starts empty so that the preview and the clipping box have an object before any file
        /// is read.
        /// </summary>
        private static Mesh externalMesh = new Mesh();
        /// <summary>
        /// Returned as-is by HelpPath_zh, as help_en is by HelpPath_en.
        /// </summary>
        private readonly string help_zh = "";
        private readonly string help_en = "";
        /// <summary>
        /// Adds four context-menu entries: generate, display, clear display and terminate. The
        /// first three only differ in the ActionMode they set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            GH_DocumentObject.Menu_AppendItem(menu, "生成网格", new EventHandler(CreateNetMeshMenu), IconResources.Mesh);
            GH_DocumentObject.Menu_AppendItem(menu, "显示网格", new EventHandler(DisplayMenu), IconResources.Mesh);
            GH_DocumentObject.Menu_AppendItem(menu, "清空显示", new EventHandler(NoDispalyMenu), IconResources.Mesh);
            GH_DocumentObject.Menu_AppendItem(menu, "终止网格计算", new EventHandler(Terminate), IconResources.GetTerminateBitmap());
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NoDispalyMenu(object sender, EventArgs e)
        {
            // The undo record is taken before the fields change. The flag must be armed before
            // ExpireSolution so that the recompute it triggers sees both values.
            RecordUndoEvent("清空显示");
            ActionMode = "CleanAll";
            updateFlag = true;
            // Expiring with recompute makes SolveInstance run again, which reaches CreateMesh with
            // updateFlag set.
            ExpireSolution(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DisplayMenu(object sender, EventArgs e)
        {
            RecordUndoEvent("显示网格");
            ActionMode = "display";
            updateFlag = true;
            ExpireSolution(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateNetMeshMenu(object sender, EventArgs e)
        {
            RecordUndoEvent("生成网格");
            // "create" is the mode that makes RunExe use the keyword argument form.
            ActionMode = "create";
            updateFlag = true;
            ExpireSolution(true);
        }
        /// <summary>
        /// Kills every running process named "cfs+" and counts them. With none running, nothing
        /// changes and no remark is added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Terminate(object sender, EventArgs e)
        {
            int count = 0;
            foreach (var process in Process.GetProcessesByName("cfs+"))
            {
                process.Kill();
                count++;
                // Set inside the loop, so the message only changes when at least one process was
                // found.
                this.Message = "计算被终止";
            }
            if (count > 0)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "已有网格生成作业被终止，请刷新结果");
            }
        }
        /// <summary>
        /// Inputs are Filepath (0), Model Name (1), Geometry (2) and Size (3). Only the last two
        /// may be left empty, and SolveInstance handles each missing case.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Filepath", "Filepath", "网格文件所在路径", GH_ParamAccess.item);
            pManager.AddTextParameter("Model Name", "Model Name", "网格模型名（任务名）", GH_ParamAccess.item);
            pManager.AddGeometryParameter("Geometry", "Geometry", "Rhino几何体,可选net", GH_ParamAccess.item);
            pManager.AddNumberParameter("Size", "Size", "网格大小", GH_ParamAccess.item);
            // Indices match the order of the Add calls above.
            this.Params.Input[2].Optional = true;
            this.Params.Input[3].Optional = true;
        }
        /// <summary>
        /// The single output carries a MeshFile with the path and model name, not the mesh itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("netMesh", "netMesh", "用于其它电磁场计算的网格参数", GH_ParamAccess.item);
        }
        /// <summary>
        /// The meshsize parameter is the recommended size computed in SolveInstance, and size is
        /// the user's Size value. The dimensionality value is 2 or 3 and is written into the mesher
        /// command. The flag is the shared updateFlag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateMesh(double meshsize, double size, GeometryBase geometryBase, string filepath, string modelname, int dimensionality, ref bool flag)
        {
            // Captures the component so the local function and the UI-thread lambdas can reach it
            // after SolveInstance has returned.
            var ghmsh = this;
            // Layout is <filepath>\Quametro\<modelname>\ with mesh.xml, the .stp and .msh files,
            // and two subfolders. The folders are created on every solve, armed or not.
            string fullprojectpath = Path.Combine(filepath, Path.Combine("Quametro", modelname));
            // FileInfo caches its Exists state on first query. That is why a fresh FileInfo is
            // built later, after the mesher may have written the file.
            FileInfo meshxmlInfo = new FileInfo(Path.Combine(fullprojectpath, "mesh.xml"));
            // CreateDirectory does nothing if a folder already exists, so repeated solves are
            // harmless here.
            Directory.CreateDirectory(fullprojectpath);
            Directory.CreateDirectory(fullprojectpath + "\\calcution_results");
            Directory.CreateDirectory(fullprojectpath + "\\heatplot_images");
            if (flag)
            {
                // Cleared before anything else. The solves triggered later by RestartLoadSupport
                // then take the reload branch instead of starting the mesher again.
                flag = false;

                // An existing mesh.xml needs confirmation. Yes deletes it and carries on meshing.
                // No reports the stored mesh and stops.
                if (meshxmlInfo.Exists)
                {
                    // The DialogResult is compared through its name, so only the Yes button leads
                    // to deletion.
                    var dialogResult = MessageBox.Show("已有电磁场及网格数据，是否删除重算", "提示", MessageBoxButtons.YesNo).ToString();
                    if (dialogResult == "Yes")
                    {
                        meshxmlInfo.Delete();
                    }
                    else
                    {
                        // ReadXmlToShow returns the element count shown in the message, and as a
                        // side effect it reloads the preview mesh and the globals.
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"已有如下电磁场及网格数据保存在当前目录下,modelname为\n{ReadXmlToShow(meshxmlInfo.FullName)}。");
                        RhinoApp.InvokeOnUiThread(new Action(RestartLoadSupport));
                        return;
                    }
                }
                // Both file names come from the model name. The .stp is the mesher's input and the
                // .msh its output.
                string stpPath = Path.Combine(fullprojectpath, modelname + ".stp");
                string mshPath = Path.Combine(fullprojectpath, modelname + ".msh");
                // For example, a recommended meshsize of 0.4 with Size 0.3 adds this remark. It is
                // only a remark and meshing goes on.
                if (size < meshsize)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "曲面尺寸过大，可能会导致电磁场计算中发生误差，并影响热变形情况。建议检查电磁场结果是否异常，并适当减小曲面尺寸。");

                }
                Message = "网格生成中，重计算可能需要数十分钟";

                // Every document object is deselected and only the temporary copy is selected, so
                // _ExportSelected writes just the input geometry to stpPath.
                foreach (RhinoObject item in RhinoDoc.ActiveDoc.Objects)
                {
                    item.Select(false);
                }

                // The input geometry is added to the active document because export works on
                // document objects. It is deleted again right after the export.
                var temInstanceGuid = RhinoDoc.ActiveDoc.Objects.Add(geometryBase);
                RhinoDoc.ActiveDoc.Objects.UnselectAll();
                RhinoDoc.ActiveDoc.Objects.Select(temInstanceGuid);
                // The path is appended unquoted. This relies on SolveInstance rejecting spaces in
                // Filepath and on the model name holding no spaces.
                RhinoApp.RunScript("_ExportSelected" + " " + stpPath, false);
                // The second argument deletes quietly, so the temporary object leaves no prompt
                // behind.
                RhinoDoc.ActiveDoc.Objects.Delete(temInstanceGuid, true);

                // RunExe runs on the thread pool through Task.Run, so SolveInstance returns and
                // emits its output before the mesh exists. Message, runtime messages, the preview
                // mesh and RestartLoadSupport are handed to the UI thread.
                void RunExe()
                {
                    // Any exception in the mesher run or the conversion ends up in the catch below
                    // and is reported on the UI thread.
                    try
                    {
                        // A copy of mesh.exe in a subfolder named after the component's category
                        // is preferred. The second path is the Grasshopper assembly folder itself.
                        var assemblyPath1 = Path.Combine(Grasshopper.Folders.DefaultAssemblyFolder, ghmsh.Category, "mesh.exe");
                        var assemblyPath2 = Path.Combine(Grasshopper.Folders.DefaultAssemblyFolder, "mesh.exe");
                        string MeshCmd;
                        // The display and CleanAll modes pass positional arguments: input file,
                        // global size, surface size, dimension twice, output file.
                        if (ghmsh.ActionMode == "display")
                        {

                            // The numbers are written in the invariant culture, so 1e-3 is "0.001"
                            // whatever the machine's decimal separator.
                            MeshCmd = FormattableString.Invariant($"{stpPath} {1e-3} {size} {dimensionality} {dimensionality} {mshPath}");
                        }
                        else if (ghmsh.ActionMode == "CleanAll")
                        {
                            // CleanAll builds the same positional command as display.
                            MeshCmd = FormattableString.Invariant($"{stpPath} {1e-3} {size} {dimensionality} {dimensionality} {mshPath}");
                        }
                        else
                        {

                            // Example: with size 0.5 and dimensionality 3 this gives "file=<stp>
                            // mode=1 meshsize_global=0.001meter meshsize_surface=0.5meter
                            // dimension=3 format=2 output=<msh> outputformat=3 log=1".
                            MeshCmd = FormattableString.Invariant($"file={stpPath} mode=1 meshsize_global={1e-3}meter meshsize_surface={size}meter dimension={dimensionality} format=2 output={mshPath} outputformat=3 log=1");
                        }
                        // Only the first existing executable is run. Both blocks start it hidden
                        // with no shell.
                        if (System.IO.File.Exists(assemblyPath1))
                        {
                            using (Process p = new Process()
                            {
                                StartInfo = new ProcessStartInfo()
                                {
                                    UseShellExecute = false,
                                    CreateNoWindow = true,
                                    WindowStyle = ProcessWindowStyle.Hidden,
                                    Arguments = MeshCmd,
                                    FileName = assemblyPath1
                                }
                            })
                            {
                                p.Start();
                                // WaitForExit blocks this thread-pool thread, not the UI, until
                                // the mesher ends. The .msh is read only after that.
                                p.WaitForExit();
                            }
                        }
                        else if (System.IO.File.Exists(assemblyPath2))
                        {
                            using (Process p = new Process()
                            {
                                StartInfo = new ProcessStartInfo()
                                {
                                    UseShellExecute = false,
                                    CreateNoWindow = true,
                                    WindowStyle = ProcessWindowStyle.Hidden,
                                    Arguments = MeshCmd,
                                    FileName = assemblyPath2
                                }
                            })
                            {
                                p.Start();
                                p.WaitForExit();
                            }
                        }
                        else
                        {
                            // Without mesh.exe in either place, the run stops with a remark.
                            // mesh.xml is neither created nor changed.
                            RhinoApp.InvokeOnUiThread(new Action(() => ghmsh.AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "缺少网格生成组件")));
                            return;
                        }

                        // Progress is posted to the UI thread because component messages and the
                        // canvas must not be touched from the pool thread. OnDisplayExpired
                        // redraws the canvas.
                        RhinoApp.InvokeOnUiThread(new Action(() =>
                        {
                            ghmsh.Message = "网格生成完毕，正在进行电磁场计算";
                            ghmsh.OnDisplayExpired(true);
                        }));
                        // Createxml converts the .msh into mesh.xml on this background thread and
                        // returns a summary line for the user.
                        var sucMessage = Createxml(mshPath, meshxmlInfo.FullName, out int elms, out int dim);
                        RhinoApp.InvokeOnUiThread(new Action(() =>
                        {
                            ghmsh.Message = "计算完毕，正在展示";
                            ghmsh.OnDisplayExpired(true);
                            // The summary from Createxml is posted as a runtime message alongside
                            // the status text.
                            ghmsh.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, sucMessage);
                            // A new FileInfo is used so that Exists reflects the file just
                            // written, not the cached state from before meshing.
                            if (new FileInfo(Path.Combine(fullprojectpath, "mesh.xml")).Exists)
                            {
                                // ReadXmlToShow runs here on the UI thread. It swaps in the new
                                // preview mesh and globals, and its element count goes into the
                                // message.
                                ghmsh.Message = $"当前网格信息为：\n{ ghmsh.ReadXmlToShow(meshxmlInfo.FullName)}";
                            }
                            ghmsh.OnDisplayExpired(true);
                            // The dependants are expired only after mesh.xml and the globals are
                            // in place, so they recompute against the new mesh.
                            ghmsh.RestartLoadSupport();
                        }));
                    }
                    catch (Exception e)
                    {
                        // Only the exception text is shown. The component Message keeps whatever
                        // progress text was last set.
                        RhinoApp.InvokeOnUiThread(new Action(() => ghmsh.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, e.Message)));
                    }
                }
                // Fire-and-forget. SolveInstance goes on to output the MeshFile while the mesher
                // is still running.
                Task.Run(new Action(RunExe));
            }
            else
            {
                // When not armed, an existing mesh.xml is reloaded through ReadXmlToShow. That
                // refreshes the static preview mesh and the globals; dependants are expired on the
                // UI thread once this solve is over.
                if (meshxmlInfo.Exists)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"已有如下网格数据保存在当前目录下,modelname为\n{ReadXmlToShow(meshxmlInfo.FullName)}。");
                    RhinoApp.InvokeOnUiThread(new Action(RestartLoadSupport));
                }
                else
                {
                    // With no mesh.xml, the preview keeps whatever externalMesh already held.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "未找到网格文件，图像呈空白。");
                }

            }
        }

        /// <summary>
        /// Loads mesh.xml through DisplayMode.LoadMeshAndFaceCenters. It replaces the static
        /// preview mesh and the four GlobalVariable fields, and returns the number of element areas
        /// as the element count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int ReadXmlToShow(string fullpath)
        {
            // Reassigning the static field changes the preview of every instance at once.
            externalMesh = DisplayMode.LoadMeshAndFaceCenters(fullpath,out int dim,out var verticesIndex, out var elementsArea);
            GlobalVariable.VerticesIndex = verticesIndex;
            GlobalVariable.ExternalMesh = externalMesh;
            GlobalVariable.ElementArea = elementsArea;
            GlobalVariable.Dim = dim;
            return elementsArea.Count;

        }

        /// <summary>
        /// Reads the same file as ReadXmlToShow but only reports dimension and element count. It
        /// leaves the preview mesh and the globals untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetMeshInfo(string fullpath,out int dim,out int count)
        {
            DisplayMode.LoadMeshAndFaceCenters(fullpath, out int dim0, out var verticesIndex, out var elementsArea);
            dim = dim0;
            count = elementsArea.Count;
        }

        /// <summary>
        /// The clipping box follows the shared preview mesh, so the viewport does not clip the
        /// drawn wires.
        /// </summary>
        public override BoundingBox ClippingBox
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return externalMesh.GetBoundingBox(true);
            }
        }

        /// <summary>
        /// Expires everything fed by this component's output, then every canvas object in the same
        /// category whose Name is in the fixed list, and finally redraws the Rhino views. All shown
        /// calls reach it through RhinoApp.InvokeOnUiThread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RestartLoadSupport()
        {

            // Direct recipients of the netMesh output are expired first, whatever their category.
            foreach (IGH_Param iGH_Param in this.Params.Output[0].Recipients)
            {
                iGH_Param.ExpireSolution(true);
            }
            foreach (GH_DocumentObject item in Grasshopper.Instances.ActiveCanvas.Document.Objects)
            {
                // Objects are matched by category and exact Name. Every matching branch does the
                // same expiry, and other names are left alone.
                if (item.Category == this.Category)
                {
                    if (item.Name == "CreateNetMesh" || item.Name == "CreateVolNetMesh")
                    {
                        item.ExpireSolution(true);
                    }
                    else if (item.Name == "Electromagnetic" || item.Name == "BemSigma" || item.Name == "CqsBemEddy" || item.Name == "FemelecHArmonic")
                    {
                        item.ExpireSolution(true);
                    }
                    else if (item.Name == "cqsStatic" || item.Name == "MagDynamic" || item.Name == "temperatureField" || item.Name == "Trefftz")
                    {
                        item.ExpireSolution(true);
                    }
                    else if (item.Name == "CqsBemEddy" || item.Name == "temperatureField")
                    {
                        item.ExpireSolution(true);
                    }
                    else if (item.Name == "LogarDecayCoef" || item.Name == "AC_Losst")
                    {
                        item.ExpireSolution(true);
                    }
                    else if (item.Name == "Design")
                    {
                        item.ExpireSolution(true);
                    }
                }
            }


            // Redraw makes the newly loaded externalMesh visible without waiting for another view
            // event.
            RhinoDoc.ActiveDoc.Views.Redraw();
        }
        /// <summary>
        /// Validates path, model name, geometry count and Size, returning early without output on a
        /// failure. It then classifies the geometry, computes recommended sizes and calls
        /// CreateMesh. If validation passes, a MeshFile is output even when no mesh is made.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string filePath = null;
            string modelName = null;
            object geometry = null;
            double size = 0;
            if (!DA.GetData(0, ref filePath)) return;
            // Paths are passed unquoted to _ExportSelected and to mesh.exe, so any space is
            // rejected before files are touched.
            if (filePath.Contains(' '))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "网格路径不可包含英文空格");
                return;
            }
            if (!DA.GetData(1, ref modelName)) { return; }
            // Checked before any folder is made, since the model name becomes a folder and file
            // name.
            if (IsModelNameInvalid(modelName))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "模型名不可包含符号");
                return;
            }
            // A missing geometry is only a remark. The solve goes on with geometry null and ends
            // in the reload branch.
            if (!DA.GetData(2, ref geometry))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "使用existing mesh.xml文件生成网格文件");
            }
            // Several items or several wires on Geometry stop the solve, because only one object
            // can be exported.
            if (Params.Input[2].VolatileDataCount > 1 || Params.Input[2].SourceCount > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "仅支持单一输入");
                return;
            }
            // If Size is not supplied, the last one set (GlobalVariable.Value) is used.
            if (!DA.GetData(3, ref size)) { size = GlobalVariable.Value; AddRuntimeMessage(GH_RuntimeMessageLevel.Remark,"采用上次设置的电压值"); }
            // Written back every solve, so a later solve without a Size input reuses this value.
            GlobalVariable.Value = size;
            GH_Surface gHSurface = null;
            Brep brep = null;
            Curve curve = null;
            if (geometry != null)
            {
                double meshsize = 0;
                double geosize = 0;
                var geoisSurface = GH_Convert.ToGHSurface_Primary(geometry, ref gHSurface);
                var geoisCurve = GH_Convert.ToCurve(geometry, ref curve, GH_Conversion.Both);
                var geoisBrep = GH_Convert.ToBrep(geometry, ref brep, GH_Conversion.Both);
                // The surface branch needs a surface or curve conversion, an input that is not
                // itself a Brep object, and a Brep conversion that gave an open Brep. If the Brep
                // conversion fails, brep is null and the comparison is false, so the else branch
                // reports an illegal type.
                if ((geoisSurface || geoisCurve) && !(geometry is Brep) && brep?.IsSolid == false)
                {
                    GH_Convert.ToGHSurface(geometry, GH_Conversion.Both, ref gHSurface);
                    // Passes when the vertex Z values sum to exactly zero, as for a surface lying
                    // in the XY plane. Otherwise the input counts as non-planar and nothing is
                    // meshed.
                    if (gHSurface.Value.Vertices.Select(s => s.Location.Z).Sum() == 0)
                    {
                        var boundingBox = gHSurface.Value.GetBoundingBox(false);
                        Rectangle3d rectangle3D = new Rectangle3d(Plane.WorldXY, boundingBox.Min, boundingBox.Max);
                        var diaglengh = rectangle3D.Height > rectangle3D.Width ? rectangle3D.Height : rectangle3D.Width;
                        // Example: a 100 by 40 surface of area 4000 gives meshsize =
                        // sqrt(4000/50000)*1.5 ≈ 0.424. The geosize value is the larger side times
                        // 0.15, here 15.
                        meshsize = Math.Pow(gHSurface.Value.GetArea() / 50000,0.5)*1.5;
                        geosize = diaglengh * 0.15;
                        Message = $"当前问题为非三维问题，推荐网格大小：\n计算精度{meshsize}，近似精度{geosize}";
                        // Dimension 2 goes to both the mesher command and the export. The
                        // surface's Brep is what gets exported.
                        CreateMesh(meshsize, size, gHSurface.Value, filePath, modelName, 2, ref updateFlag);
                    }
                    else
                    {
                        Message = "当前问题为非三维问题，网格创建失败";
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, " 非平面曲面网格暂不支持\n 请展开或清空Z值");
                    }
                    
                }
                else
                {
                    if (geoisBrep)
                    {
                        // Only closed Breps are meshed as volumes. An open Brep that skipped the
                        // first branch lands in the else below.
                        if (brep.IsSolid)
                        {
                            var boundingBrep = brep.GetBoundingBox(false).ToBrep();
                            // Example: a 10 by 10 by 10 box of volume 1000 gives meshsize =
                            // (1000/50000)^0.3333*1.5 ≈ 0.407. Its longest bounding-box edge of 10
                            // gives geosize 1.5.
                            meshsize = Math.Pow(brep.GetVolume() / 50000, 0.3333) * 1.5;
                            geosize = boundingBrep.Edges.Select(x => x.GetLength()).Max() * 0.15;
                            Message = string.Format(@"当前问题为三维问题，推荐网格大小：\n 计算精度 {0},近似精度 {1}", meshsize, geosize);
                            CreateMesh(meshsize, size, brep, filePath, modelName, 3, ref updateFlag);
                        }
                        else
                        {
                            Message = "当前问题为非三维问题，网格创建失败";
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "输入面状不可为实体");
                        }

                    }
                    else
                    {
                        // Reached when the input converts neither to a usable surface or curve nor
                        // to a Brep.
                        Message = "当前问题为非三维问题，网格创建失败";
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "输入的几何类型非法\n支持输入曲线、平面曲面或非面状实体");
                    }
                }
            }
            else
            {
                // With no geometry, CreateMesh gets null geometry and zero sizes, and there is
                // nothing to mesh: a menu click is dropped, so this only reports or reloads an
                // existing mesh.xml.
                updateFlag = false;
                CreateMesh(0, 0, brep, filePath, modelName, 2, ref updateFlag);//传递参数 
            }
            // The output carries only the path and name. Dependants read the files themselves and
            // are expired again by RestartLoadSupport when a background run ends.
            MeshFile myMesh = new MeshFile() { Filepath = filePath, Modelname = modelName };
            DA.SetData(0, myMesh);
        }
        /// <summary>
        /// Draws the shared externalMesh as wires: the selection colour while the component is
        /// selected, SteelBlue otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            if (Attributes.Selected)
            {
                args.Display.DrawMeshWires(externalMesh, args.WireColour_Selected);
            }
            else
            {
                args.Display.DrawMeshWires(externalMesh, System.Drawing.Color.SteelBlue);
            }
        }

        public override GH_Exposure Exposure { [MethodImpl(MethodImplOptions.NoInlining)] get => GH_Exposure.primary; }
        protected override System.Drawing.Bitmap Icon { [MethodImpl(MethodImplOptions.NoInlining)] get => IconResources.Mesh; }
        public override System.Drawing.Bitmap Icon_64x64 { [MethodImpl(MethodImplOptions.NoInlining)] get => IconResources.GetAmebaMeshBitmap64(); }

        protected override string HelpPath_zh { [MethodImpl(MethodImplOptions.NoInlining)] get => help_zh; }
        protected override string HelpPath_en { [MethodImpl(MethodImplOptions.NoInlining)] get => help_en; }
        /// <summary>
        /// Diagonal of the world-aligned bounding box of the shared mesh, between opposite corners
        /// 0 and 6. Example: a 10 by 4 by 3 box gives sqrt(125) ≈ 11.18.
        /// </summary>
        public static double BrepSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]

            get
            {
                externalMesh.GetBoundingBox(Plane.WorldXY, out Box box);
                Point3d[] vs = box.GetCorners();
                return vs[0].DistanceTo(vs[6]);
            }
        }
        /// <summary>
        /// Concatenates every run of word characters, hyphens and CJK ideographs, and accepts the
        /// name only if that equals the whole name. "beam-01" passes. "beam 01" gives "beam01" and
        /// fails. An empty name leaves the result null and fails too.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsModelNameInvalid(string name)
        {
            MatchCollection mc = Regex.Matches(name, @"[-\w\u4e00-\u9fff]+");
            string resultString = null;
            foreach (var item in mc)
            {
                resultString += item.ToString();
            }
            if (resultString != name)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The member names are written as the mesh Type attribute and as element tag names in
        /// mesh.xml.
        /// </summary>
        enum Celltype
        {
            triangle,
            tetrahedron
        }
        /// <summary>
        /// Converts the mesher's .msh text to mesh.xml. It skips to $Nodes, reads the node count
        /// and that many "index x y z" lines, and decides between triangles and tetrahedra from the
        /// Z values. It then skips to $Elements and keeps element lines by field count. Node
        /// numbers are shifted from 1-based to 0-based. Returns a summary for the user.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string Createxml(string filePath, string targetPath, out int ebs_count, out int entity)
        {
            XmlDocument xmldoc = new XmlDocument();
            XmlElement root = xmldoc.CreateElement("meshfile");
            xmldoc.AppendChild(root);
            XmlElement xmlmesh = xmldoc.CreateElement("mesh");
            root.AppendChild(xmlmesh);
            string messinfo = null;
            using (StreamReader sr = new StreamReader(filePath))
            {
                while (!sr.EndOfStream)
                {
                    // Lines are compared whole, so the marker must stand alone on its line.
                    if (sr.ReadLine() == "$Nodes")
                    {
                        break;
                    }
                }
                // Trailing NUL characters are trimmed before parsing the count line.
                int verticesCount = int.Parse(sr.ReadLine().TrimEnd(new char[] { '\0' }));
                XmlElement xmlnodes = xmldoc.CreateElement("nodes");
                xmlnodes.SetAttribute("Count", verticesCount.ToString());
                xmlmesh.AppendChild(xmlnodes);

                XmlElement[] ChildnodeXmlElement = new XmlElement[verticesCount];
                Point3d[] pts = new Point3d[verticesCount];
                int nonZeroZCount = 0;
                for (int i = 0; i < verticesCount; i++)
                {
                    // Fields are split on single spaces. The X, Y and Z strings are copied into
                    // the XML unchanged.
                    string[] nodestr = sr.ReadLine().Split(' ');
                    XmlElement xmlnode = xmldoc.CreateElement("Child");
                    xmlnode.SetAttribute("Index", i.ToString());
                    xmlnode.SetAttribute("X", nodestr[1]);
                    xmlnode.SetAttribute("Y", nodestr[2]);
                    xmlnode.SetAttribute("Z", nodestr[3]);
                    // A plain text comparison: only the exact string "0" counts as zero, so "0.0"
                    // or "-0" would mark the mesh as 3D.
                    if (nodestr[3] != "0")
                    {
                        nonZeroZCount += 1;
                    }
                    xmlnodes.AppendChild(xmlnode);
                    ChildnodeXmlElement[i] = xmlnode;
                    pts[i] = new Point3d(double.Parse(nodestr[1], CultureInfo.InvariantCulture), double.Parse(nodestr[2], CultureInfo.InvariantCulture), double.Parse(nodestr[3], CultureInfo.InvariantCulture));
                }

                // When every Z is "0", Z is removed from all nodes and the mesh is typed as
                // triangles with Entity 2.
                if (nonZeroZCount == 0)
                {
                    for (int i = 0; i < ChildnodeXmlElement.Length; i++)
                    {
                        ChildnodeXmlElement[i].RemoveAttribute("Z");
                    }
                    xmlmesh.SetAttribute("Type", Celltype.triangle.ToString());
                    entity = 2;
                    xmlmesh.SetAttribute("Entity", entity.ToString());
                }
                else
                {
                    xmlmesh.SetAttribute("Type", Celltype.tetrahedron.ToString());
                    entity = 3;
                    xmlmesh.SetAttribute("Entity", entity.ToString());
                }

                // Anything between the node block and $Elements, such as $EndNodes, is skipped
                // here.
                while (!sr.EndOfStream)
                {

                    if (sr.ReadLine() == "$Elements")
                    {
                        break;
                    }
                }
                if (entity == 2)
                {
                    int count = 0;
                    XmlElement xmlEles = xmldoc.CreateElement("elements");
                    xmlmesh.AppendChild(xmlEles);
                    // Reads to the end of the file. The header, count and end-marker lines fall
                    // out through the field-count filter.
                    while (!sr.EndOfStream)
                    {
                        string[] eles_value = sr.ReadLine().Split(' ');
                        // Example: "12 2 2 0 1 5 6 7" has 8 fields, so it becomes a triangle with
                        // V0=4, V1=5, V2=6. Lines with other field counts, such as edges, are
                        // skipped.
                        if (eles_value.Length == 8)
                        {
                            XmlElement xmlEle = xmldoc.CreateElement(Celltype.triangle.ToString());
                            var v0 = int.Parse(eles_value[5]) - 1;
                            var v1 = int.Parse(eles_value[6]) - 1;
                            var v2 = int.Parse(eles_value[7]) - 1;
                            xmlEle.SetAttribute("Index", count.ToString());
                            xmlEle.SetAttribute("V0", v0.ToString());
                            xmlEle.SetAttribute("V1", v1.ToString());
                            xmlEle.SetAttribute("V2", v2.ToString());
                            count += 1;
                            xmlEles.AppendChild(xmlEle);
                        }
                    }
                    ebs_count = count;

                    messinfo += $"输出Msh文件，包含点{verticesCount}个,三角片{ebs_count}个；\n维度为{entity}，片类型为：{Celltype.triangle}";
                    xmlEles.SetAttribute("Count", count.ToString());
                }
                else if (entity == 3)
                {
                    int count = 0;
                    XmlElement xmlEles = xmldoc.CreateElement("elements");
                    xmlmesh.AppendChild(xmlEles);
                    while (!sr.EndOfStream)
                    {
                        string[] eles_value = sr.ReadLine().Split(' ');
                        // Tetrahedron lines have 9 fields. The last four are node numbers, each
                        // reduced by one as for triangles.
                        if (eles_value.Length == 9)
                        {
                            XmlElement xmlEle = xmldoc.CreateElement("tetrahedron");
                            var v0 = int.Parse(eles_value[5]) - 1;
                            var v1 = int.Parse(eles_value[6]) - 1;
                            var v2 = int.Parse(eles_value[7]) - 1;
                            var v3 = int.Parse(eles_value[8]) - 1;
                            xmlEle.SetAttribute("Index", count.ToString());
                            xmlEle.SetAttribute("V0", v0.ToString());
                            xmlEle.SetAttribute("V1", v1.ToString());
                            xmlEle.SetAttribute("V2", v2.ToString());
                            xmlEle.SetAttribute("V3", v3.ToString());
                            count += 1;
                            xmlEles.AppendChild(xmlEle);
                        }
                    }
                    ebs_count = count;
                    messinfo += $"输出Msh文件，包含点{verticesCount}个,四面体{ebs_count}个；\n维度为{entity}，片类型为：{Celltype.tetrahedron}";
                    xmlEles.SetAttribute("Count", count.ToString());
                }
                else
                {
                    ebs_count = 0;
                    messinfo += $@"Mesh输出失败";
                }

                sr.Close();
                sr.Dispose();
                // Overwrites targetPath. Nothing is saved if parsing threw earlier, and the
                // exception reaches RunExe's catch.
                xmldoc.Save(targetPath);

            }

            return messinfo;
        }
        /// <summary>
        /// msh ====>>> mesh.xml
        /// </summary>
        /// <param name="inputpath"></param>
        /// <param name="outputpath"></param>
        /// <param name="elms_count"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete]
        public static string Mesh2xml(string inputpath, string outputpath,out int elms_count)
        {
            // Builds mesh.xml from GetMesh's dictionaries and adds an empty edges element. Node
            // indices are rebased by the smallest node key, so keys 1..N become Index 0..N-1.
            // Element node references shift by the same amount, so 5,6,7 become 4,5,6.
            string data = "";
            // Only dimensions 2 and 3 have names, which matches the only two values GetMesh
            // returns.
            Dictionary<int, string> eletype = new Dictionary<int, string>() { { 2, "triangle" }, { 3, "tetrahedron" } };
            Dictionary<int, List<double>> vdic;
            Dictionary<int, List<int>> edic;
            int dimension;
            GetMesh(inputpath, out dimension, out vdic, out edic);
            elms_count = edic.Count;
            data += $"输出Msh文件，Mesh包含点{vdic.Count}个,{eletype[dimension]}{edic.Count}个;\n维度为{dimension}，片类型为：{eletype[dimension]}";
            //创建节点和XML文件
            XmlDocument xmldoc = new XmlDocument();
            XmlElement root = xmldoc.CreateElement("meshfile");
            XmlElement meshChild = xmldoc.CreateElement("mesh");
            meshChild.SetAttribute("Type", eletype[dimension]);
            meshChild.SetAttribute("Entity", dimension.ToString());

            XmlElement nodes = xmldoc.CreateElement("nodes");
            nodes.SetAttribute("Count", vdic.Count.ToString());
            int vindex = vdic.Keys.Min();
            var vdicstring = new Dictionary<int, string>() { { 0, "X" }, { 1, "Y" }, { 2, "Z" } };
            foreach (int item in vdic.Keys)
            {
                XmlElement node = xmldoc.CreateElement("Child");
                node.SetAttribute("Index", (item - vindex).ToString());
                // Writes the first dimension coordinates: X and Y for 2D, and X, Y and Z for 3D.
                for (int i = 0; i < dimension; i++)
                {
                    // The coordinates are formatted with double.ToString in the current culture,
                    // not copied as text as in Createxml.
                    node.SetAttribute(vdicstring[i], vdic[item][i].ToString());
                }
                nodes.AppendChild(node);
            }

            XmlElement elements = xmldoc.CreateElement("elements");
            elements.SetAttribute("Count", edic.Count.ToString());
            // Element indices are rebased by the smallest element key, the same way as the nodes.
            int _eindex = edic.Keys.Min();
            var edicString = new Dictionary<int, string>() { { 0, "V0" }, { 1, "V1" }, { 2, "V2" }, { 3, "V3" } };
            foreach (int item in edic.Keys)
            {
                XmlElement element = xmldoc.CreateElement(eletype[dimension]);
                element.SetAttribute("Index", (item - _eindex).ToString());
                // Every field from index 5 on is written as V0 to V3. A line with more than four
                // node fields would have no attribute name and throw.
                for (int i = 0; i < edic[item].Count; i++)
                {
                    element.SetAttribute(edicString[i], (edic[item][i] - vindex).ToString());
                }
                elements.AppendChild(element);
            }
            meshChild.AppendChild(nodes);
            meshChild.AppendChild(elements);
            meshChild.AppendChild(xmldoc.CreateElement("edges"));
            root.AppendChild(meshChild);
            xmldoc.AppendChild(root);
            xmldoc.Save(outputpath);

            return data;
        }

        /// <summary>
        /// Parses a .msh file into node and element dictionaries keyed by their own index fields. Z
        /// values summing to near zero (absolute sum below 1e-6) make it 2D. Node lines are read
        /// between $Nodes and $EndNodes, and element lines between $Elements and $EndElements.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete]
        private static void GetMesh(string filename, out int dimension, out Dictionary<int, List<double>> vertices, out Dictionary<int, List<int>> elsement)
        {
            vertices = new Dictionary<int, List<double>>();
            elsement = new Dictionary<int, List<int>>();
            var sr = new StreamReader(filename, System.Text.Encoding.Default);
            string line;

            while ((line = sr.ReadLine()) != null)
            {
                if (line.StartsWith("$Nodes"))
                {
                    break;
                }
            }
            while ((line = sr.ReadLine()) != null)
            {
                if (line.StartsWith("$EndNodes"))
                {
                    break;
                }
                List<string> lineLIST = new List<string>();
                lineLIST = line.Split(' ').ToList();
                // Single-field lines, such as the node count line, are skipped. A repeated node
                // index makes Dictionary.Add throw.
                if (lineLIST.Count > 1)
                {
                    var vindex = int.Parse(lineLIST[0]);
                    List<double> vvalue = new List<double>();
                    for (int i = 1; i < lineLIST.Count; i++)
                    {
                        // Coordinates are parsed with the current culture.
                        vvalue.Add(double.Parse(lineLIST[i]));
                    }
                    vertices.Add(vindex, vvalue);
                }

            }
            List<double> zValues = new List<double>();
            foreach (var item in vertices.Values)
            {
                // Each node needs at least three coordinate fields, or item[2] throws.
                zValues.Add(item[2]);
            }

            if (Math.Abs(zValues.Sum()) < 0.000001)
            {
                dimension = 2;
            }
            else
            {
                dimension = 3;
            }

            while ((line = sr.ReadLine()) != null)
            {
                if (line.StartsWith("$Elements"))
                {
                    break;
                }
            }
            while ((line = sr.ReadLine()) != null)
            {
                if (line.StartsWith("$EndElements"))
                {
                    break;
                }
                List<string> lineLIST = new List<string>();
                lineLIST = line.Split(' ').ToList();
                //msh文件格式：name V1 V2 V3 Dimension  Index V1 V2 V3
                if (lineLIST.Count > (5 + dimension))
                {
                    var eindex = int.Parse(lineLIST[0]);
                    List<int> evalue = new List<int>();
                    for (int i = 5; i < lineLIST.Count; i++)
                    {
                        evalue.Add(int.Parse(lineLIST[i]));
                    }
                    elsement.Add(eindex, evalue);
                }

            }
            // The reader is only closed on this path. An exception while parsing skips this line.
            sr.Close();
        }
    }
}
