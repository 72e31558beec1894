/*
 * Rewrites a value tree so that in-memory byte arrays are written to storage and replaced by
 * binary values that point at the stored entry. Each Visit returns None when nothing beneath the
 * value changed, and Some with a rebuilt value otherwise. This lets a parent copy a record or list
 * only once a child has really changed. Before visiting a child, MayChange runs a cheap
 * synchronous pass that skips subtrees holding no byte arrays or async sequences.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

internal sealed class ValueRewriterVisitor : ITopDownValueVisitor<ValueTask<Maybe<Value>>>
{
    private readonly IStorageWriter _writer;
    private readonly IStorageReader _reader;

    public ValueRewriterVisitor(IStorageWriter writer, IStorageReader reader)
    {
        _writer = writer;
        _reader = reader;
    }

    public ValueTask<Maybe<Value>> VisitNull() => new(Maybe.None);
    public ValueTask<Maybe<Value>> Visit(decimal numeric) => new(Maybe.None);
    public ValueTask<Maybe<Value>> Visit(string text) => new(Maybe.None);
    public ValueTask<Maybe<Value>> Visit(bool boolean) => new(Maybe.None);
    public ValueTask<Maybe<Value>> Visit(System.DateTimeOffset dateTime) => new(Maybe.None);
    public ValueTask<Maybe<Value>> Visit(IStorageReader storageReader, StorageEntryId entryId, int length) => new(Maybe.None);
    public ValueTask<Maybe<Value>> Visit(IFunctionImplementation function) => new(Maybe.None);

    public async ValueTask<Maybe<Value>> Visit(byte[] bytes)
    {
        // Without both a writer and a reader no stored binary can be built, so the bytes stay
        // inline and the parent keeps its original value.
        if (_writer is null || _reader is null) return Maybe.None;

        // The whole array goes into one entry, and its length is recorded on the StoredBinary.
        var entry = await _writer.Write(w => w.Write(bytes, 0, bytes.Length));
        return Value.CreateBinary(new StoredBinary(entry.Id, _reader, bytes.Length));
    }

    public async ValueTask<Maybe<Value>> Visit(IReadOnlyDictionary<string, Value> record)
    {
        // When the stack is nearly exhausted, Task.Yield makes the rest of this method run as an
        // asynchronous continuation, so deeply nested records do not overflow.
        if (!RuntimeHelpers.TryEnsureSufficientExecutionStack()) await Task.Yield();

        Dictionary<string, Value>? changed = null;
        foreach (var member in record)
        {
            // The dictionary is copied on the first changed member only; for {a: 1, b: bytes}, a
            // is skipped by MayChange, b maps to a stored binary, and the copy has b overwritten
            // while a keeps its original value.
            if (MayChange(member.Value) 
                && (await member.Value.Accept(this)).TryGetValue(out var mapped))
                (changed ??= record.ToDictionary(p => p.Key, p => p.Value))[member.Key] = mapped;
        }
        return changed is null ? Maybe.None : (Value)new Runtime.Values.RecordValue(new Record(changed));
    }

    public async ValueTask<Maybe<Value>> Visit(IAsyncEnumerable<Value> sequence, Tau elementType)
    {
        if (!RuntimeHelpers.TryEnsureSufficientExecutionStack()) await Task.Yield();

        var rows = new List<Value>();
        await foreach (var row in sequence)
            rows.Add(MayChange(row) ? (await row.Accept(this)).Otherwise(row) : row);
        // Always returns Some, even when no element changed, and the rebuilt sequence carries
        // Tau.Unknown instead of the given element type.
        return (Value)new Runtime.Values.SequenceValue(new Sequence(rows, Tau.Unknown));
    }

    public async ValueTask<Maybe<Value>> Visit(IReadOnlyList<Value> sequence, Tau elementType)
    {
        if (!RuntimeHelpers.TryEnsureSufficientExecutionStack()) await Task.Yield();

        List<Value>? changed = null;
        for (int i = 0; i < sequence.Count; i++)
        {
            if (MayChange(sequence[i])
                && (await sequence[i].Accept(this)).TryGetValue(out var mapped))
                (changed ??= sequence.ToList())[i] = mapped;
        }
        return changed is null
            ? Maybe.None
            : (Value)new Runtime.Values.SequenceValue(new Sequence(changed, Tau.Unknown));
    }

    // True if visiting this value could possibly produce a Some — false if it certainly returns None,
    // so we can skip the visit entirely. Conservative: anything containing bytes may change.
    private static bool MayChange(Value value) => value.Accept(MayChangeVisitor.Instance);

    private sealed class MayChangeVisitor : ITopDownValueVisitor<bool>
    {
        public static MayChangeVisitor Instance { get; } = new();
        public bool VisitNull() => false;
        public bool Visit(decimal numeric) => false;
        public bool Visit(string text) => false;
        public bool Visit(bool boolean) => false;
        public bool Visit(System.DateTimeOffset dateTime) => false;
        public bool Visit(IStorageReader storageReader, StorageEntryId entryId, int length) => false;
        public bool Visit(IFunctionImplementation function) => false;
        public bool Visit(byte[] bytes) => true;
        /// <summary>
        /// Async sequences can't be inspected synchronously, and the rewriter always rebuilds them,
        /// so they count as changing.
        /// </summary>
        public bool Visit(IAsyncEnumerable<Value> sequence, Tau elementType) => true;
        public bool Visit(IReadOnlyDictionary<string, Value> record)
        {
            // Too deep to keep checking, so the answer is true; being wrong here only costs an
            // extra visit.
            if (!RuntimeHelpers.TryEnsureSufficientExecutionStack()) return true;
            foreach (var member in record.Values)
                if (member.Accept(this)) return true;
            return false;
        }
        public bool Visit(IReadOnlyList<Value> sequence, Tau elementType)
        {
            if (!RuntimeHelpers.TryEnsureSufficientExecutionStack()) return true;
            for (int i = 0; i < sequence.Count; i++)
                if (sequence[i].Accept(this)) return true;
            return false;
        }
    }
}
