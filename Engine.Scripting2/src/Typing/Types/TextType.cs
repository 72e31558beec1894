/*
 * Represents the general text type as one shared Instance, visited through VisitText.
 */
namespace Engine.Scripting2.Typing.Types;

using System.Collections.Immutable;

internal class TextType : Tau
{
    public static TextType Instance { get; } = new();

    private TextType()
    {
    }

    public override T Accept<TContext, T>(ITypeVisitor<TContext, T> visitor, TContext context) =>
        visitor.VisitText(context);

    internal override bool IsSingleton => false;

    /// <summary>
    /// Text satisfies only text, the wildcards and an unknown primitive, directly or inside a
    /// nullable or any union case; it does not satisfy number, boolean or date.
    /// </summary>
    internal override bool Satisfies(Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion) =>
        other.IsText() || other.IsAny() || other.IsUnknown() || other.IsUnknownPrimitive() ||
        (other.IsNullable(out var innerNullable) && this.Satisfies(innerNullable, compared, allowImplicitConversion)) ||
        (other.IsUnion(out var otherCases) && otherCases.Any(c => this.Satisfies(c, compared, allowImplicitConversion)));
}
