/*
 * Visitor over statements: each method handles one statement form, taking the caller's context and
 * that statement's located parts, and returns a T. IStatement.Interpret dispatches to the matching
 * method. Statement bodies arrive as Program values, and the expressions inside them are handled
 * through IInterpreter.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Syntax;

/// <summary>
/// T is declared out and TContext in, giving the same variance as the expression interpreter.
/// </summary>
public interface IProgramInterpreter<out T, in TContext>
{
    T OpenModule(TContext context, Located<string> moduleName);
    T TypeDefinition(TContext context, Located<TypeName> typeName, Located<TypeExpression> typeExpression);
    T Assertion(TContext context, Location assertKeyword, Located<ISynExpr> expression);
    /// <summary>
    /// The declared type and doc comment are optional; isPrivate marks the declaration's
    /// visibility.
    /// </summary>
    T VariableDeclaration(TContext context, Located<string> name, Maybe<Located<TypeExpression>> type, Located<ISynExpr> value, Maybe<string> docComment, bool isPrivate);
    /// <summary>
    /// The set keyword is optional, so assignments written with or without it reach this one
    /// method.
    /// </summary>
    T VariableAssignment(TContext context, Maybe<Located<Unit>> setKeyword, Located<string> name, Located<ISynExpr> value);
    T FunctionDeclaration(TContext context, Located<string> name, Maybe<Located<TypeExpression>> returnType, bool isSelfFunction, bool isPrivate, IReadOnlyList<Located<SynFunctionArgument>> arguments, IReadOnlyList<Located<string>> typeArguments, Maybe<string> docComment, Program body);
    T Return(TContext context, Located<ISynExpr> value, Location keywordLocation);
    /// <summary>
    /// isCollection separates the two yield forms, so one method handles both.
    /// </summary>
    T Yield(TContext context, Located<ISynExpr> value, Location keywordLocation, bool isCollection);
    /// <summary>
    /// The if branch is required, the else-if branches may be an empty list, and the else branch is
    /// optional.
    /// </summary>
    T Conditional(TContext context, Located<ConditionalBranch> ifBranch, IReadOnlyList<Located<ConditionalBranch>> elseIfBranches, Maybe<Located<Program>> elseBranch);
    T ForLoop(TContext context, Located<string> iteratorName, Located<ISynExpr> sequenceExpression, Located<Program> body);
    T WhileLoop(TContext context, Located<ISynExpr> condition, Program body);
    T Continue(TContext context, Located<Unit> loc);
    T Break(TContext context, Located<Unit> loc);
    /// <summary>
    /// Statements that failed to parse still reach the interpreter, carrying their located message.
    /// </summary>
    T ParseError(TContext context, Located<string> message);
    T ErrorStatement(TContext context, Located<ISynExpr> message);
    T Do(TContext context, Located<ISynExpr> expression);
    T DefineModule(TContext context, Located<string> name, Located<Program> body);
}
