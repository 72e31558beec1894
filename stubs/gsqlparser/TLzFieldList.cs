// Replacement for gudusoft.gsqlparser.TLzFieldList: the select list of a statement.
using System.Collections;
using System.Collections.Generic;

namespace gudusoft.gsqlparser
{
    public class TLzFieldList : IEnumerable<TLzField>
    {
        private readonly List<TLzField> fields = new List<TLzField>();

        internal void Add(TLzField field) => fields.Add(field);

        internal void Clear() => fields.Clear();

        public int Count() => fields.Count;

        public TLzField get_Fields(int index) => fields[index];

        public IEnumerator<TLzField> GetEnumerator() => fields.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
