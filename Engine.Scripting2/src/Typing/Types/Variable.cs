/*
 * Type variable identified by a name together with its TypeVariableScope. It satisfies any,
 * unknown, the identical variable, a nullable whose inner type it satisfies, or a union with a
 * case it satisfies.
 */
using System.Collections.Immutable;

namespace Engine.Scripting2.Typing.Types;

internal class Variable : Tau
{
    public Variable(string name, TypeVariableScope scope)
    {
        _name = name;
        _scope = scope;
    }

    public TypeVariableScope Scope => _scope;

    internal override bool IsSingleton => false;

    public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context)
        => visitor.VisitVariable(context, _name, _scope);

    internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion)
    {
        if (other.IsAny() || other.IsUnknown())
        {
            return true;
        }
        // Name and scope must both be equal, so a variable with the same name from another scope
        // does not match.
        if (other.IsVariable(out string? name, out TypeVariableScope? scope) && name == _name && scope.Equals(_scope))
        {
            return true;
        }
        if (other.IsNullable(out Tau? value) && Satisfies(value, compared, allowImplicitConversion))
        {
            return true;
        }
        if (other.IsUnion(out IReadOnlyCollection<Tau>? unionTypes) && unionTypes.Any(c => Satisfies(c, compared, allowImplicitConversion)))
        {
            return true;
        }
        return false;
    }

    private readonly string _name;
    
    private readonly TypeVariableScope _scope;
}
