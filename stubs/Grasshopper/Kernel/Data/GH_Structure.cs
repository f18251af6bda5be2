// Stand-in for Grasshopper's data tree: branches of goo, each under a path, in insertion order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    public interface IGH_Structure
    {
        int DataCount { get; }
        IList<GH_Path> Paths { get; }
        IList get_Branch(GH_Path path);
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
    }

    public class GH_Structure<T> : IGH_Structure, IEnumerable<T>, GH_ISerializable where T : IGH_Goo
    {
        readonly List<GH_Path> paths = new List<GH_Path>();
        readonly List<List<T>> branches = new List<List<T>>();

        public IList<GH_Path> Paths => paths;
        public List<List<T>> Branches => branches;
        public int PathCount => paths.Count;
        public int DataCount => branches.Sum(b => b.Count);

        public List<T> EnsurePath(GH_Path path)
        {
            int i = paths.IndexOf(path);
            if (i >= 0) return branches[i];
            paths.Add(path);
            branches.Add(new List<T>());
            return branches[branches.Count - 1];
        }

        public IList get_Branch(GH_Path path)
        {
            int i = paths.IndexOf(path);
            return i < 0 ? null : branches[i];
        }

        public void Append(T data, GH_Path path) => EnsurePath(path).Add(data);

        public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);

        public void Clear()
        {
            paths.Clear();
            branches.Clear();
        }

        public List<T> FlattenData() => branches.SelectMany(b => b).ToList();

        public IEnumerable<IGH_Goo> AllData(bool skipNulls) => FlattenData().Cast<IGH_Goo>().Where(g => !skipNulls || g != null);

        public IEnumerator<T> GetEnumerator() => FlattenData().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public bool Write(GH_IWriter writer)
        {
            writer.SetInt32("PathCount", paths.Count);
            for (int i = 0; i < paths.Count; i++)
            {
                var chunk = writer.CreateChunk("Branch" + i);
                chunk.SetObject("Path", paths[i].Indices);
                chunk.SetInt32("Count", branches[i].Count);
                for (int j = 0; j < branches[i].Count; j++)
                {
                    var item = chunk.CreateChunk("Item" + j);
                    item.SetObject("Type", branches[i][j]?.GetType());
                    branches[i][j]?.Write(item);
                }
            }
            return true;
        }

        public bool Read(GH_IReader reader)
        {
            Clear();
            int count = reader.GetInt32("PathCount");
            for (int i = 0; i < count; i++)
            {
                var chunk = reader.FindChunk("Branch" + i);
                var branch = EnsurePath(new GH_Path((int[])chunk.GetObject("Path")));
                int n = chunk.GetInt32("Count");
                for (int j = 0; j < n; j++)
                {
                    var item = chunk.FindChunk("Item" + j);
                    var type = (Type)item.GetObject("Type");
                    if (type == null) { branch.Add(default(T)); continue; }
                    var goo = (T)Activator.CreateInstance(type);
                    goo.Read(item);
                    branch.Add(goo);
                }
            }
            return true;
        }
    }
}
