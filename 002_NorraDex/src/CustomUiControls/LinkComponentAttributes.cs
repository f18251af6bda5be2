/*
 * Launches a process from a string resolved at run time when the component is left double-clicked
 * inside its bounds, then defers to the base attributes.
 */
using System;
using System.Windows.Forms;


using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

using Grasshopper.Kernel.Attributes;

namespace NorraDex.CustomUiControls
{
    class LinkComponentAttributes : NorraDex.Attribute.Ameba_ComponentAttributes
    {
        public LinkComponentAttributes(NorraDex.Versions o) : base(o) => iORLeAMJAhXsYpZ7qB.Hh8mkXRiQcoWqEupHM.yq403PNzejDsR();

        public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas o, GH_CanvasMouseEvent s)
        {
            // Bounds and CanvasLocation are both in canvas coordinates.
            if (((GH_Attributes<IGH_Component>)this).Bounds.Contains(s.CanvasLocation))
            {
                if (s.Button == MouseButtons.Left)
                {
                    System.Diagnostics.Process.Start(Asoa5B1bvAlnf1ZWnR.bOll2tW8H6hVDDFNY9.qZ8rVmFEDx(5320));
                }
            }
            // Reached for every double-click, so the launch adds to the default handling instead
            // of replacing it.
            return base.RespondToMouseDoubleClick(o, s);
        }
    }
}
