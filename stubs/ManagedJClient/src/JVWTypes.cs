// Stands in for ManagedJClient's document type and index types (JVWDocType, JVWIndex and their arrays).
using System.Collections.Generic;

namespace ManagedJClient
{
    public class JVWDocType
    {
        private readonly int id;
        private readonly string name;
        private readonly JVWIndexArray indices = new JVWIndexArray();

        public JVWDocType(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public int getId() => id;

        public string getName() => name;

        public JVWIndexArray getIndices() => indices;
    }

    public class JVWIndex
    {
        private readonly string name;

        public JVWIndex(string name)
        {
            this.name = name;
        }

        public string getName() => name;
    }

    public class JVWDocTypeArray
    {
        private readonly List<JVWDocType> items = new List<JVWDocType>();

        internal void Add(JVWDocType item) => items.Add(item);

        internal void Clear() => items.Clear();

        public int getSize() => items.Count;

        public JVWDocType GetAt(int i) => items[i];
    }

    public class JVWIndexArray
    {
        private readonly List<JVWIndex> items = new List<JVWIndex>();

        internal void Add(JVWIndex item) => items.Add(item);

        public int getSize() => items.Count;

        public JVWIndex GetAt(int i) => items[i];
    }
}
