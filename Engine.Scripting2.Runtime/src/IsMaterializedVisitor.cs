/*
 * Decides whether a value is fully materialized: scalars and storage references count, byte
 * arrays, async sequences and functions do not, and records and lists count only if all their
 * elements do. When the execution stack runs low, nested collections are pushed onto a stack
 * instead of being recursed into, and IsMaterialized drains that stack afterwards.
 */
using System.Runtime.CompilerServices;

namespace Engine.Scripting2.Runtime;

internal sealed class IsMaterializedVisitor : ITopDownValueVisitor<bool>
{
    public static bool IsMaterialized(Value value)
    {
        var visitor = new IsMaterializedVisitor();
        if (!value.Accept(visitor))
            return false;
        // Collections deferred while draining are picked up by later iterations, so the loop ends
        // only when no work remains or an element fails.
        while (visitor._deferred is { Count: > 0 } stack)
        { 
            foreach (var deferred in stack.Pop())
            {
                if (!deferred.Accept(visitor))
                    return false;
            }
        }
        return true;
    }

    public bool VisitNull() => true;
    public bool Visit(decimal numeric) => true;
    public bool Visit(string text) => true;
    public bool Visit(bool boolean) => true;
    public bool Visit(DateTimeOffset dateTime) => true;
    public bool Visit(IStorageReader storageReader, StorageEntryId entryId, int length) => true;
    public bool Visit(byte[] bytes) => false;
    public bool Visit(IAsyncEnumerable<Value> sequence, Tau elementType) => false;
    public bool Visit(IFunctionImplementation function) => false;

    public bool Visit(IReadOnlyDictionary<string, Value> record)
    {
        if (!RuntimeHelpers.TryEnsureSufficientExecutionStack())
            return Defer(record.Values);
        
        foreach (var value in record.Values)
        {
            if (!value.Accept(this))
                return false;
        }
        return true;
    }
    
    public bool Visit(IReadOnlyList<Value> sequence, Tau elementType)
    {
        if (!RuntimeHelpers.TryEnsureSufficientExecutionStack())
            return Defer(sequence);
        
        for (var i = 0; i < sequence.Count; i++)
        {
            if (!sequence[i].Accept(this))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Answers true provisionally; the drain loop in IsMaterialized checks the deferred elements
    /// later.
    /// </summary>
    private bool Defer(IEnumerable<Value> values)
    {
        (_deferred ??= new Stack<IEnumerable<Value>>()).Push(values);
        return true;
    }

    private Stack<IEnumerable<Value>>? _deferred;
}
