using System.Collections.Immutable;

using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

/// <summary>
/// Interprets (evaluates) the parsed scripting language.
/// </summary>
internal sealed partial class EvalInterpreter : IInterpreter<ValueTask<Value>, EvalContext>, IFunctionCallContext
{
    public async ValueTask<Value> Plus(EvalContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        var leftValue = await left.Item.Interpret(this, context);
        var rightValue = await right.Item.Interpret(this, context);

        if (leftValue.IsNumber(out var leftNumber) && rightValue.IsNumber(out var rightNumber))
            return Value.CreateNumber(leftNumber + rightNumber);

        // A date on the left takes any right operand as a day count, possibly fractional, so date
        // + date is coerced rather than rejected; a date on the right falls through to numeric
        // coercion.
        if (leftValue.IsDateTime(out var leftDateTimeOffset))
        {
            var daysAsValue = right.Replace(rightValue);
            return new DateTimeValue(leftDateTimeOffset.AddDays(Convert.ToDouble(daysAsValue.ForceCoerceToNumber())));
        }

        var leftAsValue = left.Replace(leftValue);
        var leftAsNumber = leftAsValue.ForceCoerceToNumber();

        var rightAsValue = right.Replace(rightValue);
        return Value.CreateNumber(leftAsNumber + rightAsValue.ForceCoerceToNumber());
    }

    public async ValueTask<Value> RecordLiteral(
        EvalContext context,
        Maybe<Located<TypeApplication>> type,
        IReadOnlyList<Located<SynRecordField>> fields,
        Lazy<IReadOnlyDictionary<string, int>> positions)
    {
        if (type.IsNone)
        {
            var values = new Value[fields.Count];
            var i = 0;
            using var fieldsEnumerator = fields.GetEnumerator();
            while (fieldsEnumerator.MoveNext())
            {
                var textField = fieldsEnumerator.Current.Item;

                if (textField.ValueExpression.TryGetValue(out var expression))
                {
                    var interpretedExpression = await expression.Item.Interpret(this, context);
                    values[i] = interpretedExpression;
                }
                else
                {
                    // A field with no value expression is shorthand for a variable of the same
                    // name, which must exist in the untyped case.
                    if (_env.Get(textField.Label.Item).TryGetValue(out var value))
                        values[i] = value;
                    else
                        throw new ScriptException(textField.Label.Replace($"Unknown identifier {textField.Label.Item})"));
                }

                i++;
            }

            // Only untyped records use the precomputed label positions; the values array is filled
            // in field order, so positions must index the same order as fields.
            var p = positions?.Value ?? throw new InvalidOperationException(
                "Record literal positions are required for an untyped record.");
            return Value.CreateRecord(new Record(
                new PositionalDictionary<string, Value>(values, p)));
        }

        var data = new Dictionary<string, Value>(fields.Count);

        using var namesEnumerator = fields.Select(f => f.Item).GetEnumerator();
        while (namesEnumerator.MoveNext())
        {
            var textField = namesEnumerator.Current;

            if (textField.ValueExpression.TryGetValue(out var expression))
            {
                var interpretedExpression = await expression.Item.Interpret(this, context);
                // A repeated label keeps the last value, since later assignments overwrite earlier
                // ones.
                data[textField.Label.Item] = interpretedExpression;
            }
            else
            {
                // In a typed record a shorthand field whose variable is unbound is left out, so
                // the normalizer sees it as absent against the declared shape.
                if (_env.Get(textField.Label.Item).TryGetValue(out var value))
                    data[textField.Label.Item] = value;
            }
        }

        var typeResult = type.Select(ResolveTypeApplication);
        var complexContents = typeResult.Then(t => t.Type.ToRecord());

        // Normalization only runs when the declared type resolves to a record shape; otherwise the
        // data is stored as evaluated.
        if (complexContents.TryGetValue(out var ct))
        {
            await TypeNormalizer.Normalize(data, ct, _universe, _modules, false);
        }

        return Value.CreateRecord(new Record(data));
    }

