/*
 * Defines a hidden Grasshopper parameter and a goo type that carries a displacement as text
 * holding a number. DisplacementParameter stores DisplacementType items, and its Set prompts
 * accept without asking. DisplacementType keeps the number as a string that starts at "0" and is
 * saved and loaded under the "Displace" key. It casts out to GH_Number by parsing that string. It
 * casts in from any number, or from text holding one, by writing it in invariant culture, so a
 * later CastTo can read it back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using Grasshopper.Kernel;
using GH_IO.Serialization;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Grasshopper;
using SolverIcons;

namespace NorraDex
{
    #region parameter
    public class DisplacementParameter : GH_PersistentParam<DisplacementType>
    {
        public DisplacementParameter()
            : base("Displacement", "Displacement", "Displacement objects", "Ameba", "Params") { }

        public override Guid ComponentGuid => new Guid("EDBAF504-9CE9-43A3-9A37-B46FAD6941C7");

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override System.Drawing.Bitmap Icon => IconResources.GetDisplacementBitmap();

        /// <summary>
        /// Both prompts return accept and leave the values untouched, so picking a Set item from
        /// the menu adds nothing.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<DisplacementType> values) => GH_GetterResult.accept;

        protected override GH_GetterResult Prompt_Singular(ref DisplacementType value) => GH_GetterResult.accept;
    }
    #endregion
    #region goo
    public class DisplacementType : GH_Goo<string>
    {
        public DisplacementType()
        {
            // Starts as "0" so that a cast to GH_Number on a fresh instance parses to 0 instead of
            // failing.
            this.Value = "0";
        }

        #region property
        public DisplacementType(string displaceValue)
        {
            this.Value = displaceValue;
        }

        public DisplacementType(DisplacementType displacementType)
        {
            this.Value = displacementType.Value;
        }

        /// <summary>
        /// Reports valid for any Value, including text that CastTo could not parse.
        /// </summary>
        public override bool IsValid => true;

        public override string TypeName => "DisplacementValue";

        public override string TypeDescription => "A normal displacement";

        public override IGH_Goo Duplicate()
        {
            return new DisplacementType(this);
        }
        #endregion

        #region method
        public override bool Write(GH_IWriter writer)
        {
            // The key "Displace" must match the one Read looks up, or saved values come back
            // missing.
            writer.SetString("Displace", Value);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            Value = reader.GetString("Displace");

            return true;
        }
        #endregion

        #region IO
        public override string ToString()
        {
            return Value;
        }

        public override bool CastTo<Q>(ref Q target)
        {
            // Value must parse as a double or double.Parse throws. It is read with a point as
            // decimal separator, as CastFrom writes it.
            if (typeof(Q).IsAssignableFrom(typeof(GH_Number)))
            {
                var temp_value = new GH_Number(double.Parse(this.Value, CultureInfo.InvariantCulture));
                target = (Q)(object)temp_value;
                return true;
            }
            else
            {
                // Targets other than GH_Number and its bases are left to the GH_Goo default cast.
                return base.CastTo(ref target);
            }
        }

        public override bool CastFrom(object source)
        {
            if (source == null)
                return false;
            
            // from a number, or text holding one, fraction kept
            if (GH_Convert.ToDouble(source, out var v, GH_Conversion.Both))
            {
                // For example, the number 2.5 is stored as "2.5" even on a machine that uses a
                // comma as decimal separator, matching the invariant parse in CastTo.
                Value = v.ToString(CultureInfo.InvariantCulture);
                return true;
            }

            // A source that converts to text but not to a number, such as "abc", is stored as "0"
            // and still reports success.
            if (GH_Convert.ToString(source, out string s, GH_Conversion.Both))
            {
                Value = "0";
                return true;
            }

            // Sources that convert to neither a number nor text fall through to the base cast.
            return base.CastFrom(source);
        }
        #endregion
    }
    #endregion
}
