using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Scripting;

namespace ElbeRix.Flow.Engine.Text
{
    /// <summary>
    /// A text with embedded expressions in braces: "Dear {customer.name}". Literal text and
    /// expressions alternate as segments. A backslash is no escape here; a '{' without its
    /// closing '}' is kept as literal text.
    /// </summary>
    [Serializable]
    public partial class TemplateString
    {
        public abstract class Segment
        {
        }

        public sealed class StringSegment : Segment
        {
            public StringSegment(string value)
            {
                Value = value;
            }

            public string Value { get; }
        }

        public sealed class ExpressionSegment : Segment
        {
            public ExpressionSegment(FlowScriptExpression expression)
            {
                Expression = expression;
            }

            public FlowScriptExpression Expression { get; }
        }

        public static readonly TemplateString Empty = new TemplateString(string.Empty);

        public TemplateString(string text)
        {
            Text = text ?? string.Empty;
            Segments = ParseSegments(Text);
        }

        /// <summary>
        /// A template whose expressions are in the given version of the script language (see
        /// FlowScriptContext).
        /// </summary>
        public TemplateString(string text, int scriptVersion)
            : this(text)
        {
            ScriptVersion = scriptVersion;
        }

        public int ScriptVersion { get; } = FlowScriptContext.LatestVersion;

        public static TemplateString Parse(string text) => new TemplateString(text);

        public string Text { get; }

        public IReadOnlyList<Segment> Segments { get; }

        public bool ContainsExpressions => Segments.Any(s => s is ExpressionSegment);

        public bool IsEmpty => Text.Length == 0;

        /// <summary>
        /// True when the whole text is one expression in braces, with nothing around it.
        /// </summary>
        public bool IsSingleExpression => Segments.Count == 1 && Segments[0] is ExpressionSegment;

        /// <summary>
        /// The expression of a single-expression template; any other template throws.
        /// </summary>
        public FlowScriptExpression GetSingleExpression()
        {
            if (!IsSingleExpression)
                throw new InvalidOperationException("The template '" + Text + "' is not a single expression.");
            return ((ExpressionSegment)Segments[0]).Expression;
        }

        /// <summary>
        /// Fills in each expression from the values: a variable name, or a path of record members
        /// ("order.customer.id"), is read from them; any other expression is run by the script
        /// interpreter. With throwOnMissing false, an expression whose variable is not there, or
        /// that fails, stays in the text as written, braces and all; with true a missing variable
        /// throws KeyNotFoundException and a failing expression its error.
        /// </summary>
        public string ResolveToString(ITrinketSpace trinkets, bool throwOnMissing)
        {
            var builder = new StringBuilder();
            foreach (var segment in Segments)
            {
                if (segment is StringSegment text)
                {
                    builder.Append(text.Value);
                    continue;
                }

                var expression = ((ExpressionSegment)segment).Expression;
                var code = expression.Code;
                if (TryResolvePath(trinkets, code, out var value) || !expression.IsSingleVariable && TryEvaluate(trinkets, code, throwOnMissing, out value))
                    builder.Append(value.ToString());
                else if (throwOnMissing)
                    throw new KeyNotFoundException("Cannot resolve {" + code + "}.");
                else
                    builder.Append('{').Append(code).Append('}');
            }
            return builder.ToString();
        }

        private static bool TryEvaluate(ITrinketSpace trinkets, string code, bool throwOnMissing, out Trinket value)
        {
            try
            {
                value = FlowScriptRunner.Evaluate(code, trinkets);
            }
            catch (Exception) when (!throwOnMissing)
            {
                value = null;
            }
            return value != null;
        }

        private static bool TryResolvePath(ITrinketSpace trinkets, string code, out Trinket value)
        {
            value = null;
            var path = code.Trim().Split('.').Select(p => p.Trim()).ToArray();
            if (path.Length == 0 || !trinkets.Contains(path[0]))
                return false;
            value = trinkets.Read(path[0]);
            foreach (var member in path.Skip(1))
            {
                if (!(value is RecordTrinket record) || !record.TryGetValue(member, out value))
                    return false;
            }
            return value != null;
        }

        private static IReadOnlyList<Segment> ParseSegments(string text)
        {
            var segments = new List<Segment>();
            var literal = new StringBuilder();
            int i = 0;
            while (i < text.Length)
            {
                if (text[i] == '{')
                {
                    int end = FindClosingBrace(text, i);
                    if (end > i)
                    {
                        if (literal.Length > 0)
                        {
                            segments.Add(new StringSegment(literal.ToString()));
                            literal.Clear();
                        }
                        segments.Add(new ExpressionSegment(new FlowScriptExpression(text.Substring(i + 1, end - i - 1))));
                        i = end + 1;
                        continue;
                    }
                }
                literal.Append(text[i]);
                i++;
            }
            if (literal.Length > 0)
                segments.Add(new StringSegment(literal.ToString()));
            return segments;
        }

        /// <summary>
        /// The index of the '}' that closes the '{' at start, skipping nested braces and quoted
        /// strings; -1 when there is none.
        /// </summary>
        private static int FindClosingBrace(string text, int start)
        {
            int depth = 0;
            char quote = '\0';
            for (int i = start; i < text.Length; i++)
            {
                char c = text[i];
                if (quote != '\0')
                {
                    if (c == '\\' && i + 1 < text.Length) i++;
                    else if (c == quote) quote = '\0';
                    continue;
                }
                if (i > start && (c == '"' || c == '\'')) quote = c;
                else if (c == '{') depth++;
                else if (c == '}' && --depth == 0) return i;
            }
            return -1;
        }

        public override string ToString() => Text;
    }
}
