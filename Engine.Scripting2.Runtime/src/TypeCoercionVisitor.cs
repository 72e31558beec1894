/*
 * Converts a value to a target type by visiting that type with the value as context, returning
 * None when no conversion applies. Primitive targets use the Coerce helpers. Literal types also
 * require the converted value to equal the literal. Nullable types pass null through and coerce
 * anything else to the inner type. References are resolved and then visited again with the same
 * value. Any, unknown, union and type-variable targets return the value unchanged. Function,
 * record, sequence, queryable and void targets return None.
 */
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Typing.Types;
using System.Buffers.Text;

namespace Engine.Scripting2.Runtime;

/// <summary>
/// Attempts to coerce a given value into the target type
/// </summary>
internal class TypeCoercionVisitor : ITypeVisitor<Value, Maybe<Value>>
{
    /// <summary>
    /// Private, so the shared Instance is the only instance.
    /// </summary>
    private TypeCoercionVisitor()
    {
        // Use singleton instance
    }

    public Maybe<Value> VisitAny(Value context)
    {
        return context;
    }

    public static TypeCoercionVisitor Instance { get; } = new();

    public Maybe<Value> VisitBinary(Value context)
    {
        if (context.ToBinary().IsSome)
        {
            return context;
        }

        // Text holding valid Base64 is decoded into an in-memory binary value. Other text, and
        // non-text values that are not already binary, yield None.
        if (context.IsText(out var text)
            && TryGetBase64String(text, out var bytes))
        {
            return new BinaryValue(new InMemoryBinary(bytes));
        }

        return Maybe.None;
    }

    private static bool TryGetBase64String(string text, out byte[] value)
    {
        // Assigned up front so the out parameter has a value on the false path.
        value = [];

        // The validity check comes first, so invalid text returns false and never reaches
        // Convert.FromBase64String.
        if (Base64.IsValid(text))
        {
            value = Convert.FromBase64String(text);
            return true;
        }

        return false;
    }

    public Maybe<Value> VisitBoolean(Value context)
    {
        var value = Coerce.ToBoolean(context);

        return value.Select(Value.CreateBoolean);
    }

    public Maybe<Value> VisitDate(Value context)
    {
        var value = Coerce.ToDateTime(context);

        return value.Select<Value>(d => new DateTimeValue(d));
    }

    public Maybe<Value> VisitFunction(Value context, IFunctionSignature signature)
    {
        return Maybe.None;
    }

    public Maybe<Value> VisitNull(Value context)
    {
        if (context.IsNull())
        {
            return context;
        }

        return Maybe.None;
    }

    public Maybe<Value> VisitNullable(Value context, Tau inner, Nullness nullness)
    {
        // Null short-circuits to the shared null value. Example: a number checked against a
        // nullable text type falls through and is coerced as text.
        if (context.IsNull())
        {
            return NullValue.Instance;
        }

        return inner.Accept(this, context);
    }

    public Maybe<Value> VisitNumber(Value context)
    {
        var value = Coerce.ToNumber(context);

        return value.Select(Value.CreateNumber);
    }

    public Maybe<Value> VisitQueryable(Value context, Tau translator, Tau rowType)
    {
        return Maybe.None;
    }

    public Maybe<Value> VisitRecord(Value context, IComplexContents contents)
    {
        return Maybe.None;
    }

    public Maybe<Value> VisitReference(Value context, string name, Maybe<TypeNamespace> module, IReadOnlyList<Tau> arguments, IEnvironment<TypeConstructor> universe, IEnvironment<ITypeContainer> modules)
    {
        // If the reference cannot be resolved against the universe and modules the result is None.
        // Otherwise the resolved type is coerced with the same value.
        return Tau.TraverseReference(name, module, arguments, universe, modules)
            .Bind(t => t.Accept(this, context));
    }

    public Maybe<Value> VisitSequence(Value context, Tau elementType, bool isLazy)
    {
        return Maybe.None;
    }

    public Maybe<Value> VisitText(Value context)
    {
        var value = Coerce.ToText(context);
        return value.Select(Value.CreateText);
    }

    public Maybe<Value> VisitTextLiteral(Value context, string value)
    {
        var text = Coerce.ToText(context);

        // Keeps the coerced text only if it equals the literal, so text "b" against the literal
        // type "a" gives None.
        text = text.Where(v => v == value);

        return text.Select(Value.CreateText);
    }

    public Maybe<Value> VisitBooleanLiteral(Value context, bool value)
    {
        var boolean = Coerce.ToBoolean(context);

        // As with text literals, a coerced boolean that differs from the literal gives None.
        boolean = boolean.Where(v => v == value);

        return boolean.Select(Value.CreateBoolean);
    }

    public Maybe<Value> VisitUnion(Value context, IReadOnlyCollection<Tau> cases, Maybe<Tau> caseJoin)
    {
        // A union target takes the value unchanged, without checking it against any case.
        return context;
    }

    public Maybe<Value> VisitUnknown(Value context)
    {
        return context;
    }

    public Maybe<Value> VisitUnknownPrimitive(Value context)
    {
        return context;
    }

    public Maybe<Value> VisitVariable(Value context, string name, TypeVariableScope scope)
    {
        return context;
    }

    public Maybe<Value> VisitVoid(Value context)
    {
        return Maybe.None;
    }
}
