/*
 * Defines a hidden Grasshopper parameter and a text-based goo type for load definitions.
 * LoadParameter stores LoadType items and creates blank ones through InstantiateT. It answers both
 * Set prompts by accepting without asking, so values come from wires or saved files. LoadType
 * extends GH_String: Write and Read pair a noData flag with a "value" entry so that a null value
 * survives save and reload, and IsValid turns false on null. Casting in accepts only GH_String
 * text that contains braces, and casting out hands back the same instance.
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
    public class LoadParameter : GH_PersistentParam<LoadType>
    {
        public LoadParameter()
            : base("Load", "Load", "Load objects", "Ameba", "Params") { }

        private readonly Guid ParameterID = new Guid("7EA43F7F-E2B1-4A70-83FE-59F7B09C37C6");
        /// <summary>
        /// Taken from the resources once per parameter instance, when the field initializer runs,
        /// and returned by Icon on every request.
        /// </summary>
        private readonly Bitmap ParameterIcon = IconResources.Load_Icon;

        public override Guid ComponentGuid => ParameterID;

        protected override GH_GetterResult Prompt_Plural(ref List<LoadType> values)
        {
            return GH_GetterResult.accept;
        }

        public override string InstanceDescription
        {
            // VolatileDataCount counts the items across all branches, giving text such as "3 Load
            // object(s)".
            get { return string.Format("{0} Load object(s)", VolatileDataCount); }
        }

        protected override GH_GetterResult Prompt_Singular(ref LoadType value)
        {
            return GH_GetterResult.accept;
        }

        protected override Bitmap Icon
        {
            get { return this.ParameterIcon; }
        }

        protected override LoadType InstantiateT()
        {
            // New items therefore start at "0.0" instead of null.
            return new LoadType();
        }

        public override bool AppendMenuItems(ToolStripDropDown menu)
        {
            return base.AppendMenuItems(menu);
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;
    }
    #endregion

    #region Type
    public partial class LoadType : GH_String
    {
        private readonly string goo_type_name = "Load";
        private readonly string goo_type_descript = "A gravity load";

        public LoadType() : base()
        {
            this.Value = "0.0";
        }

        public LoadType(string loadValue) : base(loadValue) { }

        public LoadType(LoadType other) : base(other.Value) { }

        public override bool Write(GH_IWriter writer)
        {
            // A null value is written as the flag alone, with no "value" entry. Read checks the
            // flag before asking for that entry.
            if (m_value == null)
                writer.SetBoolean("noData", true);
            else
            {
                writer.SetBoolean("noData", false);
                writer.SetString("value", m_value);
            }

            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            bool no_Data = reader.GetBoolean("noData");
            if (!no_Data)
            {
                m_value = reader.GetString("value");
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
            return new LoadType(this);
        }

        public override string ToString()
        {
            return this.Value;
        }

        public override bool CastTo<Q>(ref Q target)
        {
            // A null value refuses every cast, even to its own type.
            if (m_value == null) return false;

            // Q is LoadType or one of its bases, such as GH_String, IGH_Goo or object. The target
            // receives this very object, not a copy, so changes made through target also change
            // this instance.
            if (typeof(Q).IsAssignableFrom(typeof(LoadType)))
            {
                object temp = this;
                target = (Q)temp;
                return true;
            }

            // Any other target, such as GH_Number, fails here without consulting the GH_String
            // casts of the base class.
            return false;
        }

        public override bool CastFrom(object source)
        {
            if (source == null)
                return false;

            // A plain System.String or any other goo type fails this test and ends in false.
            if (source is GH_String)
            {
                var temp = source as GH_String;

                // Only the presence of both braces is checked: "{a:1}" is accepted, "1.5" is
                // rejected, and "}x{" is accepted because order is not tested.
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
