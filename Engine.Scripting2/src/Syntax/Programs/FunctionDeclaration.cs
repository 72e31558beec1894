/*
 * Immutable syntax node for a function declaration. It holds the name, an optional return type,
 * the self and private flags, the arguments, the type arguments, an optional doc comment and a
 * body program, and passes all of them to the interpreter's FunctionDeclaration callback.
 */
using System.Collections.Generic;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Syntax.Programs;

internal class FunctionDeclaration(
    Located<string> name,
    Maybe<Located<TypeExpression>> returnType,
    bool isSelfFunction,
    bool isPrivate,
    IReadOnlyList<Located<SynFunctionArgument>> arguments,
    IReadOnlyList<Located<string>> typeArguments,
    Maybe<string> docComment,
    Program body)
    : Statement
{
    /// <summary>
    /// Returns no nested statements, so Program.AllStatements does not descend into a function
    /// body. A yield or assignment inside a function therefore does not make the enclosing program
    /// a generator or count for AssignsVariable.
    /// </summary>
    public override IEnumerable<IStatement> AllStatements => [];

    /// <summary>
    /// Builds a new declaration that copies every other property and leaves this instance
    /// unchanged.
    /// </summary>
    public FunctionDeclaration WithBody(Program body) =>
        new(Name, ReturnType, IsSelfFunction, IsPrivate, Arguments, TypeArguments, DocComment, body);

    public Maybe<string> DocComment { get; } = docComment;
    public Located<string> Name { get; } = name;
    public Maybe<Located<TypeExpression>> ReturnType { get; } = returnType;
    public bool IsSelfFunction { get; } = isSelfFunction;
    public bool IsPrivate { get; } = isPrivate;

    public IReadOnlyList<Located<SynFunctionArgument>> Arguments { get; } = arguments;

    public IReadOnlyList<Located<string>> TypeArguments { get; } = typeArguments;

    public Program Body { get; } = body;

    /// <summary>
    /// Unlike AllStatements, this exposes the body's expressions, so expression walks do reach
    /// inside the function.
    /// </summary>
    public override IEnumerable<ISynExpr> AllExpressions => Body.AllExpressions;

    public override T Interpret<T, TContext>(
            TContext context,
            IProgramInterpreter<T, TContext> programInterpreter) =>
        programInterpreter.FunctionDeclaration(
            context,
            Name,
            ReturnType,
            IsSelfFunction,
            IsPrivate,
            Arguments,
            TypeArguments,
            DocComment,
            Body);
}
