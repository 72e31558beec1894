/*
 * Type expression whose real expression is produced by a thunk on first use and then cached.
 * Interpret and Predecence both force it, and IsDeferred stays true until that happens.
 */
namespace Engine.Scripting2.Syntax.Types;

internal sealed class LazyTypeExpression : TypeExpression
{
    private Func<TypeExpression>? _thunk;
    private TypeExpression? _expression;

    public LazyTypeExpression(Func<TypeExpression> thunk)
    {
        _thunk = thunk;
    }

    private TypeExpression Expression
    {
        get
        {
            if (_expression == null)
            {
                // The thunk runs once and is then dropped, so it must return a non-null
                // expression, because the null check is what marks the value as cached.
                _expression = _thunk!();
                _thunk = null;
            }

            return _expression;
        }
    }

    internal bool IsMaterialized => _expression != null;
    public override bool IsDeferred => _expression == null;

    public override T Interpret<T>(ITypeInterpreter<T> interpreter) => this.Expression.Interpret(interpreter);

    internal override TypeExpressionPrecedence Predecence => this.Expression.Predecence;
}
