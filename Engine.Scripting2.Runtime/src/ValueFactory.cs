/*
 * Offers one shared instance method for each kind of runtime value, delegating to Value's
 * factories or building the concrete value class directly. Binary data can live in memory or be
 * referenced as a storage entry with a known length. A sequence built from a list gets Tau.Nothing
 * as its element type when the list is empty, and Tau.Unknown otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

public sealed class ValueFactory
{
    private ValueFactory()
    {
        
    }

    public static ValueFactory Instance { get; } = new();
    public Value Number(decimal number)
    {
        return Value.CreateNumber(number);
    }
    
    public Value Boolean(bool boolean)
    {
        return Value.CreateBoolean(boolean);
    }
    
    public Value DateTime(System.DateTimeOffset dt)
    {
        return new DateTimeValue(dt);
    }
    
    public Value Text(string text)
    {
        return Value.CreateText(text);
    }
    
    public Value Binary(byte[] bytes)
    {
        return Value.CreateBinary(new InMemoryBinary(bytes));
    }

    /// <summary>
    /// The stored form keeps the reader, entry id and length, and does not read the bytes here.
    /// </summary>
    public Value Binary(IStorageReader storage, StorageEntryId id, int length)
    {
        return Value.CreateBinary(new StoredBinary(id, storage, length));
    }
    
    public Value Function(IFunctionImplementation impl)
    {
        return new FunctionValue(impl);
    }

    public Value Null()
    {
        return Value.Null;
    }

    public Value Record(IReadOnlyDictionary<string,Value> members)
    {
        return Value.CreateRecord(new Record(members));
    }

    public Value Sequence(IAsyncEnumerable<Value> rows, Tau elementType)
    {
        return Value.CreateSequence(new Sequence(rows, elementType));
    }

    public Value Sequence(IReadOnlyList<Value> rows)
    {
        // An empty list has no elements to type, so it is typed as a sequence of Nothing.
        return Value.CreateSequence(new Sequence(rows, rows.Any() ? Tau.Unknown : Tau.Nothing));
    }
}
