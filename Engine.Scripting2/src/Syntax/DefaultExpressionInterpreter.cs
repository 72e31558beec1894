/*
 * Folds a syntax tree into a single value of T. Each node method interprets its child expressions
 * through Interpret, which calls back into this same object, and merges the child results with the
 * supplied combiner. Leaf nodes such as literals, identifiers, null and holes yield the supplied
 * default value, which also seeds many folds, so an empty child list gives that default. Every
 * node method is virtual, so a subclass overrides only the nodes it cares about and inherits this
 * traversal for the rest. The context is passed unchanged to every child.
 */
namespace Engine.Scripting2.Syntax;

using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;

/// <summary>
/// Example: with default 0, combiner addition and a subclass whose Identifier returns 1, x + y
/// gives 1 + 1 = 2. The call f(x, 3) seeds with f (1), adds x (1) and then 3 (a Number, so 0),
/// giving 2.
/// </summary>
public class DefaultExpressionInterpreter<T, TContext> : IInterpreter<T, TContext>
{
    /// <summary>
    /// Serves as the result for leaves and as the seed for folds over lists that may be empty. With
    /// addition and 0, an empty array literal yields 0.
    /// </summary>
    private readonly T _defaultValue;

    /// <summary>
    /// Applied as a left fold with the accumulated value first. Each method fixes the order in
    /// which children are combined, so a non-commutative combiner sees that order.
    /// </summary>
    private readonly Func<T, T, T> _combiner;

    /// <summary>
    /// Stores the two values every traversal uses. The instance keeps no per-traversal state, so it
    /// can be reused across trees.
    /// </summary>
    public DefaultExpressionInterpreter(T defaultValue, Func<T, T, T> combiner)
    {
        this._defaultValue = defaultValue;
        this._combiner = combiner;
    }

    public virtual T And(TContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        // Binary operators combine the left result and then the right. The operator itself adds
        // nothing, so And, Or, the comparisons and the arithmetic nodes all yield the same value
        // unless overridden.
        return this._combiner(
            left.Item.Interpret(this, context),
            right.Item.Interpret(this, context));
    }

    public virtual T ArrayLiteral(TContext context, IReadOnlyList<Located<ISynExpr>> elements)
    {
        // Because the fold is seeded with the default, [] gives the default and [a] gives
        // combiner(default, a) rather than a alone.
        return elements
            .Select(e => e.Item.Interpret(this, context))
            .Aggregate(this._defaultValue, this._combiner);
    }

    public virtual T Boolean(TContext context, Located<bool> value)
    {
        return this._defaultValue;
    }

    public virtual T Case(TContext context, IReadOnlyList<Located<SynCase>> cases, Located<ISynExpr> defaultCase)
    {
        // The default branch seeds the fold and is interpreted before any case, because Select is
        // lazy and only runs inside Aggregate. Each case contributes combiner(condition, result).
        return cases
            .Select(c => this._combiner(
                c.Item.Condition.Item.Interpret(this, context),
                c.Item.Result.Item.Interpret(this, context)))
            .Aggregate(defaultCase.Item.Interpret(this, context), this._combiner);
    }

    public virtual T Concat(TContext context, IReadOnlyList<Located<ISynExpr>> operands)
    {
        // There is no seed, so the first operand starts the fold. With no operands at all, the
        // unseeded Aggregate throws InvalidOperationException.
        return operands
            .Select(o => o.Item.Interpret(this, context))
            .Aggregate(this._combiner);
    }

    public virtual T Default(TContext context, Located<TypeExpression> type)
    {
        return this._defaultValue;
    }

    public virtual T Dot(
        TContext context,
        Located<ISynExpr> container,
        Located<Maybe<string>> member,
        Located<Unit> dotCharacter)
    {
        // Only the container contributes to the result; the member name, which may be absent, and
        // the dot location do not.
        return container.Item.Interpret(this, context);
    }

    public virtual T Equal(TContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return this._combiner(
            left.Item.Interpret(this, context),
            right.Item.Interpret(this, context));
    }

    public virtual T FunctionCall(
        TContext context,
        Located<ISynExpr> function,
        IReadOnlyList<Located<ISynExpr>> arguments)
    {
        // The callee is interpreted first and seeds the fold, then each argument follows in order,
        // so f(a, b) yields combiner(combiner(f, a), b).
        return arguments
            .Select(a => a.Item.Interpret(this, context))
            .Aggregate(
                function.Item.Interpret(this, context),
                this._combiner);
    }

