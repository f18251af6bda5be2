// Stand-in for Grasshopper's active objects: lock state, runtime messages and data computation.
using System.Collections.Generic;
using System.Linq;
using GH_IO.Serialization;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public interface IGH_ActiveObject : IGH_DocumentObject
    {
        bool Locked { get; set; }
        GH_RuntimeMessageLevel RuntimeMessageLevel { get; }
        void AddRuntimeMessage(GH_RuntimeMessageLevel level, string Text);
        IList<string> RuntimeMessages(GH_RuntimeMessageLevel level);
        void ClearRuntimeMessages();
        void ClearData();
        void ComputeData();
    }

    public interface IGH_PreviewObject
    {
        bool Hidden { get; set; }
        BoundingBox ClippingBox { get; }
        void DrawViewportWires(IGH_PreviewArgs args);
        void DrawViewportMeshes(IGH_PreviewArgs args);
    }

    public abstract class GH_ActiveObject : GH_DocumentObject, IGH_ActiveObject
    {
        readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();
        internal bool m_expired = true;

        protected GH_ActiveObject() { }

        protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }

        public bool Locked { get; set; }

        public GH_RuntimeMessageLevel RuntimeMessageLevel
        {
            get { lock (messages) return messages.Count == 0 ? GH_RuntimeMessageLevel.Blank : messages.Max(m => m.Key); }
        }

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string Text)
        {
            var message = new KeyValuePair<GH_RuntimeMessageLevel, string>(level, Text);
            lock (messages)
                if (!messages.Contains(message)) messages.Add(message);
        }

        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level)
        {
            lock (messages) return messages.Where(m => m.Key == level).Select(m => m.Value).ToList();
        }

        public void ClearRuntimeMessages()
        {
            lock (messages) messages.Clear();
        }

        public virtual void ClearData() => ClearRuntimeMessages();

        public abstract void ComputeData();

        public override bool Write(GH_IWriter writer)
        {
            writer.SetBoolean("Locked", Locked);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            Locked = reader.GetBoolean("Locked");
            return base.Read(reader);
        }
    }
}
