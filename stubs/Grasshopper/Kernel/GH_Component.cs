// Stand-in for Grasshopper's component base: parameter registration, the solve loop and the default preview.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public interface IGH_Component : IGH_ActiveObject, IGH_PreviewObject
    {
        GH_ComponentParamServer Params { get; }
        string Message { get; set; }
    }

    public abstract partial class GH_Component : GH_ActiveObject, IGH_Component
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            Params = new GH_ComponentParamServer(this);
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        public GH_ComponentParamServer Params { get; }
        public string Message { get; set; }
        public bool Hidden { get; set; }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        protected virtual void BeforeSolveInstance()
        {
            // a hook for derived components: the host itself does nothing here
        }

        public override void ClearData()
        {
            base.ClearData();
            foreach (var p in Params) p.ClearData();
        }

        // Collects the inputs, then runs SolveInstance once per branch and, within it, once per item
        // of the longest item-access input (shorter ones repeat their last item).
        public override void ComputeData()
        {
            ClearData();
            var inputs = Params.Input.ToList();
            foreach (var p in inputs) p.CollectData();
            if (Locked) return;
            foreach (var p in inputs)
                if (!p.Optional && p.VolatileDataCount == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input parameter " + p.NickName + " has no data");
                    return;
                }
            BeforeSolveInstance();
            var lead = inputs.Where(p => p.Access != GH_ParamAccess.tree).OrderByDescending(p => p.VolatileData.Paths.Count).FirstOrDefault();
            int branchCount = Math.Max(1, lead?.VolatileData.Paths.Count ?? 0);
            for (int b = 0; b < branchCount; b++)
            {
                var branches = inputs.Select(p => Branch(p, b)).ToList();
                var path = lead != null && lead.VolatileData.Paths.Count > 0 ? lead.VolatileData.Paths[b] : new GH_Path(0);
                int items = Math.Max(1, inputs.Select((p, i) => p.Access == GH_ParamAccess.item ? branches[i].Count : 0).DefaultIfEmpty(0).Max());
                for (int k = 0; k < items; k++)
                {
                    var access = new GH_DataAccess(this, branches, k, path, items > 1 ? path.AppendElement(k) : path);
                    try { SolveInstance(access); }
                    catch (Exception e) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solve failed: " + e.Message); }
                    access.Done = true;
                }
            }
        }

        static IList Branch(IGH_Param p, int b)
        {
            if (p.Access == GH_ParamAccess.tree) return new List<IGH_Goo>();
            var paths = p.VolatileData.Paths;
            return paths.Count == 0 ? new List<IGH_Goo>() : p.VolatileData.get_Branch(paths[Math.Min(b, paths.Count - 1)]);
        }

        IEnumerable<IGH_Goo> OutputData() => Params.Output.SelectMany(p => p.VolatileData.AllData(true));

        public virtual BoundingBox ClippingBox
        {
            get
            {
                var box = BoundingBox.Empty;
                foreach (var goo in OutputData())
                    switch (goo.ScriptVariable())
                    {
                        case GeometryBase g: box.Union(g.GetBoundingBox(true)); break;
                        case Point3d p: box.Union(new BoundingBox(p, p)); break;
                    }
                return box;
            }
        }

        public virtual void DrawViewportWires(IGH_PreviewArgs args)
        {
            if (Hidden || Locked) return;
            var colour = Attributes != null && Attributes.Selected ? args.WireColour_Selected : Color.FromArgb(150, 0, 0);
            foreach (var goo in OutputData())
                switch (goo.ScriptVariable())
                {
                    case Point3d p: args.Display.DrawPoints(new[] { p }, PointStyle.X, 3, colour); break;
                    case Line l: args.Display.DrawLine(l, colour, 1); break;
                    case Curve c: args.Display.DrawCurve(c, colour, 1); break;
                    case Mesh m: args.Display.DrawMeshWires(m, colour); break;
                    case Brep b: args.Display.DrawBrepWires(b, colour); break;
                }
        }

        public virtual void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            if (Hidden || Locked) return;
            var material = new DisplayMaterial(Attributes != null && Attributes.Selected ? args.WireColour_Selected : Color.FromArgb(150, 0, 0), 0.5);
            foreach (var goo in OutputData())
                switch (goo.ScriptVariable())
                {
                    case Mesh m: args.Display.DrawMeshShaded(m, material); break;
                    case Brep b: args.Display.DrawBrepShaded(b, material); break;
                }
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetBoolean("Hidden", Hidden);
            for (int i = 0; i < Params.Input.Count; i++) Params.Input[i].Write(writer.CreateChunk("param_input_" + i));
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            Hidden = reader.GetBoolean("Hidden");
            if (this is IGH_VariableParameterComponent v)
                while (reader.FindChunk("param_input_" + Params.Input.Count) != null)
                    Params.RegisterInputParam(v.CreateParameter(GH_ParameterSide.Input, Params.Input.Count));
            for (int i = 0; i < Params.Input.Count; i++)
            {
                var chunk = reader.FindChunk("param_input_" + i);
                if (chunk != null) Params.Input[i].Read(chunk);
            }
            return base.Read(reader);
        }

        public class GH_InputParamManager
        {
            readonly GH_Component owner;

            internal GH_InputParamManager(GH_Component owner) => this.owner = owner;

            public IGH_Param this[int index] => owner.Params.Input[index];

            public int AddParameter(IGH_Param parameter, string name, string nickname, string description, GH_ParamAccess access)
            {
                parameter.Name = name;
                parameter.NickName = nickname;
                parameter.Description = description;
                parameter.Access = access;
                owner.Params.RegisterInputParam(parameter);
                return owner.Params.Input.Count - 1;
            }

            int Add(IGH_PersistentParam p, string name, string nickname, string description, GH_ParamAccess access, object[] defaults)
            {
                int i = AddParameter(p, name, nickname, description, access);
                if (defaults.Length > 0) p.SetPersistentData(defaults);
                return i;
            }

            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, params object[] @default) => Add(new Param_Number(), name, nickname, description, access, @default);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, params object[] @default) => Add(new Param_Integer(), name, nickname, description, access, @default);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, params object[] @default) => Add(new Param_String(), name, nickname, description, access, @default);
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, params object[] @default) => Add(new Param_Boolean(), name, nickname, description, access, @default);
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Point(), name, nickname, description, access, new object[0]);
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access, params object[] @default) => Add(new Param_Vector(), name, nickname, description, access, @default);
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access, params object[] @default) => Add(new Param_Plane(), name, nickname, description, access, @default);
            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Curve(), name, nickname, description, access, new object[0]);
            public int AddSurfaceParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Surface(), name, nickname, description, access, new object[0]);
            public int AddBrepParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Brep(), name, nickname, description, access, new object[0]);
            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Mesh(), name, nickname, description, access, new object[0]);
            public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Geometry(), name, nickname, description, access, new object[0]);
            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_GenericObject(), name, nickname, description, access, new object[0]);
        }

        public class GH_OutputParamManager
        {
            readonly GH_Component owner;

            internal GH_OutputParamManager(GH_Component owner) => this.owner = owner;

            public IGH_Param this[int index] => owner.Params.Output[index];

            public int AddParameter(IGH_Param parameter, string name, string nickname, string description, GH_ParamAccess access)
            {
                parameter.Name = name;
                parameter.NickName = nickname;
                parameter.Description = description;
                parameter.Access = access;
                owner.Params.RegisterOutputParam(parameter);
                return owner.Params.Output.Count - 1;
            }

            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Number(), name, nickname, description, access);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Integer(), name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_String(), name, nickname, description, access);
            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Curve(), name, nickname, description, access);
            public int AddSurfaceParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Surface(), name, nickname, description, access);
            public int AddBrepParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Brep(), name, nickname, description, access);
            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Mesh(), name, nickname, description, access);
            public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_Geometry(), name, nickname, description, access);
            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => AddParameter(new Param_GenericObject(), name, nickname, description, access);
        }
    }
}
