/*
 * Defers turning a type definition's expression into a type constructor until a member other than
 * Arity or Namespace is used; the base class then calls Build once and caches the result. Build
 * resolves the expression against the captured universe and modules in a fresh type variable
 * scope, then keeps the argument names as the constructor's parameters.
 */
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Lazy;

internal sealed class DeferredTypeDefinitionConstructor : LazyTypeConstructor
{
    private readonly TypeExpression _typeExpression;
    private readonly string[] _argNames;
    private readonly IEnvironment<Typing.TypeConstructor> _universe;
    private readonly IEnvironment<IModule<Value>> _modules;

    public DeferredTypeDefinitionConstructor(
        TypeExpression typeExpression,
        string[] argNames,
        IEnvironment<Typing.TypeConstructor> universe,
        IEnvironment<IModule<Value>> modules) : base(argNames.Length)
    {
        _typeExpression = typeExpression;
        _argNames = argNames;
        _universe = universe;
        _modules = modules;
    }

    protected override TypeConstructor Build()
    {
        var scope = TypeVariableScope.New();
        var tau = _typeExpression.ToRuntimeTypeResult(scope, _argNames, _universe, _modules).Type;
        return new NAryTypeConstructor(tau, scope, _argNames);
    }
}
