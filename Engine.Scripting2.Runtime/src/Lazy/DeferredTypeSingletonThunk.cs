/*
 * A lazy binding whose forced value is the singleton value of a type expression. Force resolves
 * the expression in a fresh type variable scope and then asks the visitor for that type's
 * singleton. A None result makes the lazy environment fall back to its parent for the name.
 */
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Lazy;

internal sealed class DeferredTypeSingletonThunk : ILazyValueThunk
{
    private readonly TypeExpression _typeExpression;
    private readonly string[] _argNames;
    private readonly IEnvironment<Typing.TypeConstructor> _universe;
    private readonly IEnvironment<IModule<Value>> _modules;

    public DeferredTypeSingletonThunk(
        TypeExpression typeExpression,
        string[] argNames,
        IEnvironment<Typing.TypeConstructor> universe,
        IEnvironment<IModule<Value>> modules)
    {
        _typeExpression = typeExpression;
        _argNames = argNames;
        _universe = universe;
        _modules = modules;
    }

    /// <summary>
    /// Kept out of name listings until it has been forced to a value.
    /// </summary>
    public bool IncludeInKnownNames => false;

    public Maybe<Value> Force()
    {
        var scope = TypeVariableScope.New();
        var tau = _typeExpression.ToRuntimeTypeResult(scope, _argNames, _universe, _modules).Type;
        return tau.Accept(TypeToSingletonVisitor.Instance, Unit.Instance);
    }
}
