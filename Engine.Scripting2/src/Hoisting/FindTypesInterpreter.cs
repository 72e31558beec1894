/*
 * Lists the type names a program defines: a type definition yields just its name, other nodes use
 * the base defaults, and results concatenate from an empty list.
 */
using System.Collections.Immutable;
using Engine.Scripting2.Hoisting;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Hoisting;

internal class FindTypesInterpreter
    : DefaultProgramInterpreter<ImmutableList<TypeName>, ImmutableList<TypeName>>
{
    private FindTypesInterpreter()
        : base(ImmutableList<TypeName>.Empty, (l, r) => l.AddRange(r))
    {
    }

    public override ImmutableList<TypeName> TypeDefinition(
        ImmutableList<TypeName> context,
        Located<TypeName> typeName,
        Located<TypeExpression> typeExpression) =>
        ImmutableList.Create(typeName.Item);

    /// <summary>
    /// Shared instance; the private constructor allows no other.
    /// </summary>
    public static FindTypesInterpreter Instance { get; } = new();
}
