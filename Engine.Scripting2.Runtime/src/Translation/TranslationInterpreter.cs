/*
 * Translates a parsed script expression into a Value by walking its syntax tree and, for each node
 * kind, looking up a function under a fixed member name in the context Record and calling it.
 * Literals pass their raw value to that function. Operators, member access, parentheses, records,
 * arrays and calls first translate their child expressions by recursive Interpret with this same
 * interpreter and context, then pass the results on. When a member is absent or not a function,
 * FailAsync throws NotSupportedException, so one unsupported construct aborts the whole
 * translation.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Translation;

internal sealed class TranslationInterpreter : DefaultExpressionInterpreter<ValueTask<Value>, Record>
{
    private readonly IFunctionCallContext _functionCallContext;
    private readonly Maybe<string> _alias;

    /// <summary>
    /// The base receives a Value.Null default result and a two-argument fallback that throws
    /// through FailAsync.
    /// </summary>
    public TranslationInterpreter(IFunctionCallContext functionCallContext, Maybe<string> alias)
        : base(new ValueTask<Value>(Value.Null), (_, __) => FailAsync())
    {
        _functionCallContext = functionCallContext;
        _alias = alias;
    }

    /// <summary>
    /// A bare name becomes iden("name"), with the identifier passed as a text value rather than
    /// being resolved.
    /// </summary>
    public override ValueTask<Value> Identifier(Record context, Located<string> name)
    {
        return context
            .Member("iden")
            .Bind(v => v.ToFunction())
            .Select(f => f.Call(Value.CreateText(name.Item), _functionCallContext))
            .Otherwise(FailAsync);
    }

    /// <summary>
    /// Unlike the single-value literals, the null translation passes an empty argument list
    /// together with the function's own signature.
    /// </summary>
    public override ValueTask<Value> Null(Record context)
    {
        return context
            .Member("null")
            .Bind(v => v.ToFunction())
            .Select(f => f.Call([], _functionCallContext, f.Signature))
            .Otherwise(FailAsync);
    }

    public override ValueTask<Value> GreaterThan(Record context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return TranslateBinaryOperator(context, "gt", left.Item, right.Item);
    }

    public override ValueTask<Value> GreaterThanOrEqual(Record context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return TranslateBinaryOperator(context, "ge", left.Item, right.Item);
    }

    public override ValueTask<Value> LessThan(Record context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return TranslateBinaryOperator(context, "lt", left.Item, right.Item);
    }

    public override ValueTask<Value> LessThanOrEqual(Record context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return TranslateBinaryOperator(context, "le", left.Item, right.Item);
    }

    public override ValueTask<Value> Boolean(Record context, Located<bool> value)
    {
        return context
            .Member("bool")
            .Bind(v => v.ToFunction())
            .Select(f => f.Call(Value.CreateBoolean(value.Item), _functionCallContext))
            .Otherwise(FailAsync);
    }

    public override ValueTask<Value> Text(Record context, string value)
    {
        return context
            .Member("txt")
            .Bind(v => v.ToFunction())
            .Select(f => f.Call(Value.CreateText(value), _functionCallContext))
            .Otherwise(FailAsync);
    }

    public override async ValueTask<Value> Dot(Record context, Located<ISynExpr> container, Located<Maybe<string>> member,
        Located<Unit> dotCharacter)
    {
        // The container is translated before the "dot" lookup, so failures inside it surface
        // first.
        Value containerValue = await container.Item.Interpret(this, context);
        return await context
            .Member("dot")
            .Bind(v => v.ToFunction())
            .Select(f => f.Call([containerValue, Value.CreateText(member.Item.Otherwise("_"))], _functionCallContext,
                f.Signature))
            .Otherwise(FailAsync);
    }

    public override async ValueTask<Value> Parenthesized(Record context, Located<ISynExpr> inner)
    {
        // Here the lookup comes before translating the inner expression, so a missing "parens"
        // fails without descending into it.
        if ((context.Member("parens").Bind(v => v.ToFunction())).TryGetValue(out IFunctionImplementation fun))
        {
            Value value = await inner.Item.Interpret(this, context);
            return await fun.Call(value, _functionCallContext);
        }

        return await FailAsync();
    }

    public override ValueTask<Value> And(Record context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return TranslateBinaryOperator(context, "conj", left.Item, right.Item);
    }

    public override ValueTask<Value> Or(Record context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return TranslateBinaryOperator(context, "disj", left.Item, right.Item);
    }

    public override ValueTask<Value> Equal(Record context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return TranslateBinaryOperator(context, "eq", left.Item, right.Item);
    }

    public override ValueTask<Value> NotEqual(Record context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        return TranslateBinaryOperator(context, "neq", left.Item, right.Item);
    }

    public override async ValueTask<Value> RecordLiteral(Record context, Maybe<Located<Syntax.Types.TypeApplication>> type,
        IReadOnlyList<Located<SynRecordField>> fields, Lazy<IReadOnlyDictionary<string, int>> positions)
    {
        if (!(context.Member("rec").Bind(v => v.ToFunction())).TryGetValue(out IFunctionImplementation fun))
        {
            return await FailAsync();
        }

        // A field with no value expression is shorthand for an identifier of the same label, so
        // {x} yields the entry x: iden("x"). Duplicate labels make the dictionary build throw.
        Dictionary<string, Value> entries = await fields
            .ToAsyncEnumerable()
            .ToDictionaryAsync((f, _) => new ValueTask<string>(f.Item.Label.Item), async (f, _) =>
                await (f.Item.ValueExpression.Otherwise(() =>
                        f.Replace<ISynExpr>(SynExpr.Identifier(f.Item.Label))).Item)
                    .Interpret(this, context));

        // All fields go to "rec" as one record value keyed by label.
        return await fun.Call(Value.CreateRecord(new Record(entries)), _functionCallContext);
    }

    public override async ValueTask<Value> FunctionCall(Record context, Located<ISynExpr> function,
        IReadOnlyList<Located<ISynExpr>> arguments)
    {
        // Only calls whose callee is a single identifier are translated. The name is lower-cased
        // and prefixed, so Upper(x) looks up "func_upper"; any other callee shape fails.
        if (function.Item.IsSingleIdentifier(out var fun))
        {
            if ((context.Member("func_" + fun.ToLower()).Bind(v => v.ToFunction())).TryGetValue(out IFunctionImplementation functionValue))
            {
                // Arguments are translated in order, each awaited before the next, and passed as
                // one sequence of unknown element type.
                IReadOnlyList<Value> translatedArguments = await arguments
                    .ToAsyncEnumerable()
                    .SelectAwaitWithoutCancellation(a => a.Item.Interpret(this, context))
                    .ToListAsync();
                return await functionValue.Call(Value.CreateSequence(new Sequence(translatedArguments, Tau.Unknown)),
                    _functionCallContext);
            }
        }

        return await FailAsync();
    }

    public override ValueTask<Value> Like(Record context, Located<ISynExpr> source, Located<ISynExpr> pattern)
    {
        return TranslateBinaryOperator(context, "like", source.Item, pattern.Item);
    }

    public override ValueTask<Value> In(Record context, Located<ISynExpr> value, Located<ISynExpr> sequence)
    {
        return TranslateBinaryOperator(context, "in", value.Item, sequence.Item);
    }

    public override ValueTask<Value> NotIn(Record context, Located<ISynExpr> value, Located<ISynExpr> sequence)
    {
        return TranslateBinaryOperator(context, "notin", value.Item, sequence.Item);
    }

    public override ValueTask<Value> ArrayLiteral(Record context, IReadOnlyList<Located<ISynExpr>> elements)
    {
        // The elements are left as a deferred async sequence, not a list, so they are translated
        // only when that sequence is enumerated.
        IAsyncEnumerable<Value> translatedElements = elements
            .ToAsyncEnumerable()
            .SelectAwaitWithoutCancellation(e => e.Item.Interpret(this, context));
        return context
            .Member("arr")
            .Bind(v => v.ToFunction())
            .Select(f => f.Call(Value.CreateSequence(new Sequence(translatedElements, Tau.Unknown)), _functionCallContext))
            .Otherwise(FailAsync);
    }

    public override ValueTask<Value> Number(Record context, Located<decimal> value)
    {
        return context
            .Member("num")
            .Bind(v => v.ToFunction())
            .Select(f => f.Call(Value.CreateNumber(value.Item), _functionCallContext))
            .Otherwise(FailAsync);
    }

    /// <summary>
    /// Both operands are translated left then right before the operator is looked up, so an error
    /// in an operand is raised before a missing operator is reported. For example, a &gt; 1 becomes
    /// gt(iden("a"), num(1)), called with the pair and the function's signature.
    /// </summary>
    private async ValueTask<Value> TranslateBinaryOperator(Record context, string member, ISynExpr left, ISynExpr right)
    {
        Value leftResult = await left.Interpret(this, context), rightResult = await right.Interpret(this, context);
        if ((context.Member(member).Bind(v => v.ToFunction())).TryGetValue(out IFunctionImplementation fun))
        {
            return await fun.Call([leftResult, rightResult], _functionCallContext, fun.Signature);
        }

        return await FailAsync();
    }

    /// <summary>
    /// The ValueTask return type lets this fit Otherwise and await sites, but it never returns: the
    /// exception is thrown as soon as it is called.
    /// </summary>
    private static ValueTask<Value> FailAsync()
    {
        throw new NotSupportedException("Failed to translate parts of the query.");
    }
}
