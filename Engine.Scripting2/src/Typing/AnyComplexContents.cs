#nullable disable
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Typing;

// A singleton implementation of IComplexContents that is open, and returns "Any" for a type upper bound for all members.
// Memberless and suitable for use as a canned solution for unknown objects or unconstrained row variables.
internal class AnyComplexContents : IComplexContents
{
	private AnyComplexContents() {}

	public static IComplexContents Instance { get; } = new AnyComplexContents();

	public bool IsOptional(string name) => false;

	public Maybe<Tau> MemberUpperBound => Maybe.None;

	public IEnumerable<KeyValuePair<string, Tau>> Members => Enumerable.Empty<KeyValuePair<string, Tau>>();

	public bool IsOpen => true;

	/// <summary>
	/// Every name resolves to Any, even though Members is empty.
	/// </summary>
	public Maybe<Tau> Member(string name) => Tau.Any;

	public Maybe<ISynExpr> MemberDefaultValue(string name) => Maybe.None;

	public Maybe<string> MemberDocComment(string name) => Maybe.None;
}
