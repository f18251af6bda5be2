// Stand-in for Grasshopper's folder table: where installed plug-ins live.
using System;
using System.IO;

namespace Grasshopper
{
    public static class Folders
    {
        static string assemblyFolder;

        // Settable by the host; else GH_ASSEMBLY_FOLDER, else "Libraries" next to the running program.
        public static string DefaultAssemblyFolder
        {
            get => assemblyFolder ?? Environment.GetEnvironmentVariable("GH_ASSEMBLY_FOLDER")
                ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Libraries");
            set => assemblyFolder = value;
        }
    }
}
