/*
 * Syntax node that pairs a source expression with a pattern expression and passes both to the
 * interpreter's Like case. MapChildren rebuilds it from transformed children.
 */
using System;

namespace Engine.Scripting2.Syntax;

using Engine.Scripting2.Parsing;

using System.Threading.Tasks;

internal sealed class SynLike : SynExpr
{
    public SynLike(Located<ISynExpr> source, Located<ISynExpr> pattern)
    {
        Source = source;
        Pattern = pattern;
    }

    public Located<ISynExpr> Source { get; }

    public Located<ISynExpr> Pattern { get; }

    public override T Interpret<T, TContext>(
        IInterpreter<T, TContext> interpreter,
        TContext context) =>
        interpreter.Like(context, Source, Pattern);

    /// <summary>
    /// The source is mapped before the pattern, and the result is a new node holding both new
    /// children.
    /// </summary>
    public override async ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f)
    {
        var childSource = await f(Source);
        var childPattern = await f(Pattern);
        return new SynLike(childSource, childPattern);
    }
}
