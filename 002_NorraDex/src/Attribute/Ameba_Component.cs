/*
 * Base for plug-in components that builds a fixed right-click menu ending in a help item and
 * installs Ameba_ComponentAttributes as the canvas attributes. Subclasses supply two help paths,
 * and a click on the help item picks one by the installed UI culture and hands it to
 * Process.Start.
 */
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace NorraDex.Attribute
{
	public abstract class Ameba_Component : GH_Component
	{
		private readonly Bitmap icon64;

		protected abstract string HelpPath_zh { get; }

		protected abstract string HelpPath_en { get; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected Ameba_Component(string name, string nickname, string description, string category, string subCategory)
			: base(name, nickname, description, category, subCategory)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool AppendMenuItems(ToolStripDropDown menu)
		{
			Menu_AppendObjectNameEx(menu);
			Menu_AppendPreviewItem(menu);
			Menu_AppendEnableItem(menu);
			Menu_AppendSeparator(menu);
			Menu_AppendRuntimeMessages(menu);
			Menu_AppendSeparator(menu);
			// Subclass menu entries go between the runtime messages and the help item, with a
			// separator on each side.
			AppendAdditionalMenuItems(menu);
			Menu_AppendSeparator(menu);
			Menu_AppendItem(menu, Strings.StringTable.GetString(14108), OnHelpClicked, SolverIcons.IconResources.GetHelpBitmap());
			return true;
		}

		public virtual Bitmap Icon_64x64
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return icon64;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnHelpClicked(object sender, EventArgs e)
		{
			// When the culture does not match and HelpPath_en is null, HelpPath_zh is used, so
			// HelpPath_zh is the path that every branch can reach.
			if (CultureInfo.InstalledUICulture.Name.Contains(Strings.StringTable.GetString(14126)))
			{
				System.Diagnostics.Process.Start(HelpPath_zh);
			}
			else if (HelpPath_en != null)
			{
				System.Diagnostics.Process.Start(HelpPath_en);
			}
			else
			{
				System.Diagnostics.Process.Start(HelpPath_zh);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CreateAttributes()
		{
			m_attributes = new Ameba_ComponentAttributes(this);
		}
	}
}
