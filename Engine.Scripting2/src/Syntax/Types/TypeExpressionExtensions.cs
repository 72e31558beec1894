/*
 * Helpers over type expressions: one recognizes a bare, unqualified name, and four overloads
 * resolve an expression to a TypeResult by interpreting it with a new TypeResolutionInterpreter.
 * The runtime overloads use null diagnostics and an empty symbol environment and pass true as the
 * final flag. The other overloads take the caller's diagnostics and environment and pass false.
 * Overloads without a scope start a fresh TypeVariableScope with no type variables.
 */
using System.Diagnostics.CodeAnalysis;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Syntax.Types;

public static class TypeExpressionExtensions
{
    public static bool IsSingleTypeApplication(this TypeExpression typeExpr, [NotNullWhen(true)] out string? name)
    {
        // Only a name with no type arguments, no dot-qualified second part and no parent qualifier
        // matches; for example, a first part that has a parent fails even with zero arguments.
        if (typeExpr is TypeApplication ta && ta.Arguments.Count == 0 && ta.SecondPart.IsNone && ta.FirstPart.Parent.IsNone)
        {
            name = ta.FirstPart.Name.Item;
            return true;
        }

        name = null;
        return false;
    }

    public static TypeResult ToRuntimeTypeResult<TModule>(
        this TypeExpression typeExpr,         
        IEnvironment<TypeConstructor> universe,
        IEnvironment<TModule> modules)
        where TModule : ITypeContainer
    {
        // Each module is viewed as an ITypeContainer, so one interpreter type serves any TModule.
        return typeExpr.Interpret(new TypeResolutionInterpreter(
            NullDiagnostics.Instance,
            EmptyEnvironment<Symbol>.Instance,
            universe,
            Array.Empty<string>(),
            TypeVariableScope.New(),
            modules.Select(x => (ITypeContainer)x),
            true));
    }

    public static TypeResult ToTypeResult<TModule>(
        this TypeExpression typeExpr, 
        IEnvironment<Symbol> environment,
        IEnvironment<TypeConstructor> universe,
        IEnvironment<TModule> modules,
        IDiagnostics diagnostics)
        where TModule : ITypeContainer
    {
        return typeExpr.Interpret(new TypeResolutionInterpreter(
            diagnostics,
            environment,
            universe,
            Array.Empty<string>(),
            TypeVariableScope.New(),
            modules.Select(x => (ITypeContainer)x),
            false));
    }

    /// <summary>
    /// For expressions that may mention type variables that are already bound; the caller's scope
    /// and names go to the interpreter unchanged.
    /// </summary>
    public static TypeResult ToRuntimeTypeResult<TModule>(
        this TypeExpression typeExpr,
        TypeVariableScope scope,
        IEnumerable<string> typeVariables,
        IEnvironment<TypeConstructor> universe,
        IEnvironment<TModule> modules)
        where TModule : ITypeContainer
    {
        return typeExpr.Interpret(new TypeResolutionInterpreter(
            NullDiagnostics.Instance,
            EmptyEnvironment<Symbol>.Instance,
            universe,
            typeVariables,
            scope,
            modules.Select(x => (ITypeContainer)x),
            true));
    }

    public static TypeResult ToTypeResult<TModule>(
        this TypeExpression typeExpr,
        TypeVariableScope scope,
        IEnumerable<string> typeVariables,
        IEnvironment<Symbol> environment,
        IEnvironment<TypeConstructor> universe,
        IEnvironment<TModule> modules,
        IDiagnostics diagnostics)
        where TModule : ITypeContainer
    {
        return typeExpr.Interpret(new TypeResolutionInterpreter(
            diagnostics,
            environment,
            universe,
            typeVariables,
            scope,
            modules.Select(x => (ITypeContainer)x),
            false));
    }
}
