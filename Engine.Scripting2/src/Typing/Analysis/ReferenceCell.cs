/*
 * Mutable box that lets several holders share and update one value.
 */
namespace Engine.Scripting2.Typing.Analysis;

internal class ReferenceCell<T>(T value)
{
    public T Value { get; set; } = value;
}
