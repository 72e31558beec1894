namespace Engine.Scripting2.Typing;

/// <summary>
/// Immutable; the With methods return a copy with one value changed and keep the other two.
/// </summary>
public class Symbol(Tau type, Origin origin, string docComment)
{
	public string DocComment { get; } = docComment;
	public Tau Type { get; } = type;
	public Origin Origin { get; } = origin;


	/// <summary>
	/// A live symbol holds a lazy sequence, which is consumed when it is read.
	/// </summary>
	public bool IsLive() => Type.IsLazySequence(out _);

	public Symbol WithType(Tau newType)
	{
		return new(newType, Origin, DocComment);
	}

	public Symbol WithOrigin(Origin newOrigin)
	{
		return new(Type, newOrigin, DocComment);
	}
}

public static class TauSymbolExtensions
{
	/// <summary>
	/// Without a doc comment the symbol gets an empty string, never null.
	/// </summary>
	public static Symbol ToSymbol(this Tau type, Origin origin) => new(type, origin, "");
	public static Symbol ToSymbol(this Tau type, Origin origin, string docComment) => new(type, origin, docComment);
}
