/*
 * Lets the user draw straight segments in Rhino by clicking pairs of points, and stores them as
 * NURBS curves in one branch. The segments are saved with the file, read back, and output as a
 * flat list. SelectLine runs the picking loop and is reached from the context menu or a
 * double-click. During the loop it feeds a temporary preview and a bounding box, and it expires
 * the solution when the loop ends. Outside picking, DrawViewportWires draws the stored segments,
 * and ClippingBox reports the box that holds them. When nothing is stored, the solve only warns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using NorraDex.Attribute;
using SolverIcons;

namespace NorraDex
{
    public abstract class LinesDomain : Ameba_Component
    {
        protected LinesDomain(string name, string category)
            : base(name, "Lines", "Lines picked in Rhino", category, "02 Domain")
        {
            helpPath_zh = "NorraDex.LinesDomain.html";
            helpPath_en = "NorraDex.LinesDomain.html";
        }

        /// <summary>
        /// Every segment sits under path {0}, and DrawViewportWires reads only that branch.
        /// SelectLine replaces the field with a new structure at the start of each picking session.
        /// </summary>
        public GH_Structure<GH_Curve> linesData = new GH_Structure<GH_Curve>();

        static readonly List<Line> listLine = new List<Line>();
        readonly string helpPath_zh;
        readonly string helpPath_en;

        /// <summary>
        /// Static, so one box is shared by every Lines component. Each drawn segment widens it, and
        /// nothing here shrinks it.
        /// </summary>
        static BoundingBox liBox = BoundingBox.Empty;

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Lines", "Lines", "Boundingbox Clipping Plane", GH_ParamAccess.list);
        }
        //序列化与反序列化
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            if (linesData.DataCount > 0)
            {
                // Removes every old chunk with this key, so exactly one is written. An empty set
                // writes none.
                while (writer.RemoveChunk("dataKey3")) { }
                GH_IO.Serialization.GH_IWriter gh_IWriter = writer.CreateChunk("dataKey3");
                linesData.Write(gh_IWriter);
            }
            return base.Write(writer);
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Cleared first, so a file without the chunk leaves no segments from before the read.
            linesData.Clear();
            GH_IO.Serialization.GH_IReader gh_IReader = reader.FindChunk("dataKey3");
            if (gh_IReader != null)
            {
                linesData.Read(gh_IReader);
            }
            return base.Read(reader);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (linesData.DataCount <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No geometry selected.");
                return;
            }
            DA.SetDataList(0, linesData.FlattenData());
        }

    
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        protected override System.Drawing.Bitmap Icon => IconResources.LinesDomain;
        public override System.Drawing.Bitmap Icon_64x64 => IconResources.GetLinesDomainBitmap64();


        // The Exposure property controls where in the panel a component icon 
        // will appear. There are seven possible locations (primary to septenary), 
        // each of which can be combined with the GH_Exposure.obscure flag, which 
        // ensures the component will only be visible on panel dropdowns.

        #region Paths
        protected override string HelpPath_zh => helpPath_zh;
        protected override string HelpPath_en => helpPath_en;
        #endregion

        #region Context Menu Items
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            GH_DocumentObject.Menu_AppendItem(menu, "Input Lines", ContextMenuItem, true).ToolTipText = "Input Lines in Rhino";
        }

        public void SelectLine()
        {
            // Deselecting first makes DrawViewportWires use SteelBlue during picking instead of
            // the selected wire colour.
            Attributes.Selected = false;
            Instances.DocumentEditor.Hide();
            RecordUndoEvent("Input Lines");

            linesData = new GH_Structure<GH_Curve>();
            // Holds the temporary preview of the segments drawn in this session. It is removed by
            // the Clear after the loop.
            GH_PreviewUtil geo = new GH_PreviewUtil(true)
            {
                WireColour = Color.SteelBlue
            };

            // Each pass produces one segment. The loop ends at the first point pick that does not
            // succeed, or at a zero-length segment.
            while (true)
            {
                // Select lines
                GetPoint gp1 = new GetPoint();

                gp1.SetCommandPrompt("Specify the First Point");
                gp1.Get();

                if (gp1.CommandResult() != Rhino.Commands.Result.Success)
                {
                    break;
                }

                Point3d p1 = gp1.Point();

                gp1.SetCommandPrompt("Specify the Second Point");
                // The same getter now anchors at p1 and draws a rubber-band line from it to the
                // cursor.
                gp1.SetBasePoint(p1, false);
                gp1.DrawLineFromPoint(p1, true);
                gp1.Get();

                if (gp1.CommandResult() != Rhino.Commands.Result.Success)
                {
                    break;
                }

                Point3d p2 = gp1.Point();
                Vector3d TinyLine = p2 - p1;

                // Clicking the same spot twice, for example (0,0,0) and then (0,0,0), gives a
                // vector whose components are all within 1e-12. That ends picking without storing
                // the segment.
                if (TinyLine.IsTiny(1e-12))
                {
                    break;
                }

                Line line = new Line(p1, p2);

                geo.AddLine(line);
                // Union works in place on the static field, so the shared box takes in what is
                // already there and then the new segment's extent.
                liBox.Union(ClippingBox);
                liBox.Union(line.BoundingBox);

                if (line != Line.Unset)
                {
                    // Converted to a NURBS curve to fit the GH_Curve tree. The redraw shows the
                    // segment at once.
                    linesData.Append(new GH_Curve(line.ToNurbsCurve()), new GH_Path(0));
                    RhinoDoc.ActiveDoc.Views.Redraw();
                }
                else
                {
                    break;
                }
            }

            Instances.DocumentEditor.Show();

            // Removes the session preview. From here on the stored segments are drawn only by
            // DrawViewportWires.
            geo.Clear();
            // Re-solves the component so the output holds the new segments, or the warning if none
            // were stored.
            ExpireSolution(true);
        }

        private void ContextMenuItem(object sender, EventArgs e)
        {
            SelectLine();
        }
        #endregion

        #region Attributes
        public override void CreateAttributes()
        {
            m_attributes = new LinesAttributes(this);
        }

        /// <summary>
        /// Grasshopper reads this to size the viewport clipping range, which keeps the drawn
        /// segments from being clipped.
        /// </summary>
        public override BoundingBox ClippingBox => liBox;

        /// <summary>
        /// Draws each stored segment at width 2, using the selected wire colour when the component
        /// is selected and SteelBlue otherwise.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            try
            {
                if (Attributes.Selected)
                {
                    // When nothing is stored, the structure has no branch and this indexer throws.
                    // The empty catch then leaves the viewport without these wires.
                    foreach (var line in linesData.Branches[0])
                    {
                        args.Display.DrawCurve(line.Value, args.WireColour_Selected, 2);
                    }
                }
                else
                {
                    foreach (var line in linesData.Branches[0])
                    {
                        args.Display.DrawCurve(line.Value, Color.SteelBlue, 2);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        private class LinesAttributes : Ameba_ComponentAttributes
        {
            public LinesAttributes(LinesDomain myClass) : base(myClass)
            {

            }
            public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
            {
                // Only a double-click inside the bounds starts picking. The base handler still
                // receives the event.
                if (Bounds.Contains(e.CanvasLocation))
                {
                    // CreateAttributes pairs these attributes only with a LinesDomain owner, so
                    // the cast finds one.
                    var owner = Owner as LinesDomain;
                    owner.SelectLine();
                }
                return base.RespondToMouseDoubleClick(sender, e);
            }
        }
        #endregion
    }
}
