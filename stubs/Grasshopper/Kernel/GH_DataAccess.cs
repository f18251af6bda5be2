// Stand-in for Grasshopper's data access: what SolveInstance reads and writes in one iteration.
using System;
using System.Collections;
using System.Collections.Generic;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    /// <summary>
    /// This covers only part of Grasshopper's IGH_DataAccess. Members such as Iteration and
    /// SetDataTree do not exist in this stub.
    /// </summary>
    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetData<T>(string name, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataList<T>(string name, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool GetDataTree<T>(string name, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetData(int index, object data);
        bool SetDataList(int index, IEnumerable data);
        bool SetDataList(string name, IEnumerable data);
    }

    class GH_DataAccess : IGH_DataAccess
    {
        readonly GH_Component owner;
        readonly List<IList> branches;
        readonly int item;
        readonly GH_Path itemPath, listPath;

        // Set once SolveInstance has returned: the iteration is over and its outputs take no more data.
        internal bool Done;

        // Outputs are written straight into the output parameters.
        internal GH_DataAccess(GH_Component owner, List<IList> branches, int item, GH_Path itemPath, GH_Path listPath)
        {
            this.owner = owner;
            this.branches = branches;
            this.item = item;
            this.itemPath = itemPath;
            this.listPath = listPath;
        }

        int In(string name) => owner.Params.Input.FindIndex(p => p.Name == name || p.NickName == name);

        int Out(string name) => owner.Params.Output.FindIndex(p => p.Name == name || p.NickName == name);

        bool Cast<T>(object goo, ref T target)
        {
            if (GH_Convert.TryCast(goo, ref target)) return true;
            owner.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid cast: " + ((goo as IGH_Goo)?.TypeName ?? goo?.GetType().Name) + " to " + typeof(T).Name);
            return false;
        }

        public bool GetData<T>(int index, ref T destination)
        {
            if (index < 0 || index >= branches.Count || branches[index].Count == 0) return false;
            var b = branches[index];
            var goo = b[Math.Min(item, b.Count - 1)];
            return goo != null && Cast(goo, ref destination);
        }

        public bool GetData<T>(string name, ref T destination) => GetData(In(name), ref destination);

        public bool GetDataList<T>(int index, List<T> list)
        {
            if (index < 0 || index >= branches.Count || branches[index].Count == 0) return false;
            foreach (var goo in branches[index])
            {
                T value = default(T);
                if (goo != null && Cast(goo, ref value)) list.Add(value);
            }
            return true;
        }

        public bool GetDataList<T>(string name, List<T> list) => GetDataList(In(name), list);

        public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
        {
            tree = new GH_Structure<T>();
            if (index < 0 || index >= owner.Params.Input.Count) return false;
            var data = owner.Params.Input[index].VolatileData;
            foreach (var path in data.Paths)
            {
                var branch = tree.EnsurePath(path);
                foreach (var goo in data.get_Branch(path))
                {
                    T value = default(T);
                    if (goo != null && Cast(goo, ref value)) branch.Add(value);
                }
            }
            return true;
        }

        public bool GetDataTree<T>(string name, out GH_Structure<T> tree) where T : IGH_Goo => GetDataTree(In(name), out tree);

        public bool SetData(int index, object data)
        {
            if (Done || index < 0 || index >= owner.Params.Output.Count) return false;
            owner.Params.Output[index].AddVolatileData(itemPath, data);
            return true;
        }

        public bool SetDataList(int index, IEnumerable data)
        {
            if (Done || index < 0 || index >= owner.Params.Output.Count || data == null) return false;
            owner.Params.Output[index].AddVolatileDataList(listPath, data);
            return true;
        }

        public bool SetDataList(string name, IEnumerable data) => SetDataList(Out(name), data);
    }
}
