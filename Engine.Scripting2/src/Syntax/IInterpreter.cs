/*
 * Visitor over expression syntax: each method handles one expression form and receives the
 * caller's context plus that form's parts, mostly as Located values so positions are kept.
 * ISynExpr.Interpret hands a node to one of these methods, and an implementation recurses by
 * interpreting the child expressions it is given. T is declared out and TContext in, so an
 * interpreter can be used where a base result type or a more derived context type is expected.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Syntax;

public interface IInterpreter<out T, in TContext>
{
    T Identifier(TContext context, Located<string> name);
    T Number(TContext context, Located<decimal> value);
    T Boolean(TContext context, Located<bool> value);
    /// <summary>
    /// Unlike Number and Boolean, the text value arrives as a plain string without a location.
    /// </summary>
    T Text(TContext context, string value);
    /// <summary>
    /// Only the context is passed, as a null literal carries no value.
    /// </summary>
    T Null(TContext context);
    /// <summary>
    /// The type annotation is optional. positions is wrapped in Lazy, so its dictionary is built
    /// only if an implementation reads Value.
    /// </summary>
    T RecordLiteral(TContext context, Maybe<Located<TypeApplication>> type, IReadOnlyList<Located<SynRecordField>> fields, Lazy<IReadOnlyDictionary<string, int>> positions);
    T ArrayLiteral(TContext context, IReadOnlyList<Located<ISynExpr>> elements);
    /// <summary>
    /// member is a Maybe inside Located, so a dot with no member name after it still reaches the
    /// interpreter, and the dot's own location is passed separately.
    /// </summary>
    T Dot(TContext context, Located<ISynExpr> container, Located<Maybe<string>> member, Located<Unit> dotCharacter);
    T FunctionCall(TContext context, Located<ISynExpr> function, IReadOnlyList<Located<ISynExpr>> arguments);
    T FunctionSpecialization(TContext context, Located<ISynExpr> function, IEnumerable<Located<TypeExpression>> arguments);
    T Default(TContext context, Located<TypeExpression> type);
    /// <summary>
    /// The list of cases is accompanied by a default case that is not optional.
    /// </summary>
    T Case(TContext context, IReadOnlyList<Located<SynCase>> cases, Located<ISynExpr> defaultCase);
    /// <summary>
    /// isNegated lets one method serve both the plain and the negated form of the check.
    /// </summary>
    T TypeNarrowing(TContext context, Located<ISynExpr> value, Located<TypeExpression> typeExpression, bool isNegated);
    T Parenthesized(TContext context, Located<ISynExpr> inner);
    T Not(TContext context, Located<ISynExpr> value);
    T Negate(TContext context, Located<ISynExpr> value);
    T Star(TContext context, Located<ISynExpr> value);
    T Plus(TContext context, Located<ISynExpr> left, Located<ISynExpr> right);
    T Minus(TContext context, Located<ISynExpr> left, Located<ISynExpr> right);
    T Times(TContext context, Located<ISynExpr> left, Located<ISynExpr> right);
    T Through(TContext context, Located<ISynExpr> left, Located<ISynExpr> right);
    T Mod(TContext context, Located<ISynExpr> left, Located<ISynExpr> right);
    T Equal(TContext context, Located<ISynExpr> left, Located<ISynExpr> right);
    T NotEqual(TContext context, Located<ISynExpr> left, Located<ISynExpr> right);
    T Like(TContext context, Located<ISynExpr> source, Located<ISynExpr> pattern);
    T In(TContext context, Located<ISynExpr> value, Located<ISynExpr> sequence);
    T NotIn(TContext context, Located<ISynExpr> value, Located<ISynExpr> sequence);
    T LessThanOrEqual(TContext context, Located<ISynExpr> left, Located<ISynExpr> right);
    T LessThan(TContext context, Located<ISynExpr> left, Located<ISynExpr> right);
    T GreaterThanOrEqual(TContext context, Located<ISynExpr> left, Located<ISynExpr> right);
    T GreaterThan(TContext context, Located<ISynExpr> left, Located<ISynExpr> right);
    T And(TContext context, Located<ISynExpr> left, Located<ISynExpr> right);
    T Or(TContext context, Located<ISynExpr> left, Located<ISynExpr> right);
    T Where(TContext context, Located<ISynExpr> source, Located<ISynExpr> filter, Maybe<string> alias);
    /// <summary>
    /// Shares its parameter shape with Where; the alias is optional in both.
    /// </summary>
    T ExceptWhere(TContext context, Located<ISynExpr> source, Located<ISynExpr> filter, Maybe<string> alias);
    T Except(TContext context, Located<ISynExpr> source, Located<ISynExpr> except);
    T Concat(TContext context, IReadOnlyList<Located<ISynExpr>> operands);
    /// <summary>
    /// The argument list is itself located as a whole, and the body is a Program of statements
    /// rather than a single expression.
    /// </summary>
    T Lambda(TContext context, Located<IReadOnlyList<Located<SynFunctionArgument>>> arguments, IReadOnlyList<Located<string>> typeArguments, bool isSelfFunction, Program body);
    T With(TContext context, Located<ISynExpr> source, Maybe<string> alias, IReadOnlyList<Located<WithClause>> clauses);
    T Hole(TContext context, Located<Unit> location);
    /// <summary>
    /// Optional clauses such as the second source, join fields and filter arrive as Maybe, while
    /// repeatable parts such as fields, wildcards, grouping, ordering and expansions arrive as
    /// lists that may be empty.
    /// </summary>
    T Selection(TContext context, Located<ISynExpr> source, Maybe<string> sourceAlias, Maybe<Located<ISynExpr>> other, Maybe<string> otherAlias, Maybe<IReadOnlyList<Located<SynJoinOnField>>> joinOnFields, JoinOnType joinType, bool distinct, IReadOnlyList<Location> wildcards, IReadOnlyList<Located<SynFieldWithAlias>> fields, Maybe<Located<ISynExpr>> filter, IReadOnlyList<Located<SynFieldWithAlias>> groupByFields, IReadOnlyList<Located<SynOrderByField>> orderByFields, IReadOnlyList<Located<ISynExpr>> expansions);
    T MapAs(TContext context, Located<ISynExpr> source, IReadOnlyList<Located<SynRecordField>> update);
    T OrderBy(TContext context, Located<ISynExpr> source, Maybe<string> sourceAlias, IReadOnlyList<Located<SynOrderByField>> fields);
    /// <summary>
    /// Differs from Dot in carrying a required member name and the call's arguments.
    /// </summary>
    T MemberCall(TContext context, Located<ISynExpr> container, Located<string> memberName, IReadOnlyList<Located<ISynExpr>> arguments, Located<Unit> dotCharacter);
    T JoinOn(TContext context, Located<ISynExpr> source, Maybe<string> sourceAlias, Located<ISynExpr> otherSource, Maybe<string> otherAlias, IReadOnlyList<Located<SynJoinOnField>> fields, JoinOnType type);
    T GroupBy(TContext context, Located<ISynExpr> source, Maybe<string> sourceAlias, IReadOnlyList<Located<SynFieldWithAlias>> fields);
    T Error(TContext context, Located<ISynExpr> message);
    /// <summary>
    /// The bindings are passed without location wrappers.
    /// </summary>
    T Given(TContext context, Located<ISynExpr> inner, IReadOnlyList<Binding> bindings);
    T Indexer(TContext context, Located<ISynExpr> sequenceExpression, Located<ISynExpr> indexExpression);
    T Within(TContext context, Located<ISynExpr> scope, Located<ISynExpr> inner);
    T Composition(TContext context, Located<ISynExpr> left, Located<ISynExpr> right);
    /// <summary>
    /// Each segment is told apart as embedded expression or literal text through
    /// ITemplateSegment.Match.
    /// </summary>
    T Template(TContext context, IReadOnlyList<ITemplateSegment> segments);
    /// <summary>
    /// The message is a plain string, not an expression to evaluate, unlike the one passed to
    /// Error.
    /// </summary>
    T TypeAssertion(TContext context, Located<ISynExpr> expression, Located<TypeExpression> typeExpression, string message);
    T Has(TContext context, Located<ISynExpr> container, Located<string> label);
}
