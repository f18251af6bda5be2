/*
 * Exposes a Grasshopper component that outputs a chosen material's E and v as one text item. The
 * selection lives in _Material: the context menu sets it, Write and Read persist it, and
 * SolveInstance turns it into output. The four presets use fixed constants and have no inputs.
 * "User Defined" adds E and v inputs at solve time and passes them through after a range check on
 * v. Choosing a preset again removes those inputs, so the set of inputs always follows the
 * selected mode.
 */
using System;
using System.Globalization;
using Grasshopper.Kernel;
using NorraDex.Attribute;
using System.Windows.Forms;
using System.Drawing;
using SolverIcons;
using System.Linq;
using Grasshopper.Kernel.Parameters;
using System.Runtime.CompilerServices;

namespace NorraDex
{
    public abstract class AmebaMaterial : Ameba_Component
    {
        protected AmebaMaterial(string name, string category)
            : base(name, "Material", "Outputs the chosen material's E and v", category, "00 Tool")
        {
            helpZH = "NorraDex.AmebaMaterial.html";
            helpEN = "NorraDex.AmebaMaterial.html";
        }

        /// <summary>
        /// Current material selection, shared by the menu handlers, SolveInstance and the
        /// serializer. It is saved as its integer value.
        /// </summary>
        Materials _Material;
        private readonly string helpZH;
        private readonly string helpEN;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Material", "Material", "Info", GH_ParamAccess.item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Written under the key "Info" as an int. Read casts the same key back, so the key and
            // the enum's integer values must stay stable for saved files to reload correctly.
            writer.SetInt32("Info", (int)_Material);
            return base.Write(writer);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            _Material = (Materials)reader.GetInt32("Info");
            return base.Read(reader);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double E = 0;
            double v = 0;

            var Instance = "";
            // Shows the enum name under the component, so the canvas shows which material is
            // active.
            Message = _Material.ToString();

            switch (_Material)
            {
                // The preset cases fill in fixed E and v values and show them as a remark. They
                // read no inputs.
                case Materials.Steel:
                    E = 206000;
                    v = 0.3;
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, String.Format("E: {0}, v: {1}", E, v));
                    break;
                case Materials.Aluminum:
                    E = 75000;
                    v = 0.33;
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, String.Format("E: {0}, v: {1}", E, v));
                    break;
                case Materials.Nylon:
                    E = 2910;
                    v = 0.41;
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, String.Format("E: {0}, v: {1}", E, v));
                    break;
                case Materials.ABS:
                    E = 2000;
                    v = 0.35;
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, String.Format("E: {0}, v: {1}", E, v));
                    break;
                case Materials.User:
                    // Registers E at index 0 and v at index 1 only when no inputs exist, so
                    // repeated solves do not duplicate them. ExpireSolution then schedules a new
                    // solve that sees the new inputs.
                    if (!Params.Input.Any<IGH_Param>())
                    {
                        Params.RegisterInputParam(new Param_Number() { Name = "E", NickName = "E", Description = "" }, 0);
                        Params.RegisterInputParam(new Param_Number() { Name = "v", NickName = "v", Description = "" }, 1);
                        this.ExpireSolution(true);
                    }
                    // If E or v has no data, the solve ends here with no output.
                    if (!DA.GetData("E", ref E)) return;
                    if (!DA.GetData("v", ref v)) return;
                    // Rejects v outside the inclusive range 0 to 0.5, for example 0.6, with a
                    // warning and no output.
                    if (v < 0 || v > 0.5)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Wrong v! Possion ratio only within [0~0.5]");
                        return;
                    }
                    break;
            }
            // For Steel this gives "206000,0.3" in any culture.
            Instance = String.Format(CultureInfo.InvariantCulture, "{0},{1}", E, v);
            DA.SetData(0, Instance);
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override Bitmap Icon => IconResources.Material;

        public override Bitmap Icon_64x64 => IconResources.GetAmebaMaterialBitmap64();

        protected override string HelpPath_zh => helpZH;

        protected override string HelpPath_en => helpEN;

        /// <summary>
        /// Add custom menu items to an existing context menu. This method should append rather than insert menu items. 
        /// If you have defined custom GH_Attributes for this component, this method will be provided to said attributes for creating their context menu.
        /// </summary>
        /// <param name="menu">The menu to which you are expected to add your custom menu items.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            // Each item is checked when it matches _Material. The four preset labels must match
            // the case strings in UpdateMessage, because that handler tells them apart by their
            // text.
            Menu_AppendItem(menu, "S235JR", UpdateMessage, true, _Material == Materials.Steel);
            Menu_AppendItem(menu, "Aluminum_6061-T6", UpdateMessage, true, _Material == Materials.Aluminum);
            Menu_AppendItem(menu, "Nylon", UpdateMessage, true, _Material == Materials.Nylon);
            Menu_AppendItem(menu, "ABS", UpdateMessage, true, _Material == Materials.ABS);
            // "User Defined" goes to Input instead, which does not touch the existing inputs.
            Menu_AppendItem(menu, "User Defined", Input, true, _Material == Materials.User);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Input(object sender, EventArgs e)
        {
            // Records undo before _Material changes, so that undo restores the earlier selection.
            RecordUndoEvent("Info");
            _Material = Materials.User;
            // Only the mode changes here; the E and v inputs themselves are created in the next
            // SolveInstance.
            Params.OnParametersChanged();
            this.ExpireSolution(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateMessage(object sender, EventArgs e)
        {
            // All four preset items share this handler, so the clicked item's label decides the
            // material.
            var typeName = ((ToolStripMenuItem)sender).Text;
            RecordUndoEvent("Info");
            switch (typeName)
            {
                case "S235JR":
                    _Material = Materials.Steel;
                    break;
                case "Aluminum_6061-T6":
                    _Material = Materials.Aluminum;
                    break;
                case "Nylon":
                    _Material = Materials.Nylon;
                    break;
                case "ABS":
                    _Material = Materials.ABS;
                    break;
            }
            // Removes every input from last to first. This gives presets no inputs and makes the
            // next switch to User register E and v again.
            while (Params.Input.Count > 0)
                Params.UnregisterInputParameter(Params.Input[Params.Input.Count - 1]);

            Params.OnParametersChanged();
            this.ExpireSolution(true);
        }
    }
}
