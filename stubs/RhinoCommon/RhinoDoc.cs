// Stand-in for the Rhino document: keeps added objects and their selection; views only count redraws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino
{
    public partial class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; set; } = new RhinoDoc();

        public double ModelAbsoluteTolerance { get; set; } = 0.001;
        public ObjectTable Objects { get; } = new ObjectTable();
        public ViewTable Views { get; } = new ViewTable();
    }

    public class ObjectTable : IEnumerable<RhinoObject>
    {
        readonly List<RhinoObject> items = new List<RhinoObject>();

        public Guid Add(GeometryBase geometry)
        {
            var o = new RhinoObject(geometry);
            items.Add(o);
            return o.Id;
        }

        public RhinoObject FindId(Guid id) => items.FirstOrDefault(o => o.Id == id);

        public bool Select(Guid id) => FindId(id)?.Select(true) >= 0;

        public int UnselectAll() => items.Sum(o => o.Select(false));

        public bool Delete(Guid id, bool quiet) => items.RemoveAll(o => o.Id == id) > 0;

        public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips) => items.Where(o => o.IsSelected(false));

        public IEnumerator<RhinoObject> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ViewTable
    {
        public RhinoView ActiveView { get; } = new RhinoView();

        public void Redraw() => ActiveView.Redraw();
    }

    public class RhinoView
    {
        public int RedrawCount { get; private set; }

        public void Redraw() => RedrawCount++;
    }
}
