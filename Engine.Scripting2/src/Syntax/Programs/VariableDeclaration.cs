/*
 * Syntax node declaring a named value with an optional type annotation, an initial expression, an
 * optional doc comment and a privacy flag. All of these are forwarded to the VariableDeclaration
 * callback.
 */
using System.Collections.Generic;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Syntax.Programs;

internal class VariableDeclaration(
    Located<string> name,
    Maybe<Located<TypeExpression>> type,
    Located<ISynExpr> value,
    Maybe<string> docComment,
    bool isPrivate)
    : Statement
{
    public override IEnumerable<IStatement> AllStatements => [];

    public Located<string> Name { get; } = name;

    public Maybe<Located<TypeExpression>> Type { get; } = type;

    public Located<ISynExpr> Value { get; } = value;

    public Maybe<string> DocComment { get; } = docComment;

    /// <summary>
    /// Private declarations are left out of Program.GetPublicDeclaredValueNames and
    /// GetRuntimeDeclarations but are still listed by GetDeclaredValueNames.
    /// </summary>
    public bool IsPrivate { get; } = isPrivate;

    public override T Interpret<T, TContext>(TContext context, IProgramInterpreter<T, TContext> programInterpreter) =>
        programInterpreter.VariableDeclaration(context, Name, Type, Value, DocComment, IsPrivate);

    public override IEnumerable<ISynExpr> AllExpressions => Value.Item.Yield();
}
