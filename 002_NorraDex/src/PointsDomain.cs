/*
 * Collects points clicked in a Rhino viewport into one branch, saves them with the file, reads
 * them back, and outputs them as a flat list. SelectPoint is started from the context menu or a
 * double-click and keeps asking for points until a pick does not succeed. Each pick shows up
 * through a preview that is cleared when picking ends. The method then expires the solution, so
 * SolveInstance outputs the new points, or a warning when there are none.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.DocObjects;
using NorraDex.Attribute;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using SolverIcons;

namespace NorraDex
{
    public abstract class PointsDomain : Ameba_Component
    {
        protected PointsDomain(string name, string category)
            : base(name, "Points", "Points picked in Rhino", category, "02 Domain")
        {
            helpPath_zh = "NorraDex.PointsDomain.html";
            helpPath_en = "NorraDex.PointsDomain.html";
        }

        /// <summary>
        /// Every point sits under path {0}. SelectPoint replaces the field with a new structure at
        /// the start of each picking session.
        /// </summary>
        public GH_Structure<GH_Point> pointsData = new GH_Structure<GH_Point>();

        static bool pointCreated = false;
        /// <summary>
        /// Static, so one preview object is shared by every Points component.
        /// </summary>
        static readonly GH_PreviewUtil gH = new GH_PreviewUtil(true);
        readonly string helpPath_zh;
        readonly string helpPath_en;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Points", "Points", "Selected Points", GH_ParamAccess.list);
        }
        //序列化与反序列化
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            if (pointsData.DataCount > 0)
            {
                // Removes every old chunk with this key, so exactly one is written. An empty set
                // writes none, and Read then loads it as empty.
                while (writer.RemoveChunk("dataKey2")) { }
                GH_IO.Serialization.GH_IWriter gh_IWriter = writer.CreateChunk("dataKey2");
                pointsData.Write(gh_IWriter);
            }
            return base.Write(writer);
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Cleared first, so a file without the chunk gives no points rather than keeping old
            // ones.
            pointsData.Clear();
            GH_IO.Serialization.GH_IReader gh_IReader = reader.FindChunk("dataKey2");
            if (gh_IReader != null)
            {
                pointsData.Read(gh_IReader);
            }
            return base.Read(reader);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (pointsData.DataCount == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No geometry selected.");
                return;
            }
            // FlattenData turns the {0} branch into the list the output expects.
            DA.SetDataList(0, pointsData.FlattenData());
        }

        /// <summary>
        /// Primary tier, while the Curves and Lines components sit in the secondary tier.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.primary;
        protected override System.Drawing.Bitmap Icon => IconResources.PointsDomain;
        public override System.Drawing.Bitmap Icon_64x64 => IconResources.GetPointsDomainBitmap64();


        #region Paths
        protected override string HelpPath_zh => helpPath_zh;
        protected override string HelpPath_en => helpPath_en;
        #endregion
        #region Context Menu Items
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            GH_DocumentObject.Menu_AppendItem(menu, "Set Points", ContextMenuItem).ToolTipText = "Write a series of Points in the Rhino viewport";
        }
        
        public void SelectPoint()
        {
            // Hidden so the viewports can be clicked. It is shown again after the solution is
            // expired.
            Instances.DocumentEditor.Hide();
            // Recorded before pointsData is replaced, so an undo brings back the previous points.
            RecordUndoEvent("Set Points");

            // Starting from a new structure means that cancelling at the first prompt leaves no
            // points, and the solve then warns.
            pointsData = new GH_Structure<GH_Point>();
            pointCreated = true;

            if (pointCreated == true)
            {
                // A picked point is appended; any other result (Cancel, or Enter to finish) ends
                // the loop.
                while (true)
                {
                    // A new getter each pass, with the same prompt, so each prompt returns a
                    // single point.
                    var gp = new Rhino.Input.Custom.GetPoint();
                    gp.SetCommandPrompt("Select Point(s)");
                    gp.Get();

                    // Added to the preview before the result is checked, so the cancelled pick is
                    // drawn too. The Clear when picking ends removes all preview points together.
                    gH.AddPoint(gp.Point());
                    // Both redraws run before the next prompt, so the new preview point shows
                    // while the user picks again.
                    gH.Redraw();
                    RhinoDoc.ActiveDoc.Views.ActiveView.Redraw();

                    if (gp.CommandResult() != Rhino.Commands.Result.Success)
                    {
                        gH.Clear();
                        break;
                    }
                    else
                    {
                        // Only a successful pick reaches the stored set, always under path {0}.
                        pointsData.Append(new GH_Point(gp.Point()), new GH_Path(0));
                    }
                }
            }

            // Re-solves the component so the output reflects the points gathered in this session.
            ExpireSolution(true);
            Instances.DocumentEditor.Show();
        }

        private void ContextMenuItem(object sender, EventArgs e)
        {
            SelectPoint();
        }
        #endregion

        #region Attributes
        public override void CreateAttributes()
        {
            m_attributes = new PointsAttributes(this);
        }
        private class PointsAttributes : Ameba_ComponentAttributes
        {
            public PointsAttributes(PointsDomain myClass) : base(myClass)
            {

            }
            public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
            {
                // Only a double-click inside the bounds starts picking. The event is still
                // forwarded to the base handler.
                if (Bounds.Contains(e.CanvasLocation))
                {
                    // CreateAttributes pairs these attributes only with a PointsDomain owner, so
                    // the cast finds one.
                    var owner = Owner as PointsDomain;
                    owner.SelectPoint();
                }
                return base.RespondToMouseDoubleClick(sender, e);
            }
        }
        #endregion
    }
}
