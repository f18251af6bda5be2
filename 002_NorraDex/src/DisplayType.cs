/*
 * Defines a Grasshopper value list that offers seven display options, with "Standard" as the only
 * item whose value is "True". It replaces the context menu with the standard object entries plus a
 * help item. That item opens a Chinese or English help page depending on the installed UI culture.
 * Custom attributes keep the list's canvas look but ignore double-clicks.
 */
using System;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using NorraDex.Attribute;
using System.Globalization;
using System.Diagnostics;
using SolverIcons;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace NorraDex
{
    public abstract class DisplayType : GH_ValueList
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected DisplayType(string name, string category) : base()
        {
            Name = name;
            NickName = "";
            Description = "";
            Category = category;
            SubCategory = "Display Option";

            // Clears the list first so that it holds only the seven entries added below.
            ListItems.Clear();
            // Each item has a boolean-text value. Only Standard yields "True"; every other option
            // yields "False".
            ListItems.Add(new GH_ValueListItem("Standard", "True"));
            ListItems.Add(new GH_ValueListItem("Compass", "False"));
            ListItems.Add(new GH_ValueListItem("MaritimeFlags", "False"));
            ListItems.Add(new GH_ValueListItem("Alphabet", "False"));
            ListItems.Add(new GH_ValueListItem("Arrow", "False"));
            ListItems.Add(new GH_ValueListItem("Block", "False"));
            ListItems.Add(new GH_ValueListItem("ArrowBlocks", "False"));
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override Bitmap Icon => IconResources.DisplayType;

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool AppendMenuItems(ToolStripDropDown menu)
        {
            // Builds the whole menu here: name, preview, enable and runtime messages, then a
            // separator and the help entry.
            Menu_AppendObjectNameEx(menu);
            Menu_AppendPreviewItem(menu);
            Menu_AppendEnableItem(menu);
            Menu_AppendSeparator(menu);
            Menu_AppendRuntimeMessages(menu);
            Menu_AppendSeparator(menu);

            Menu_AppendItem(menu, "Help Document", WebHelp, IconResources.GetHelpBitmap());

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WebHelp(object sender, EventArgs e)
        {
            // Checks the installed OS UI culture, not the current thread culture. Any name
            // containing "zh-CN" opens the Chinese page, and everything else opens the English
            // one.
            if (CultureInfo.InstalledUICulture.Name.Contains("zh-CN"))
                Process.Start("https://help.example/zh/display-type");
            else
                Process.Start("https://help.example/en/display-type");
        }

        /// <summary>
        /// Gives the ability to replace the standard component attributes with our customized attributes.
        /// When overridden, this function allows us to create a different user interface on the canvas.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CreateAttributes()
        {
            // Installs the nested attributes class, which changes only the double-click behaviour.
            m_attributes = new DisplayTypeAttributes(this);
        }

        private class DisplayTypeAttributes : Ameba_ValueListAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public DisplayTypeAttributes(DisplayType item) : base(item) { }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
            {
                // Returns Ignore, so a double-click on the list is not handled by these
                // attributes.
                return GH_ObjectResponse.Ignore;
            }
        }
    }
}
