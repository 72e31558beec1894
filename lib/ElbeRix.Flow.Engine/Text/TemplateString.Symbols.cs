using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ElbeRix.Flow.Engine.Scripting;

namespace ElbeRix.Flow.Engine.Text
{
    public partial class TemplateString
    {
        private static readonly Regex StringLiteral = new Regex("\"(?:[^\"\\\\]|\\\\.)*\"|'(?:[^'\\\\]|\\\\.)*'");
        private static readonly Regex Name = new Regex(@"(?<![\w.])([A-Za-z_]\w*)(?!\s*\()");

        /// <summary>
        /// The names the template's expressions read, each once in order of first use: for a member
        /// path ("order.id") only its root; function names, reserved words and text inside string
        /// literals do not count.
        /// </summary>
        public IEnumerable<string> AllSymbols =>
            Segments.OfType<ExpressionSegment>()
                .SelectMany(s => Name.Matches(StringLiteral.Replace(s.Expression.Code, " ")).Cast<Match>())
                .Select(m => m.Groups[1].Value)
                .Where(n => !FlowScriptExpression.IsReservedKeyword(n))
                .Distinct()
                .ToList();
    }
}
