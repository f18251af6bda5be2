// Stand-in for Grasshopper's parameters: wires (sources/recipients), volatile data, and persistent data.
using System;
using System.Collections;
using System.Collections.Generic;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public interface IGH_Param : IGH_ActiveObject
    {
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        GH_DataMapping DataMapping { get; set; }
        IList<IGH_Param> Sources { get; }
        IList<IGH_Param> Recipients { get; }
        int SourceCount { get; }
        int VolatileDataCount { get; }
        IGH_Structure VolatileData { get; }
        void AddSource(IGH_Param source);
        void RemoveAllSources();
        void AddVolatileData(GH_Path path, object data);
        void AddVolatileDataList(GH_Path path, IEnumerable list);
        void CollectData();
    }

    // Parameters whose data the user (here: the host) can set directly.
    public interface IGH_PersistentParam : IGH_Param
    {
        void SetPersistentData(params object[] values);
    }

    public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param where T : class, IGH_Goo
    {
        protected GH_Structure<T> m_data = new GH_Structure<T>();
        readonly List<IGH_Param> sources = new List<IGH_Param>();
        readonly List<IGH_Param> recipients = new List<IGH_Param>();

        protected GH_Param() { }

        protected GH_Param(string name, string nickname, string description, string category, string subCategory, GH_ParamAccess access)
            : base(name, nickname, description, category, subCategory) => Access = access;

        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public GH_DataMapping DataMapping { get; set; }
        public IList<IGH_Param> Sources => sources;
        public IList<IGH_Param> Recipients => recipients;
        public int SourceCount => sources.Count;
        public GH_Structure<T> VolatileData => m_data;
        IGH_Structure IGH_Param.VolatileData => m_data;
        public int VolatileDataCount => m_data.DataCount;
        public virtual string InstanceDescription => Description;

        internal virtual GH_Structure<T> PersistentSource => null;

        protected virtual T InstantiateT() => typeof(T).IsAbstract || typeof(T).IsInterface ? null : (T)Activator.CreateInstance(typeof(T));

        internal bool Cast(object data, out T value)
        {
            value = null;
            return data == null || GH_Convert.TryCast(data, ref value, InstantiateT);
        }

        public void AddSource(IGH_Param source)
        {
            sources.Add(source);
            source.Recipients.Add(this);
            (m_owner as GH_Component)?.Params.OnSourcesChanged(this);
            ExpireSolution(false);
        }

        public void RemoveAllSources()
        {
            foreach (var s in sources) s.Recipients.Remove(this);
            sources.Clear();
            (m_owner as GH_Component)?.Params.OnSourcesChanged(this);
            ExpireSolution(false);
        }

        public override void ClearData()
        {
            base.ClearData();
            m_data.Clear();
        }

        public void AddVolatileData(GH_Path path, object data)
        {
            if (Cast(data, out var value)) m_data.Append(value, path);
            else ((GH_ActiveObject)m_owner ?? this).AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                "Data conversion failed from " + ((data as IGH_Goo)?.TypeName ?? data.GetType().Name) + " to " + typeof(T).Name + " in " + NickName);
        }

        public void AddVolatileDataList(GH_Path path, IEnumerable list)
        {
            m_data.EnsurePath(path);
            foreach (var item in list) AddVolatileData(path, item);
        }

        // Wired sources first, else persistent data; then the data mapping.
        public virtual void CollectData()
        {
            ClearData();
            if (sources.Count > 0)
            {
                foreach (var s in sources)
                    foreach (var path in s.VolatileData.Paths)
                        AddVolatileDataList(path, s.VolatileData.get_Branch(path));
            }
            else if (PersistentSource != null)
            {
                foreach (var path in PersistentSource.Paths)
                    foreach (var item in PersistentSource.get_Branch(path)) m_data.Append(((IGH_Goo)item)?.Duplicate() as T, path);
            }
            // Only Flatten is applied here. Graft is ignored, whereas Grasshopper puts every item
            // on a branch of its own.
            if (DataMapping == GH_DataMapping.Flatten && m_data.PathCount > 0)
            {
                var all = m_data.FlattenData();
                m_data.Clear();
                m_data.AppendRange(all, new GH_Path(0));
            }
        }

        public override void ComputeData() => CollectData();
    }

    public abstract class GH_PersistentParam<T> : GH_Param<T>, IGH_PersistentParam where T : class, IGH_Goo
    {
        readonly GH_Structure<T> persistent = new GH_Structure<T>();

        protected GH_PersistentParam() { }

        protected GH_PersistentParam(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory, GH_ParamAccess.item) { }

        public GH_Structure<T> PersistentData => persistent;

        internal override GH_Structure<T> PersistentSource => persistent;

        public void SetPersistentData(params object[] values)
        {
            persistent.Clear();
            foreach (var v in values)
                if (Cast(v, out var value)) persistent.Append(value, new GH_Path(0));
                else AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Persistent data conversion failed to " + typeof(T).Name);
            ExpireSolution(false);
        }

        // No interactive prompt in this host: a parameter type that offers none cancels.
        protected virtual GH_GetterResult Prompt_Singular(ref T value) => GH_GetterResult.cancel;

        /// <summary>
        /// Grasshopper declares both prompts abstract, so its parameter types must override them.
        /// </summary>
        protected virtual GH_GetterResult Prompt_Plural(ref List<T> values) => GH_GetterResult.cancel;

        public override bool Write(GH_IWriter writer)
        {
            persistent.Write(writer.CreateChunk("PersistentData"));
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            persistent.Read(reader.FindChunk("PersistentData"));
            return base.Read(reader);
        }
    }
}
