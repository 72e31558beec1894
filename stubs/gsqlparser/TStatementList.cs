// Replacement for gudusoft.gsqlparser's statement list (TGSqlParser.SqlStatements).
using System.Collections;
using System.Collections.Generic;

namespace gudusoft.gsqlparser
{
    public class TStatementList : IEnumerable<TCustomSqlStatement>
    {
        private readonly List<TCustomSqlStatement> statements = new List<TCustomSqlStatement>();

        internal void Add(TCustomSqlStatement statement) => statements.Add(statement);

        internal void Clear() => statements.Clear();

        public int Count() => statements.Count;

        public TCustomSqlStatement get_Statements(int index) => statements[index];

        public IEnumerator<TCustomSqlStatement> GetEnumerator() => statements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
