/*
 * Provides a drop-down value list with exactly two fixed choices, "Sheer force" (value F) and
 * "Displacement" (value U), placed in the "00 Tool" subcategory. The constructor replaces whatever
 * items the base list starts with. A trimmed context menu and custom attributes that ignore
 * double-clicks narrow how the user can interact with the list.
 */
using Grasshopper.Kernel;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace NorraDex
{
    /// <summary>
    /// 灵敏度判断工具，通过相对较大的参数获得灵敏度系数
    /// </summary>
    public abstract class Sensitivity : Grasshopper.Kernel.Special.GH_ValueList
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected Sensitivity(string name, string category) 
        {
            this.Name = name;
            this.NickName = "S";
            
            this.Description = "推荐系数为100！灵敏度系数计算工具，灵敏度越高数值越高";

            this.Category = category;
            this.SubCategory = "00 Tool";
            //选择输出控制，暂时只有选择一个
            this.ListItems.Clear();//ListItems为ValueList中的属性，为List<GH_ValueListItem>类型，表明下拉列表中的选项，在此清空
            // After this line and the next, the list holds exactly these two entries in this
            // order.
            this.ListItems.Add(new Grasshopper.Kernel.Special.GH_ValueListItem("Sheer force", "F"));//F对应后处理中ODB中的提取对象SHEARFORCE
            this.ListItems.Add(new Grasshopper.Kernel.Special.GH_ValueListItem("Displacement", "U"));//U对应后处理中ODB中的提取对象DISPLACEMENT
        }
        protected override Bitmap Icon
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
                return SolverIcons.IconResources.Sensitivity;
            }
		}

        public override GH_Exposure Exposure
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GH_Exposure.secondary;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool AppendMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendObjectNameEx(menu);
            Menu_AppendPreviewItem(menu);
            Menu_AppendEnableItem(menu);
            GH_DocumentObject.Menu_AppendSeparator(menu);
            Menu_AppendRuntimeMessages(menu);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CreateAttributes()
        {
            // Installs the nested attributes, so the double-click handling below applies to this
            // list.
            this.m_attributes = new SensitivityAttributes(this);
        }
        private class SensitivityAttributes : NorraDex.Attribute.Ameba_ValueListAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public SensitivityAttributes(Sensitivity owner) : base(owner)
            {
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override Grasshopper.GUI.Canvas.GH_ObjectResponse RespondToMouseDoubleClick(Grasshopper.GUI.Canvas.GH_Canvas sender, Grasshopper.GUI.GH_CanvasMouseEvent e)
            {
                // Returning Ignore leaves double-clicks unhandled by these attributes.
                return Grasshopper.GUI.Canvas.GH_ObjectResponse.Ignore;
            }
        }
    }
}
