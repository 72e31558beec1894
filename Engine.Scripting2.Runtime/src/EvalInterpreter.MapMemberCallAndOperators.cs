/*
 * Evaluates several expression forms for the interpreter: mapping a sequence through a record
 * update, dotted member calls, and the minus, modulo, negate, not and or operators. Each method
 * first interprets its operand expressions with this interpreter and the same context, then
 * inspects the resulting values. The arithmetic operators use decimals directly when both sides
 * are numbers and otherwise force coercion. Operands are wrapped with their source location so
 * that coercion failures point at the offending expression.
 */
using System.Collections.Immutable;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

internal sealed partial class EvalInterpreter : IInterpreter<ValueTask<Value>, EvalContext>, IFunctionCallContext
{
    public async ValueTask<Value> MapAs(EvalContext context,
        Located<ISynExpr> source,
        IReadOnlyList<Located<SynRecordField>> update)
    {
        Value v = await source.Item.Interpret(this, context);
        // The update fields become a record literal with no base, which UpdateRows applies to each
        // row of the sequence.
        ISynExpr e = SynExpr.RecordLiteral(Maybe.None, update);

        Maybe<Sequence> d = v.ToSequence();
        // A null and a non-sequence value get different error messages.
        if (!d.TryGetValue(out Sequence s))
            throw new ScriptException(source.Replace(v.IsNull()
                ? "Cannot use map on a null"
                : "Can't use map on non-sequence"));
        
        ImmutableArray<Value> vs =
            [
                ..await UpdateRows(_env, source.Replace(s), e, context)
                    .ToArrayAsync()
            ];

        // The element type of the mapped sequence is left as Unknown.
        return Value.CreateSequence(new Sequence(vs, Tau.Unknown));
    }

    public async ValueTask<Value> MemberCall(EvalContext context,
        Located<ISynExpr> container, Located<string> memberName,
        IReadOnlyList<Located<ISynExpr>> arguments, Located<Unit> dotCharacter)
    {
        // Module lookup runs before the container is interpreted. A module member that is missing
        // becomes Null and fails the function check.
        if (GetModule(container).TryGetValue(out IModule<Value> mod))
        {
            if (!mod.Environment.Get(memberName.Item).Otherwise(Value.Null)
                    .ToFunction().TryGetValue(out IFunctionImplementation f))
                throw new ScriptException(
                    memberName.Replace($"Cannot resolve module member to function {memberName.Item}"));

            return await CallFunction(context, memberName.Location, f, arguments);
        }

        var v1 = await container.Item.Interpret(this, context);

        // A record field holding a function is called directly with the arguments.
        if (v1.IsRecord(out var rec) && rec.TryGetValue(memberName.Item, out var v2) &&
            v2.ToFunction().TryGetValue(out IFunctionImplementation f1))
            return await CallFunction(context, memberName.Location, f1, arguments);

        // Otherwise an environment function of that name is applied to the receiver value first,
        // so x.f(a) calls f with x bound, then a.
        if (_env.Get(memberName.Item)
                .Then(v => v.ToFunction())
                .TryGetValue(out IFunctionImplementation f2))
            return await CallFunction(context, memberName.Location,
                f2.ApplyOne(v1, Tau.Any),
                arguments);

        throw new ScriptException(
            memberName.Replace(
                v1.IsNull() ? "Cannot call function on a null value" : "Unknown member"));
    }

    public async ValueTask<Value> Minus(EvalContext context,
        Located<ISynExpr> left, Located<ISynExpr> right)
    {
        Value v1 = await left.Item.Interpret(this, context);
        Value v2 = await right.Item.Interpret(this, context);

        if (v1.IsNumber(out decimal n1) && v2.IsNumber(out decimal n2))
            return Value.CreateNumber(n1 - n2);

        // A date minus a date gives the day difference as a number, e.g. 36 hours apart yields
        // 1.5. A date minus anything else subtracts that many days, coercing the right side to a
        // number.
        if (Coerce.AsDateTime(v1, out DateTimeOffset d1))
        {
            if (Coerce.AsDateTime(v2, out DateTimeOffset d2))
                return Value.CreateNumber(Convert.ToDecimal(d1.Subtract(d2).TotalDays));

            return new DateTimeValue(
                d1.AddDays(-Convert.ToDouble(right.Replace(v2).ForceCoerceToNumber())));
        }

        // Both operands are forced to numbers. A value that cannot be coerced fails at its own
        // operand's location.
        decimal l = left.Replace(v1).ForceCoerceToNumber();
        return Value.CreateNumber(l - right.Replace(v2).ForceCoerceToNumber());
    }

    public async ValueTask<Value> Mod(EvalContext context,
        Located<ISynExpr> left, Located<ISynExpr> right)
    {
        Value lv = await left.Item.Interpret(this, context);
        Value rv = await right.Item.Interpret(this, context);

        // Decimal remainder keeps the dividend's sign, e.g. -7 % 3 is -1, and a zero divisor
        // throws DivideByZeroException.
        if (lv.IsNumber(out decimal ln) && rv.IsNumber(out decimal rn))
            return Value.CreateNumber(ln % rn);

        decimal l = left.Replace(lv).ForceCoerceToNumber();
        decimal r = right.Replace(rv).ForceCoerceToNumber();

        return Value.CreateNumber(l % r);
    }

    public async ValueTask<Value> Negate(EvalContext context,
        Located<ISynExpr> value)
    {
        Value v = await value.Item.Interpret(this, context);
        decimal d = value.Replace(v).ForceCoerceToNumber();

        return Value.CreateNumber(-d);
    }

    public async ValueTask<Value> Not(EvalContext context, Located<ISynExpr> value)
    {
        Value v = await value.Item.Interpret(this, context);

        return Value.CreateBoolean(!value.Replace(v).ForceCoerceToBoolean());
    }

    public async ValueTask<Value> Or(EvalContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        Value lv = await left.Item.Interpret(this, context);
        Located<Value> lval = left.Replace(lv);

        bool result = lval.ForceCoerceToBoolean();

        // The right operand is evaluated only when the left coerces to false. Its side effects and
        // coercion errors are skipped otherwise.
        if (!result)
        {
            Value foo = await right.Item.Interpret(this, context);
            Located<Value> rval = right.Replace(foo);

            result = rval.ForceCoerceToBoolean();
        }

        return Value.CreateBoolean(result);
    }
}
