/*
 * Disposes its collected items in the order they were added, then empties the list so a second
 * Dispose does nothing.
 */
using System;

namespace Engine.Scripting2.Runtime;

public sealed class DisposalBag : IDisposable
{
    private readonly List<IDisposable> _disposables = [];

    public void Add(IDisposable disposable)
    {
        _disposables.Add(disposable);
    }

    public void Dispose()
    {
        foreach (var disposable in _disposables)
        {
            // If one item throws, the loop stops, so later items are not disposed and the list is
            // not cleared.
            disposable.Dispose();
        }

        _disposables.Clear();
    }
}
