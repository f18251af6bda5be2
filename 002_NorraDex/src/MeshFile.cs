/*
 * Holds a file path and a model name as a mutable pair. PreProcessing receives one, treats the
 * path as the folder to write into and the name as the output file name, then passes the same
 * object on.
 */
using System.Runtime.CompilerServices;

namespace NorraDex
{
    public class MeshFile
    {
        private string filepath;
        private string modelname;

        public string Filepath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return filepath; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { filepath = value; }
        }
        public string Modelname
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return modelname; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { modelname = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MeshFile()
        {
        }
    }
}
