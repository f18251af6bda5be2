// Stand-in for the canvas side of Grasshopper's document objects: attributes and context menus (real WinForms items).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Grasshopper.Kernel
{
    public partial interface IGH_DocumentObject
    {
        IGH_Attributes Attributes { get; set; }
        GH_IconDisplayMode IconDisplayMode { get; set; }
        void CreateAttributes();
    }

    public abstract partial class GH_DocumentObject
    {
        protected IGH_Attributes m_attributes;

        public IGH_Attributes Attributes
        {
            get
            {
                if (m_attributes == null && m_owner == null) CreateAttributes();
                return m_attributes;
            }
            set => m_attributes = value;
        }

        public GH_IconDisplayMode IconDisplayMode { get; set; } = GH_IconDisplayMode.application;

        public virtual void CreateAttributes() => m_attributes = new GH_Attributes<IGH_DocumentObject>(this);

        public virtual bool AppendMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendObjectNameEx(menu);
            Menu_AppendPreviewItem(menu);
            Menu_AppendEnableItem(menu);
            Menu_AppendSeparator(menu);
            AppendAdditionalMenuItems(menu);
            Menu_AppendSeparator(menu);
            Menu_AppendRuntimeMessages(menu);
            return true;
        }

        public virtual void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            // a plain object has no items of its own; derived objects add theirs here
        }

        public static ToolStripMenuItem Menu_AppendItem(ToolStripDropDown menu, string text, EventHandler click = null, bool enabled = true, bool @checked = false)
        {
            var item = new ToolStripMenuItem(text) { Enabled = enabled, Checked = @checked };
            if (click != null) item.Click += click;
            menu.Items.Add(item);
            return item;
        }

        public static ToolStripMenuItem Menu_AppendItem(ToolStripDropDown menu, string text, EventHandler click, Image icon)
        {
            var item = Menu_AppendItem(menu, text, click);
            item.Image = icon;
            return item;
        }

        public static ToolStripSeparator Menu_AppendSeparator(ToolStripDropDown menu)
        {
            var separator = new ToolStripSeparator();
            menu.Items.Add(separator);
            return separator;
        }

        public void Menu_AppendObjectNameEx(ToolStripDropDown menu)
        {
            var box = new ToolStripTextBox { Text = NickName };
            box.TextChanged += (s, e) => NickName = box.Text;
            menu.Items.Add(box);
        }

        public void Menu_AppendPreviewItem(ToolStripDropDown menu)
        {
            if (this is IGH_PreviewObject p)
                Menu_AppendItem(menu, "Preview", (s, e) => p.Hidden = !p.Hidden, true, !p.Hidden);
        }

        public void Menu_AppendEnableItem(ToolStripDropDown menu)
        {
            if (this is IGH_ActiveObject a)
                Menu_AppendItem(menu, "Enabled", (s, e) => { a.Locked = !a.Locked; ExpireSolution(true); }, true, !a.Locked);
        }

        public void Menu_AppendRuntimeMessages(ToolStripDropDown menu)
        {
            if (!(this is IGH_ActiveObject a)) return;
            foreach (var level in new[] { GH_RuntimeMessageLevel.Error, GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Remark })
                foreach (var message in a.RuntimeMessages(level))
                    Menu_AppendItem(menu, level + ": " + message, null, false);
        }
    }
}
