namespace Engine.Scripting2.Runtime.Util;

/// <summary>
/// Helpers the query spec of a queryable source uses to find the row type behind an alias.
/// </summary>
internal static class QueryTypeExtensions
{
    /// <summary>
    /// The value, or an exception when there is none: used where the type checker has already
    /// made sure the value exists.
    /// </summary>
    public static T OrThrow<T>(this Maybe<T> maybe) =>
        maybe.TryGetValue(out var value) ? value : throw new InvalidOperationException("Expected a value.");

    /// <summary>
    /// The record type of the rows a field holds: the field's own record type, or the element
    /// type of a sequence of records.
    /// </summary>
    public static Maybe<IComplexContents> RowTypeViaField(this Tau fieldType) =>
        fieldType.ToRecord().OrElse(() => fieldType.ToSequence().Then(e => e.ToRecord()));
}