    public async ValueTask<Value> Selection(
        EvalContext context,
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
        var sourceAsValue = await source.Item.Interpret(this, context);

        // Queryable sources hand the whole query to the source and skip the in-memory path, so
        // joins, distinct and wildcards are not passed there.
        if (sourceAsValue.IsQueryable(out var queryable))
        {
            return await RunQueryable(context, fields, filter, groupByFields, orderByFields, expansions, queryable,
                sourceAlias);
        }

        IEnumerable<ISynExpr> searchableExpressions = source.Item.Yield();

        var otherExpressions = other.TryGetValue(out var o)
            ? new Maybe<ISynExpr>(o.Item)
            : default;

        // The environment is captured once from every identifier the query's expressions can
        // reach, so the interpreter built from it sees a fixed snapshot rather than later changes
        // to the live scope.
        var environment = FreezeEnvironment(
            searchableExpressions
                .Concat(otherExpressions.ToEnumerable())
                .Concat(
                    joinOnFields.SelectOrEmpty(fs =>
                        fs.SelectMany(f => AllExpressions(f.Item))))
                .Concat(fields.Select(f => f.Item.Expression))
                .Concat(filter.ToEnumerable().Select(f => f.Item))
                .Concat(groupByFields.Select(f => f.Item.Expression))
                .Concat(orderByFields.Select(f => f.Item.Field))
                .Concat(expansions.Select(f => f.Item))
        );

        var interpreter = ExtendScope(environment);

        // Fields without an alias and without an implicit name are dropped from the selected
        // names, so this array can be shorter than the field list.
        var selectedFields =
            fields.Choose(f =>
                f.Item.Alias.TryGetValue(out var alias)
                    ? alias
                    : f.Item.Expression.ToImplicitName()).ToArray();
        var isWildcard = wildcards.Any();

        // The wildcard marker is removed so only real identifiers remain for the query to use.
        var usedIdentifiers = FindUsedIdentifiers(fields
                .Select(f => f.Item.Expression)
                .Concat(orderByFields.Select(of => of.Item.Field)))
            .Where(u => u != "*")
            .ToImmutableHashSet();


        // A function source yields a new function with the same signature that runs the query when
        // called, rather than a result now.
        if (sourceAsValue.IsFunction(out var impl))
        {
            return new FunctionValue(new FuncFunctionImplementation(impl.Signature, async (xs, _, _) =>
            {
                // A single sequence argument is queried directly; otherwise all arguments are
                // wrapped in a record and that record must convert to a sequence.
                if (xs.Count == 1 && Converter.TryGetIEnumerable(xs[0], out var e))
                {
                    return await RunQuery(
                        context,
                        source.Location,
                        sourceAlias,
                        other,
                        otherAlias,
                        joinOnFields,
                        joinType,
                        distinct,
                        wildcards,
                        fields,
                        filter,
                        groupByFields,
                        orderByFields,
                        expansions,
                        interpreter,
                        selectedFields,
                        isWildcard,
                        usedIdentifiers,
                        e);
                }

#if false // left out: it wraps the argument list in a Record, which has no constructor from a list (only from named members)
                if (Converter.TryGetIEnumerable(new Record(xs), out var e2))
                {
                    return await RunQuery(
                        context,
                        source.Location,
                        sourceAlias,
                        other,
                        otherAlias,
                        joinOnFields,
                        joinType,
                        distinct,
                        wildcards,
                        fields,
                        filter,
                        groupByFields,
                        orderByFields,
                        expansions,
                        interpreter,
                        selectedFields,
                        isWildcard,
                        usedIdentifiers,
                        e2);
                }
#endif

                throw new InvalidOperationException("Expected a sequence value.");
            }));
        }

        if (!sourceAsValue.ToSequence().TryGetValue(out var sequence))
            throw new ScriptException(source.Replace("Expected a sequence value."));

        return await RunQuery(
            context,
            source.Location,
            sourceAlias,
            other,
            otherAlias,
            joinOnFields,
            joinType,
            distinct,
            wildcards,
            fields,
            filter,
            groupByFields,
            orderByFields,
            expansions,
            interpreter,
            selectedFields,
            isWildcard,
            usedIdentifiers,
            sequence);
    }

#if false // duplicate: Minus (EvalInterpreter.MapMemberCallAndOperators.cs) is built
    private async ValueTask<Value> InterpretDateDifference(
        Located<ISynExpr> left, EvalContext context, Located<ISynExpr> right)
    {
        var leftValue = await left.Item.Interpret(this, context);
        var rightValue = await right.Item.Interpret(this, context);

        if (leftValue.IsNumber(out var leftNumber) && rightValue.IsNumber(out var rightNumber))
            return Value.CreateNumber(leftNumber - rightNumber);

        // Subtraction mirrors addition: a date minus any right operand shifts back by that many
        // days, e.g. a date minus 1.5 is 36 hours earlier.
        if (leftValue.IsDateTime(out var leftDto))
        {
            var daysToAdd = right.Replace(rightValue);
            return new DateTimeValue(leftDto.AddDays(-Convert.ToDouble(daysToAdd.ForceCoerceToNumber())));
        }

        // Unlike addition, a left value that only coerces to a date is also shifted by days before
        // falling back to numeric subtraction.
        if (Coerce.AsDateTime(leftValue, out var xx))
        {
            return new DateTimeValue(xx.AddDays(-Convert.ToDouble(rightValue.ForceCoerceToNumber())));
        }

        var leftAsValue = left.Replace(leftValue);
        var leftAsNumber = leftAsValue.ForceCoerceToNumber();

        var rightAsValue = right.Replace(rightValue);
        return Value.CreateNumber(leftAsNumber - rightAsValue.ForceCoerceToNumber());
    }
#endif
}
