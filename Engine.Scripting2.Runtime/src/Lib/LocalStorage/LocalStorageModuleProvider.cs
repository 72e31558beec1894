/*
 * Exposes a key-value local storage to scripts as named functions. Provide maps a function name to
 * a delegate. Each delegate coerces its arguments to text by position (collection, then key, then
 * value), forwards them to the storage taken from the call context's options, and wraps the answer
 * as a script value. Storage calls are awaited. isValidKey works only on its own argument and
 * never touches storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Engine.Scripting2.Runtime.Values;

namespace Engine.Scripting2.Runtime.Lib.LocalStorage;

public static class LocalStorageModuleProvider
{
    /// <summary>
    /// Keys may hold only ASCII letters, digits, dots and underscores, and the anchors force the
    /// whole string to match: "user.name_1" passes, "a-b" fails.
    /// </summary>
    static readonly Regex ValidTextRegex = new Regex(@"^[A-Za-z0-9._]+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);

    public static Func<IReadOnlyList<Value>, IFunctionCallContext, ValueTask<Value>> Provide(string name)
    {
        // An unknown name throws when the function is requested, not when a script later calls it.
        return name switch
        {
            "set" => (args, context) => Set(args, context),
            "get" => (args, context) => Get(args, context),
            "exists" => (args, context) => Exists(args, context),
            "delete" => (args, context) => Delete(args, context),
            "deleteAll" => (args, context) => DeleteAll(args, context),
            "listKeys" => (args, context) => ListKeys(args, context),
            "isValidKey" => (args, context) => IsValidKey(args),
            _ => throw new InvalidOperationException($"Unable to provide function '{name}'")
        };
    }

    private static async ValueTask<Value> Get(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        // A collection or key that cannot be coerced to text becomes the empty string instead of
        // failing, and the other storage functions follow the same rule.
        var collection = Coerce.ToText(args[0]).Otherwise("");
        var key = Coerce.ToText(args[1]).Otherwise("");

        var entry = await context.Options.RequireLocalStorage().Get(collection, key);

        // A missing entry yields the script null value, so scripts can tell absence apart from an
        // entry whose value is empty.
        if (entry == null) return NullValue.Instance;

        // A found entry comes back as a record with two text fields, version and value.
        return Value.CreateRecord(new Record(new Dictionary<string, Value>
        {
            { "version", Value.CreateText(entry.Version) },
            { "value", Value.CreateText(entry.Value) }
        }));
    }

    private static async ValueTask<Value> Set(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        var collection = Coerce.ToText(args[0]).Otherwise("");
        var key = Coerce.ToText(args[1]).Otherwise("");
        var value = Coerce.ToText(args[2]).Otherwise("");

        // The storage's boolean answer is passed through unchanged, as in Exists, Delete and
        // DeleteAll.
        var result = await context.Options.RequireLocalStorage().Set(collection, key, value);
        return Value.CreateBoolean(result);
    }

    private static async ValueTask<Value> Exists(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        var collection = Coerce.ToText(args[0]).Otherwise("");
        var key = Coerce.ToText(args[1]).Otherwise("");

        var result = await context.Options.RequireLocalStorage().Exists(collection, key);
        return Value.CreateBoolean(result);
    }

    private static async ValueTask<Value> Delete(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        var collection = Coerce.ToText(args[0]).Otherwise("");
        var key = Coerce.ToText(args[1]).Otherwise("");

        var result = await context.Options.RequireLocalStorage().Delete(collection, key);

        return Value.CreateBoolean(result);
    }

    private static async ValueTask<Value> DeleteAll(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        var collection = Coerce.ToText(args[0]).Otherwise("");

        var result = await context.Options.RequireLocalStorage().DeleteAll(collection);

        return Value.CreateBoolean(result);
    }

    private static async ValueTask<Value> ListKeys(IReadOnlyList<Value> args, IFunctionCallContext context)
    {
        var collection = Coerce.ToText(args[0]).Otherwise("");

        var keys = await context.Options.RequireLocalStorage().ListKeys(collection);

        // Each key becomes a text value, and ToArray materializes them before wrapping, so an
        // empty key list gives an empty sequence.
        var seq = keys.Select(Value.CreateText);

        var asValue = Value.CreateSequence(seq.ToArray());

        return asValue;
    }

    private static ValueTask<Value> IsValidKey(IReadOnlyList<Value> args)
    {
        var text = Coerce.ToText(args[0]);

        // Unlike the storage functions, a non-text argument here is an error rather than being
        // treated as empty.
        if (!text.TryGetValue(out var theText))
        {
            throw new ArgumentException("Expected a text value");
        }

        // A key must be 1 to 254 characters long, so a 255-character key is rejected before the
        // pattern is tried.
        if (string.IsNullOrEmpty(theText) || theText.Length >= 255)
        {
            // Results are wrapped in completed ValueTasks because nothing here is asynchronous.
            return new ValueTask<Value>(Value.CreateBoolean(false));
        }

        return new ValueTask<Value>(Value.CreateBoolean(ValidTextRegex.IsMatch(theText)));
    }
}
