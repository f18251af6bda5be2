using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Collections;

using AmebaMesh;
using NorraDex;
using NorraDex.Attribute;
using System.Security.Cryptography.X509Certificates;

namespace AmebaMesh
{
    public class QuadMesh : Ameba_Component
    {
        public QuadMesh() : base("QuadMesh", "Quad", "Remeshes into quads", "Ameba", "Mesh") { }

        /// <summary>
        /// Set by the Run menu item and cleared when the run starts, so an ordinary upstream
        /// change does not start the remesher again.
        /// </summary>
        private bool Solve = false;
        /// <summary>
        /// Set by Abort; the background task checks it after the process exits and skips reading
        /// the output file. Each run clears it when it starts.
        /// </summary>
        private bool Stop = false;
        /// <summary>
        /// The mesh of the last run, output by the solve that its task starts.
        /// </summary>
        private Mesh _result;
        /// <summary>
        /// The task of the last run; while it goes no other run starts.
        /// </summary>
        private Task _run;
        public override Bitmap Icon_64x64 => Properties.Resources.QuadMesh_64;

        protected override Bitmap Icon => Properties.Resources.QuadMesh_24;

        public override Guid ComponentGuid => new Guid("{11358e13-7a74-4153-8146-11148238ba6a}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "The mesh of the model. All the meshes from input are joined and calculated as one. Use Weld component to optimise the mesh", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Face Count", "FCount", "The target face count of the generated mesh", GH_ParamAccess.item, 1000);
            pManager.AddNumberParameter("Crease Angle", "CAngle", "The crease angle for the optimisation. Between 0-90. 0 means, the features will be lost. 90 means the features will be maintained as much as possible", GH_ParamAccess.item, 90.0);
            pManager.AddBooleanParameter("Boundaries", "boundaries", "The boundaries of the input mesh will be kept so the boundaries of the mesh will not shrink. This option is only used for scalar fields", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Pull Back", "Pull", "The output mesh will be attracted back to the surface again. Default false", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Algorithm", "Algorithm", "QEM Extended surface: True, Octopoly: False", GH_ParamAccess.item, true);
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "Mesh", "The mesh with the optimised components", GH_ParamAccess.item);
        }
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "Run", new EventHandler(Menu_RunClicked));
            Menu_AppendItem(menu, "Abort", new EventHandler(Menu_AbortClicked));
            base.AppendAdditionalMenuItems(menu);
        }
        private void Menu_RunClicked(Object o, EventArgs ac)
        {
            Solve = true;
            ExpireSolution(true);
        }

        private void Menu_AbortClicked(Object o, EventArgs ac)
        {
            Stop = true;
            KillProcess();
            Message = "Abort";
        }
        /// <summary>
        /// Kills every process named QuadMesh on the machine, not only the one this component
        /// started, and warns with the count killed.
        /// </summary>
        public void KillProcess()
        {
            int i = 0;
            foreach (Process p in Process.GetProcessesByName("QuadMesh"))
            {
                p.Kill();
                i++;
            }
            if (i > 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Aborted {i} calculation process!");
            }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // Nothing is computed or output unless verification passes.
            if (!Grasshopper.Kernel.AmebaAssembly.Verify(this)) return;

            byte[] meshAssembly = NorraDex.GlobalVariable.MeshAssembly.Assembly;
            Mesh inputMesh = new Mesh();
            int faceCount = 0;
            double creaseAngle = 0;
            bool isboundaries = false;
            bool pullBack = false;
            bool algorithm = true;


            DA.GetData<Mesh>(0, ref inputMesh);
            DA.GetData<int>(1, ref faceCount);
            DA.GetData<double>(2, ref creaseAngle);
            DA.GetData<bool>(3, ref isboundaries);
            DA.GetData<bool>(4, ref pullBack);
            DA.GetData<bool>(5, ref algorithm);

            // Only warns; the mesh is still sent to the remesher as one piece.
            if (inputMesh.DisjointMeshCount > 1)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Multiple meshes are detected. Meshes will be joined together while processing.");
            }

            // The solve that a finished run starts outputs its mesh and starts no other run. While a
            // run is going no other starts, and a Run picked meanwhile is dropped.
            if (_result != null) { DA.SetData(0, _result); _result = null; return; }
            if (_run != null && !_run.IsCompleted) { Solve = false; return; }

            // Runs only after the Run menu item set Solve; otherwise, and whenever the target
            // exceeds 100,000 faces, control falls to the message below and no output is set.
            if (Solve && faceCount <= 100000)
            {

                //get method info
                Type type = System.Reflection.Assembly.Load(meshAssembly).GetType("AmebaMesh.QuadMesh");
                System.Reflection.MethodInfo readMesh = type.GetMethod("readMesh");
                System.Reflection.MethodInfo writeMesh = type.GetMethod("WriteMesh");

                // Welds with a 0.01 tolerance before export, so vertices closer than that are
                // merged in the mesh that is remeshed and later used for pull back.
                inputMesh = AmebaMesh_F.FreeFunction.WeldClass.Weld(inputMesh, 0.01);

                Mesh mm = new Mesh();

                // Runs on a worker thread so the canvas stays responsive while the external
                // program works; it hands its result and messages to the UI thread, whose new
                // solve outputs the result.
                void RunRemesher()
                {
                    try
                    {
                        int parameterR = 4;
                        int parameterP = 4;
                        // File names in the temp folder are named after this instance, so two
                        // components running at the same time keep their own input and output.
                        string path_Input = Path.Combine(Path.GetTempPath(), "input" + InstanceGuid + ".stl");
                        string path_Output = Path.Combine(Path.GetTempPath(), "output_mesh" + InstanceGuid + ".stl");
                        string bList = null;
                        if (isboundaries) bList = "-b";
                        string programPath = Path.Combine(Grasshopper.Folders.DefaultAssemblyFolder, "QuadMesh_F", "QuadMesh.exe");
                        string libraryPath = Path.Combine(Grasshopper.Folders.DefaultAssemblyFolder, "QuadMesh_F", "QuadMesh_Lib.dll");
                        //get the arguments
                        string command = (string)readMesh.Invoke(null, new object[] { inputMesh, faceCount, bList, creaseAngle, parameterR, parameterP, algorithm, programPath, libraryPath, path_Input, path_Output });

                        if (File.Exists(programPath) && File.Exists(libraryPath))
                        {
                            //run the analysis

                            using (Process p = new Process())
                            {
                                p.StartInfo.FileName = "cmd.exe";

                                p.StartInfo.UseShellExecute = false;

                                p.StartInfo.RedirectStandardInput = true;
                                p.StartInfo.RedirectStandardOutput = true;
                                p.StartInfo.RedirectStandardError = true;
                                p.StartInfo.CreateNoWindow = true;

                                p.Start();
                                // Standard error is read alongside, so a full error pipe cannot
                                // stall the remesher.
                                p.BeginErrorReadLine();

                                // Standard input is closed after the command, so cmd exits once the
                                // remesher finishes (or is aborted) and ReadToEnd and WaitForExit
                                // return.
                                p.StandardInput.WriteLine(command + @" -exit");

                                p.StandardInput.Close();

                                // Draining standard output before waiting keeps the child from
                                // blocking on a full pipe buffer.
                                p.StandardOutput.ReadToEnd();

                                p.WaitForExit();
                            }
                        }
                        else
                        {
                            Rhino.RhinoApp.InvokeOnUiThread(new Action(() =>
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Cannot find remeshing program, reinstall Ameba Plugin, check the QuadMesh_F folder for the program!");
                                OnDisplayExpired(true);
                            }));
                            return;
                        }

                        // After Abort the output file may be missing or partial, so it is not read
                        // and the run ends without setting output.
                        if (!Stop)
                        {
                            mm = (Mesh)writeMesh.Invoke(null, new object[] { path_Output });
                        }
                        else
                        {
                            Stop = false; return;
                        }
                        File.Delete(path_Input);
                        File.Delete(path_Output);

                        // Normals are unified before the manifold and boundary checks and before
                        // output.
                        mm.UnifyNormals();

                        Mesh result;
                        // Keeps the remeshed topology but moves each vertex to its closest point
                        // on the welded input, so faces keep their vertex indices; for example,
                        // vertex 5 of the result becomes the closest point to it, still at index
                        // 5.
                        if (pullBack)
                        {
                            Mesh finalMesh = new Mesh();
                            for (int i = 0; i < mm.Vertices.Count; i++)
                            {
                                finalMesh.Vertices.Add(inputMesh.ClosestPoint(mm.Vertices[i]));
                            }
                            foreach (MeshFace face in mm.Faces)
                            {
                                finalMesh.Faces.AddFace(face);
                            }
                            result = finalMesh;
                        }
                        else
                        {
                            //Output the final QuadMesh
                            result = mm;
                        }

                        // The component's state changes on the UI thread. Expiring the component
                        // solves it again, which outputs the result and expires its recipients, and
                        // clears its messages, so they are added after.
                        Rhino.RhinoApp.InvokeOnUiThread(new Action(() =>
                        {
                            _result = result;
                            ExpireSolution(true);
                            if (AmebaMesh_F.MeshClass.isNonManifold(mm) != 0)
                            {
                                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The mesh is Non-Manifold! Consider using another algorithm.\n" +
                                                            "How to make non-manifold geometry okay in Rhino workflow:\n" +
                                                "1. If your input mesh is joined (i.e., one .obj file), you may want to consider using the boundaries option, which will preserve the seams of the input mesh.\n" +
                                                "2. If your input mesh contains multiple parts (i.e., different mesh at different location, which will not be joined together), the resulting mesh will inherently be nonmanifold\n" +
                                                "3. For quad-mesh: You want to check 'Quads' after Welding\n" +
                                                "4. For Triangular mesh: You want to use 'Weld' after Welding\n" +
                                                "Reference: https://wiki.mcneel.com/airscript/mesh-joinandweld , https://wiki.mcneel.com/rhino/creatingassemblies.");
                            }
                            if (AmebaMesh_F.MeshClass.hasBoundary(mm))
                            {
                                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "The mesh has boundary, try adjust parameters to make a closed mesh, or " +
                                                        "you may want to consider using Extrusion to make a solid \"Extrude Mesh\" component and use \"Solid Mesh\" component at " +
                                                        "Ameba Mesh toolbar!");


                            }

                            this.Message = "Done";
                            OnDisplayExpired(true);
                            //Redraw
                            Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
                        }));
                    }
                    catch (Exception e)
                    {
                        // Any failure, including a missing output file, is reported as a warning
                        // on the UI thread and leaves the output empty.
                        Rhino.RhinoApp.InvokeOnUiThread(new Action(() =>
                        {
                            this.Message = "Error";
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, e.Message);
                            OnDisplayExpired(true);
                        }));
                        return;
                    }
                }
                // One Run click starts one run, and an Abort clicked before it does not end it.
                // SolveInstance returns at once with the Calculating message and no output yet.
                Solve = false;
                Stop = false;
                this.Message = "Calculating";
                _run = Task.Run(RunRemesher);
                return;
            }
            // Reached both when Run was not requested and when the face count is too high, so the
            // same text appears in either case.
            Message = "Cant compute more than 100,000 faces, abort!";
        }
        protected override string HelpPath_zh => "https://docs.example/quadmesh/zh";

        protected override string HelpPath_en => "https://help.example/gh_components/QuadMesh.md";
    }
}