    public virtual T FunctionSpecialization(
        TContext context,
        Located<ISynExpr> function,
        IEnumerable<Located<TypeExpression>> arguments)
    {
        // Type arguments hold no expressions, so only the function is visited.
        return function.Item.Interpret(this, context);
    }

    public virtual T GreaterThan(TContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return this._combiner(
            left.Item.Interpret(this, context),
            right.Item.Interpret(this, context));
    }

    public virtual T GreaterThanOrEqual(TContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return this._combiner(
            left.Item.Interpret(this, context),
            right.Item.Interpret(this, context));
    }

    public virtual T Identifier(TContext context, Located<string> name)
    {
        // Returns the default without looking the name up. RecordLiteral also routes label-only
        // fields here, so an override of this method sees those labels too.
        return this._defaultValue;
    }

    public virtual T In(TContext context, Located<ISynExpr> value, Located<ISynExpr> sequence)
    {
        return this._combiner(
            value.Item.Interpret(this, context),
            sequence.Item.Interpret(this, context));
    }

    public virtual T NotIn(TContext context, Located<ISynExpr> value, Located<ISynExpr> sequence)
    {
        return this._combiner(
            value.Item.Interpret(this, context),
            sequence.Item.Interpret(this, context));
    }

    public virtual T Lambda(
        TContext context,
        Located<IReadOnlyList<Located<SynFunctionArgument>>> arguments,
        IReadOnlyList<Located<string>> typeArguments,
        bool isSelfFunction,
        Program body)
    {
        // Only the body's expressions contribute, each interpreted as a bare ISynExpr. Parameters,
        // type arguments and the self flag do not affect the result.
        return body.AllExpressions
            .Select(e => e.Interpret(this, context))
            .Aggregate(this._defaultValue, this._combiner);
    }

    public virtual T LessThan(TContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return this._combiner(
            left.Item.Interpret(this, context),
            right.Item.Interpret(this, context));
    }

    public virtual T LessThanOrEqual(TContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return this._combiner(
            left.Item.Interpret(this, context),
            right.Item.Interpret(this, context));
    }

    public virtual T Like(TContext context, Located<ISynExpr> source, Located<ISynExpr> pattern)
    {
        return this._combiner(
            source.Item.Interpret(this, context),
            pattern.Item.Interpret(this, context));
    }

    public virtual T Minus(TContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return this._combiner(
            left.Item.Interpret(this, context),
            right.Item.Interpret(this, context));
    }

    public virtual T Mod(TContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return this._combiner(
            left.Item.Interpret(this, context),
            right.Item.Interpret(this, context));
    }

    public virtual T Negate(TContext context, Located<ISynExpr> value)
    {
        // Unary operators pass their operand's result through without calling the combiner.
        return value.Item.Interpret(this, context);
    }

    public virtual T Not(TContext context, Located<ISynExpr> value)
    {
        return value.Item.Interpret(this, context);
    }

    public virtual T NotEqual(TContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return this._combiner(
            left.Item.Interpret(this, context),
            right.Item.Interpret(this, context));
    }

    public virtual T Null(TContext context)
    {
        return this._defaultValue;
    }

    public virtual T Number(TContext context, Located<decimal> value)
    {
        return this._defaultValue;
    }

    public virtual T Or(TContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return this._combiner(
            left.Item.Interpret(this, context),
            right.Item.Interpret(this, context));
    }

    public virtual T Hole(TContext context, Located<Unit> location)
    {
        return this._defaultValue;
    }

    public virtual T Plus(TContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return this._combiner(
            left.Item.Interpret(this, context),
            right.Item.Interpret(this, context));
    }

