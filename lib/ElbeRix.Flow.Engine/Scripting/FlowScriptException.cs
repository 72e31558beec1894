using System;
using Engine.Scripting2.Parsing;

namespace ElbeRix.Flow.Engine.Scripting
{
    /// <summary>
    /// A script of a workflow that does not parse or fails while it runs: the script language's
    /// message and where in the script it happened (line and column, counted from 1).
    /// </summary>
    public class FlowScriptException : Exception
    {
        public FlowScriptException(string source, Located<string> message, Exception innerException)
            : base(Describe(source, message), innerException)
        {
        }

        private static string Describe(string source, Located<string> message)
        {
            return ExpressionParser.FindLineAndColumn(source, message.Start).TryGetValue(out var place)
                ? message.Item + " (line " + (place.Line + 1) + ", column " + (place.Column + 1) + ")"
                : message.Item;
        }
    }
}
