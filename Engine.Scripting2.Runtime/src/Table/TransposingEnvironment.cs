/*
 * Looks a name up across several environments at once and folds the results into one value. For
 * names the predicate accepts, each environment is asked in turn, with the bottom value used where
 * it lacks the name, and the aggregator receives that sequence. Other names are not found, and no
 * names are listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine.Scripting2.Runtime.Table;

internal class TransposingEnvironment<T> : IEnvironment<T>
{
    private readonly IEnumerable<IEnvironment<T>> _environments;
    private readonly Func<IEnumerable<T>, T> _aggregator;
    private readonly Func<string, bool> _shouldReturnBottomSequence;
    private readonly T _bottomValue;
    
    public TransposingEnvironment(
        IEnumerable<IEnvironment<T>> environments, 
        Func<IEnumerable<T>, T> aggregator,
        Func<string, bool> shouldReturnBottomSequence,
        T bottomValue
        )
    {
        _environments = environments;
        _aggregator = aggregator;
        _shouldReturnBottomSequence = shouldReturnBottomSequence;
        _bottomValue = bottomValue;
    }

    public Maybe<T> Get(string name)
    {
        var sequences = Lookup(name);
        return sequences.TryGetValue(out var s) ? _aggregator(s) : default(Maybe<T>);
    }

    public IEnumerable<string> KnownNames()
    {
        return Enumerable.Empty<string>();
    }

    private Maybe<IEnumerable<T>> Lookup(string name)
    {
        if (!_shouldReturnBottomSequence(name)) return Maybe.None;
        // The sequence is lazy: with x set to 1 and 3 in the first and third of three
        // environments, the aggregator sees 1, bottom, 3, and each enumeration queries the
        // environments again.
        return _environments.Select(e => e.Get(name).Otherwise(_bottomValue)).ToSome();
    }
}
