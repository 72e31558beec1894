/*
 * Splits a string into literal text and brace-delimited expression segments, then evaluates the
 * template, type-checks it or converts it into one combined expression. Parse walks the input
 * once, cutting text runs at each opening brace and handing the rest to the expression grammar
 * until a closing brace. Evaluation appends the segments in order into one builder. A template
 * that is exactly one expression skips the builder and returns the evaluator's result as is. The
 * original input is kept so the template converts back to its exact source text.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2;

/// <summary>
/// A parsed text template that supports literal text interspersed with
/// <c>{expression}</c> segments, e.g. <c>"Hello, {name}!"</c>.
/// </summary>
public class FlowTextTemplate {
    /// <summary>
    /// Shared empty template, returned by Parse for null or empty input.
    /// </summary>
    public static FlowTextTemplate Empty { get; } = new("", []);

    /// <summary>
    /// Either literal text or an embedded expression; Match and the Is methods let callers branch
    /// on which kind it is without seeing the private subclasses.
    /// </summary>
    public abstract class Segment {
        internal abstract ValueTask Evaluate(StringBuilder builder, Func<FlowExpression, ValueTask<string>> evaluator);

        internal abstract ValueTask Evaluate<TValue, TContext>(StringBuilder            builder,
                                                               IInterpreter<ValueTask<TValue>, TContext> interpreter,
                                                               TContext                                  context,
                                                               Func<TValue, string>                      coerce);

        internal abstract string ToFlowExpression(bool toText);
        public abstract   bool   IsText([NotNullWhen(true)] out string value);
        public abstract   bool   IsExpression([NotNullWhen(true)] out FlowExpression expr);
        public abstract   int    Length { get; }

        public abstract T Match<T>(Func<string, T> onString, Func<FlowExpression, T> onFlowExpression);
    }

    private sealed class TextSegment(string value) : Segment {
        private readonly string _value = value;

        public override int Length => _value.Length;

        public override bool IsText([NotNullWhen(true)] out string value) {
            value = _value;
            return true;
        }

        public override bool IsExpression([NotNullWhen(true)] out FlowExpression expr) {
            expr = null!;
            return false;
        }

        public override T Match<T>(Func<string, T> onString, Func<FlowExpression, T> onFlowExpression) => onString(_value);

        /// <summary>
        /// Literal text becomes a quoted, escaped string literal in the combined expression.
        /// </summary>
        internal override string ToFlowExpression(bool toText) => $"\"{ExpressionParser.EscapeString(_value)}\"";

        internal override ValueTask Evaluate(StringBuilder builder, Func<FlowExpression, ValueTask<string>> evaluator) {
            builder.Append(_value);
            return default;
        }

        internal override ValueTask Evaluate<TValue, TContext>(StringBuilder                       builder,
                                                               IInterpreter<ValueTask<TValue>, TContext> interpreter,
                                                               TContext                                  context,
                                                               Func<TValue, string>                      coerce) {
            builder.Append(_value);
            return default;
        }
    }

    /// <summary>
    /// Length counts the parsed expression plus its two braces, as passed in by Parse.
    /// </summary>
    private sealed class ExpressionSegment(FlowExpression expression, int length) : Segment {
        private readonly FlowExpression _expression = expression;

        public override int         Length   { get; } = length;
        public override bool IsExpression([NotNullWhen(true)] out FlowExpression expr) {
            expr = _expression;
            return true;
        }

        public override bool IsText([NotNullWhen(true)] out string value) {
            value = null!;
            return false;
        }

        public override T Match<T>(Func<string, T> onString, Func<FlowExpression, T> onFlowExpression) => onFlowExpression(_expression);
        public          FlowExpression Expression => _expression;

        /// <summary>
        /// When several segments are joined, each expression is wrapped in a Str call; a lone
        /// expression keeps its own source.
        /// </summary>
        internal override string ToFlowExpression(bool toText) => toText ? $"Str({_expression.Source})" : _expression.Source;

        internal override async ValueTask Evaluate(StringBuilder builder, Func<FlowExpression, ValueTask<string>> evaluator) {
            // A hole expression appends nothing, so an empty placeholder renders as no text.
            if (!_expression.Node.Item.IsSingleHoleExpression())
                builder.Append(await evaluator(_expression));
        }

        internal override async ValueTask Evaluate<TValue, TContext>(StringBuilder                       builder,
                                                                     IInterpreter<ValueTask<TValue>, TContext> interpreter,
                                                                     TContext                                  context,
                                                                     Func<TValue, string>                      coerce) {
            if (!_expression.Node.Item.IsSingleHoleExpression())
                builder.Append(coerce(await _expression.Interpret(interpreter, context).Item));
        }
    }

    private readonly IReadOnlyList<Segment> _segments;
    private readonly string _source;

    /// <summary>
    /// True only for a template made of exactly one expression segment, with no surrounding text.
    /// </summary>
    public bool IsSingleExpression([NotNullWhen(true)] out FlowExpression? expression) {
        if (_segments.Count == 1 && _segments[0] is ExpressionSegment es) {
            expression = es.Expression;
            return true;
        }

        expression = null;
        return false;
    }

    public IEnumerable<FlowExpression> AllExpressions => _segments.OfType<ExpressionSegment>().Select(s => s.Expression);

    public async ValueTask<string> Evaluate(Func<FlowExpression, ValueTask<string>> evaluator) {
        // A lone expression is passed to the evaluator here even when it is a hole, unlike on the
        // segment path.
        if (IsSingleExpression(out var expr))
            return await evaluator(expr);

        var builder = new StringBuilder();

        for (var i = 0; i < _segments.Count; i++)
            await _segments[i].Evaluate(builder, evaluator);

        return builder.ToString();
    }

    public async ValueTask<string> Evaluate<TValue, TContext>(IInterpreter<ValueTask<TValue>, TContext> interpreter,
                                                              TContext                                  context,
                                                              Func<TValue, string>                      coerce) {
        if (IsSingleExpression(out var expr))
            return coerce(await expr.Interpret(interpreter, context).Item);

        var builder = new StringBuilder();

        for (var i = 0; i < _segments.Count; i++)
            await _segments[i].Evaluate(builder, interpreter, context, coerce);

        return builder.ToString();
    }

    /// <summary>
    /// Text segments add no errors; each expression is checked on its own, with the given symbols
    /// and type constructors added to the checker's defaults.
    /// </summary>
    public IEnumerable<Located<TypeError>> FindErrors(IEnvironment<Symbol> environment, IEnvironment<TypeConstructor> universe, IEnvironment<IModule<Tau>> modules) =>
        _segments.SelectMany(seg => seg.Match<IEnumerable<Located<TypeError>>>(_ => [], e => TypeChecker.Check(e, types => types.Extend(environment), cons => cons.Extend(universe), mods => mods, null, RuntimeCapabilities.None).Errors));

    public string ToFlowExpression() {
        // Str wrapping is used only when segments are joined. For "Hello, {name}!" this gives
        // "Hello, " & Str(name) & "!", and an empty template gives an empty string.
        var toText = _segments.Count > 1;
        return string.Join(" & ", _segments.Select(s => s.ToFlowExpression(toText)));
    }

    public bool IsEmpty => _segments.Count == 0;

    /// <summary>
    /// Unlike IsSingleExpression, this also succeeds for a template that is a single text segment.
    /// </summary>
    public bool IsSingle([NotNullWhen(true)] out Segment? seg) {
        if (_segments.Count == 1) {
            seg = _segments[0];
            return true;
        }

        seg = null;
        return false;
    }

    public IEnumerable<Segment> Segments => _segments;

    private FlowTextTemplate(string source, IReadOnlyList<Segment> segments) {
        _segments = segments;
        _source = source;
    }

    /// <summary>
    /// Trace for "Hello, {name}!": the text "Hello, " is cut at the brace at 7, and parsing starts
    /// at 8. If parsing stops at the closing brace at 12, the content is "name". The stream then
    /// moves past the brace to 13, and "!" becomes the last text segment.
    /// </summary>
    public static FlowTextTemplate Parse(string input) {
        if (string.IsNullOrEmpty(input))
            return Empty;

        var stream       = CharStream.FromSource(input);
        var segs         = new List<Segment>();
        var textStart    = 0;

        // textStart marks where the current literal run began; it moves only after an expression
        // segment is added.
        while (!stream.Eof) {
            if (stream.Head == '{') {
                // Text before the brace is flushed first so segments stay in source order;
                // adjacent braces such as {a}{b} produce no empty text segment between them.
                if (stream.Offset > textStart)
                    segs.Add(new TextSegment(input[textStart..stream.Offset]));

                stream = stream.Skip(1); // past '{'
                // Trivia after the brace is skipped, and the grammar is given the closing-brace
                // goal so the expression ends before the brace.
                if (ExpressionGrammar.GreedyExpression(stream.SkipTrivia(), ParseGoal.EndCurlyBraceGoal)
                        .TryGetValue(out var node, out var remainder, out var parseErrors)) {
                    // The content runs from just after the brace to where parsing stopped, so it
                    // keeps any leading trivia and leaves out the brace itself.
                    var content = input.BoundsCheckedSubstring(stream.Offset, remainder.Offset - stream.Offset);
                    stream = remainder;

                    segs.Add(new ExpressionSegment(new FlowExpression(content, node, parseErrors), node.Length + 2));
                    stream = stream.SkipTrivia();
                    // The closing brace is consumed only if present; without it, text resumes
                    // right after the expression and any trivia.
                    if (stream.Head == '}')
                        stream = stream.Skip(1); // past '}'
                    textStart = stream.Offset;
                }
                // If the expression does not parse, textStart is left alone, so the opening brace
                // and what follows it are later kept as literal text.
                continue;
            }

            stream = stream.SkipWhile(c => c != '{');
        }

        // Any text after the last expression, or the whole input when it had no braces, becomes
        // the final segment.
        if (textStart < stream.Offset)
            segs.Add(new TextSegment(input[textStart..]));

        return new FlowTextTemplate(input, segs);
    }

    /// <summary>
    /// Implicitly converts a template back to its source string.
    /// </summary>
    public static implicit operator string(FlowTextTemplate template) => template._source;

    /// <summary>
    /// Returns the original input, the same text that the implicit string conversion gives.
    /// </summary>
    public override string ToString() => _source;
}
