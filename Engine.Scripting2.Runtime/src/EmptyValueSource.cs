/*
 * A singleton source that finds no name: every lookup returns None and the factory is ignored.
 */
namespace Engine.Scripting2.Runtime;

public class EmptyValueSource : IValueSource
{
    private EmptyValueSource()
    {
    }

    public static EmptyValueSource Instance { get; } = new();
    
    public Maybe<Value> Get(string name, ValueFactory? factory) => Maybe.None;
}
