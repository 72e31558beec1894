/*
 * Supplies an IInterpreter in which every expression form returns the single value given at
 * construction. This covers operators, literals, query clauses such as Selection, JoinOn and
 * GroupBy, lambdas and templates. No method here interprets its sub-expressions, so an instance
 * used as is yields that value for any expression and context. Subclasses override only the forms
 * they care about. Each override decides for itself whether to descend into the child expressions
 * it receives, and in what order.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Syntax;

/// <summary>
/// defaultValue is captured once by the primary constructor and returned by every member, so for a
/// reference type T all unoverridden calls hand back the same instance.
/// </summary>
internal class DefaultExpressionInterpreterTopDown<T, TContext>(T defaultValue) : IInterpreter<T, TContext>
{
    /// <summary>
    /// Neither operand is interpreted here, so no evaluation order or short-circuiting applies; an
    /// override that needs operand values must interpret left and right itself and decide whether
    /// right is visited at all.
    /// </summary>
    public virtual T And(
            TContext context,
            Located<ISynExpr> left,
            Located<ISynExpr> right)
        => defaultValue;
    public virtual T ArrayLiteral(
            TContext context,
            IReadOnlyList<Located<ISynExpr>> elements)
        => defaultValue;
    public virtual T Boolean(
            TContext context,
            Located<bool> value)
        => defaultValue;
    /// <summary>
    /// Neither the case list, which may be empty, nor defaultCase is visited; an override that
    /// walks this node must handle both to cover every branch.
    /// </summary>
    public virtual T Case(
            TContext context,
            IReadOnlyList<Located<SynCase>> cases,
            Located<ISynExpr> defaultCase)
        => defaultValue;
    public virtual T Composition(
            TContext context,
            Located<ISynExpr> left,
            Located<ISynExpr> right)
        => defaultValue;
    public virtual T Concat(
            TContext context,
            IReadOnlyList<Located<ISynExpr>> operands)
        => defaultValue;
    public virtual T Default(
            TContext context,
            Located<TypeExpression> type)
        => defaultValue;
    /// <summary>
    /// member is a Maybe, so an override must handle a dot with no member name, and dotCharacter
    /// gives the dot's own location separately from the member's.
    /// </summary>
    public virtual T Dot(
            TContext context,
            Located<ISynExpr> container,
            Located<Maybe<string>> member,
            Located<Unit> dotCharacter)
        => defaultValue;
    public virtual T Equal(
            TContext context,
            Located<ISynExpr> left,
            Located<ISynExpr> right)
        => defaultValue;
    public virtual T Error(
            TContext context,
            Located<ISynExpr> message)
        => defaultValue;
    public virtual T Except(
            TContext context,
            Located<ISynExpr> source,
            Located<ISynExpr> except)
        => defaultValue;
    /// <summary>
    /// Unlike source and filter, alias has no location and may be None, so an override must handle
    /// a filter without an alias.
    /// </summary>
    public virtual T ExceptWhere(
            TContext context,
            Located<ISynExpr> source,
            Located<ISynExpr> filter,
            Maybe<string> alias)
        => defaultValue;
    public virtual T FunctionCall(
            TContext context,
            Located<ISynExpr> function,
            IReadOnlyList<Located<ISynExpr>> arguments)
        => defaultValue;
    public virtual T FunctionSpecialization(
            TContext context,
            Located<ISynExpr> function,
            IEnumerable<Located<TypeExpression>> arguments)
        => defaultValue;
    /// <summary>
    /// inner and bindings arrive separately and nothing here relates them, so any scoping between
    /// the two has to be done by the override.
    /// </summary>
    public virtual T Given(
            TContext context,
            Located<ISynExpr> inner,
            IReadOnlyList<Binding> bindings)
        => defaultValue;
    public virtual T GreaterThan(
            TContext context,
            Located<ISynExpr> left,
            Located<ISynExpr> right)
        => defaultValue;
    public virtual T GreaterThanOrEqual(
            TContext context,
            Located<ISynExpr> left,
            Located<ISynExpr> right)
        => defaultValue;
    public virtual T GroupBy(
            TContext context,
            Located<ISynExpr> source,
            Maybe<string> sourceAlias,
            IReadOnlyList<Located<SynFieldWithAlias>> fields)
        => defaultValue;
    public virtual T Has(
            TContext context,
            Located<ISynExpr> container,
            Located<string> label)
        => defaultValue;
    /// <summary>
    /// Hole carries only a location and no child, so an override can only use or report that
    /// location.
    /// </summary>
    public virtual T Hole(
            TContext context,
            Located<Unit> location)
        => defaultValue;
    public virtual T Identifier(
            TContext context,
            Located<string> name)
        => defaultValue;
    public virtual T In(
            TContext context,
            Located<ISynExpr> value,
            Located<ISynExpr> sequence)
        => defaultValue;
    public virtual T NotIn(
            TContext context,
            Located<ISynExpr> value,
            Located<ISynExpr> sequence)
        => defaultValue;
    public virtual T Indexer(
            TContext context,
            Located<ISynExpr> sequenceExpression,
            Located<ISynExpr> indexExpression)
        => defaultValue;
    public virtual T JoinOn(
            TContext context,
            Located<ISynExpr> source,
            Maybe<string> sourceAlias,
            Located<ISynExpr> otherSource,
            Maybe<string> otherAlias,
            IReadOnlyList<Located<SynJoinOnField>> fields,
            JoinOnType type)
        => defaultValue;
    /// <summary>
    /// The body is a Program of statements rather than an expression, so inspecting it needs an
    /// IProgramInterpreter rather than this expression interpreter.
    /// </summary>
    public virtual T Lambda(
            TContext context,
            Located<IReadOnlyList<Located<SynFunctionArgument>>> arguments,
            IReadOnlyList<Located<string>> typeArguments,
            bool isSelfFunction,
            Program body)
        => defaultValue;
    public virtual T LessThan(
            TContext context,
            Located<ISynExpr> left,
            Located<ISynExpr> right)
        => defaultValue;
    public virtual T LessThanOrEqual(
            TContext context,
            Located<ISynExpr> left,
            Located<ISynExpr> right)
        => defaultValue;
    public virtual T Like(
            TContext context,
            Located<ISynExpr> source,
            Located<ISynExpr> pattern)
        => defaultValue;
    public virtual T MapAs(
            TContext context,
            Located<ISynExpr> source,
            IReadOnlyList<Located<SynRecordField>> update)
        => defaultValue;
    public virtual T MemberCall(
            TContext context,
            Located<ISynExpr> container,
            Located<string> memberName,
            IReadOnlyList<Located<ISynExpr>> arguments,
            Located<Unit> dotCharacter)
        => defaultValue;
    public virtual T Minus(
            TContext context,
            Located<ISynExpr> left,
            Located<ISynExpr> right)
        => defaultValue;
    public virtual T Mod(
            TContext context,
            Located<ISynExpr> left,
            Located<ISynExpr> right)
        => defaultValue;
    public virtual T Negate(
            TContext context,
            Located<ISynExpr> value)
        => defaultValue;
    public virtual T Not(
            TContext context,
            Located<ISynExpr> value)
        => defaultValue;
    public virtual T NotEqual(
            TContext context,
            Located<ISynExpr> left,
            Located<ISynExpr> right)
        => defaultValue;
    /// <summary>
    /// Null receives no location or operand, so an override can only build its result from the
    /// context.
    /// </summary>
    public virtual T Null(TContext context) => defaultValue;
    public virtual T Number(
            TContext context,
            Located<decimal> value)
        => defaultValue;
    public virtual T Or(
            TContext context,
            Located<ISynExpr> left,
            Located<ISynExpr> right)
        => defaultValue;
    public virtual T OrderBy(
            TContext context,
            Located<ISynExpr> source,
            Maybe<string> sourceAlias,
            IReadOnlyList<Located<SynOrderByField>> fields)
        => defaultValue;
    public virtual T Parenthesized(
            TContext context,
            Located<ISynExpr> inner)
        => defaultValue;
    public virtual T Plus(
            TContext context,
            Located<ISynExpr> left,
            Located<ISynExpr> right)
        => defaultValue;
    /// <summary>
    /// positions is Lazy and never read here, so the base never builds the field-position
    /// dictionary; an override should read Value only when it needs a lookup.
    /// </summary>
    public virtual T RecordLiteral(
            TContext context,
            Maybe<Located<TypeApplication>> type,
            IReadOnlyList<Located<SynRecordField>> fields,
            Lazy<IReadOnlyDictionary<string, int>> positions)
        => defaultValue;
    /// <summary>
    /// All clauses of one query arrive in a single call, with optional parts as Maybe values or
    /// lists that may be empty. An override must check each one, for instance filter may be None
    /// and groupByFields may have no entries.
    /// </summary>
    public virtual T Selection(
            TContext context,
            Located<ISynExpr> source,
            Maybe<string> sourceAlias,
            Maybe<Located<ISynExpr>> other,
            Maybe<string> otherAlias,
            Maybe<IReadOnlyList<Located<SynJoinOnField>>> joinOnFields,
            JoinOnType joinType,
            bool distinct,
            IReadOnlyList<Location> wildcards,
            IReadOnlyList<Located<SynFieldWithAlias>> fields,
            Maybe<Located<ISynExpr>> filter,
            IReadOnlyList<Located<SynFieldWithAlias>> groupByFields,
            IReadOnlyList<Located<SynOrderByField>> orderByFields,
            IReadOnlyList<Located<ISynExpr>> expansions)
        => defaultValue;
    public virtual T Star(
            TContext context,
            Located<ISynExpr> value)
        => defaultValue;
    /// <summary>
    /// Segments are ITemplateSegment values rather than expressions, so an override must handle
    /// each segment through that interface.
    /// </summary>
    public virtual T Template(
            TContext context,
            IReadOnlyList<ITemplateSegment> segments)
        => defaultValue;
    /// <summary>
    /// Text gets a bare string with no Located wrapper, so unlike Boolean and Number no source
    /// position is available for it.
    /// </summary>
    public virtual T Text(
            TContext context,
            string value)
        => defaultValue;
    public virtual T Through(
            TContext context,
            Located<ISynExpr> left,
            Located<ISynExpr> right)
        => defaultValue;
    public virtual T Times(
            TContext context,
            Located<ISynExpr> left,
            Located<ISynExpr> right)
        => defaultValue;
    /// <summary>
    /// message is a plain string kept apart from the checked expression; the base ignores all three
    /// inputs.
    /// </summary>
    public virtual T TypeAssertion(
            TContext context,
            Located<ISynExpr> expression,
            Located<TypeExpression> typeExpression,
            string message)
        => defaultValue;
    /// <summary>
    /// isNegated reverses the sense of the type test; an override that ignores it treats a negated
    /// narrowing like a positive one.
    /// </summary>
    public virtual T TypeNarrowing(
            TContext context,
            Located<ISynExpr> value,
            Located<TypeExpression> typeExpression,
            bool isNegated)
        => defaultValue;
    public virtual T Where(
            TContext context,
            Located<ISynExpr> source,
            Located<ISynExpr> filter,
            Maybe<string> alias)
        => defaultValue;
    public virtual T With(
            TContext context,
            Located<ISynExpr> source,
            Maybe<string> alias,
            IReadOnlyList<Located<WithClause>> clauses)
        => defaultValue;
    public virtual T Within(
            TContext context,
            Located<ISynExpr> scope,
            Located<ISynExpr> inner)
        => defaultValue;
}
