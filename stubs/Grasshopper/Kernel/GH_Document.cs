// Stand-in for Grasshopper's document: the objects on the canvas, their wires (held by the parameters) and the solver.
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
    public class GH_Document
    {
        /// <summary>
        /// This lock, queue and solving flag are static, so every document shares them. In
        /// Grasshopper each document keeps its own solution state.
        /// </summary>
        static readonly object gate = new object();
        static readonly List<GH_ActiveObject> pending = new List<GH_ActiveObject>();
        static bool solving;

        readonly List<IGH_DocumentObject> objects = new List<IGH_DocumentObject>();

        public IList<IGH_DocumentObject> Objects => objects;
        public List<string> UndoRecords { get; } = new List<string>();

        public void AddObject(IGH_DocumentObject obj, bool update)
        {
            objects.Add(obj);
            ((GH_DocumentObject)obj).m_document = this;
            if (obj.Attributes == null) obj.CreateAttributes();
            ((GH_DocumentObject)obj).AddedToDocument(this);
            if (update) NewSolution(false);
        }

        // Solves every expired object (all of them when expireAllObjects), upstream first.
        public void NewSolution(bool expireAllObjects)
        {
            lock (gate)
            {
                if (expireAllObjects)
                    foreach (var a in objects.OfType<GH_ActiveObject>()) a.m_expired = true;
                Run(objects.OfType<GH_ActiveObject>().Where(a => a.m_expired));
            }
        }

        static GH_DocumentObject Top(IGH_Param p) => ((GH_DocumentObject)p).m_owner ?? (GH_DocumentObject)p;

        static IEnumerable<IGH_Param> Outputs(GH_DocumentObject obj) =>
            obj is GH_Component c ? c.Params.Output : obj is IGH_Param p ? new[] { p } : Enumerable.Empty<IGH_Param>();

        static void Mark(GH_DocumentObject obj, HashSet<GH_DocumentObject> seen)
        {
            if (!seen.Add(obj)) return;
            if (obj is GH_ActiveObject a) a.m_expired = true;
            foreach (var output in Outputs(obj))
                foreach (var r in output.Recipients.ToList()) Mark(Top(r), seen);
        }

        // Expires the object and everything downstream. An input expires its component; an output is
        // emptied and expires only its recipients. With recompute, solves the document (or, without one,
        // the expired objects) unless a solution is running, which then picks them up in its next pass.
        internal static void Expire(GH_DocumentObject obj, bool recompute)
        {
            lock (gate)
            {
                var seen = new HashSet<GH_DocumentObject>();
                if (obj.m_owner is GH_Component c && c.Params.Output.Contains((IGH_Param)obj))
                {
                    ((IGH_Param)obj).ClearData();
                    foreach (var r in ((IGH_Param)obj).Recipients.ToList()) Mark(Top(r), seen);
                }
                else Mark(obj.m_owner ?? obj, seen);
                if (!recompute) return;
                var doc = (obj.m_owner ?? obj).m_document;
                var start = doc != null ? doc.objects.OfType<GH_ActiveObject>().Where(a => a.m_expired) : seen.OfType<GH_ActiveObject>();
                if (solving) pending.AddRange(start.Except(pending).ToList());
                else Run(start);
            }
        }

        static void Run(IEnumerable<GH_ActiveObject> start)
        {
            pending.AddRange(start.ToList());
            solving = true;
            try
            {
                for (int pass = 0; pass < 10 && pending.Count > 0; pass++)
                {
                    var todo = pending.ToList();
                    pending.Clear();
                    foreach (var a in todo) Solve(a, new HashSet<GH_ActiveObject>());
                }
            }
            finally
            {
                pending.Clear();
                solving = false;
            }
        }

        static void Solve(GH_ActiveObject a, HashSet<GH_ActiveObject> visiting)
        {
            if (!a.m_expired || !visiting.Add(a)) return;
            var inputs = a is GH_Component c ? c.Params.Input : a is IGH_Param p ? new List<IGH_Param> { p } : new List<IGH_Param>();
            foreach (var input in inputs.ToList())
                foreach (var s in input.Sources.ToList())
                    if (Top(s) is GH_ActiveObject up) Solve(up, visiting);
            a.m_expired = false;
            a.ComputeData();
        }
    }
}
