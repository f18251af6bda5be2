/*
 * Defines a hidden Grasshopper parameter and a string goo type for support definitions.
 * SupportsParameter stores SupportsType items, reports how many it holds, and accepts both Set
 * prompts without asking. SupportsType wraps a string that starts at "0.0" and saves it under a
 * "Supports" key behind a noData flag, so a null value reloads as null. It counts as valid only
 * when that value is not null, casts out only to itself and its bases, and casts in only from
 * GH_String text that contains braces.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Grasshopper.Kernel;
using GH_IO.Serialization;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Grasshopper;
using SolverIcons;

namespace NorraDex
{
    #region parameter
    public class SupportsParameter : GH_PersistentParam<SupportsType>
    {
        public SupportsParameter()
            : base("Supports", "Supports", "Supports objects", "Ameba", "Params") { }

        private readonly Guid ParameterID = new Guid("48928F62-978A-4BCD-8E67-6EA69467B790");
        /// <summary>
        /// Loaded once when each parameter is constructed and then reused by Icon.
        /// </summary>
        private readonly Bitmap ParameterIcon = IconResources.Supports_param;
        public override Guid ComponentGuid => ParameterID;
        protected override GH_GetterResult Prompt_Plural(ref List<SupportsType> values) => GH_GetterResult.accept;

        protected override GH_GetterResult Prompt_Singular(ref SupportsType value) => GH_GetterResult.accept;

        protected override Bitmap Icon => ParameterIcon;

        public override bool AppendMenuItems(ToolStripDropDown menu)
        {
            return base.AppendMenuItems(menu);
        }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override string InstanceDescription
        {
            // VolatileDataCount totals the items across all branches, for example "4 Supports
            // object(s)".
            get { return string.Format("{0} Supports object(s)", VolatileDataCount); }
        }
    }
    #endregion

    #region goo
    public class SupportsType : GH_Goo<string>
    {
        private readonly string goo_type_name = "Supports";
        private readonly string goo_type_descript = "Strand supports";

        public SupportsType() : base()
        {
            // "0.0" is not null, so a new instance counts as valid.
            this.Value = "0.0";
        }
        public SupportsType(string supportValue) : base()
        {
            this.Value = supportValue;
        }
        public SupportsType(SupportsType support) : base()
        {
            this.Value = support.Value;
        }

        public override bool Write(GH_IWriter writer)
        {
            // When the value is null, only the flag is written. Read must test it before asking
            // for the "Supports" entry, which then does not exist.
            if (m_value == null)
                writer.SetBoolean("noData", true);
            else
            {
                writer.SetBoolean("noData", false);
                // This key must stay the same as the one Read uses.
                writer.SetString("Supports", m_value);
            }

            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            bool no_Data = reader.GetBoolean("noData");
            if (!no_Data)
            {
                m_value = reader.GetString("Supports");
            }
            else
            {
                m_value = null;
            }
            return true;
        }

        public override bool IsValid
        {
            get { return m_value != null; }
        }

        public override string TypeName
        {
            get { return goo_type_name; }
        }

        public override string TypeDescription
        {
            get { return goo_type_descript; }
        }

        public override IGH_Goo Duplicate()
        {
            return new SupportsType(this);
        }

        public override string ToString()
        {
            return Value;
        }

        public override bool CastTo<Q>(ref Q target)
        {
            // A null value makes every cast fail, including a cast to SupportsType.
            if (m_value == null) return false;

            // Q may be SupportsType, GH_Goo<string>, IGH_Goo or object. The target is this same
            // instance, so edits through it affect the original.
            if (typeof(Q).IsAssignableFrom(typeof(SupportsType)))
            {
                object temp = this;
                target = (Q)temp;
                return true;
            }

            return false;
        }

        public override bool CastFrom(object source)
        {
            if (source == null)
                return false;

            // Plain strings and other goo types are not GH_String and end in false.
            if (source is GH_String)
            {
                var temp = source as GH_String;

                // Both braces merely have to appear somewhere: "{x}" passes, "0.0" fails, and "}{"
                // passes.
                if (temp.Value.Contains("{"))
                {
                    if (temp.Value.Contains("}"))
                    {
                        this.Value = temp.Value;
                        return true;
                    }
                }
            }
            return false;
        }
    }
    #endregion
}
