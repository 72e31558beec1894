/*
 * Name being defined by a TypeDefinition, together with its argument names, each carrying its own
 * location.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Types;

public sealed class TypeName
{
    public TypeName(Located<string> name, IReadOnlyCollection<Located<string>> arguments)
    {
        this.Name = name;
        this.Arguments = arguments;
    }

    public Located<string> Name { get; }

    public IReadOnlyCollection<Located<string>> Arguments { get; }
}
