/*
 * Binds an identifier to a new type: Apply returns environment.Extend with Identifier mapped to
 * NewType.
 */
namespace Engine.Scripting2.Typing;

public class TypingEvolution : ITypingEvolution
{
	public TypingEvolution(string identifier, Tau newType)
	{
		Identifier = identifier;
		NewType = newType;
	}

	public string Identifier { get; }

	public Tau NewType { get; }

	public IEnvironment<Tau> Apply(IEnvironment<Tau> environment)
	{
		return environment.Extend(Identifier, NewType);
	}
}
