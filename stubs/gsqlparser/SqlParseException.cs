// Part of the gudusoft.gsqlparser replacement: raised inside the parser at the token where it stops.
using System;

namespace gudusoft.gsqlparser
{
    internal sealed class SqlParseException : Exception
    {
        public SqlParseException(TSourceToken token, string hint)
            : base(hint)
        {
            Token = token;
            Hint = hint;
        }

        public TSourceToken Token { get; }
        public string Hint { get; }
    }
}
