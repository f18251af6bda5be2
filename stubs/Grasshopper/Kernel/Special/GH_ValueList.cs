// Stand-in for Grasshopper's value list: named items whose expressions are output when selected.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Special
{
    public class GH_ValueListItem
    {
        public GH_ValueListItem(string name, string expression)
        {
            Name = name;
            Expression = expression;
        }

        public string Name { get; set; }
        public string Expression { get; set; }
        public bool Selected { get; set; }
        public RectangleF BoxRight { get; set; }

        // The expression's value: a boolean, a number, quoted text, or else the text itself.
        public IGH_Goo Value
        {
            get
            {
                // Grasshopper evaluates the expression. This stub does no arithmetic, so "2+3"
                // gives the text "2+3", not 5.
                var e = Expression.Trim();
                if (bool.TryParse(e, out var b)) return new GH_Boolean(b);
                if (double.TryParse(e, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return new GH_Number(d);
                if (e.Length >= 2 && e[0] == '"' && e[e.Length - 1] == '"') return new GH_String(e.Substring(1, e.Length - 2));
                return new GH_String(e);
            }
        }
    }

    public class GH_ValueList : GH_Param<IGH_Goo>
    {
        public GH_ValueList() : base("Value List", "List", "A list of values to pick from", "Params", "Input", GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("6b1f0c4e-53c4-4d1e-9a41-2f7f3a9d5c10");

        public List<GH_ValueListItem> ListItems { get; } = new List<GH_ValueListItem>();

        // With nothing selected the first item counts as selected.
        public List<GH_ValueListItem> SelectedItems
        {
            get
            {
                var selected = ListItems.Where(i => i.Selected).ToList();
                return selected.Count > 0 || ListItems.Count == 0 ? selected : new List<GH_ValueListItem> { ListItems[0] };
            }
        }

        public GH_ValueListItem FirstSelectedItem => SelectedItems.FirstOrDefault();

        public override void ComputeData()
        {
            ClearData();
            foreach (var item in SelectedItems) m_data.Append(item.Value, new GH_Path(0));
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetInt32("Selected", ListItems.IndexOf(FirstSelectedItem));
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            int selected = reader.GetInt32("Selected");
            for (int i = 0; i < ListItems.Count; i++) ListItems[i].Selected = i == selected;
            return base.Read(reader);
        }
    }
}
