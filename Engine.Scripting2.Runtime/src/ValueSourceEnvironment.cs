/*
 * Adapts an IValueSource to an environment: each lookup asks the source for the name and builds
 * values through the shared ValueFactory, and no names are ever listed as known.
 */
using System.Collections.Generic;

namespace Engine.Scripting2.Runtime;

internal class ValueSourceEnvironment : IEnvironment<Value>
{
    private readonly IValueSource _source;

    public ValueSourceEnvironment(IValueSource source)
    {
        _source = source;
    }

    public Maybe<Value> Get(string name)
    {
        return _source.Get(name, ValueFactory.Instance);
    }

    public IEnumerable<string> KnownNames()
    {
        yield break;
    }
}
