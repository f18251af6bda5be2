// Stand-in for GH_IO's archive chunks: named values and sub-chunks kept in memory.
using System.Collections.Generic;

namespace GH_IO.Serialization
{
    public interface GH_IWriter
    {
        void SetBoolean(string name, bool value);
        void SetInt32(string name, int value);
        void SetString(string name, string value);
        void SetObject(string name, object value);
        GH_IWriter CreateChunk(string name);
        bool RemoveChunk(string name);
    }

    public interface GH_IReader
    {
        bool GetBoolean(string name);
        int GetInt32(string name);
        string GetString(string name);
        object GetObject(string name);
        bool ItemExists(string name);
        GH_IReader FindChunk(string name);
    }

    public interface GH_ISerializable
    {
        bool Write(GH_IWriter writer);
        bool Read(GH_IReader reader);
    }

    // One archive node: write into it, then read the same instance (or pass it on) to restore.
    public class GH_Chunk : GH_IWriter, GH_IReader
    {
        readonly Dictionary<string, object> items = new Dictionary<string, object>();
        readonly List<GH_Chunk> chunks = new List<GH_Chunk>();

        public GH_Chunk(string name) => Name = name;

        public string Name { get; }

        public void SetBoolean(string name, bool value) => items[name] = value;
        public void SetInt32(string name, int value) => items[name] = value;
        public void SetString(string name, string value) => items[name] = value;
        public void SetObject(string name, object value) => items[name] = value;

        public bool GetBoolean(string name) => (bool)items[name];
        public int GetInt32(string name) => (int)items[name];
        public string GetString(string name) => (string)items[name];
        public object GetObject(string name) => items[name];
        public bool ItemExists(string name) => items.ContainsKey(name);

        public GH_IWriter CreateChunk(string name)
        {
            var chunk = new GH_Chunk(name);
            chunks.Add(chunk);
            return chunk;
        }

        public bool RemoveChunk(string name)
        {
            int i = chunks.FindIndex(c => c.Name == name);
            if (i < 0) return false;
            chunks.RemoveAt(i);
            return true;
        }

        public GH_IReader FindChunk(string name) => chunks.Find(c => c.Name == name);
    }
}
