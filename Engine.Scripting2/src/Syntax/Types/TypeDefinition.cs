/*
 * Named type declaration that pairs a type name, with its own argument names, and the type
 * expression it is defined as.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Types;

public sealed class TypeDefinition
{
    public TypeDefinition(Located<TypeName> name, Located<TypeExpression> expression)
    {
        Name = name;
        Expression = expression;
    }

    public Located<TypeName> Name { get; }

    public Located<TypeExpression> Expression { get; }
}
