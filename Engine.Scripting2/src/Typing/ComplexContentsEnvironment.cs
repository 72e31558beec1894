#nullable disable
namespace Engine.Scripting2.Typing;

// An environment that provides lazy names from a complex contents.
internal class ComplexContentsEnvironment : IEnvironment<Tau>
{
	private readonly IComplexContents _contents;
	private readonly bool _hideOptionals;
	
	public ComplexContentsEnvironment(IComplexContents contents, bool hideOptionals)
	{
		_contents = contents;
		_hideOptionals = hideOptionals;
	}
	
	// Obtains the type of the member by the specified name.
	public Maybe<Tau> Get(string name) => _contents.Member(name).Where(_ => !_hideOptionals || !_contents.IsOptional(name));
	
	// Returns all of the names of the members, in order.
	public IEnumerable<string> KnownNames() => _contents.Members.Select(p => p.Key);
}
