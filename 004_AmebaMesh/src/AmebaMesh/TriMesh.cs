using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;
using AmebaMesh_F;
using static AmebaMesh_F.FreeFunction;
using NorraDex;
using NorraDex.Attribute;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Windows.Forms;

namespace AmebaMesh
{
    /// <summary>
    /// Grasshopper component that remeshes the input into triangles through an external program,
    /// run only when Solve is picked from the context menu.
    /// </summary>
    public class TriMesh : Ameba_Component
    {
        public TriMesh() : base("TriMesh", "Tri", "Remeshes into triangles", "Ameba", "Mesh") { }

        public override Bitmap Icon_64x64 => Properties.Resources.TriMesh_02;

        protected override Bitmap Icon => Properties.Resources.TriMesh;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{98ab9d0a-e992-400a-8bfc-0aad41898bd8}");

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "犬の毛のUV展開モデルであるメッシュ。", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Face_Count", "F", "抽出する三角形メッシュの面の数。（上限10万）", GH_ParamAccess.item,1000);
            pManager.AddNumberParameter("Crease_Angle", "C", "2つの隣り合った面の法線ベクトルの角度（0～90°）。", GH_ParamAccess.item,90.0);
            pManager.AddBooleanParameter("Boundaries","B","開放曲面の流れを保つ（0～180°）。",GH_ParamAccess.item,true);
            pManager.AddBooleanParameter("Pullback","PB","オリジナルメッシュにマッピング。",GH_ParamAccess.item, false);
        }

