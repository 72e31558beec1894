/*
 * Shared nullable text, number, boolean and date-time types of unknown nullness, created once when
 * the class is first used.
 */
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Typing;

internal static class ReusableTypes
{
    public static readonly Tau NullableText = new NullableType(TextType.Instance, Nullness.Unknown);
    public static readonly Tau NullableNumber = new NullableType(NumberType.Instance, Nullness.Unknown);
    public static readonly Tau NullableBoolean = new NullableType(BooleanType.Instance, Nullness.Unknown);
    public static readonly Tau NullableDateTime = new NullableType(DateTimeType.Instance, Nullness.Unknown);
}
