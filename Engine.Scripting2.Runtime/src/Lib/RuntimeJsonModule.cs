/*
 * Gives scripts JSON text conversion in both directions. Serialize walks a Value with
 * ValueToJsonVisitor and writes the resulting node as text. The deserialize entry points share
 * DoDeserializeImpl, which parses text into a Value, normalizes it toward the return type declared
 * in the function's signature, then checks it against that type. They differ only in the narrow
 * flag passed to normalization, and TryDeserialize also turns any failure into null.
 */
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Engine.Scripting2.Lib.Modules.Json;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Lib;

internal class RuntimeJsonModule : IJsonModuleImplementation<Value>
{
    private static async ValueTask<Value> SerializeImpl(Value value)
    {
        var visitor = new ValueToJsonVisitor();
        var jsonNode = await value.Accept(visitor);
        // A null node from the visitor is written as the JSON literal null, so the result is text
        // in either case.
        var serializedString = jsonNode?.ToJsonString() ?? "null";
        
        return Value.CreateText(serializedString);
    }

    public Value Serialize(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, ValueTask<Value>>) SerializeImpl, signature));

    private static async ValueTask<Value> DoDeserializeImpl(Value serializedValue, IEnvironment<TypeConstructor> universe,
        IFunctionSignature signature, bool narrow)
    {
        // The target type is the signature's return type, so the script-level declaration of the
        // function decides what shape the data must take.
        var type = signature.ReturnType;
        // Non-text input fails with FunctionException before any parsing.
        if (!Coerce.AsText(serializedValue, out var data))
        {
            throw new FunctionException("Invalid data");
        }

        var parsedValue = ReadInput(data);
        var normalizedValue = await TypeNormalizer.Normalize(parsedValue, type, narrow, universe);
        
        // The normalized result is checked against the type. On a mismatch, up to three
        // differences are listed one per line in the error, with a bare message when none are
        // found.
        if (!await normalizedValue.Satisfies(type))
        {
            var difference = (await normalizedValue.ToType()).FindDifferences(type);
            if (difference.Any())
            {
                throw new InvalidDataException($"Data was not of expected type.{Environment.NewLine}" +
                                               string.Join(Environment.NewLine, difference.Take(3)
                                                   .Select(d => d.ToString())));
            }

            throw new InvalidDataException("Data was not of expected type");
        }

        return normalizedValue;
    }

    private static async ValueTask<Value> DeserializeImpl(Value serializedValue, IEnvironment<TypeConstructor> universe, IFunctionSignature signature)
        => await DoDeserializeImpl(serializedValue, universe, signature, false);

    private static Value ReadInput(string data)
    {
        var json = Encoding.UTF8.GetBytes(data);
        var readOnlySpan = new ReadOnlySpan<byte>(json);
        // The string is encoded to UTF-8 bytes because Utf8JsonReader reads bytes, not characters.
        return JsonToValueConverter.Convert(new Utf8JsonReader(readOnlySpan));
    }

    public Value Deserialize(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, IEnvironment<TypeConstructor>, IFunctionSignature, ValueTask<Value>>) DeserializeImpl, signature));

    /// <summary>
    /// Passes narrow as true to TypeNormalizer.Normalize and is otherwise identical to
    /// DeserializeImpl.
    /// </summary>
    private static async ValueTask<Value> DeserializeNarrowImpl(Value serializedValue, IEnvironment<TypeConstructor> universe, IFunctionSignature signature)
        => await DoDeserializeImpl(serializedValue, universe, signature, true);

    public Value DeserializeNarrow(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, IEnvironment<TypeConstructor>, IFunctionSignature, ValueTask<Value>>) DeserializeNarrowImpl, signature));

    private static async ValueTask<Value> TryDeserializeImpl(Value serializedValue, IEnvironment<TypeConstructor> universe, IFunctionSignature signature)
    {
        try
        {
            // Every exception is caught here, so non-text input, input that fails to parse and
            // type mismatches all yield Value.Null instead of an error.
            return await DoDeserializeImpl(serializedValue, universe, signature, false);
        }
        catch
        {
            return Value.Null;
        }
    }
    public Value TryDeserialize(IFunctionSignature signature) => new FunctionValue(
        HostedLibraryImplementer.Implement((Func<Value, IEnvironment<TypeConstructor>, IFunctionSignature, ValueTask<Value>>)TryDeserializeImpl, signature));
}
