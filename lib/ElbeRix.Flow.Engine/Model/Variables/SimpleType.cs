/*
 * Kinds of single value a SimpleVariable holds; SimpleVariable.Type folds them into coarser
 * variable types.
 */
namespace ElbeRix.Flow.Engine.Model.Variables
{
    public enum SimpleType
    {
        Any,
        Unknown,
        String,
        Text,
        Number,
        NullableNumber,
        Boolean,
        Date,
        DateTime,
        NullableDateTime,
        Binary
    }
}
