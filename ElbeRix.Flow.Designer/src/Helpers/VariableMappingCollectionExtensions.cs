using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Engine.Model.Variables;
using ElbeRix.Flow.Engine.Text;

namespace ElbeRix.Flow.Designer.Helpers
{
    public static class VariableMappingCollectionExtensions
    {
        /// <summary>
        /// The mappings as one record expression: a field per mapped variable, one a line,
        /// indented four spaces per depth. A mapping with members becomes a nested record; a
        /// mapping template becomes its text pieces as string literals and its {expressions}
        /// joined with &amp;. Mappings without an expression are left out.
        /// </summary>
        public static string ToFlowScriptExpression(this IEnumerable<VariableMapping> mappings, int depth)
        {
            var fields = mappings
                .Select(m => new { m.VariableName, Expression = m.Childs != null && m.Childs.Count > 0 ? m.Childs.ToFlowScriptExpression(depth + 1) : TemplateToExpression(m.MappingExpression) })
                .Where(f => f.Expression.Length > 0)
                .Select(f => new string(' ', depth * 4) + f.VariableName + ": " + f.Expression)
                .ToList();
            if (fields.Count == 0)
                return "{}";
            return "{\r\n" + string.Join(",\r\n", fields) + "\r\n" + new string(' ', (depth - 1) * 4) + "}";
        }

        private static string TemplateToExpression(string template)
        {
            var parts = new TemplateString(template).Segments.Select(s =>
                s is TemplateString.ExpressionSegment e
                    ? e.Expression.Code.Trim()
                    : "\"" + ((TemplateString.StringSegment)s).Value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");
            return string.Join(" & ", parts.Where(p => p.Length > 0));
        }
    }
}
