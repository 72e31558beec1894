/*
 * Pairs a name with a symbol, printed as "name: type name" from that symbol.
 */
namespace Engine.Scripting2.Typing;

public class TypeHint(string name, Symbol type)
{
    public string Name { get; } = name;
    public Symbol Type { get; } = type;
    public override string ToString()
    {
        return $"{Name}: {Type.Type.Name}";
    }
}
