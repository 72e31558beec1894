/*
 * Syntax node for a template made of ordered segments, each either literal text or an embedded
 * expression, passed as a list to the interpreter's Template case. The static factories hide three
 * private segment classes. Consumers tell them apart only by calling Match, which runs exactly one
 * of its two callbacks.
 */
namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;
using System.Collections.Generic;
using System;

internal sealed class SynTemplate : SynExpr
{
    public SynTemplate(IReadOnlyList<ITemplateSegment> segments)
    {
        Segments = segments;
    }

    public IReadOnlyList<ITemplateSegment> Segments { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.Template(context, Segments);

    public static ITemplateSegment CreateTextSegment(string value) => new TextSegment(value);

    /// <summary>
    /// Keeps the slice and turns it into a string each time Match runs, not at creation.
    /// </summary>
    public static ITemplateSegment CreateTextSegment(SourceTextSlice value) => new SliceTextSegment(value);

    public static ITemplateSegment CreateExpressionSegment(Located<ISynExpr> expr) => new ExpressionSegment(expr);

    private class TextSegment : ITemplateSegment
    {
        private readonly string _text;

        public TextSegment(string text)
        {
            _text = text;
        }

        /// <summary>
        /// Both text kinds go to onText, so a consumer cannot tell a string segment from a slice
        /// segment.
        /// </summary>
        public T Match<T>(Func<Located<ISynExpr>, T> onExpression, Func<string, T> onText) => onText(_text);
    }

    private class ExpressionSegment : ITemplateSegment
    {
        private readonly Located<ISynExpr> _expr;

        public ExpressionSegment(Located<ISynExpr> expr)
        {
            _expr = expr;
        }

        public T Match<T>(Func<Located<ISynExpr>, T> onExpression, Func<string, T> onText) => onExpression(_expr);
    }

    private class SliceTextSegment : ITemplateSegment
    {
        private readonly SourceTextSlice _slice;

        public SliceTextSegment(SourceTextSlice slice)
        {
            _slice = slice;
        }

        public T Match<T>(Func<Located<ISynExpr>, T> onExpression, Func<string, T> onText) => onText(_slice.ToString());
    }
}
