/*
 * Read-only record of named values that also serves as a variable environment, so record members
 * can be looked up like names in scope. Lookups go straight to the wrapped dictionary, which is
 * stored as given rather than copied. CoerceMember fetches a member and converts it, throwing a
 * FunctionException when the member is missing or the converter yields nothing.
 */
using System.Diagnostics.CodeAnalysis;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

internal class Record : IEnvironment<Value>
{
    public static Record Empty { get; } = new(new Dictionary<string, Value>());

    private readonly IReadOnlyDictionary<string, Value> _values;

    public Record(IReadOnlyDictionary<string, Value> values)
    {
        _values = values;
    }

    public IReadOnlyDictionary<string, Value> ToDictionary() => _values;
    public IEnumerable<string> Labels => _values.Keys;

    public bool TryGetMember(string name, [MaybeNullWhen(false)] out Value value) => _values.TryGetValue(name, out value);

    public Maybe<Value> Member(string name) =>
        _values.TryGetValue(name, out var value) ? value.ToSome() : Maybe.None;
    
    public IEnumerable<KeyValuePair<string, Value>> Members => _values;

    Maybe<Value> IEnvironment<Value>.Get(string name) => _values.TryGetValue(name, out var value) ? value : Maybe.None;
    IEnumerable<string> IEnvironment<Value>.KnownNames() => _values.Keys;
}

internal static class RecordExtensions
{
    public static T CoerceMember<T>(this Record record, string name, Func<Value, Maybe<T>> converter)
    {
        if (record.TryGetMember(name, out var value) && converter(value) is var maybe && maybe.TryGetValue(out var result))
            return result;
        throw new FunctionException($"Member '{name}' not found or of incorrect type.");
    }
}
