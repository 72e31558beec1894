/*
 * Extension methods that demand a value of a given kind from a script value. Each returns the
 * result when the Value's own conversion succeeds and otherwise throws a ScriptException located
 * at the value's source position. Most targets have an overload taking a Located value, which
 * forwards its item and location to an overload taking them separately; the function and date
 * forms take only the Located value. Error messages describe the value only as null or as value,
 * never showing its contents.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

internal static class LocatedValueExtensions
{
    public static IFunctionImplementation ForceToFunction(this scoped in Located<Value> value)
    {
        if (value.Item.IsFunction(out var lambda))
            return lambda;
        var spec = GetValueErrorSpecifier(value.Item);
        // The message is built from the Located value itself, so the exception carries the same
        // location that the other overloads pass explicitly.
        throw new ScriptException(value.Replace($"Could not convert {spec} to function"));
    }

    public static Sequence ForceToSequence(this scoped in Located<Value> value) => ForceToSequence(value.Item, value.Location);
    public static Sequence ForceToSequence(this Value value, scoped in Location loc)
    {
        if (value.ToSequence().TryGetValue(out var result))
            return result;
        var spec = GetValueErrorSpecifier(value);
        throw new ScriptException(loc.Replace($"Could not convert {spec} to a sequence"));
    }

    public static string ForceCoerceToText(this scoped in Located<Value> value) => ForceCoerceToText(value.Item, value.Location);
    public static string ForceCoerceToText(this Value value, scoped in Location location)
    {
        if (value.AsText(out var result))
            return result;
        var spec = GetValueErrorSpecifier(value);
        throw new ScriptException(location.Replace($"Could not coerce {spec} to text"));
    }

    public static decimal ForceCoerceToNumber(this scoped in Located<Value> value) => ForceCoerceToNumber(value.Item, value.Location);
    public static decimal ForceCoerceToNumber(this Value value, scoped in Location loc)
    {
        if (value.AsNumber(out var result))
            return result;
        var spec = GetValueErrorSpecifier(value);
        throw new ScriptException(loc.Replace($"Could not coerce {spec} to number"));
    }
    
    public static bool ForceCoerceToBoolean(this scoped in Located<Value> value) => ForceCoerceToBoolean(value.Item, value.Location);
    public static bool ForceCoerceToBoolean(this Value value, scoped in Location loc)
    {
        if (value.AsBoolean(out var result))
            return result;
        var spec = GetValueErrorSpecifier(value);
        throw new ScriptException(loc.Replace($"Could not coerce {spec} to boolean"));
    }

    public static DateTimeOffset ForceCoerceToDateTime(this scoped in Located<Value> value)
    {
        if (value.Item.AsDateTime(out var result))
            return result;
        var spec = GetValueErrorSpecifier(value.Item);
        throw new ScriptException(value.Replace($"Could not coerce {spec} to date"));
    }
    
    /// <summary>
    /// Example: a null value yields "Could not coerce null to number", while any other value yields
    /// "Could not coerce value to number".
    /// </summary>
    private static string GetValueErrorSpecifier(Value value) => value.IsNull() ? "null" : "value";
}
