// Stand-in for Rhino's document objects: geometry with an id and a selection state.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    [Flags]
    public enum ObjectType { None = 0, Point = 1, Curve = 4, Surface = 8, Brep = 16, Mesh = 32 }

    public class RhinoObject
    {
        bool selected;

        public RhinoObject(GeometryBase geometry)
        {
            Geometry = geometry;
            Id = Guid.NewGuid();
        }

        public Guid Id { get; }
        public GeometryBase Geometry { get; }

        /// <summary>
        /// Ignores checkSubObjects and returns a bool; Rhino's IsSelected returns an int selection
        /// state.
        /// </summary>
        public bool IsSelected(bool checkSubObjects) => selected;

        public int Select(bool on)
        {
            int changed = selected == on ? 0 : 1;
            selected = on;
            return changed;
        }
    }
}
