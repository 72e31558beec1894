/*
 * Names a module or function, optionally nested under a parent name, with value equality over
 * name, kind and parent.
 */
#nullable disable
namespace Engine.Scripting2;

public class QualifiedName
{
	public QualifiedName(string name, QualifiedNameType type, Maybe<QualifiedName> parent)
	{
		Name = name;
		Type = type;
		Parent = parent;
	}

	public static QualifiedName Module(string name) => new(name, QualifiedNameType.Module, Maybe.None);
	
	public static QualifiedName Function(string name) => new(name, QualifiedNameType.Function, Maybe.None);
	
	public static QualifiedName Function(string name, QualifiedName parent) => new(name, QualifiedNameType.Function, parent);

	public string Name { get; }
	public QualifiedNameType Type { get; }
	public Maybe<QualifiedName> Parent { get; }

	/// <summary>
	/// Parent is compared through Maybe.Equals, which calls Equals on the parent QualifiedName, so
	/// every ancestor up the chain must match as well.
	/// </summary>
	public override bool Equals(object obj)
	{
		return obj is QualifiedName symbol &&
		       symbol.Name == Name &&
		       symbol.Type == Type &&
		       symbol.Parent.Equals(Parent);
	}

	public override int GetHashCode()
	{
		unchecked
		{
			// Maybe hashes None as 0, so a root name's hash is just its Name and Type hashes
			// XORed.
			return Name.GetHashCode() ^ Type.GetHashCode() ^ Parent.GetHashCode();
		}
	}
}
