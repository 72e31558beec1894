/*
 * Serialises runtime values to System.Text.Json nodes. Primitives map to JSON values, records to
 * objects and sequences to arrays, with child conversions awaited one after another in their
 * original order. Inline byte arrays and stored binary entries both become base64 strings, so the
 * JSON doesn't tell them apart. Function values can't be represented and throw.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Engine.Scripting2.Runtime.Util;

namespace Engine.Scripting2.Runtime;

public class ValueToJsonVisitor : IValueVisitor<ValueTask<JsonNode?>>
{
    /// <summary>
    /// The cast to string? selects the string overload of JsonValue.Create for the null.
    /// </summary>
    public ValueTask<JsonNode?> VisitNull() => JsonValue.Create((string?)null).ToValueTask<JsonNode?>();
    public ValueTask<JsonNode?> Visit(decimal numeric) => JsonValue.Create(numeric).ToValueTask<JsonNode?>();
    public ValueTask<JsonNode?> Visit(string text) => JsonValue.Create(text).ToValueTask<JsonNode?>();
    public ValueTask<JsonNode?> Visit(bool boolean) => JsonValue.Create(boolean).ToValueTask<JsonNode?>();
    public ValueTask<JsonNode?> Visit(DateTimeOffset dateTime) => JsonValue.Create(dateTime).ToValueTask<JsonNode?>();

    public async ValueTask<JsonNode?> Visit(
        IEnumerable<KeyValuePair<string, ValueTask<JsonNode?>>> record)
    {
        var values = await record
            .ToAsyncEnumerable()
            .SelectAwaitWithoutCancellation(p => p.SelectAwaitValue(x => x))
            .ToArrayAsync();

        return new JsonObject(values);
    }

    public async ValueTask<JsonNode?> Visit(
        IAsyncEnumerable<ValueTask<JsonNode?>> sequence,
        Typing.Tau elementType)
    {
        var elements = await sequence
            .SelectAwaitWithoutCancellation(t => t)
            .ToArrayAsync();

        return new JsonArray(elements);
    }

    public ValueTask<JsonNode?> Visit(byte[] bytes)
    {
        var base64 = Convert.ToBase64String(bytes);
        return new ValueTask<JsonNode?>(JsonValue.Create(base64));
    }

    public async ValueTask<JsonNode?> Visit(IStorageReader storageReader, StorageEntryId entryId, int length)
    {
        // The whole entry is buffered in memory before encoding, so its size bounds memory use
        // here.
        using var stream = await storageReader.Read(entryId);
        using var memoryStream = new MemoryStream();
        await stream.CopyToAsync(memoryStream);
        return JsonValue.Create(Convert.ToBase64String(memoryStream.ToArray()));
    }

    public ValueTask<JsonNode?> Visit(IFunctionImplementation function)
    {
        // Throwing rather than returning a node means a single function anywhere inside a record
        // or sequence fails the whole conversion.
        throw new FunctionException("Function values cannot be converted to JSON.");
    }
}
