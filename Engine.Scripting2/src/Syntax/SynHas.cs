using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax;

/// <summary>
/// Something which solely provides syntax support for the "has" operator, like (container, label)
/// </summary>
internal sealed class SynHas : SynExpr
{
    public SynHas(Located<ISynExpr> container, Located<string> label)
    {
        Container = container;
        Label = label;
    }

    public Located<ISynExpr> Container { get; }
    public Located<string> Label { get; }

    /// <summary>
    /// Has no MapChildren override, so rewrites leave the container untouched and return this node
    /// itself.
    /// </summary>
    public override T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context) =>
        interpreter.Has(context, Container, Label);
}
