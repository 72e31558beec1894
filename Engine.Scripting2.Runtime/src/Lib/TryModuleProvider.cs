/*
 * Provides the script function try. It calls a function argument and reports the outcome as a
 * record with error and result fields, so a script error does not propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Lib;

public static class TryModuleProvider
{
    public static Func<IReadOnlyList<Value>, IFunctionCallContext, ValueTask<Value>> Provide(string name)
    {
        return name switch
        {
            "try" => Try,
            _ => throw new InvalidOperationException($"Unable to provide function '{name}'")
        };
    }

    private static async ValueTask<Value> Try(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        if (!args.Any()) throw new FunctionException("Expected at least one argument");

        // Only the first argument is used, and it is called with no arguments; any further
        // arguments are ignored.
        if (!args.First().ToFunction().TryGetValue(out var function)) throw new FunctionException("Expected a function");

        try
        {
            var value = await function.Call(Array.Empty<Value>(), context, function.Signature);
            return Value.Record(new Dictionary<string, Value>
                {
                    { "error", Value.Null },
                    { "result", value }
                });
        }
        catch (ScriptException e)
        {
            // Only ScriptException becomes an error record holding its message; other exceptions
            // still propagate.
            return Value.Record(new Dictionary<string, Value>
                {
                    { "error", Value.CreateText(e.Message) },
                    { "result", Value.Null }
                });
        }
    }
}
