/*
 * Holds curves the user picks in Rhino in a one-branch tree, saves that tree into the Grasshopper
 * file and loads it back, and outputs it as a flat list. A context-menu entry or a double-click on
 * the component runs SelectCurve. SelectCurve replaces the stored set and then expires the
 * solution, so SolveInstance publishes the new curves. A picked Brep edge is copied as a
 * standalone curve, and any other pick is kept as a curve referenced by its object id. When the
 * set is empty, the component only raises a warning.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using NorraDex.Attribute;
using SolverIcons;

namespace NorraDex
{
    /// <summary>
    /// Abstract: concrete subclasses supply the name and category. The nickname, description and
    /// "02 Domain" subcategory are fixed here.
    /// </summary>
    public abstract class CurvesDomain : Ameba_Component
    {
        protected CurvesDomain(string name, string category)
            : base(name, "Curves", "Curves picked in Rhino", category, "02 Domain")
        {
            helpPath_zh = "NorraDex.CurvesDomain.html";
            helpPath_en = "NorraDex.CurvesDomain.html";
        }

        /// <summary>
        /// Every curve sits under path {0}. SelectCurve replaces the field with a new structure,
        /// and Read refills it.
        /// </summary>
        private GH_Structure<GH_Curve> curvesData = new GH_Structure<GH_Curve>();

        private readonly string helpPath_zh;
        private readonly string helpPath_en;

        //序列化与反序列化
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            if (curvesData.DataCount > 0)
            {
                // Removes every existing chunk with this key, so the writer ends up with exactly
                // one. An empty set writes no chunk, and Read then loads it as empty.
                while (writer.RemoveChunk("dataKey")) { }
                GH_IO.Serialization.GH_IWriter gh_IWriter = writer.CreateChunk("dataKey");
                curvesData.Write(gh_IWriter);
            }
            return base.Write(writer);
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Cleared first, so a file without the chunk gives an empty set rather than keeping
            // curves from before the read.
            curvesData.Clear();
            GH_IO.Serialization.GH_IReader gh_IReader = reader.FindChunk("dataKey");
            if (gh_IReader != null)
            {
                curvesData.Read(gh_IReader);
            }
            return base.Read(reader);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {

        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "Curves", "Selected Curves", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (curvesData.DataCount == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No geometry selected.");
                return;
            }
            // FlattenData turns the single {0} branch into the plain list that the list-access
            // output expects.
            DA.SetDataList(0, curvesData.FlattenData());
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;
        protected override System.Drawing.Bitmap Icon => IconResources.GetCurvesDomainBitmap();
        public override System.Drawing.Bitmap Icon_64x64 => IconResources.GetCurvesDomainBitmap64();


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
            GH_DocumentObject.Menu_AppendItem(menu, "Set Curves", ContextMenuItem).ToolTipText = "Selects multiple Curves to supply this component with Geometry";
        }
        public void SelectCurve()
        {
            // The editor is hidden so the Rhino viewports can be reached while picking. It is
            // shown again once picking ends.
            Instances.DocumentEditor.Hide();
            // Recorded before curvesData is replaced, so an undo brings back the previous
            // selection.
            RecordUndoEvent("Set Curves");

            // Starting from a new structure means a cancelled or empty pick leaves the component
            // with no curves.
            curvesData = new GH_Structure<GH_Curve>();
            ObjRef[] objRefArrays;
            // The true argument lets the user end the prompt without picking anything.
            RhinoGet.GetMultipleObjects("Select Curve(s)", true, ObjectType.Curve, out objRefArrays);

            if (objRefArrays != null)
            {
                // Handle Curve
                for (int i = 0; i < objRefArrays.Length; i++)
                {
                    try
                    {
                        // Each pick is first treated as a Brep edge. The owning object is loaded
                        // as a Brep, and the edge at the picked index is duplicated into an
                        // independent curve.
                        Rhino.DocObjects.ObjRef edgeRef = objRefArrays[i];
                        GH_Brep gH_Brep = new GH_Brep(new ObjRef(edgeRef.ObjectId).Brep());
                        GH_Curve selectedCurve = new GH_Curve(gH_Brep.Value.Edges[edgeRef.Edge().EdgeIndex].DuplicateCurve());

                        curvesData.Append(selectedCurve, new GH_Path(0));
                    }
                    catch (Exception)
                    {
                        // When the pick is not usable as a Brep edge, a call in the try block
                        // throws. The object is then stored as a curve referenced by its id.
                        GH_Curve selectedCurve = new GH_Curve(objRefArrays[i].ObjectId);

                        curvesData.Append(selectedCurve, new GH_Path(0));
                    }
                }
            }

            // Re-solves the component so the output shows the new set, or the warning if the set
            // is empty.
            ExpireSolution(true);
            Instances.DocumentEditor.Show();
        }

        private void ContextMenuItem(object sender, EventArgs e)
        {
            SelectCurve();
        }
        #endregion

        #region Attributes

        public override void CreateAttributes()
        {
            m_attributes = new CurvesAttributes(this);
        }
        private class CurvesAttributes : Ameba_ComponentAttributes
        {
            public CurvesAttributes(CurvesDomain myClass) : base(myClass)
            {

            }
            public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
            {
                // Only a double-click inside the component bounds starts picking. The event is
                // passed on to the base handler in either case.
                if (Bounds.Contains(e.CanvasLocation))
                {
                    // CreateAttributes builds these attributes only with a CurvesDomain owner, so
                    // this cast finds one.
                    var owner = Owner as CurvesDomain;
                    owner.SelectCurve();
                }
                return base.RespondToMouseDoubleClick(sender, e);
            }
        }
        #endregion
    }
}
