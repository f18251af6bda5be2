// Stand-in for Grasshopper's component parameter server: the inputs and outputs a component owns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
    public class GH_ParamServerEventArgs : EventArgs
    {
        public GH_ParamServerEventArgs(IGH_Param parameter, GH_ParameterSide side, int index)
        {
            Parameter = parameter;
            ParameterSide = side;
            ParameterIndex = index;
        }

        public IGH_Param Parameter { get; }
        public GH_ParameterSide ParameterSide { get; }
        public int ParameterIndex { get; }
    }

    public interface IGH_VariableParameterComponent
    {
        bool CanInsertParameter(GH_ParameterSide side, int index);
        bool CanRemoveParameter(GH_ParameterSide side, int index);
        IGH_Param CreateParameter(GH_ParameterSide side, int index);
        bool DestroyParameter(GH_ParameterSide side, int index);
        void VariableParameterMaintenance();
    }

    public class GH_ComponentParamServer : IEnumerable<IGH_Param>
    {
        readonly GH_Component owner;

        public GH_ComponentParamServer(GH_Component owner) => this.owner = owner;

        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();

        public event EventHandler<GH_ParamServerEventArgs> ParameterChanged;

        public bool RegisterInputParam(IGH_Param param) => RegisterInputParam(param, Input.Count);

        public bool RegisterInputParam(IGH_Param param, int index)
        {
            ((GH_DocumentObject)param).m_owner = owner;
            Input.Insert(Math.Min(index, Input.Count), param);
            return true;
        }

        public bool RegisterOutputParam(IGH_Param param)
        {
            ((GH_DocumentObject)param).m_owner = owner;
            Output.Add(param);
            return true;
        }

        public bool UnregisterInputParameter(IGH_Param param)
        {
            if (!Input.Remove(param)) return false;
            param.RemoveAllSources();
            ((GH_DocumentObject)param).m_owner = null;
            return true;
        }

        // Parameters were added or removed: the component's canvas layout must be redone.
        public void OnParametersChanged() => owner.Attributes?.ExpireLayout();

        internal void OnSourcesChanged(IGH_Param param)
        {
            int i = Input.IndexOf(param);
            if (i >= 0) ParameterChanged?.Invoke(this, new GH_ParamServerEventArgs(param, GH_ParameterSide.Input, i));
        }

        public IEnumerator<IGH_Param> GetEnumerator() => Input.Concat(Output).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
