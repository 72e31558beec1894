/*
 * Represents the type of one boolean constant. Only two instances exist, True and False, and Get
 * picks between them, so a literal type can be compared by reference as well as by Value.
 */
namespace Engine.Scripting2.Typing.Types;

using System.Collections.Immutable;

internal class BooleanLiteralType : Tau
{
    public static readonly BooleanLiteralType True = new(true);
    public static readonly BooleanLiteralType False = new(false);

    private BooleanLiteralType(bool value)
    {
        this.Value = value;
    }

    public static BooleanLiteralType Get(bool value) => value ? True : False;

    public bool Value { get; }

    public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context) =>
        visitor.VisitBooleanLiteral(context, this.Value);

    internal override bool CanBeEnumerated()
    {
        return true;
    }

    /// <summary>
    /// Yields the constant as the script text true or false, a single item, which matches
    /// IsSingleton being true.
    /// </summary>
    public override IEnumerable<string> EnumerateValues()
    {
        yield return this.Value ? "true" : "false";
    }

    internal override bool IsSingleton => true;

    /// <summary>
    /// Holds for the same literal only: True satisfies the true literal but not the false one. It
    /// also satisfies the general boolean, Text and wildcard types, and unwraps nullable and union
    /// targets recursively; allowImplicitConversion is only passed along.
    /// </summary>
    internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion) =>
        (other.IsBooleanLiteral(out var otherValue) && otherValue == this.Value) ||
        other.IsBooleanOrUnknownPrimitive() || other.IsText() || other.IsAny() || other.IsUnknown() ||
        (other.IsNullable(out var innerNullable) && this.Satisfies(innerNullable, compared, allowImplicitConversion)) ||
        (other.IsUnion(out var otherCases) && otherCases.Any(c => this.Satisfies(c, compared, allowImplicitConversion)));
}
