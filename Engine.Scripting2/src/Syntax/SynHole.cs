/*
 * Leaf node that marks a hole at a location and hands that location to the interpreter's Hole.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynHole : SynExpr
{
    public SynHole(Located<Unit> location)
    {
        Location = location;
    }

    public Located<Unit> Location { get; }

    public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context) =>
        interpreter.Hole(context, Location);

    /// <summary>
    /// There are no sub-expressions, so f is never called and the same node is returned.
    /// </summary>
    public override ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f) => new(this);
}
