// Stand-in for Grasshopper's geometric goo: points, vectors, planes, lines, curves, surfaces, breps and meshes.
using System;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public abstract class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo
    {
        protected GH_GeometricGoo() { }
        protected GH_GeometricGoo(T value) : base(value) { }

        public override string TypeDescription => "A " + TypeName.ToLowerInvariant();
    }

    public class GH_Point : GH_GeometricGoo<Point3d>
    {
        public GH_Point() { }
        public GH_Point(Point3d value) : base(value) { }

        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Point";
        public override IGH_Goo Duplicate() => new GH_Point(m_value);
        public override string ToString() => m_value.ToString();
        public override bool CastFrom(object source) => GH_Convert.ToPoint3d(source, ref m_value, GH_Conversion.Both);
    }

    public class GH_Vector : GH_GeometricGoo<Vector3d>
    {
        public GH_Vector() { }
        public GH_Vector(Vector3d value) : base(value) { }

        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Vector";
        public override IGH_Goo Duplicate() => new GH_Vector(m_value);
        public override string ToString() => m_value.ToString();
        public override bool CastFrom(object source) => GH_Convert.ToVector3d(source, ref m_value, GH_Conversion.Both);
    }

    public class GH_Plane : GH_GeometricGoo<Plane>
    {
        public GH_Plane() { }
        public GH_Plane(Plane value) : base(value) { }

        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Plane";
        public override IGH_Goo Duplicate() => new GH_Plane(m_value);
        public override string ToString() => "O:" + m_value.Origin + " Z:" + m_value.ZAxis;
        public override bool CastFrom(object source) => GH_Convert.ToPlane(source, ref m_value, GH_Conversion.Both);
    }

    public class GH_Line : GH_GeometricGoo<Line>
    {
        public GH_Line() { }
        public GH_Line(Line value) : base(value) { }

        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Line";
        public override IGH_Goo Duplicate() => new GH_Line(m_value);
        public override string ToString() => "Line " + m_value.From + " to " + m_value.To;
        public override bool CastFrom(object source) => GH_Convert.ToLine(source, ref m_value, GH_Conversion.Both);
    }

    public class GH_Curve : GH_GeometricGoo<Curve>
    {
        public GH_Curve() { }
        public GH_Curve(Curve value) : base(value) { }

        // A curve referenced from the Rhino document by its object id.
        public GH_Curve(Guid id) : base(new ObjRef(id).Object()?.Geometry as Curve) { }

        /// <summary>
        /// This is only a null check. Grasshopper also requires the curve's own IsValid, so a
        /// broken curve passes here.
        /// </summary>
        public override bool IsValid => m_value != null;
        public override string TypeName => "Curve";
        public override IGH_Goo Duplicate() => new GH_Curve(m_value?.DuplicateCurve());
        public override string ToString() => m_value == null ? "Null curve" : (m_value.IsClosed ? "Closed" : "Open") + " curve, length " + m_value.GetLength();
        public override bool CastFrom(object source) => GH_Convert.ToCurve(source, ref m_value, GH_Conversion.Both);
    }

    // Holds a single-face (or any) Brep, as the host's surface wrapper does.
    public class GH_Surface : GH_GeometricGoo<Brep>
    {
        public GH_Surface() { }
        public GH_Surface(Brep value) : base(value) { }
        public GH_Surface(Surface value) : base(value?.ToBrep()) { }

        public override bool IsValid => m_value != null && m_value.Faces.Count > 0;
        public override string TypeName => "Surface";
        /// <summary>
        /// The copy gets the same Brep, unlike Grasshopper, which duplicates the geometry; editing
        /// one edits both.
        /// </summary>
        public override IGH_Goo Duplicate() => new GH_Surface(m_value);
        public override string ToString() => m_value == null ? "Null surface" : "Surface, " + m_value.Faces.Count + " face(s)";

        public override bool CastFrom(object source)
        {
            GH_Surface s = null;
            if (!GH_Convert.ToGHSurface(source, GH_Conversion.Both, ref s)) return false;
            m_value = s.m_value;
            return true;
        }
    }

    public class GH_Brep : GH_GeometricGoo<Brep>
    {
        public GH_Brep() { }
        public GH_Brep(Brep value) : base(value) { }

        public override bool IsValid => m_value != null;
        public override string TypeName => "Brep";
        /// <summary>
        /// The copy shares the Brep as well.
        /// </summary>
        public override IGH_Goo Duplicate() => new GH_Brep(m_value);
        public override string ToString() => m_value == null ? "Null brep" : (m_value.IsSolid ? "Closed" : "Open") + " brep, " + m_value.Faces.Count + " face(s)";
        public override bool CastFrom(object source) => GH_Convert.ToBrep(source, ref m_value, GH_Conversion.Both);
    }

    public class GH_Mesh : GH_GeometricGoo<Mesh>
    {
        public GH_Mesh() { }
        public GH_Mesh(Mesh value) : base(value) { }

        public override bool IsValid => m_value != null && m_value.Faces.Count > 0;
        public override string TypeName => "Mesh";
        /// <summary>
        /// The copy shares the mesh as well.
        /// </summary>
        public override IGH_Goo Duplicate() => new GH_Mesh(m_value);
        public override string ToString() => m_value == null ? "Null mesh" : "Mesh (" + m_value.Vertices.Count + " vertices, " + m_value.Faces.Count + " faces)";
        public override bool CastFrom(object source) => GH_Convert.ToMesh(source, ref m_value, GH_Conversion.Both);
    }
}
