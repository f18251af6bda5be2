using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using AmebaHost;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Ameba.Tests
{
    /// <summary>Meshes, runs and outputs shared by the tests.</summary>
    static class TestData
    {
        public const string Cube = "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nv 0 0 1\nv 1 0 1\nv 1 1 1\nv 0 1 1\nf 1 4 3 2\nf 5 6 7 8\nf 1 2 6 5\nf 2 3 7 6\nf 3 4 8 7\nf 4 1 5 8";
        public const string Fin = "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nv 1 0 1\nv 0 0 1\nv 1 -1 0\nv 0 -1 0\nf 1 2 3 4\nf 2 1 6 5\nf 1 2 7 8";

        public static Mesh Obj(string text)
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            try { return Host.ReadObj(path); } finally { File.Delete(path); }
        }

        // A 3 by 3 grid of unit quads, less the face skip; face 4 is the middle one.
        public static Mesh Grid(int skip = -1) => Obj(string.Join("\n", Enumerable.Range(0, 16).Select(i => $"v {i % 4} {i / 4} 0")
            .Concat(Enumerable.Range(0, 9).Where(i => i != skip).Select(i => { int k = i / 3 * 4 + i % 3 + 1; return $"f {k} {k + 1} {k + 5} {k + 4}"; }))));

        public static GH_Component Run(string name, params (string, object)[] inputs)
        {
            var c = (GH_Component)Host.Create(name);
            foreach (var (k, v) in inputs) Host.Set(c, k, v is object[] a ? a : new[] { v });
            Host.Document.NewSolution(false);
            return c;
        }

        // Naked and non-manifold edges, counted from the mesh's topology.
        public static (int, int) Edges(Mesh m)
        {
            var faces = Enumerable.Range(0, m.TopologyEdges.Count).Select(e => m.TopologyEdges.GetConnectedFaces(e).Length).ToList();
            return (faces.Count(n => n == 1), faces.Count(n => n > 2));
        }

        // Each item of an output, as the value it wraps.
        public static T[] Vals<T>(IGH_DocumentObject c, string output) => Host.Output(c, output).VolatileData.AllData(true).Select(g => (T)g.ScriptVariable()).ToArray();

        // Runs the work where the decimal separator is a comma, on this thread and on the threads it starts.
        public static T InCommaCulture<T>(Func<T> work)
        {
            var (thread, others) = (Thread.CurrentThread.CurrentCulture, CultureInfo.DefaultThreadCurrentCulture);
            Thread.CurrentThread.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            try { return work(); }
            finally { (Thread.CurrentThread.CurrentCulture, CultureInfo.DefaultThreadCurrentCulture) = (thread, others); }
        }

        public static string Out(IGH_DocumentObject c, string output) => string.Join(" | ", Host.Items(c, output));
    }
}
