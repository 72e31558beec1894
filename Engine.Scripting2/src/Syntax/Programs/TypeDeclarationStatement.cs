/*
 * Syntax node wrapping a located type definition. Interpreting it passes the definition's name and
 * type expression, rather than the definition itself, to the TypeDefinition callback.
 */
using System.Collections.Generic;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Syntax.Programs;

internal class TypeDeclarationStatement(Located<TypeDefinition> typeDefinition) : Statement
{
    private readonly Located<TypeDefinition> _typeDefinition = typeDefinition;
    public override IEnumerable<IStatement> AllStatements => [];

    public Located<TypeDefinition> TypeDefinition => _typeDefinition;

    public override T Interpret<T, TContext>(TContext context, IProgramInterpreter<T, TContext> programInterpreter) =>
        programInterpreter.TypeDefinition(context, _typeDefinition.Item.Name, _typeDefinition.Item.Expression);

    /// <summary>
    /// Type declarations contribute no expressions or nested statements.
    /// </summary>
    public override IEnumerable<ISynExpr> AllExpressions => [];
}
