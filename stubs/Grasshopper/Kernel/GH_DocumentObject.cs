// Stand-in for Grasshopper's document object base: names, ids, icons, expiry and archiving.
using System;
using System.Drawing;
using GH_IO.Serialization;
using Rhino;

namespace Grasshopper.Kernel
{
    public partial interface IGH_DocumentObject
    {
        string Name { get; set; }
        string NickName { get; set; }
        string Description { get; set; }
        string Category { get; set; }
        string SubCategory { get; set; }
        Guid InstanceGuid { get; }
        Guid ComponentGuid { get; }
        GH_Exposure Exposure { get; }
        Bitmap Icon_24x24 { get; }
        Bitmap Icon_24x24_Locked { get; }
        GH_Document OnPingDocument();
        void ExpireSolution(bool recompute);
        bool Write(GH_IWriter writer);
        bool Read(GH_IReader reader);
    }

    public abstract partial class GH_DocumentObject : IGH_DocumentObject
    {
        internal GH_Document m_document;
        internal GH_DocumentObject m_owner;

        protected GH_DocumentObject() { }

        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
        }

        public string Name { get; set; } = "";
        public string NickName { get; set; } = "";
        public string Description { get; set; } = "";
        public string Category { get; set; } = "";
        public string SubCategory { get; set; } = "";
        public Guid InstanceGuid { get; private set; } = Guid.NewGuid();
        public abstract Guid ComponentGuid { get; }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;

        protected virtual Bitmap Icon => null;

        public Bitmap Icon_24x24 => Icon ?? new Bitmap(24, 24);

        public Bitmap Icon_24x24_Locked
        {
            get
            {
                var icon = Icon_24x24;
                var grey = new Bitmap(icon.Width, icon.Height);
                for (int x = 0; x < icon.Width; x++)
                    for (int y = 0; y < icon.Height; y++)
                    {
                        var c = icon.GetPixel(x, y);
                        int v = (c.R + c.G + c.B) / 3;
                        grey.SetPixel(x, y, Color.FromArgb(c.A / 2, v, v, v));
                    }
                return grey;
            }
        }

        // The document holding this object, or holding the component that owns this parameter.
        public GH_Document OnPingDocument() => m_owner != null ? m_owner.OnPingDocument() : m_document;

        public virtual void ExpireSolution(bool recompute) => GH_Document.Expire(this, recompute);

        public virtual void AddedToDocument(GH_Document document)
        {
            // a hook for derived objects, called once the document holds this object
        }

        public virtual void RemovedFromDocument(GH_Document document)
        {
            // a hook for derived objects, called once the document no longer holds this object
        }

        public void RecordUndoEvent(string name) => OnPingDocument()?.UndoRecords.Add(name);

        public void OnDisplayExpired(bool redraw)
        {
            if (redraw) RhinoDoc.ActiveDoc.Views.Redraw();
        }

        public virtual bool Write(GH_IWriter writer)
        {
            writer.SetString("Name", Name);
            writer.SetString("NickName", NickName);
            writer.SetString("Description", Description);
            writer.SetString("InstanceGuid", InstanceGuid.ToString());
            return true;
        }

        public virtual bool Read(GH_IReader reader)
        {
            Name = reader.GetString("Name");
            NickName = reader.GetString("NickName");
            Description = reader.GetString("Description");
            InstanceGuid = new Guid(reader.GetString("InstanceGuid"));
            return true;
        }
    }
}
