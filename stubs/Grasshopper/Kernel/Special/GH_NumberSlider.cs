// Stand-in for Grasshopper's number slider: outputs its slider's current value.
using System;
using GH_IO.Serialization;
using Grasshopper.GUI.Base;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Special
{
    public class GH_NumberSlider : GH_Param<GH_Number>
    {
        public GH_NumberSlider() : base("Number Slider", "Slider", "A number slider", "Params", "Input", GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("a5d3b2e1-7c4f-4b8e-9f10-3e6c2d1b8a47");

        public GH_SliderBase Slider { get; } = new GH_SliderBase();

        public string ImpliedNickName => string.IsNullOrEmpty(NickName) ? Name : NickName;

        public override void ComputeData()
        {
            ClearData();
            m_data.Append(new GH_Number((double)Slider.Value), new GH_Path(0));
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetString("Slider", string.Join(";", Slider.Minimum, Slider.Maximum, Slider.Value, Slider.DecimalPlaces, (int)Slider.Type));
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            var v = reader.GetString("Slider").Split(';');
            Slider.Type = (GH_SliderAccuracy)int.Parse(v[4]);
            Slider.DecimalPlaces = int.Parse(v[3]);
            Slider.Minimum = decimal.Parse(v[0]);
            Slider.Maximum = decimal.Parse(v[1]);
            Slider.Value = decimal.Parse(v[2]);
            return base.Read(reader);
        }
    }
}
