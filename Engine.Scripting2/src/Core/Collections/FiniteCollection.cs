namespace Engine.Core.Collections;

/// <summary>
/// A fixed, read-only list of the given items.
/// </summary>
public sealed class FiniteCollection<T>(params T[] items) : IReadOnlyList<T>
{
    public T this[int index] => items[index];

    public int Count => items.Length;

    public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)items).GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}
