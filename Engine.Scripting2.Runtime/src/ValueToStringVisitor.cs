/*
 * Turns script runtime values into display text by visiting each value kind and returning a
 * ValueTask<string>. Scalars are formatted synchronously. Records and sequences arrive with their
 * parts already converted into pending strings, which are awaited one at a time in order and
 * joined with commas. Binary data and functions produce fixed placeholders instead of their
 * contents.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

public class ValueToStringVisitor : IValueVisitor<ValueTask<string>> {
    public static IValueVisitor<ValueTask<string>> Instance { get; } = new ValueToStringVisitor();

    private ValueToStringVisitor() { }

    /// <summary>
    /// Null renders as the empty string, so a null record field shows as just its key followed by a
    /// colon and space.
    /// </summary>
    public ValueTask<string> VisitNull() => "".ToValueTask();

    /// <summary>
    /// Formatting follows the current culture, so the decimal separator may be a comma on some
    /// machines.
    /// </summary>
    public ValueTask<string> Visit(decimal numeric)
        => numeric.ToString(CultureInfo.CurrentCulture).ToValueTask();

    public ValueTask<string> Visit(string text) => text.ToValueTask();

    public ValueTask<string> Visit(bool boolean)
        => (boolean ? "true" : "false")
            .ToValueTask();

    /// <summary>
    /// Uses the default DateTimeOffset format of the current culture, offset included.
    /// </summary>
    public ValueTask<string> Visit(DateTimeOffset dateTime)
        => dateTime.ToString()
            .ToValueTask();

    public async ValueTask<string> Visit(IEnumerable<KeyValuePair<string, ValueTask<string>>> record) {
        // Fields are awaited one after another in enumeration order; an empty record yields "{}",
        // and a field a with text x yields "{a: x}".
        var fieldStrings = await record
            .ToAsyncEnumerable()
            .SelectAwaitWithoutCancellation<KeyValuePair<string, ValueTask<string>>, string>(FieldToString)
            .ToArrayAsync();

        return "{" + string.Join(", ", fieldStrings) + "}";

        static async ValueTask<string> FieldToString(KeyValuePair<string, ValueTask<string>> field) {
            var key = field.Key;
            var value = await field.Value;
            return key + ": " + value;
        }
    }

    public async ValueTask<string> Visit(IAsyncEnumerable<ValueTask<string>> sequence, Tau elementType) {
        // Each element's pending string is awaited in turn, and an empty sequence gives "[]".
        var strings = await sequence.SelectAwaitWithoutCancellation<ValueTask<string>, string>(t => t).ToArrayAsync();
        return "[" + string.Join(", ", strings) + "]";
    }

    public ValueTask<string> Visit(byte[] bytes)
        => new ValueTask<string>($"[in-memory binary data, length = {bytes.Length} bytes]");

    public ValueTask<string> Visit(IStorageReader storageReader, StorageEntryId entryId, int length)
        => new ValueTask<string>($"[stored binary data, length = {length} bytes]");

    public ValueTask<string> Visit(IFunctionImplementation function)
        => new ValueTask<string>("[function]");
}