    public virtual T RecordLiteral(
        TContext context,
        Maybe<Located<TypeApplication>> type,
        IReadOnlyList<Located<SynRecordField>> fields,
        Lazy<IReadOnlyDictionary<string, int>> positions)
    {
        // Fields with a value expression are interpreted first, in order. Each field without one
        // is then interpreted as a fresh Identifier node built from its label, so {a: 1, b} yields
        // combiner(combiner(default, 1's result), Identifier b). Only field expressions and labels
        // contribute.
        return fields
            .Choose(f => f.Item.ValueExpression)
            .Select(e => e.Item.Interpret(this, context))
            .Concat(fields
                .Where(f => !f.Item.ValueExpression.IsSome)
                .Select(f => SynExpr.Identifier(f.Item.Label).Interpret(this, context)))
            .Aggregate(this._defaultValue, this._combiner);
    }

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
    {
        // The source seeds the fold and is interpreted first. The rest follow in a fixed order:
        // join-on pairs (each left combined with its right), the joined source, order-by fields,
        // filter, group-by fields, selected fields, then expansions. Absent Maybe parts add
        // nothing, and aliases, wildcards, join type and distinct do not change the result.
        return joinOnFields
            .Select(pairs => pairs
                .Select(pair => this._combiner(
                    pair.Item.Left.Item.Interpret(this, context),
                    pair.Item.Right.Item.Interpret(this, context))))
            .ToEnumerable()
            .SelectMany(x => x)
            .Concat(other.Select(x => x.Item.Interpret(this, context)).ToEnumerable())
            .Concat(orderByFields.Select(x => x.Item.Field.Interpret(this, context)))
            .Concat(filter.Select(e => e.Item.Interpret(this, context)).ToEnumerable())
            .Concat(groupByFields.Select(f => f.Item.Expression.Interpret(this, context)))
            .Concat(fields.Select(f => f.Item.Expression.Interpret(this, context)))
            .Concat(expansions.Select(e => e.Item.Interpret(this, context)))
            .Aggregate(source.Item.Interpret(this, context), this._combiner);
    }

    public virtual T MapAs(TContext context, Located<ISynExpr> source, IReadOnlyList<Located<SynRecordField>> update)
    {
        // The update fields are folded through RecordLiteral with no type and null positions, so
        // an override of RecordLiteral reached from here must not read positions. The record
        // result is combined after the source.
        return this._combiner(
            source.Item.Interpret(this, context),
            this.RecordLiteral(context, (Maybe<Located<TypeApplication>>)Maybe.None, update, null));
    }

    public virtual T OrderBy(
        TContext context,
        Located<ISynExpr> source,
        Maybe<string> sourceAlias,
        IReadOnlyList<Located<SynOrderByField>> fields)
    {
        // Uses the same left fold as GroupBy, written as a loop: the source comes first, then each
        // sort field's expression in order.
        var all = source.Item.Interpret(this, context);

        foreach (var e in fields)
        {
            all = this._combiner(all, e.Item.Field.Interpret(this, context));
        }

        return all;
    }

    public virtual T JoinOn(
        TContext context,
        Located<ISynExpr> source,
        Maybe<string> sourceAlias,
        Located<ISynExpr> otherSource,
        Maybe<string> otherAlias,
        IReadOnlyList<Located<SynJoinOnField>> fields,
        JoinOnType type)
    {
        // Both sources are combined first, then each field adds its left side and then its right
        // side. One field gives combiner(combiner(combiner(source, other), left), right), unlike
        // Selection, which pairs left with right before folding.
        var all = this._combiner(
            source.Item.Interpret(this, context),
            otherSource.Item.Interpret(this, context));

        foreach (SynJoinOnField f in fields.Select(f => f.Item))
        {
            all = this._combiner(all, f.Left.Item.Interpret(this, context));
            all = this._combiner(all, f.Right.Item.Interpret(this, context));
        }

        return all;
    }

    public virtual T GroupBy(
        TContext context,
        Located<ISynExpr> source,
        Maybe<string> sourceAlias,
        IReadOnlyList<Located<SynFieldWithAlias>> fields)
    {
        // The source seeds the fold, and the group-by expressions are added in order.
        return fields
            .Select(x => x.Item.Expression.Interpret(this, context))
            .Aggregate(source.Item.Interpret(this, context), this._combiner);
    }

    public virtual T Star(TContext context, Located<ISynExpr> value)
    {
        // Passes the operand's result through unchanged.
        return value.Item.Interpret(this, context);
    }

    public virtual T Text(TContext context, string value)
    {
        // Text is a leaf, so the string value does not affect the result.
        return this._defaultValue;
    }

    public virtual T Through(TContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return this._combiner(
            left.Item.Interpret(this, context),
            right.Item.Interpret(this, context));
    }

    public virtual T Times(TContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return this._combiner(
            left.Item.Interpret(this, context),
            right.Item.Interpret(this, context));
    }

    public virtual T TypeNarrowing(
        TContext context,
        Located<ISynExpr> value,
        Located<TypeExpression> typeExpression,
        bool isNegated)
    {
        // Only the value contributes; the type and the negation flag do not change the result.
        return value.Item.Interpret(this, context);
    }

