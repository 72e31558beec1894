/*
 * Leaf node holding a located name, which is resolved by the interpreter's Identifier. Rewrites
 * leave it unchanged.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

internal sealed class SynIdentifier : SynExpr
{
    public SynIdentifier(Located<string> name)
    {
        Name = name;
    }

    public Located<string> Name { get; }

    public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context) =>
        interpreter.Identifier(context, Name);
    /// <summary>
    /// Returns the bare name, so the ToString of other nodes shows identifiers without locations.
    /// </summary>
    public override string ToString() => Name.Item;
    public override ValueTask<ISynExpr> MapChildren(Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f) => new(this);
}
