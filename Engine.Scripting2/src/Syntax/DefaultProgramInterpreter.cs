/*
 * Runs a program statement by statement, folding each statement's result into an accumulator with
 * a caller-supplied combiner that starts from a chosen start value. Run passes the interpreter
 * itself to every statement, so any statement method a subclass overrides receives those calls.
 * Methods left as they are contribute the default value. The base methods do not visit nested
 * bodies such as loop bodies and conditional branches; an override must run those itself.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Syntax;

public class DefaultProgramInterpreter<T, TContext> : IProgramInterpreter<T, TContext>
{
    /// <summary>
    /// Returned by every statement method that is not overridden, and exposed through DefaultValue.
    /// </summary>
    private readonly T _defaultValue;
    /// <summary>
    /// Seed of the fold in Run, and therefore the whole result for a program with no statements.
    /// </summary>
    private readonly T _startValue;
    private readonly Func<T, T, T> _combiner;

    /// <summary>
    /// The start value is taken to be the default value, so Run on an empty program returns
    /// defaultValue.
    /// </summary>
    public DefaultProgramInterpreter(T defaultValue, Func<T, T, T> combiner)
    {
        _defaultValue = defaultValue;
        _combiner = combiner;
        _startValue = defaultValue;
    }

    public T DefaultValue => _defaultValue;

    /// <summary>
    /// Lets the fold begin from something other than the per-statement default. For example, with
    /// combiner (a, b) =&gt; a + b, default 0 and start 1, an empty program gives 1, and so do
    /// three statements whose methods all return 0.
    /// </summary>
    public DefaultProgramInterpreter(
        T defaultValue,
        Func<T, T, T> combiner,
        T startValue)
    {
        _defaultValue = defaultValue;
        _combiner = combiner;
        _startValue = startValue;
    }

    /// <summary>
    /// The combiner is called left to right as combiner(accumulated, next), so for statements s1,
    /// s2 the result is combiner(combiner(start, r1), r2), and an order-sensitive combiner keeps
    /// statement order.
    /// </summary>
    public T Run(Program program, TContext context)
    {
        T result = _startValue;
        foreach (Located<IStatement> statement in program.Statements)
        {
            result = _combiner(result, statement.Item.Interpret<T, TContext>(context, this));
        }
        return result;
    }

    public virtual T Assertion(
            TContext context,
            Location assertKeyword,
            Located<ISynExpr> expression)
        => _defaultValue;
    public virtual T Conditional(
            TContext context,
            Located<ConditionalBranch> ifBranch,
            IReadOnlyList<Located<ConditionalBranch>> elseIfBranches,
            Maybe<Located<Program>> elseBranch)
        => _defaultValue;
    public virtual T ForLoop(
            TContext context,
            Located<string> iteratorName,
            Located<ISynExpr> sequenceExpression,
            Located<Program> body)
        => _defaultValue;
    public virtual T FunctionDeclaration(
            TContext context,
            Located<string> name,
            Maybe<Located<TypeExpression>> returnType,
            bool isSelfFunction,
            bool isPrivate,
            IReadOnlyList<Located<SynFunctionArgument>> arguments,
            IReadOnlyList<Located<string>> typeArguments,
            Maybe<string> docComment,
            Program body)
        => _defaultValue;
    public virtual T Return(
            TContext context,
            Located<ISynExpr> value,
            Location keywordLocation)
        => _defaultValue;
    public virtual T Yield(
            TContext context,
            Located<ISynExpr> value,
            Location keywordLocation,
            bool isCollection)
        => _defaultValue;
    public virtual T TypeDefinition(
            TContext context,
            Located<TypeName> typeName,
            Located<TypeExpression> typeExpression)
        => _defaultValue;
    public virtual T VariableAssignment(
            TContext context,
            Maybe<Located<Unit>> setKeyword,
            Located<string> name,
            Located<ISynExpr> value)
        => _defaultValue;
    public virtual T VariableDeclaration(
            TContext context,
            Located<string> name,
            Maybe<Located<TypeExpression>> type,
            Located<ISynExpr> value,
            Maybe<string> docComment,
            bool isPrivate)
        => _defaultValue;
    public virtual T ParseError(
            TContext context,
            Located<string> message)
        => _defaultValue;
    public virtual T ErrorStatement(
            TContext context,
            Located<ISynExpr> message)
        => _defaultValue;
    public virtual T WhileLoop(
            TContext context,
            Located<ISynExpr> condition,
            Program body)
        => _defaultValue;
    public virtual T Continue(
            TContext context,
            Located<Unit> loc)
        => _defaultValue;
    public virtual T Break(
            TContext context,
            Located<Unit> loc)
        => _defaultValue;
    public virtual T OpenModule(
            TContext context,
            Located<string> moduleName)
        => _defaultValue;
    public virtual T Do(
            TContext context,
            Located<ISynExpr> expression)
        => _defaultValue;
    public virtual T DefineModule(
            TContext context,
            Located<string> name,
            Located<Program> body)
        => _defaultValue;
}
