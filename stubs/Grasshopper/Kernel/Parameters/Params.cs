// Stand-in for Grasshopper's built-in parameter types, one per kind of data the components register.
using System;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
    public class Param_Number : GH_PersistentParam<GH_Number>
    {
        public Param_Number() : base("Number", "Number", "Number data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("df88de96-775d-4158-ae96-1b339d594bad");
    }

    public class Param_Integer : GH_PersistentParam<GH_Integer>
    {
        public Param_Integer() : base("Integer", "Integer", "Integer data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("6d8da635-e929-4be0-8f17-002bbf8742f8");
    }

    public class Param_String : GH_PersistentParam<GH_String>
    {
        public Param_String() : base("Text", "Text", "Text data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("8581714e-ad70-41c7-8d5c-4ccdff0363fb");
    }

    public class Param_Boolean : GH_PersistentParam<GH_Boolean>
    {
        public Param_Boolean() : base("Boolean", "Boolean", "Boolean data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("bed3b4e3-67f2-4599-a230-370aa9a3110f");
    }

    public class Param_Point : GH_PersistentParam<GH_Point>
    {
        public Param_Point() : base("Point", "Point", "Point data", "Params", "Geometry") { }
        public override Guid ComponentGuid => new Guid("b80c29ac-d9a0-4d90-acf7-81da701ae8be");
    }

    public class Param_Vector : GH_PersistentParam<GH_Vector>
    {
        public Param_Vector() : base("Vector", "Vector", "Vector data", "Params", "Geometry") { }
        public override Guid ComponentGuid => new Guid("cd1502a4-ae5d-4c7b-b9cd-fa74a4682d6d");
    }

    public class Param_Plane : GH_PersistentParam<GH_Plane>
    {
        public Param_Plane() : base("Plane", "Plane", "Plane data", "Params", "Geometry") { }
        public override Guid ComponentGuid => new Guid("ff14e04f-e553-4bd1-8ea8-3702e788c823");
    }

    public class Param_Curve : GH_PersistentParam<GH_Curve>
    {
        public Param_Curve() : base("Curve", "Curve", "Curve data", "Params", "Geometry") { }
        public override Guid ComponentGuid => new Guid("0afdcb03-43ce-4b90-907a-e32b483e8390");
    }

    public class Param_Surface : GH_PersistentParam<GH_Surface>
    {
        public Param_Surface() : base("Surface", "Surface", "Surface data", "Params", "Geometry") { }
        public override Guid ComponentGuid => new Guid("d4bfac85-4b90-4fb9-b7fa-cb2b403e7ca2");
    }

    public class Param_Brep : GH_PersistentParam<GH_Brep>
    {
        public Param_Brep() : base("Brep", "Brep", "Brep data", "Params", "Geometry") { }
        public override Guid ComponentGuid => new Guid("048dd0c8-2a57-43c7-8f8c-93a28bf6cc4b");
    }

    public class Param_Mesh : GH_PersistentParam<GH_Mesh>
    {
        public Param_Mesh() : base("Mesh", "Mesh", "Mesh data", "Params", "Geometry") { }
        public override Guid ComponentGuid => new Guid("5526e788-ae72-4944-8503-4fe419f863df");
    }

    public class Param_Geometry : GH_PersistentParam<IGH_GeometricGoo>
    {
        public Param_Geometry() : base("Geometry", "Geometry", "Geometry data", "Params", "Geometry") { }
        public override Guid ComponentGuid => new Guid("eb4eef93-59ad-4781-9709-71a79f99406e");
    }

    public class Param_GenericObject : GH_PersistentParam<IGH_Goo>
    {
        public Param_GenericObject() : base("Generic Data", "Generic Data", "Generic Data data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("1708f10c-aae1-414e-9605-ab7a87c4eb17");
    }
}
