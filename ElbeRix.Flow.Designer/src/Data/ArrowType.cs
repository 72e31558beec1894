/*
 * Kinds of arrows between canvas items, including a Bezier variant of the sequence arrow.
 */
namespace ElbeRix.Flow.Designer.Data
{
    public enum ArrowType
    {
        Sequence,
        Data,
        Association,
        BezierSequence
    }
}
