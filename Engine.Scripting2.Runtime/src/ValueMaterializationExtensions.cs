/*
 * Async wrapper around the synchronous materialization check that completes immediately.
 */
namespace Engine.Scripting2.Runtime;

public static class ValueMaterializationExtensions
{
    public static ValueTask<bool> IsMaterializedAsync(this Value value) => new(IsMaterializedVisitor.IsMaterialized(value));
}
