// Stand-in for Grasshopper's data wrappers ("goo"): the base types every value in a parameter derives from.
using GH_IO.Serialization;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo : GH_ISerializable
    {
        bool IsValid { get; }
        string TypeName { get; }
        string TypeDescription { get; }
        IGH_Goo Duplicate();
        bool CastFrom(object source);
        bool CastTo<Q>(ref Q target);
        object ScriptVariable();
    }

    public interface IGH_GeometricGoo : IGH_Goo
    {
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected T m_value;

        protected GH_Goo() { }

        protected GH_Goo(T value) => m_value = value;

        public virtual T Value
        {
            get => m_value;
            set => m_value = value;
        }

        public abstract bool IsValid { get; }
        public abstract string TypeName { get; }
        public abstract string TypeDescription { get; }
        public abstract IGH_Goo Duplicate();
        public abstract override string ToString();

        public virtual bool CastFrom(object source) => false;

        public virtual bool CastTo<Q>(ref Q target)
        {
            if (!(m_value is Q q)) return false;
            target = q;
            return true;
        }

        public virtual object ScriptVariable() => m_value;

        public virtual bool Write(GH_IWriter writer)
        {
            writer.SetObject("Value", m_value);
            return true;
        }

        public virtual bool Read(GH_IReader reader)
        {
            m_value = (T)reader.GetObject("Value");
            return true;
        }
    }

    // Wraps any object that has no goo type of its own.
    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper() { }
        public GH_ObjectWrapper(object value) : base(value) { }

        public override bool IsValid => m_value != null;
        public override string TypeName => m_value?.GetType().Name ?? "Object";
        public override string TypeDescription => "A wrapped object";
        public override IGH_Goo Duplicate() => new GH_ObjectWrapper(m_value);
        public override string ToString() => m_value?.ToString() ?? "Null";

        public override bool CastFrom(object source)
        {
            m_value = source is IGH_Goo g ? g.ScriptVariable() : source;
            return true;
        }
    }
}
