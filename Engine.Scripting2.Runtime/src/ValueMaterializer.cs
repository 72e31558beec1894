/*
 * TryMaterialize runs a rewriter visitor built with the storage writer and reader over a value.
 * Materialize returns the rewritten value, or the original value when the rewriter gives None.
 */
using System.Threading.Tasks;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

public static class ValueMaterializer
{
    public static async ValueTask<Value> Materialize(
        this Value value,
        IStorageWriter writer,
        IStorageReader reader)
    {
        var materialized = await value.TryMaterialize(writer, reader);
        // None from the rewriter means the value is returned as it is.
        return materialized.Otherwise(value);
    }

    public static ValueTask<Maybe<Value>> TryMaterialize(
        this Value value,
        IStorageWriter writer,
        IStorageReader reader)
    {
        return value.Accept(new ValueRewriterVisitor(writer, reader));
    }
}
