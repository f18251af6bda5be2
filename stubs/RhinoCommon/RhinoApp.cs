// Stand-in for the Rhino application: its version, the one script command the project runs, and calls
// handed to the UI thread, which the host runs when it pumps its messages (Wait).
using System;
using System.Collections.Concurrent;

namespace Rhino
{
    public static class RhinoApp
    {
        static readonly ConcurrentQueue<Tuple<Delegate, object[]>> uiCalls = new ConcurrentQueue<Tuple<Delegate, object[]>>();

        public static int ExeVersion => 7;

        public static bool RunScript(string script, bool echo)
        {
            const string export = "_ExportSelected";
            var s = script.Trim().TrimStart('-');
            if (!s.StartsWith(export, StringComparison.OrdinalIgnoreCase))
                return false;
            var path = s.Substring(export.Length).Trim().Trim('"');
            return RhinoDoc.ActiveDoc.ExportSelected(path);
        }

        public static void InvokeOnUiThread(Delegate method, params object[] args) => uiCalls.Enqueue(Tuple.Create(method, args));

        // Runs the calls handed to the UI thread, on the calling thread (the host's UI thread); says whether it ran any.
        public static bool Wait()
        {
            bool ran = false;
            while (uiCalls.TryDequeue(out var call)) { call.Item1.DynamicInvoke(call.Item2); ran = true; }
            return ran;
        }
    }
}
