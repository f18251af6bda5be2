/*
 * Base Grasshopper component that hands a mesh file's path and model name to an external solver
 * through the named shared memory map "Temporary". BeforeSolveInstance opens the map once, and
 * each SolveInstance writes both strings from the single MeshFile input into it. The component has
 * no outputs. A context-menu item and a canvas double-click each launch Ameba_En.exe on a
 * background thread.
 */
using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Threading;
using System.IO.Pipes;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

using NorraDex.Attribute;
using NorraDex.Ameba_Componet;

namespace NorraDex
{
    public abstract class AmebaSolver : Ameba_Component
    {
        protected AmebaSolver(string name, string category)
            : base(name, "Solver", "Hands the model to the solver", category, "05 Solver") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Data", "Data", "Please connect a MeshFile bag", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
        }
        /// <summary>
        /// Kept for the component's lifetime and shared by every solve, so the named map stays
        /// alive between solves.
        /// </summary>
        MemoryMappedFile mmf;

        /// <summary>
        /// Opened before the first solve and kept, so the map exists while SolveInstance writes;
        /// CreateOrOpen attaches to the same 5120-byte map if the external solver already created it.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            if (mmf == null)
                mmf = MemoryMappedFile.CreateOrOpen("Temporary",
                        5120, MemoryMappedFileAccess.ReadWrite);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            String FilePath = null;
            String ModelName = null;
            MeshFile MesFiles = new MeshFile();
            // With no input item, the method returns without writing, and the map keeps whatever
            // was last written.
            if (!DA.GetData(0, ref MesFiles)) return;
            FilePath = MesFiles.Filepath;
            ModelName = MesFiles.Modelname;
            // CreateViewStream() with no arguments starts at offset 0, so each solve overwrites
            // from the start. BinaryWriter writes each string length-prefixed in UTF-8, path first
            // and then name, and the reader must follow the same format and order. Both strings
            // together must fit in the 5120 bytes.
            using (BinaryWriter writer = new BinaryWriter(mmf.CreateViewStream()))
            {
                    writer.Write(FilePath);
                    writer.Write(ModelName);
            }
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendItem(menu, "设置/Settings/設定", (a, b) =>
            {
                // Runs on a new thread because StartSettingsProgram blocks in WaitForExit until
                // the settings program closes.
                new System.Threading.Thread(StartSettingsProgram).Start();
            });
        }


        protected override Bitmap Icon
        {
            get { return SolverIcons.IconResources.GetAmebaSolverBitmap(); }
        }

        public override Bitmap Icon_64x64
        {
            get { return SolverIcons.IconResources.GetAmebaSolverBitmap64(); }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.primary; }
        }

        protected override string HelpPath_zh
        {
            get { return "NorraDex/chm_files/SuperLogger_333_1x1.html"; }
        }
        protected override string HelpPath_en
        {
            get { return "NorraDex/chm_files/SuperLogger_333_1x1.html"; }
        }

        public override void CreateAttributes()
        {
            m_attributes = new SolverAttributes(this);
        }
        private void StartSettingsProgram()
        {
            using (Process process = new Process())
            {
                // Resolves to the assembly folder, then a subfolder named after the category
                // passed to the constructor, then Ameba_En.exe.
                process.StartInfo.FileName = Path.Combine(Grasshopper.Folders.DefaultAssemblyFolder, Category, "Ameba_En.exe");
                process.Start();
                process.WaitForExit();
            }
        }
        /// <summary>
        /// Custom Grasshopper attributes override to respond to the DoubleClick event, used to start the settings program.
        /// </summary>
        private class SolverAttributes : Ameba_ComponentAttributes
        {
            public SolverAttributes(AmebaSolver component) : base(component)
            {
            }
            /// <summary>
            /// Any double-click on the component is reported as Handled and starts the same program
            /// as the menu item.
            /// </summary>
            public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
            {
                new System.Threading.Thread(StartSettingsProgram).Start();
                return GH_ObjectResponse.Handled;
            }
            private void StartSettingsProgram()
            {
                using (Process process = new Process())
                {
                    // Owner.Category gives the same path as the outer class's
                    // StartSettingsProgram.
                    process.StartInfo.FileName = Path.Combine(Grasshopper.Folders.DefaultAssemblyFolder, Owner.Category, "Ameba_En.exe");
                    process.Start();
                    process.WaitForExit();
                }
            }
        }
    }
}
