using System;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using NorraDex.Ameba_Componet;
using System.IO.MemoryMappedFiles;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

/// <summary>
/// Custom Grasshopper attributes override to respond to the DoubleClick event, used to show the form.
/// </summary>
class LoginAttributes : NorraDex.Attribute.Ameba_ComponentAttributes
{
    public LoginAttributes(NorraDex.Versions component)
      : base(component)
    {
    }

    /// <summary>
    /// Only a left double-click inside the component bounds opens the form; any other double-click
    /// is still reported as handled.
    /// </summary>
    public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
    {
        if (this.Bounds.Contains(e.CanvasLocation) && e.Button == System.Windows.Forms.MouseButtons.Left)
        {
            //If the accessor is null, then we create the instance.
            LoginForm mydlg = (this.Owner as NorraDex.Versions).LoginDialog;
            // A new form is created only when the owner holds none, and it gets the shared port
            // before it is shown.
            if (mydlg == null)
            {
                mydlg = new LoginForm(base.Owner);
                mydlg.port = NorraDex.Versions.port;
                mydlg.Show();
            }
            else
            {
                mydlg.Show();
            }
            // The owner is re-solved after the form is shown.
            this.Owner.ExpireSolution(true);
        }
        return GH_ObjectResponse.Handled;
    }
}
