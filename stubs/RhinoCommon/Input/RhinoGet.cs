// Stand-in for Rhino's interactive input: answers come from PickQueue, which the host fills; an empty queue cancels.
using System.Collections.Generic;
using Rhino.Commands;
using Rhino.DocObjects;

namespace Rhino.Input
{
    public static class PickQueue
    {
        public static readonly Queue<object> Items = new Queue<object>();
    }

    public static class RhinoGet
    {
        public static Result GetMultipleObjects(string prompt, bool acceptNothing, ObjectType filter, out ObjRef[] rhObjects)
        {
            var picks = new List<ObjRef>();
            while (PickQueue.Items.Count > 0 && PickQueue.Items.Peek() is ObjRef r && (r.ObjectType & filter) != 0)
                picks.Add((ObjRef)PickQueue.Items.Dequeue());
            rhObjects = picks.Count > 0 ? picks.ToArray() : null;
            return picks.Count > 0 ? Result.Success : Result.Cancel;
        }
    }
}