        /// <summary>
        /// Sets the exposure for this component.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "抽出した三角形メッシュ。", GH_ParamAccess.item);
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            GH_DocumentObject.Menu_AppendSeparator(menu);
            GH_DocumentObject.Menu_AppendItem(menu, "Solve", Menu_SolveClicked);
            GH_DocumentObject.Menu_AppendItem(menu, "Stop", Menu_StopClicked);
            base.AppendAdditionalMenuItems(menu);
        }

        private void Menu_SolveClicked(Object o, EventArgs ac)
        {
            Solve = true;
            ExpireSolution(true);
        }

        private void Menu_StopClicked(Object o, EventArgs ac)
        {
            Stop = true;
            KillProcess();
            this.Message = "— Stop —";
        }

        private bool _Solve = false;

        private bool Solve
        {
            get { return this._Solve; }
            set { this._Solve = value; }
        }

        private bool _Stop = false;

        private bool Stop
        {
            get { return this._Stop; }
            set { this._Stop = value; }
        }

        /// <summary>
        /// The mesh of the last run, output by the solve that its task starts.
        /// </summary>
        private Mesh _result;

        /// <summary>
        /// The task of the last run; while it goes no other run starts.
        /// </summary>
        private System.Threading.Tasks.Task _run;

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (!AmebaAssembly.Verify(this)) return;

            var inputMesh = new Mesh();
            var faceCount = 0;
            var creaseAngle = 0.0;
            var isboundaries = false;
            var pullBack = false;

            if (!DA.GetData("Mesh", ref inputMesh)) return;
            if (!DA.GetData("Face_Count", ref faceCount)) return;
            if (!DA.GetData("Crease_Angle", ref creaseAngle)) return;
            if (!DA.GetData("Boundaries", ref isboundaries)) return;
            if (!DA.GetData("Pullback", ref pullBack)) return;

            if (inputMesh.DisjointMeshCount > 1) this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "入力メッシュの形状が分割されているため、意図した結果を返したいことがあります。");
            // The solve that a finished run starts outputs its mesh and starts no other run. While a
            // run is going no other starts, and a Solve picked meanwhile is dropped.
            if (_result != null) { DA.SetData(0, _result); _result = null; return; }
            if (_run != null && !_run.IsCompleted) { Solve = false; return; }
            // Normal recomputes do nothing until Solve is set; the face count is capped at 100000
            // and larger values only set a message.
            if (Solve && faceCount <= 100000)
            {
                // Both temp files are named after this instance, so two instances solving at once
                // write to their own files.
                string objPath = Path.Combine(Path.GetTempPath(), "Temp" + InstanceGuid + ".obj");
                string outputPath = Path.Combine(Path.GetTempPath(), "Temp" + InstanceGuid + "_remeshed.obj");
                string InstantMeshesPath = Path.Combine(Folders.DefaultAssemblyFolder, "Ameba", @"Lib\Dep\Instant Meshes.exe");

                // The remesh helpers are reached by reflection; GetType returns null if the type
                // name does not match, and the GetMethod calls would then throw.
                Type t = Assembly.Load(GlobalVariable.MeshAssembly.Assembly).GetType("Dicing.InstantMeshes.InstantMeshes");
                var cmdInvoke = t.GetMethod("CMD_Invoke");
                var openInstantMesh = t.GetMethod("Open_InstantMesh");

                // Welding at 0.01 merges vertices closer than that before export, so duplicate
                // seam vertices do not reach the remesher as separate nodes.
                inputMesh = WeldClass.Weld(inputMesh, 0.01);

                var mm = new Mesh();
                // Both values are passed to CMD_Invoke unchanged; the meaning of 6 is set by that
                // helper.
                var parameterR = 6;
                var parameterP = 6;

                // One Solve pick starts one run, and a Stop picked before it does not end it.
                this.Solve = false;
                this.Stop = false;
                this.Message = "— Triangulating —";
                // The remesh runs off the UI thread so Grasshopper stays responsive; the task hands
                // its result and messages to the UI thread, whose new solve outputs the result.
                _run = System.Threading.Tasks.Task.Run(() =>
                {
                    string boundaryFlag = null;
                    if (isboundaries)
                    {
                        // "B" in place of a face count string asks CMD_Invoke to keep the open
                        // boundaries; null leaves them free.
                        boundaryFlag = "B";
                    }
                    string command = (string)cmdInvoke.Invoke(null, new object[] { inputMesh, faceCount, boundaryFlag, creaseAngle, parameterR, parameterP, InstantMeshesPath, objPath, outputPath });

                    // If the executable is missing the task exits with a warning.
                    if (File.Exists(InstantMeshesPath))
                    {
                        Process proc = new Process();
                        proc.StartInfo.FileName = @"C:\WINDOWS\system32\cmd.exe";
                        proc.StartInfo.UseShellExecute = false;
                        proc.StartInfo.RedirectStandardInput = true;
                        proc.StartInfo.RedirectStandardOutput = true;
                        proc.StartInfo.RedirectStandardError = true;
                        proc.StartInfo.CreateNoWindow = true;
                        proc.Start();
                        // Standard error is read alongside, so a full error pipe cannot stall the
                        // child.
                        proc.BeginErrorReadLine();
                        // "& exit" closes the shell once the command ends, so ReadToEnd below can
                        // reach end of stream and does not block for ever.
                        proc.StandardInput.WriteLine(command + " & exit");
                        proc.StandardInput.AutoFlush = true;
                        // Draining stdout before WaitForExit keeps a full output pipe from
                        // stalling the child process.
                        proc.StandardOutput.ReadToEnd();
                        proc.WaitForExit();
                        proc.Close();
                    }
                    else
                    {
                        Rhino.RhinoApp.InvokeOnUiThread(new Action(() =>
                        {
                            this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, @"こっちは開放済み。InstantMesh のレスポンスがない場合から出力したメッセージを移す。");
                            OnDisplayExpired(true);
                        }));
                        return;
                    }

                    // Solve中に右クリックからStopを押されたかどうか
                    if (!this.Stop) mm = (Mesh)openInstantMesh.Invoke(null, new object[] { outputPath });
                    else
                    {
                        // The run ends without output; Stop is cleared.
                        this.Stop = false;
                        return;
                    }

                    // Delete temp files
                    File.Delete(objPath);
                    // Deleted only on success; stop and error paths leave the temp files behind.
                    File.Delete(outputPath);

                    mm.UnifyNormals();

                    Mesh result;
                    // テーパメッシュを入力する場合、戻す。
                    if (pullBack)
                    {
                        // Each remeshed vertex is moved to its closest point on the welded input;
                        // face indices are copied unchanged, so vertex order must match mm.
                        var mNew = new Mesh();

                        for (int i = 0; i < mm.Vertices.Count; i++)

                            mNew.Vertices.Add(inputMesh.ClosestPoint(mm.Vertices[i]));

                        foreach (var face in mm.Faces)

                            mNew.Faces.AddFace(face);

                        result = mNew;
                    }
                    else result = mm;

                    // The component's state changes on the UI thread. Expiring the component solves
                    // it again, which outputs the result and expires its recipients, and clears its
                    // messages, so they are added after.
                    Rhino.RhinoApp.InvokeOnUiThread(new Action(() =>
                    {
                        _result = result;
                        ExpireSolution(true);

                        // instantMeshesはnon-manifoldをノーマル方向に関係なく既存ノードから繋げる。
                        if (MeshClass.isNonManifold(mm) != 0) this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "三角形メッシュに非多様体を含んでいる可能性があります。InstantMesh は非多様体を対応しないので、入力メッシュの法線方向を修正してください。");
                        if (MeshClass.hasBoundary(mm)) this.AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "三角形メッシュに境界を含んでいます。もし可能なら、メッシュを閉じた状態で入力してください。");

                        this.Message = "— Done —";
                        OnDisplayExpired(true);
                        Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
                    }));
                }).ContinueWith(t => Rhino.RhinoApp.InvokeOnUiThread(new Action(() =>
                {
                    // A failure inside the run is shown on the component.
                    this.Message = "— Error —";
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, t.Exception.GetBaseException().Message);
                    OnDisplayExpired(true);
                })), System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
            }
            else if (faceCount > 100000) this.Message = "— Over the upper limit of 100,000 faces —";
        }

        /// <summary>
        /// Kill Instant Meshes processes.
        /// </summary>
        public void KillProcess()
        {
            int killCount = 0;
            foreach (Process p in Process.GetProcessesByName("Instant Meshes"))
            {
                // Ends every process with this name, including runs started by other instances or
                // by hand.
                p.Kill();
                killCount++;
            }

            // A warning appears only when at least one process was killed.
            if (killCount > 0) this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "File buffer has been released. This component run correctly.");
        }

        /// <summary>
        /// Gets the Help Url for Chinese. Do not change this URL after release.
        /// </summary>
        protected override string HelpPath_zh => @"1571\01_I_Am-a_Zh.html";

        /// <summary>
        /// Gets the Help Url for English. Do not change this URL after release.
        /// </summary>
        protected override string HelpPath_en => @"1571\01_I_Am-a.html";

    }
}
