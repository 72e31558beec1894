/*
 * Builds Maybe values: Some wraps any value, including null, while FromNullable turns a null
 * reference into None.
 */
#nullable disable
namespace Engine.Scripting2;

public static class Maybe
{
#pragma warning disable CA1000
	public static readonly NoneValue None;
#pragma warning restore CA1000
	
	public static Maybe<T> Some<T>(T t) => new Maybe<T>(t);

	public static Maybe<T> FromNullable<T>(T t) where T : class
		=> t is null ? None : new Maybe<T>(t);
}
