// Replacement for gudusoft.gsqlparser.TSourceTokenList: the tokens of a statement, whitespace included.
using System.Collections;
using System.Collections.Generic;

namespace gudusoft.gsqlparser
{
    public class TSourceTokenList : IEnumerable<TSourceToken>
    {
        private readonly List<TSourceToken> tokens;

        internal TSourceTokenList(List<TSourceToken> tokens)
        {
            this.tokens = tokens;
        }

        public int Count() => tokens.Count;

        public TSourceToken get_SourceTokens(int index) => tokens[index];

        public IEnumerator<TSourceToken> GetEnumerator() => tokens.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
