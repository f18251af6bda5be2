/*
 * Grasshopper component base that merges load groups into load cases. It starts with two optional,
 * flattened list inputs and grows a new input whenever the last one is wired. The user may also
 * add inputs only at the end and remove only the last one. On solve, each input that delivers
 * values becomes one output load case: its values are joined into a bracketed, comma-separated
 * string wrapped in a new LoadType.
 */
using NorraDex.Attribute;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace NorraDex
{
    /// <summary>
    /// Ameba Component MultipleLoadCase
    /// </summary>
    public abstract class MultipleLoadCase : Ameba_Component, IGH_VariableParameterComponent
    {
        protected MultipleLoadCase(string name, string category)
            : base(name, "LoadCase", "Gathers load groups into load cases", category, "03 Load")
        {
            // Subscribing here lets wiring the last input add a fresh empty socket, so a free
            // input is kept available.
            Params.ParameterChanged += Component_ParameterChanged;
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        private void Component_ParameterChanged(object sender, GH_ParamServerEventArgs e)
        {
            // Only the last input counts, so wiring an earlier socket adds nothing. The new socket
            // has no sources, so the chain stops until it is wired too.
            if (e.ParameterSide == GH_ParameterSide.Input && e.ParameterIndex == Params.Input.Count - 1)
            {
                if (e.Parameter.SourceCount > 0)
                {
                    // The number comes from the current count before registering: with two inputs
                    // the new one is named "LoadGroup 3".
                    LoadParameter loadParameter = new LoadParameter
                    {
                        Name = "LoadGroup " + (Params.Input.Count + 1),
                        NickName = "LoadGroup " + (Params.Input.Count + 1),
                        Description = "(Optional) Load group parameter " + (Params.Input.Count + 1),
                        Access = GH_ParamAccess.list,
                        Optional = true,
                        DataMapping = GH_DataMapping.Flatten
                    };
                    Params.RegisterInputParam(loadParameter);

                    // Signals that the parameter set changed after the direct registration.
                    Params.OnParametersChanged();
                }
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            LoadParameter loadParameter = new LoadParameter { DataMapping = GH_DataMapping.Flatten, Optional = true };
            pManager.AddParameter(loadParameter, "LoadGroup 1", "LoadGroup 1", "(Optional) Load group parameter 1", GH_ParamAccess.list);
            LoadParameter loadParameter1 = new LoadParameter { DataMapping = GH_DataMapping.Flatten, Optional = true };
            pManager.AddParameter(loadParameter1, "LoadGroup 2", "LoadGroup 2", "(Optional) Load group parameter 1", GH_ParamAccess.list);
        }

        protected override string HelpPath_zh => "Multiple︰多个";
        protected override string HelpPath_en => "Multiple";

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new LoadParameter(), "LoadCase", "LoadCase", "Output Loadcase", GH_ParamAccess.list);
        }

        /// <summary>
        /// Each input yields at most one load case, so the output can be shorter than the input
        /// count. Its indices need not match input indices when some groups are empty.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // 初始化一个List用于存储合并后的结果
            var mergedLoadcases = new List<LoadType>();

            // 遍历每个输入参数
            for (int i = 0; i < Params.Input.Count; i++)
            {
                var loadcasestList = new List<LoadType>();
                // Flatten mapping makes each input arrive as a single list. An optional input with
                // no data returns false and is skipped.
                if (DA.GetDataList(i, loadcasestList)) // 确保数据有效
                {
                    // 从每个Loadcases实例中提取值并合并
                    var loadcases = loadcasestList.Select(x => x.Value).ToArray();
                    // 确保有数据被提取出来
                    if (loadcases.Any())
                    {
                        // 将数组转换为逗号分隔的字符串
                        var concatenatedString = "[" + string.Join(",", loadcases) + "]";

                        // 创建新的LoadType实例并存储结果
                        mergedLoadcases.Add(new LoadType(concatenatedString));
                    }
                }
            }

            // 将合并后的结果输出
            DA.SetDataList(0, mergedLoadcases);
        }

        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            // Insertion is allowed only past the last input, which keeps the sequential numbering
            // used by CreateParameter.
            if (side == GH_ParameterSide.Input && index == Params.Input.Count)
            {
                return true;
            }
            return false;
        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            // Only the last input can be removed, and only while more than two exist, so the two
            // default groups always remain.
            if (side == GH_ParameterSide.Input && Params.Input.Count > 2 && index == Params.Input.Count - 1)
            {
                return true;
            }
            return false;
        }

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            // Naming uses the input count rather than the index. This matches because
            // CanInsertParameter admits only index equal to that count.
            LoadParameter loadParameter = new LoadParameter
            {
                Name = "LoadGroup " + (Params.Input.Count + 1),
                NickName = "LoadGroup " + (Params.Input.Count + 1),
                Access = GH_ParamAccess.list,
                Description = "(Optional) Load group parameter " + (Params.Input.Count + 1),
                Optional = true,
                DataMapping = GH_DataMapping.Flatten
            };
            return loadParameter;
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            // No cleanup is needed, so removal of any permitted parameter goes ahead.
            return true;
        }

        public void VariableParameterMaintenance()
        {
        }
        protected override Bitmap Icon => SolverIcons.IconResources.MultipleLoadCase;
        public override Bitmap Icon_64x64 => SolverIcons.IconResources.GetMultipleLoadCaseBitmap64();
    }
}
