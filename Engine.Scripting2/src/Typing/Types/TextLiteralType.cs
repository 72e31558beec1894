/*
 * Represents the type of one text constant; it is compared by exact string equality and enumerated
 * as its quoted script form.
 */
using System.Collections.Immutable;
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Typing.Types;

internal class TextLiteralType : Tau
{
    public TextLiteralType(string value)
    {
        Value = value;
    }

    public string Value { get; }

    public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context) =>
        visitor.VisitTextLiteral(context, this.Value);

    internal override bool CanBeEnumerated()
    {
        return true;
    }

    /// <summary>
    /// Holds the quoted text once built, so later enumerations reuse it instead of escaping the
    /// value again.
    /// </summary>
    private string? _escaped;
    public override IEnumerable<string> EnumerateValues()
    {
        // Wraps the EscapeString output for Value in double quotes.
        if (_escaped == null) _escaped = "\"" + ExpressionParser.EscapeString(this.Value) + "\"";
        yield return _escaped;
        yield break;
    }

    internal override bool IsSingleton => true;

    /// <summary>
    /// Example: literal "a" satisfies literal "a" and general text, but not literal "b". Nullable
    /// and union targets are unwrapped recursively, and the wildcards are accepted.
    /// </summary>
    internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion) =>
        (other.IsTextLiteral(out var otherText) && otherText == this.Value) ||
        (other.IsTextOrUnknownPrimitive()) || other.IsAny() || other.IsUnknown() ||
        (other.IsNullable(out var innerNullable) && this.Satisfies(innerNullable, compared, allowImplicitConversion)) ||
        (other.IsUnion(out var otherCases) && this.SatisfiesUnion(otherCases, compared, allowImplicitConversion));

    private bool SatisfiesUnion(IEnumerable<Tau> cases, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion) => 
        cases.Any(c => this.Satisfies(c, compared, allowImplicitConversion));
}
