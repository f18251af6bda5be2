// Stand-in for the Rhino application: its version and the one script command the project runs.
using System;

namespace Rhino
{
    public static class RhinoApp
    {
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
    }
}
