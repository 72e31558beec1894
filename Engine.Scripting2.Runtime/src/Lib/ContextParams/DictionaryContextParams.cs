/*
 * In-memory parameter store: set overwrites an existing name, and get returns None for unknown
 * names.
 */
namespace Engine.Scripting2.Runtime.Lib.ContextParams;

public class DictionaryContextParams : IContextParams
{
    readonly Dictionary<string, Value> _dict = new();

    public Maybe<Value> Get(string name) => _dict.GetOrNone(name);

    public void Set(string name, Value value) => _dict[name] = value;
}
