/*
 * Mirrors an integer that another process writes into shared memory onto a Grasshopper number
 * slider ranging 0 to 200. Adding the slider to a document starts a background thread that reads a
 * 4-byte memory-mapped file about once a second. When the stored value changes, the thread sets
 * the slider and re-solves on the UI thread. Removing the slider clears the shared flag, which
 * ends the loop and disposes the map. The context menu is built by hand and ends with a help item
 * whose page depends on the UI culture.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Threading;
using System.Windows.Forms;

using Grasshopper.GUI.Canvas;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Rhino;

using System.Drawing;
using NorraDex.Attribute;
using SolverIcons;
namespace NorraDex
{
    /// <summary>
    /// Abstract, so subclasses supply the display name and tab category.
    /// </summary>
    public abstract class AmebaStep : GH_NumberSlider
    {
        protected AmebaStep(string name, string category)
        {
            Name = name;
            NickName = "Step";
            Description = "Run Functions Step by Step";
            Category = category; 
            SubCategory = "Ameba";
            Slider.Minimum = 0;
            Slider.Maximum = 200;
        }
        // Set while the slider is in a document: its polling thread runs only then.
        private bool reading;
        public override void AddedToDocument(GH_Document document)
        {
            base.AddedToDocument(document);
            // The flag is set before the thread starts, so the loop's first check passes; as a
            // background thread it won't keep the process alive.
            reading = true;
            Thread readingThread = new Thread(Reading_from_ameba) { IsBackground = true };
            readingThread.Start();
        }
        public override void RemovedFromDocument(GH_Document document)
        {
            // The thread sees this only after its current sleep, then leaves the loop and disposes
            // the map.
            reading = false;
            base.RemovedFromDocument(document);
        }
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalMenuItems(menu);
        }


        protected override Bitmap Icon =>IconResources.Step;
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// The menu is built here without calling the base method.
        /// </summary>
        public override bool AppendMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendObjectNameEx(menu);
            Menu_AppendPreviewItem(menu);
            Menu_AppendEnableItem(menu);
            GH_DocumentObject.Menu_AppendSeparator(menu);
            Menu_AppendRuntimeMessages(menu);
            GH_DocumentObject.Menu_AppendSeparator(menu);
            GH_DocumentObject.Menu_AppendItem(menu, "Docs & Help", OnLinkClicked, IconResources.GetHelpBitmap());
            return true;
        }
        private static void OnLinkClicked(object sender, EventArgs e)
        {
            // A substring test, so any culture name such as "ko-KR" picks the Korean page.
            if (CultureInfo.InstalledUICulture.Name.Contains("ko"))
            {
                Process.Start("https://dojo.ameba3d.com/");
            }
            else
            {
                Process.Start("https://en.ameba3d.com/dojo/");
            }
        }

        private class AmebaStepAttributes : Ameba_SliderAttributes
        {
            public AmebaStepAttributes(AmebaStep e) : base(e)
            {
            }
        }
        public override void CreateAttributes()
        {
            m_attributes = new AmebaStepAttributes(this);
        }
        private void Reading_from_ameba()
        {
            // Capacity 4 holds exactly one Int32; any process opening the same name shares it.
            MemoryMappedFile memoryMappedFile = MemoryMappedFile.CreateOrOpen("AmebaPresentedNumber", 4);
            // Starting at 0 means a stored 0 never updates the slider until another value appears.
            int value_OLD = 0;
            while (reading)
            {
                // A new view each pass reads the current contents from offset 0.
                using (BinaryReader binaryReader = new BinaryReader(memoryMappedFile.CreateViewStream()))
                {
                    int value = binaryReader.ReadInt32();
                    // Only a changed value reruns the solution, so a steady value doesn't trigger
                    // a solve every second. The slider and the solution change on the UI thread.
                    if(value != value_OLD)
                    {
                        value_OLD = value;
                        RhinoApp.InvokeOnUiThread(new Action(() =>
                        {
                            // The lambda captures this pass's value, not a later one.
                            Slider.Value = value;
                            ExpireSolution(true);
                        }));
                    }
                    
                }
                Thread.Sleep(1000);
            }
            memoryMappedFile.Dispose();
        }


    }
}
