/*
 * Parameter store that holds nothing: writes are discarded and every read returns None, through
 * one shared instance.
 */
namespace Engine.Scripting2.Runtime.Lib.ContextParams;

public class NullContextParams : IContextParams
{
    private NullContextParams()
    {
    }

    public static readonly NullContextParams Instance = new();

    public Maybe<Value> Get(string name) => Maybe.None;

    public void Set(string name, Value value)
    {
    }
}
