/*
 * Holds an immutable string as a runtime value whose only conversion is to text. Null or empty
 * input shares one cached instance, so the stored text is never null. Equality and hashing follow
 * the string's ordinal content, and type checks treat the value as a text literal.
 */
using Engine.Scripting2.Typing;
using System.Diagnostics.CodeAnalysis;

namespace Engine.Scripting2.Runtime.Values;

internal sealed class TextValue : Value
{
    /// <summary>
    /// Shared by every Create call given null or "", which is why Value returns "" rather than
    /// null.
    /// </summary>
    private static readonly TextValue EmptyValue = new("");
    private readonly string _text;
    private TextValue(string text) => _text = text;
    public string Value => _text;
    public static TextValue Create(string text) => string.IsNullOrEmpty(text) ? EmptyValue : new TextValue(text);

    public override T Accept<T>(IValueVisitor<T> visitor) => visitor.Visit(_text);
    public override T Accept<T>(ITopDownValueVisitor<T> visitor) => visitor.Visit(_text);
    public override bool IsText([NotNullWhen(true)] out string? text)
    {
        text = _text;
        return true;
    }
    public override bool IsPrimitive() => true;
    internal override Maybe<bool> ToBoolean() => Maybe.None;
    internal override Maybe<decimal> ToNumber() => Maybe.None;
    internal override Maybe<string> ToText() => _text;
    internal override Maybe<Binary> ToBinary() => Maybe.None;
    internal override Maybe<Record> ToRecord() => Maybe.None;
    internal override Maybe<DateTimeOffset> ToDateTime() => Maybe.None;
    internal override Maybe<Queryable> ToQueryable() => Maybe.None;
    internal override Maybe<Sequence> ToSequence() => Maybe.None;
    internal override Maybe<IFunctionImplementation> ToFunction() => Maybe.None;
    public override ValueTask<Tau> ToType() => ValueTask.FromResult(Tau.Text);
    /// <summary>
    /// String == compares ordinally and case-sensitively, matching the string hash used below, so
    /// equal values hash alike.
    /// </summary>
    public override bool Equals(object? obj) => obj is TextValue tv && tv._text == _text;
    public override int GetHashCode() => _text.GetHashCode();
    /// <summary>
    /// Checked as a literal of this exact text with implicit conversion allowed, so types naming
    /// the specific literal can match as well as plain Text.
    /// </summary>
    public override ValueTask<bool> Satisfies(Tau type) => new(Tau.TextLiteral(_text).Satisfies(type, allowImplicitConversion: true));
}
