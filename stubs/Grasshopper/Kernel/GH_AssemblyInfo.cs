// Stand-in for Grasshopper's plug-in metadata base class.
using System;
using System.Drawing;

namespace Grasshopper.Kernel
{
    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => GetType().Assembly.GetName().Name;
        public virtual Bitmap Icon => null;
        public virtual string Description => "";
        public abstract Guid Id { get; }
        public virtual string AuthorName => "";
        public virtual string AuthorContact => "";
        public virtual GH_LibraryLicense License => GH_LibraryLicense.unset;
    }
}
