using System.Net.Security;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Net.Http;
using System.Reflection;

namespace NorraDex
{
    /// <summary>
    /// Pairs a MeshState with an assembly's raw bytes; neither argument is checked for null.
    /// </summary>
    public class MeshAssembly
    {
        public MeshAssembly(MeshState state, byte[] assembly)
        {
            // The array is kept by reference, so later changes by the caller show through here.
            Assembly = assembly;
            State = state;
        }
        public byte[] Assembly { get; set; }
        public MeshState State { get; set; }
        public string InnerClassName { get; set; }
    }
}
