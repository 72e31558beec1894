/*
 * Abstract base for expression syntax nodes, with a static factory for each node kind that hides
 * the concrete internal classes behind ISynExpr. Each node is consumed visitor-style: Interpret
 * hands the node's children, still as unevaluated located syntax, to the one IInterpreter method
 * for that kind, so different interpreters can produce different result types T from the same
 * tree. MapChildren is the rewriting hook. Nodes with sub-expressions override it to build a new
 * node from f's results, and leaf nodes keep the default, which returns the node itself.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Syntax;

public abstract partial class SynExpr : ISynExpr
{
    /// <summary>
    /// Subclasses pass their children unevaluated, so the interpreter decides whether, when and in
    /// what order each child is interpreted.
    /// </summary>
    public abstract T Interpret<T, TContext>(IInterpreter<T, TContext> interpreter, TContext context);
    /// <summary>
    /// The default never calls f, so a rewrite stops at leaf nodes. Overrides return a new node
    /// instead of mutating this one, and replace each child with f's result, location included.
    /// </summary>
    public virtual ValueTask<ISynExpr> MapChildren(
        Func<Located<ISynExpr>, ValueTask<Located<ISynExpr>>> f) =>
        new(this);

    public static ISynExpr Identifier(Located<string> iden) => new SynIdentifier(iden);
    public static ISynExpr Number(Located<decimal> value) => new NumberLiteral(value);
    public static ISynExpr Boolean(Located<bool> value) => new SynBooleanLiteral(value);
    /// <summary>
    /// The location of value is dropped in both branches, since TextLiteral takes only the string.
    /// For example, an empty string yields the shared EmptyText node, while "ab" yields a new
    /// TextLiteral("ab").
    /// </summary>
    public static ISynExpr Text(Located<string> value) => value.Item.Length == 0 ? EmptyText : new TextLiteral(value.Item);
    public static ISynExpr RecordLiteral(
        Maybe<Located<TypeApplication>> typeApplication,
        IReadOnlyList<Located<SynRecordField>> fields) =>
        new SynRecordLiteral(typeApplication, fields);
    public static ISynExpr ArrayLiteral(IReadOnlyList<Located<ISynExpr>> elements) =>
        new SynArrayLiteral(elements);
    public static ISynExpr Default(Located<TypeExpression> type) => new SynDefault(type);
    /// <summary>
    /// Returns the shared SynNullLiteral.Instance rather than a new node on each call.
    /// </summary>
    public static ISynExpr NullLiteral() => SynNullLiteral.Instance;
    public static ISynExpr LogicalNegation(Located<ISynExpr> value) => new SynLogicalNegation(value);

    public static ISynExpr NumericNegation(Located<ISynExpr> value) => new SynNumericNegation(value);
    public static ISynExpr Star(Located<ISynExpr> value) => new SynStar(value);
    public static ISynExpr Parenthesized(Located<ISynExpr> inner) => new SynParenthesized(inner);
    public static ISynExpr Addition(Located<ISynExpr> left, Located<ISynExpr> right) => new SynAddition(left, right);
    public static ISynExpr Subtraction(Located<ISynExpr> left, Located<ISynExpr> right) => new SynSubtraction(left, right);
    /// <summary>
    /// Unlike the other binary operators, concatenation takes the whole operand list, so a chain of
    /// concatenations can become one node instead of a nested pair.
    /// </summary>
    public static ISynExpr Concat(IReadOnlyList<Located<ISynExpr>> operands) => new SynConcat(operands);
    public static ISynExpr Multiplication(Located<ISynExpr> left, Located<ISynExpr> right) => new SynMultiplication(left, right);
    public static ISynExpr Division(Located<ISynExpr> left, Located<ISynExpr> right) => new SynDivision(left, right);
    public static ISynExpr Modulo(Located<ISynExpr> left, Located<ISynExpr> right) => new SynModulo(left, right);
    public static ISynExpr Equation(Located<ISynExpr> left, Located<ISynExpr> right) => new SynEquation(left, right);
    public static ISynExpr Inequation(Located<ISynExpr> left, Located<ISynExpr> right) => new SynInequation(left, right);
    public static ISynExpr Like(Located<ISynExpr> left, Located<ISynExpr> right) => new SynLike(left, right);
    public static ISynExpr In(Located<ISynExpr> left, Located<ISynExpr> right) => new SynIn(left, right);
    public static ISynExpr NotIn(Located<ISynExpr> left, Located<ISynExpr> right) => new SynNotIn(left, right);
    public static ISynExpr LessThanRelation(Located<ISynExpr> left, Located<ISynExpr> right) => new SynLessThanRelation(left, right);
    public static ISynExpr LessThanOrEqualRelation(Located<ISynExpr> left, Located<ISynExpr> right) => new SynLessThanOrEqualRelation(left, right);
    public static ISynExpr GreaterThanRelation(Located<ISynExpr> left, Located<ISynExpr> right) => new SynGreaterThanRelation(left, right);
    public static ISynExpr GreaterThanOrEqualRelation(Located<ISynExpr> left, Located<ISynExpr> right) => new SynGreaterThanOrEqualRelation(left, right);
    public static ISynExpr Conjunction(Located<ISynExpr> left, Located<ISynExpr> right) => new SynConjunction(left, right);
    public static ISynExpr Disjunction(Located<ISynExpr> left, Located<ISynExpr> right) => new SynDisjunction(left, right);
    public static ISynExpr Composition(Located<ISynExpr> left, Located<ISynExpr> right) => new SynComposition(left, right);
    public static ISynExpr WhereFiltering(Located<ISynExpr> source, Located<ISynExpr> filter, Maybe<string> alias) => new WhereFiltering(source, filter, alias);
    public static ISynExpr ExceptWhereFiltering(Located<ISynExpr> source, Located<ISynExpr> filter, Maybe<string> alias) => new SynExceptFiltering(source, filter, alias);
    public static ISynExpr Except(Located<ISynExpr> source, Located<ISynExpr> value) => new SynExcept(source, value);
    public static ISynExpr FunctionCall(Located<ISynExpr> functionExpr, IReadOnlyList<Located<ISynExpr>> arguments) => new SynFunctionCall(functionExpr, arguments);
    public static ISynExpr Indexer(Located<ISynExpr> sequenceExpr, Located<ISynExpr> indexExpr) => new SynIndexer(sequenceExpr, indexExpr);
    /// <summary>
    /// The argument order differs from SynLambda's constructor, which takes body second. Keep this
    /// mapping in step if either signature changes.
    /// </summary>
    public static ISynExpr Lambda(Located<IReadOnlyList<Located<SynFunctionArgument>>> args, IReadOnlyList<Located<string>> typeArguments, bool isSelfFunction, Program body) => new SynLambda(args, body, typeArguments, isSelfFunction);
    public static ISynExpr With(Located<ISynExpr> source, Maybe<string> sourceAlias, IReadOnlyList<Located<WithClause>> clauses) => new With(source, sourceAlias, clauses);
    public static ISynExpr Within(Located<ISynExpr> scope, Located<ISynExpr> expr) => new SynWithin(scope, expr);
    public static ISynExpr OrderBy(Located<ISynExpr> source, Maybe<string> sourceAlias, IReadOnlyList<Located<SynOrderByField>> fields) => new SynOrderBy(source, sourceAlias, fields);
    public static ISynExpr JoinOn(Located<ISynExpr> source, Maybe<string> sourceAlias, Located<ISynExpr> other, Maybe<string> otherAlias, IReadOnlyList<Located<SynJoinOnField>> fields, JoinOnType type) => new SynJoinOn(source, sourceAlias, other, otherAlias, fields, type);
    /// <summary>
    /// Create a modified copy of a record.
    /// </summary>
    public static ISynExpr MapAs(Located<ISynExpr> source, IReadOnlyList<Located<SynRecordField>> update) => new SynMapAs(source, update);
    public static ISynExpr GroupBy(Located<ISynExpr> source, Maybe<string> sourceAlias, IReadOnlyList<Located<SynFieldWithAlias>> fields) => new SynGroupBy(source, sourceAlias, fields);
    public static ISynExpr Hole(Located<Unit> loc) => new SynHole(loc);
    /// <summary>
    /// Only the location of loc is kept: its item is replaced with Unit.Instance, so a token of any
    /// type can mark where a hole sits.
    /// </summary>
    public static ISynExpr Hole<T>(Located<T> loc) => new SynHole(loc.Replace(Unit.Instance));
    public static ISynExpr Error(Located<ISynExpr> message) => new SynError(message);
    /// <summary>
    /// The factory takes inner first, but SynGiven's constructor takes bindings first, hence the
    /// swapped order below.
    /// </summary>
    public static ISynExpr Given(
        Located<ISynExpr> inner,
        IReadOnlyList<Binding> bindings) =>
        new SynGiven(bindings, inner);
    public static ISynExpr TypeAssertion(Located<ISynExpr> expression, Located<TypeExpression> typeExpression, string message) =>
        new SynTypeAssertion(expression, typeExpression, message);

    /// <summary>
    /// Static readonly, so one instance is shared by every empty Text call. It is initialized
    /// before any static member of the class runs.
    /// </summary>
    private static readonly ISynExpr EmptyText = new TextLiteral("");
}
