// Stand-in for Grasshopper's conversion helpers: goo or plain values into Rhino and .NET types.
using System;
using System.Globalization;
using System.Linq;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public static partial class GH_Convert
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        static object Raw(object data) => data is IGH_Goo g ? g.ScriptVariable() : data;

        static bool Sec(GH_Conversion c) => c == GH_Conversion.Secondary || c == GH_Conversion.Both;

        public static IGH_Goo ToGoo(object data)
        {
            switch (data)
            {
                case null: return null;
                case IGH_Goo g: return g;
                case double d: return new GH_Number(d);
                case int i: return new GH_Integer(i);
                case bool b: return new GH_Boolean(b);
                case string s: return new GH_String(s);
                case Point3d p: return new GH_Point(p);
                case Vector3d v: return new GH_Vector(v);
                case Plane pl: return new GH_Plane(pl);
                case Line l: return new GH_Line(l);
                case Circle c: return new GH_Curve(c.ToNurbsCurve());
                case Polyline pl: return new GH_Curve(pl.ToNurbsCurve());
                case Curve c: return new GH_Curve(c);
                case Surface s: return new GH_Surface(s);
                case Brep b: return new GH_Brep(b);
                case Mesh m: return new GH_Mesh(m);
                default: return new GH_ObjectWrapper(data);
            }
        }

        public static bool ToDouble(object data, out double value, GH_Conversion type)
        {
            value = 0;
            switch (Raw(data))
            {
                case double d: value = d; return true;
                case int i: value = i; return true;
                case bool b when Sec(type): value = b ? 1 : 0; return true;
                case string s when Sec(type): return double.TryParse(s, NumberStyles.Float, Inv, out value);
            }
            return false;
        }

        public static bool ToInt32(object data, out int value, GH_Conversion type)
        {
            value = 0;
            switch (Raw(data))
            {
                case int i: value = i; return true;
                case double d when type != GH_Conversion.Exact && (Sec(type) || d == Math.Round(d)): value = (int)Math.Round(d); return true;
                case bool b when Sec(type): value = b ? 1 : 0; return true;
                case string s when Sec(type):
                    if (!double.TryParse(s, NumberStyles.Float, Inv, out var v)) return false;
                    value = (int)Math.Round(v);
                    return true;
            }
            return false;
        }

        public static bool ToBoolean(object data, out bool value, GH_Conversion type)
        {
            value = false;
            switch (Raw(data))
            {
                case bool b: value = b; return true;
                case int i when Sec(type): value = i != 0; return true;
                case double d when Sec(type): value = d != 0; return true;
                case string s when Sec(type):
                    if (bool.TryParse(s, out value)) return true;
                    if (!double.TryParse(s, NumberStyles.Float, Inv, out var v)) return false;
                    value = v != 0;
                    return true;
            }
            return false;
        }

        public static bool ToString(object data, out string value, GH_Conversion type)
        {
            var raw = Raw(data);
            value = raw as string;
            if (value != null) return true;
            if (raw == null || type == GH_Conversion.Exact) return false;
            value = raw is IFormattable f ? f.ToString(null, Inv) : data.ToString();
            return true;
        }

        public static bool ToPoint3d(object data, ref Point3d point, GH_Conversion type)
        {
            if (!(Raw(data) is Point3d p)) return false;
            point = p;
            return true;
        }

        public static bool ToVector3d(object data, ref Vector3d vector, GH_Conversion type)
        {
            switch (Raw(data))
            {
                case Vector3d v: vector = v; return true;
                case Point3d p when Sec(type): vector = p - Point3d.Origin; return true;
            }
            return false;
        }

        public static bool ToLine(object data, ref Line line, GH_Conversion type)
        {
            switch (Raw(data))
            {
                case Line l: line = l; return true;
                case Curve c when type != GH_Conversion.Exact && c.IsLinear():
                    line = new Line(c.PointAtStart, c.PointAtEnd);
                    return true;
            }
            return false;
        }

        public static bool ToCircle(object data, ref Circle circle, GH_Conversion type)
        {
            switch (Raw(data))
            {
                case Circle c: circle = c; return true;
                case Curve c when type != GH_Conversion.Exact && c.TryGetCircle(out var found): circle = found; return true;
            }
            return false;
        }

        public static bool ToCurve(object data, ref Curve curve, GH_Conversion type)
        {
            var raw = Raw(data);
            if (raw is Curve c) { curve = c; return true; }
            if (type == GH_Conversion.Exact) return false;
            switch (raw)
            {
                case Line l: curve = l.ToNurbsCurve(); return true;
                case Circle ci: curve = ci.ToNurbsCurve(); return true;
                case Polyline pl: curve = pl.ToNurbsCurve(); return true;
            }
            return false;
        }

        public static bool ToBrep(object data, ref Brep brep, GH_Conversion type)
        {
            switch (Raw(data))
            {
                case Brep b: brep = b; return true;
                case Surface s when type != GH_Conversion.Exact: brep = s.ToBrep(); return true;
                case Curve c when Sec(type) && Brep.CreatePlanarBreps(new[] { c }) is var b && b.Length == 1: brep = b[0]; return true;
            }
            return false;
        }

        public static bool ToSurface(object data, ref Surface surface, GH_Conversion type)
        {
            switch (Raw(data))
            {
                case Surface s: surface = s; return true;
                case Brep b when type != GH_Conversion.Exact && b.Faces.Count == 1: surface = b.Faces[0].DuplicateSurface(); return true;
            }
            return false;
        }

        public static bool ToGHSurface(object data, GH_Conversion type, ref GH_Surface surface)
        {
            if (data is GH_Surface gs) { surface = gs; return true; }
            Brep planar = null;
            switch (Raw(data))
            {
                case Surface s: surface = new GH_Surface(s); return true;
                case Brep b when type != GH_Conversion.Exact && b.Faces.Count == 1: surface = new GH_Surface(b); return true;
                case Curve c when ToBrep(c, ref planar, type): surface = new GH_Surface(planar); return true;
            }
            return false;
        }

        public static bool ToGHSurface_Primary(object data, ref GH_Surface surface) => ToGHSurface(data, GH_Conversion.Primary, ref surface);

        public static bool ToMesh(object data, ref Mesh mesh, GH_Conversion type)
        {
            if (!(Raw(data) is Mesh m)) return false;
            mesh = m;
            return true;
        }

        // Planes of planar surfaces: origin at (0,0), axes along u and v.
        public static bool ToPlane(object data, ref Plane plane, GH_Conversion type)
        {
            var raw = Raw(data);
            if (raw is Plane p) { plane = p; return true; }
            Surface s = null;
            if (!Sec(type) || !ToSurface(raw, ref s, type)) return false;
            var o = s.PointAt(0, 0);
            plane = new Plane(o, s.PointAt(1, 0) - o, s.PointAt(0, 1) - o);
            return true;
        }

        // Rectangles bounding a planar surface in its own plane.
        public static bool ToRectangle3d(object data, ref Rectangle3d rectangle, GH_Conversion type)
        {
            var raw = Raw(data);
            if (raw is Rectangle3d r) { rectangle = r; return true; }
            var plane = Plane.Unset;
            if (!ToPlane(raw, ref plane, type)) return false;
            Surface s = null;
            ToSurface(raw, ref s, type);
            var uv = s.ToBrep().Vertices.Select(v => { plane.RemapToPlaneSpace(v.Location, out var q); return q; }).ToList();
            rectangle = new Rectangle3d(plane, new Interval(uv.Min(q => q.X), uv.Max(q => q.X)), new Interval(uv.Min(q => q.Y), uv.Max(q => q.Y)));
            return true;
        }

        // The host's cast chain: same type, the target's CastFrom, the source's CastTo, then plain conversions.
        internal static bool TryCast<Q>(object source, ref Q target, Func<Q> make = null)
        {
            if (source == null) return false;
            if (source is Q q) { target = q; return true; }
            var raw = Raw(source);
            bool gooTarget = typeof(IGH_Goo).IsAssignableFrom(typeof(Q));
            if (gooTarget)
            {
                var made = make != null ? make() : typeof(Q).IsAbstract || typeof(Q).IsInterface ? default(Q) : (Q)Activator.CreateInstance(typeof(Q));
                if (made is IGH_Goo goo && (goo.CastFrom(source) || (raw != source && goo.CastFrom(raw)))) { target = made; return true; }
            }
            if (source is IGH_Goo g && g.CastTo(ref target)) return true;
            if (raw is Q r) { target = r; return true; }
            if (gooTarget)
            {
                if (!(ToGoo(raw) is Q w)) return false;
                target = w;
                return true;
            }
            object value = null;
            bool ok = false;
            var t = typeof(Q);
            if (t == typeof(double)) { ok = ToDouble(raw, out var d, GH_Conversion.Both); value = d; }
            else if (t == typeof(int)) { ok = ToInt32(raw, out var i, GH_Conversion.Both); value = i; }
            else if (t == typeof(bool)) { ok = ToBoolean(raw, out var b, GH_Conversion.Both); value = b; }
            else if (t == typeof(string)) { ok = ToString(raw, out var s, GH_Conversion.Both); value = s; }
            else if (t == typeof(Vector3d)) { var v = Vector3d.Unset; ok = ToVector3d(raw, ref v, GH_Conversion.Both); value = v; }
            else if (t == typeof(Plane)) { var p = Plane.Unset; ok = ToPlane(raw, ref p, GH_Conversion.Both); value = p; }
            else if (t == typeof(Line)) { var l = Line.Unset; ok = ToLine(raw, ref l, GH_Conversion.Both); value = l; }
            else if (t == typeof(Curve)) { Curve c = null; ok = ToCurve(raw, ref c, GH_Conversion.Both); value = c; }
            else if (t == typeof(Brep)) { Brep b = null; ok = ToBrep(raw, ref b, GH_Conversion.Both); value = b; }
            else if (t == typeof(Surface)) { Surface s = null; ok = ToSurface(raw, ref s, GH_Conversion.Both); value = s; }
            if (ok) target = (Q)value;
            return ok;
        }
    }
}
