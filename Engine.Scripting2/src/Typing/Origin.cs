/*
 * Marks where a binding or type came from: outer origins by tag, local, parameter and bound
 * origins by source location, module origins by module name, and builtin and unknown origins as
 * single shared instances.
 */
using System.Diagnostics.CodeAnalysis;
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Typing;

/// <summary>
/// The protected constructor lets only subclasses create origins.
/// </summary>
public abstract class Origin
{
    protected Origin()
    {
    }
}

public class OuterOrigin : Origin
{
    public OuterOrigin(string tag)
    {
        Tag = tag;
    }

    public string Tag { get; }
}

public class LocalOrigin : Origin
{
    public LocalOrigin(Location location)
    {
        Location = location;
    }

    public Location Location { get; }
}

public class BuiltinOrigin : Origin
{
    /// <summary>
    /// The private constructor leaves Instance as the one builtin origin, so it can be compared by
    /// reference.
    /// </summary>
    private BuiltinOrigin()
    {
    }

    public static BuiltinOrigin Instance { get; } = new();
}

public class ParameterOrigin : Origin
{
    public ParameterOrigin(Location location)
    {
        Location = location;
    }

    public Location Location { get; }
}

public class UnknownOrigin : Origin
{
    private UnknownOrigin()
    {
    }

    public static UnknownOrigin Instance { get; } = new();
}

public class BoundOrigin : Origin
{
    public BoundOrigin(Location location)
    {
        Location = location;
    }

    public Location Location { get; }
}

public class ModuleOrigin : Origin
{
    public ModuleOrigin(string moduleName)
    {
        ModuleName = moduleName;
    }

    public string ModuleName { get; }
}
