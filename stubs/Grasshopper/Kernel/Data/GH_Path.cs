// Stand-in for Grasshopper's data tree path: a list of integers such as {0;2}.
using System.Linq;

namespace Grasshopper.Kernel.Data
{
    public sealed class GH_Path
    {
        public GH_Path(params int[] indices) => Indices = indices.Length == 0 ? new[] { 0 } : indices.ToArray();

        public int[] Indices { get; }

        public GH_Path AppendElement(int index) => new GH_Path(Indices.Concat(new[] { index }).ToArray());

        public override bool Equals(object obj) => obj is GH_Path p && p.Indices.SequenceEqual(Indices);

        public override int GetHashCode() => Indices.Aggregate(17, (h, i) => h * 31 + i);

        public override string ToString() => "{" + string.Join(";", Indices) + "}";
    }
}
