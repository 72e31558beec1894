/*
 * Supplies the get and set functions of the context-params library by name; they read and write
 * the parameters on the call context. Any other name throws.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Lib.ContextParams;

public class ContextParamsModuleProvider
{
    public static ContextParamsModuleProvider Instance { get; } = new();

    private ContextParamsModuleProvider()
    {
    }

    public Func<IReadOnlyList<Value>, IFunctionCallContext, ValueTask<Value>> Provide(string name) =>
        name switch
        {
            "get" => Get,
            "set" => Set,
            _ => throw new InvalidOperationException($"Unable to provide function '{name}'"),
        };

    async ValueTask<Value> Get(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        // A key that does not coerce to text yields null instead of an error, and a missing key
        // also reads as null.
        if (!Coerce.ToText(args[0]).TryGetValue(out var key))
        {
            return Value.Null;
        }

        return context.ContextParams.Get(key).Otherwise(Value.Null);
    }

    async ValueTask<Value> Set(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        // Set with a non-text key stores nothing; set always returns null.
        if (!Coerce.ToText(args[0]).TryGetValue(out var key))
        {
            return Value.Null;
        }
        var value = args[1];
        context.ContextParams.Set(key, value);
        return Value.Null;
    }
}
