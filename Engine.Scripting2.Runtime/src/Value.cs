/*
 * Defines the abstract base for every runtime value. Its static factories pick the concrete value
 * class for each kind. Abstract conversions return Maybe results. The virtual Is* probes answer
 * false with default outputs unless a subclass overrides them. Visitors reach the concrete kind
 * through Accept, and printing runs a value-to-expression visitor and then a print interpreter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Printing;
using Engine.Scripting2.Syntax;
using RecordValue = Engine.Scripting2.Runtime.Values.RecordValue;

namespace Engine.Scripting2.Runtime;

public abstract class Value
{
    /// <summary>
    /// CreateBoolean hands out these two instances, so every boolean made through it shares one of
    /// two objects instead of allocating.
    /// </summary>
    public static readonly Value True = new BooleanValue(true);
    public static readonly Value False = new BooleanValue(false);

    /// <summary>
    /// IsNull compares by reference, so a null value only counts as null if it is this instance.
    /// </summary>
    public static Value Null => NullValue.Instance;

    public static Value CreateBoolean(bool value) => value ? True : False;

    public static Value CreateText(string text) => TextValue.Create(text);

    public static Value CreateNumber(decimal number) => NumericValue.Create(number);

    public static Value CreateDateTime(DateTimeOffset dto) => new DateTimeValue(dto);

    internal static Value CreateBinary(Binary binary) => new BinaryValue(binary);

    /// <summary>
    /// A public entry point that wraps the dictionary in a Record before building the value.
    /// </summary>
    public static Value Record(IReadOnlyDictionary<string, Value> record) => CreateRecord(new Record(record));

    internal static Value CreateRecord(Record record) => new RecordValue(record);

    public static Value CreateSequence(IAsyncEnumerable<Value> sequence, Tau elementType) => new SequenceValue(new Sequence(sequence, elementType));
    /// <summary>
    /// Sequences created without an element type get Tau.Unknown as their element type.
    /// </summary>
    public static Value CreateSequence(IReadOnlyList<Value> sequence) => new SequenceValue(new Sequence(sequence, Tau.Unknown));
    public static Value CreateSequence(IAsyncEnumerable<Value> sequence) => new SequenceValue(new Sequence(sequence, Tau.Unknown));
    internal static Value CreateSequence(Sequence sequence) => new SequenceValue(sequence);

    /// <summary>
    /// Each conversion returns a Maybe, so a value can report that it has no such form instead of
    /// throwing.
    /// </summary>
    internal abstract Maybe<bool> ToBoolean();

    internal abstract Maybe<string> ToText();

    internal abstract Maybe<decimal> ToNumber();

    internal abstract Maybe<Binary> ToBinary();

    internal abstract Maybe<Sequence> ToSequence();

    internal abstract Maybe<Record> ToRecord();

    internal abstract Maybe<IFunctionImplementation> ToFunction();

    internal abstract Maybe<Queryable> ToQueryable();

    internal abstract Maybe<DateTimeOffset> ToDateTime();

    public abstract ValueTask<Tau> ToType();

    public abstract ValueTask<bool> Satisfies(Tau type);

    public abstract T Accept<T>(IValueVisitor<T> visitor);

    public abstract T Accept<T>(ITopDownValueVisitor<T> visitor);

    public abstract bool IsPrimitive();

    /// <summary>
    /// With no alias, the environment is empty. With an alias such as "x", it holds one binding
    /// from "x" to this value.
    /// </summary>
    public virtual IEnvironment<Value> ToEnvironment(in Maybe<string> alias)
    {
        if(!alias.TryGetValue(out var name))
        {
            return EmptyEnvironment<Value>.Instance;
        }

        return new SingletonEnvironment<Value>(name, this);
    }

    /// <summary>
    /// The expression visitor may give None, and then nothing is printed. Otherwise the expression
    /// is printed with an empty starting context at the target width, which defaults to 36.
    /// </summary>
    public async ValueTask<Maybe<string>> ToPrintedExpression(int targetWidth = 36)
    {
        return (await this.Accept(ValueToExpressionVisitor.Instance))
            .Select(x => x.Interpret(PrintInterpreter.Instance, new PrintContext("")).ToString(targetWidth));
    }

    /// <summary>
    /// These probes default to false, with a null, zero, false or MinValue output. A subclass
    /// overrides only the probe for its own kind.
    /// </summary>
    public virtual bool IsText([NotNullWhen(true)] out string? text)
    {
        text = null;
        return false;
    }

    public virtual bool IsNumber(out decimal number)
    {
        number = 0;
        return false;
    }

    public virtual bool IsBoolean(out bool boolean)
    {
        boolean = false;
        return false;
    }

    public virtual bool IsDateTime(out DateTimeOffset datetime)
    {
        datetime = DateTimeOffset.MinValue;
        return false;
    }

    public virtual bool IsBinary([NotNullWhen(true)] out Binary? binary)
    {
        binary = null;
        return false;
    }

    public virtual bool IsFunction([NotNullWhen(true)] out IFunctionImplementation? function)
    {
        function = null;
        return false;
    }

    public virtual bool IsQueryable([NotNullWhen(true)] out Queryable? queryable)
    {
        queryable = null;
        return false;
    }

    public virtual bool IsRecord([NotNullWhen(true)] out IReadOnlyDictionary<string, Value>? dictionary)
    {
        dictionary = null;
        return false;
    }

    /// <summary>
    /// This overload only answers whether the value is a sequence, without handing out its
    /// elements.
    /// </summary>
    public virtual bool IsSequence() => false;

    public virtual bool IsSequence([NotNullWhen(true)] out IAsyncEnumerable<Value>? values)
    {
        values = null;
        return false;
    }

    public virtual bool IsMaterializedSequence([NotNullWhen(true)] out IReadOnlyList<Value>? values)
    {
        values = null;
        return false;
    }
}

public static class ValueExtensions
{
    /// <summary>
    /// Null is tested by reference identity against the single shared null instance.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsNull(this Value value) => ReferenceEquals(value, Value.Null);
}
