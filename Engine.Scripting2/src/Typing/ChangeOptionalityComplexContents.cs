#nullable disable
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Typing;

/// <summary>
/// Represents an <see cref="IComplexContents" /> that delegates to another complex contents in all respects except
/// for the <see cref="IsOptional" /> method, and modifies the value it returns.
/// </summary>
internal class ChangeOptionalityComplexContents : IComplexContents
{
	private readonly bool _isOptional;
	
	public ChangeOptionalityComplexContents(IComplexContents original, bool isOptional)
	{
		Original = original;
		_isOptional = isOptional;
	}
	
	public IEnumerable<KeyValuePair<string, Tau>> Members => Original.Members;

	public bool IsOpen => Original.IsOpen;

	public Maybe<Tau> MemberUpperBound => Original.MemberUpperBound;

	public IComplexContents Original { get; }

	/// <summary>
	/// The name is ignored: every member reports the same optionality.
	/// </summary>
	public bool IsOptional(string name) => _isOptional;

	public Maybe<Tau> Member(string name) => Original.Member(name);

	public Maybe<ISynExpr> MemberDefaultValue(string name) => Original.MemberDefaultValue(name);

	public Maybe<string> MemberDocComment(string name) => Original.MemberDocComment(name);
}