    public virtual T Where(TContext context, Located<ISynExpr> source, Located<ISynExpr> filter, Maybe<string> alias)
    {
        // The source is the left operand and the filter the right.
        return this._combiner(source.Item.Interpret(this, context), filter.Item.Interpret(this, context));
    }

    public virtual T ExceptWhere(TContext context, Located<ISynExpr> source, Located<ISynExpr> filter, Maybe<string> alias)
    {
        return this._combiner(source.Item.Interpret(this, context), filter.Item.Interpret(this, context));
    }

    public virtual T Except(TContext context, Located<ISynExpr> source, Located<ISynExpr> except)
    {
        return this._combiner(source.Item.Interpret(this, context), except.Item.Interpret(this, context));
    }

    public virtual T With(
        TContext context,
        Located<ISynExpr> source,
        Maybe<string> alias,
        IReadOnlyList<Located<WithClause>> clauses)
    {
        // Each clause yields its update, combined with its predicate when one is present. The
        // clause results are then folded onto the source in order.
        return clauses
            .Select(x =>
            {
                // A clause without a predicate contributes only its update, not combiner(update,
                // default).
                if (!x.Item.Predicate.TryGetValue(out Located<ISynExpr> co))
                {
                    return x.Item.Update.Interpret(this, context);
                }

                return this._combiner(
                    x.Item.Update.Interpret(this, context),
                    co.Item.Interpret(this, context));
            })
            .Aggregate(source.Item.Interpret(this, context), this._combiner);
    }

    public virtual T MemberCall(
        TContext context,
        Located<ISynExpr> container,
        Located<string> memberName,
        IReadOnlyList<Located<ISynExpr>> arguments,
        Located<Unit> dotCharacter)
    {
        // Mirrors FunctionCall with the container as the seed. The member name contributes
        // nothing.
        return arguments
            .Select(l => l.Item.Interpret(this, context))
            .Aggregate(container.Item.Interpret(this, context), this._combiner);
    }

    public virtual T Error(TContext context, Located<ISynExpr> message)
    {
        return message.Item.Interpret(this, context);
    }

    public virtual T Parenthesized(TContext context, Located<ISynExpr> inner)
    {
        return inner.Item.Interpret(this, context);
    }

    public virtual T Given(
        TContext context,
        Located<ISynExpr> inner,
        IReadOnlyList<Binding> bindings)
    {
        // Bindings are folded among themselves from the default and then combined, as the right
        // operand, with the inner expression. With no bindings this gives combiner(inner,
        // default), which differs from inner alone when the default is not neutral for the
        // combiner.
        return this._combiner(
            inner.Item.Interpret(this, context),
            bindings
                .Select(b => b.Value.Item.Interpret(this, context))
                .Aggregate(this._defaultValue, this._combiner));
    }

    public virtual T Indexer(
        TContext context,
        Located<ISynExpr> sequenceExpression,
        Located<ISynExpr> indexExpression)
    {
        return this._combiner(
            sequenceExpression.Item.Interpret(this, context),
            indexExpression.Item.Interpret(this, context));
    }

    public virtual T Within(TContext context, Located<ISynExpr> scope, Located<ISynExpr> inner)
    {
        // The extra combination with the default makes the result combiner(combiner(scope, inner),
        // default). With addition and 0, this equals scope + inner.
        return this._combiner(
            this._combiner(scope.Item.Interpret(this, context), inner.Item.Interpret(this, context)),
            this._defaultValue);
    }

    public virtual T Template(TContext context, IReadOnlyList<ITemplateSegment> segments)
    {
        // Segments whose Match takes the first branch become Some and are interpreted. All other
        // segments map to None and are dropped, so a template with no embedded expressions gives
        // the default.
        return segments
            .Choose(s => s.Match(MaybeExtensions.ToSome, _ => (Maybe<Located<ISynExpr>>)Maybe.None))
            .Select(e => e.Item.Interpret(this, context))
            .Aggregate(this._defaultValue, this._combiner);
    }

    public virtual T TypeAssertion(
        TContext context,
        Located<ISynExpr> expression,
        Located<TypeExpression> typeExpression,
        string message)
    {
        // Only the asserted expression contributes; the type and the message string do not change
        // the result.
        return expression.Item.Interpret(this, context);
    }

    public virtual T Composition(TContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return this._combiner(left.Item.Interpret(this, context), right.Item.Interpret(this, context));
    }

    public virtual T Has(TContext context, Located<ISynExpr> container, Located<string> label)
    {
        // Only the container contributes; the label does not change the result.
        return container.Item.Interpret(this, context);
    }
}
