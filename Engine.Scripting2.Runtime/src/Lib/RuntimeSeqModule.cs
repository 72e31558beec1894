/*
 * Provides the runtime half of the script language's sequence library. Each public method receives
 * a function signature and returns a FunctionValue that wraps a private static Impl through
 * HostedLibraryImplementer.Implement. Each Impl first unwraps its arguments with ForceToSequence
 * and ForceToFunction, which throw FunctionException naming the bad argument. It then builds its
 * result over the input Sequence's async rows. Most operations return a new Sequence composed from
 * async LINQ-style operators. Contains, ToLookup, Fold, Exists and ForAll instead await the rows
 * and produce a single value. Script callbacks are always invoked with the caller's
 * IFunctionCallContext.
 */
using System.Runtime.CompilerServices;
using Engine.Scripting2.Lib.Modules.Seq;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Lib;

/// <summary>
/// Holds no instance state, since every Impl is static, so one instance can hand out any number of
/// library functions.
/// </summary>
internal class RuntimeSeqModule : ISeqModuleImplementation<Value>
{
    #region Concat

    /// <summary>
    /// The left argument is checked before the right, so when both are wrong the FunctionException
    /// names 'left'. Rows of the left input come first and are followed by the rows of the right,
    /// so [1, 2] and [3] give [1, 2, 3].
    /// </summary>
    private static Value ConcatImpl(
        Value left,
        Value right
    )
    {
        var leftSeq = ForceToSequence(
            left,
            "left"
        );

        var rightSeq = ForceToSequence(
            right,
            "right"
        );

        var concatenated = leftSeq.Concat(rightSeq);

        return Value.CreateSequence(concatenated);
    }

    /// <summary>
    /// Binds ConcatImpl to the given signature and exposes it as a callable value. Every public
    /// member below follows this same wrap-and-return pattern with its own Impl.
    /// </summary>
    public Value Concat(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            ConcatImpl,
            signature
        ));
    }

    #endregion

    #region Append

    /// <summary>
    /// The item is added after the last row as it is, with no type check against the sequence's
    /// elements; for example, [1, 2] with item 3 gives [1, 2, 3].
    /// </summary>
    private static Value AppendImpl(
        Value sequence,
        Value item,
        IFunctionSignature signature
    )
    {
        var seq = ForceToSequence(
            sequence,
            "seq"
        );

        return Value.CreateSequence(seq.Append(item));
    }

    public Value Append(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            AppendImpl,
            signature
        ));
    }

    #endregion

    #region Prepend

    /// <summary>
    /// The item goes before the first row, so [1, 2] with item 0 gives [0, 1, 2]; like Append, it
    /// does not check the item's type.
    /// </summary>
    private static Value PrependImpl(
        Value sequence,
        Value item,
        IFunctionSignature signature
    )
    {
        var seq = ForceToSequence(
            sequence,
            "seq"
        );

        return Value.CreateSequence(seq.Prepend(item));
    }

    public Value Prepend(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            PrependImpl,
            signature
        ));
    }

    #endregion

    #region Contains

    /// <summary>
    /// Compares the searched element against each row with ValueComparer.EqualsAwait, whose result
    /// must be awaited. The comparison runs inside AnyAsync, which stops pulling rows at the first
    /// match. An empty sequence therefore yields false. No cancellation token is passed, so the
    /// scan runs until a match or the end.
    /// </summary>
    private static async ValueTask<Value> ContainsImpl(Value seq, Value element)
    {
        var sequence = ForceToSequence(
            seq,
            "seq"
        );

        // The searched element is passed as the first operand and the row as the second, for every
        // row tested.
        var any = await sequence.Rows().AnyAsyncWithoutCancellation(
            async x => await ValueComparer.EqualsAwait(
                element,
                x
            )
        );

        return Value.CreateBoolean(any);
    }

    public Value Contains(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            ContainsImpl,
            signature
        ));
    }

    #endregion

    #region ToLookup

    /// <summary>
    /// Unlike Map, this awaits the whole input at once, calling keySelector one time per row with a
    /// one-element argument array and the selector's own signature. The result is a new function
    /// value that maps a key to the rows that produced it. Because ILookup's indexer returns an
    /// empty group for an unknown key, looking up such a key yields an empty sequence rather than
    /// an error.
    /// </summary>
    private static async ValueTask<Value> ToLookupImpl(
        Value seq,
        Value keySelector,
        IFunctionCallContext state,
        IFunctionSignature signature
    )
    {
        var sequence = ForceToSequence(
            seq,
            "seq"
        );

        var impl = ForceToFunction(
            keySelector,
            "keySelector"
        );

        var lookup = await sequence.Rows().ToLookupAsyncWithoutCancellation(
            row => impl.Call(
                [
                    row
                ],
                state,
                impl.Signature
            )
        );

        // The returned function is typed from the return type of this library function, which must
        // be a function type. Otherwise InvalidOperationException is thrown, and by then every row
        // has already been read and every key computed. Each lookup copies its group into a fresh
        // array-backed Sequence typed Any.
        return new FunctionValue(HostedLibraryImplementer.Implement(
            key => Value.CreateSequence(new Sequence(lookup[key].ToArray(), Tau.Any)),
            signature.ReturnType.ToFunction().Otherwise(() => throw new InvalidOperationException("The return type of the lookup is not a function."))
        ));
    }

    public Value ToLookup(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            ToLookupImpl,
            signature
        ));
    }

    #endregion

    #region Map

    /// <summary>
    /// Calls mapper one time per row, keeping the row order, so [1, 2, 3] with a doubling mapper
    /// gives [2, 4, 6]. The result's element type is taken from the signature's return type when
    /// that type is a sequence, and is Unknown otherwise.
    /// </summary>
    private static Value MapImpl(Value seq, Value mapper, IFunctionCallContext state, IFunctionSignature signature)
    {
        var sequence = ForceToSequence(
            seq,
            "seq"
        );

        var impl = ForceToFunction(
            mapper,
            "mapper"
        );

        var mapped = sequence
            .Rows()
            .SelectAwaitWithoutCancellation(
                r =>
                    impl.Call(
                        r,
                        state
                    )
            );

        return Value.CreateSequence(new Sequence(
            mapped,
            signature.ReturnType.ToSequence().Otherwise(Tau.Unknown)
        ));
    }

    public Value Map(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(MapImpl, signature));
    }

    #endregion

    #region Indexed

    /// <summary>
    /// Its (value, index) shape matches the indexed Select overload, so index is the zero-based
    /// position of the row. The first row "a" becomes the record {index: 0, value: "a"}.
    /// </summary>
    private static Value ToIndexedRecord(Value value, int index)
    {
        return Value.CreateRecord(new(
            new Dictionary<string, Value>
            {
                [
                    "index"] = Value.CreateNumber(index),
                [
                    "value"] = value
            }
        ));
    }

    /// <summary>
    /// Pairs each row with its position through ToIndexedRecord, and passes the signature's return
    /// type itself as the type of the new Sequence.
    /// </summary>
    private static Value IndexedImpl(Value seq, IFunctionSignature signature)
    {
        var sequence = ForceToSequence(
            seq,
            "seq"
        );

        return Value.CreateSequence(new Sequence(
            sequence.Rows().Select(ToIndexedRecord),
            signature.ReturnType
        ));
    }

    public Value Indexed(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            IndexedImpl,
            signature
        ));
    }

    #endregion

    #region UpdateAt

    /// <summary>
    /// Converts the index to a number and then to int with a cast, which truncates toward zero, so
    /// 2.7 targets position 2. An index that cannot be read as a number becomes 0, which targets
    /// the first row. The replacement happens in the UpdateAt helper on the rows. The result is
    /// typed Unknown because newValue need not match the other elements.
    /// </summary>
    private static Value UpdateAtImpl(Value seq, Value index, Value newValue)
    {
        var sequence = ForceToSequence(
            seq,
            "seq"
        );

        var idx = (int)Coerce.ToNumber(index)
            .Otherwise(0);

        var updated = sequence.Rows().UpdateAt(idx, newValue);

        return Value.CreateSequence(new Sequence(
            updated,
            Tau.Unknown
        ));
    }

    public Value UpdateAt(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            UpdateAtImpl,
            signature
        ));
    }

    #endregion

    #region Reverse

    /// <summary>
    /// Reversing an async stream has to read every row before the first one can be yielded, so [1,
    /// 2, 3] gives [3, 2, 1] only once the whole input has been read. An endless input never
    /// produces a row.
    /// </summary>
    private static Value ReverseImpl(Value seq)
    {
        var sequence = ForceToSequence(
            seq,
            "seq"
        );

        var reversed = sequence
            .Rows()
            .Reverse();

        return Value.CreateSequence(new Sequence(
            reversed,
            Tau.Unknown
        ));
    }

    public Value Reverse(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            ReverseImpl,
            signature
        ));
    }

    #endregion

    #region Collect

    /// <summary>
    /// Works as a flat-map: each row's collector result is itself treated as a sequence, and the
    /// results are joined in row order. For example, [1, 2] with a collector that returns [x, x]
    /// gives [1, 1, 2, 2].
    /// </summary>
    private static Value CollectImpl(
        Value seq,
        Value collector,
        IFunctionCallContext state,
        IFunctionSignature signature
    )
    {
        var sequence = ForceToSequence(
            seq,
            "seq"
        );

        var impl = ForceToFunction(
            collector,
            "collector"
        );

        // Awaits the collector for a single row and re-yields that result's rows, giving
        // SelectMany an async stream per row to flatten.
        async IAsyncEnumerable<Value> CollectRow(Value row)
        {
            var value = await impl.Call(
                row,
                state
            );

            // A collector result that is not a sequence adds no rows, instead of raising an error.
            var rows = value.ToSequence()
                .Select(s => s.Rows())
                .Otherwise(AsyncEnumerable.Empty<Value>());

            await foreach (var item in rows)
            {
                yield return item;
            }
        }

        var collected = sequence
            .Rows()
            .SelectMany(CollectRow);

        return Value.CreateSequence(new Sequence(
            collected,
            signature.ReturnType.ToSequence().Otherwise(Tau.Unknown)
        ));
    }

    public Value Collect(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            CollectImpl,
            signature
        ));
    }

    #endregion

    #region Choose

    /// <summary>
    /// Keeps the chooser's results, not the original rows, and drops only those that are NullValue.
    /// Other values such as 0 or false survive. For example, [1, 2, 3] with a chooser that returns
    /// odd numbers and null otherwise gives [1, 3].
    /// </summary>
    private static Value ChooseImpl(
        Value seq,
        Value chooser,
        IFunctionCallContext state,
        IFunctionSignature signature
    )
    {
        var sequence = ForceToSequence(
            seq,
            "seq"
        );

        var impl = ForceToFunction(
            chooser,
            "chooser"
        );

        var chosen = sequence
            .Rows()
            .SelectAwaitWithoutCancellation(
                async r =>
                    await impl.Call(
                        r,
                        state
                    )
            )
            .Where(
                v =>
                    v is not NullValue
            );

        return Value.CreateSequence(new Sequence(
            chosen,
            signature.ReturnType.ToSequence().Otherwise(Tau.Unknown)
        ));
    }

    public Value Choose(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            ChooseImpl,
            signature
        ));
    }

    #endregion

    #region Scan

    /// <summary>
    /// Nothing needs awaiting before the result sequence is built, so the method returns an already
    /// completed ValueTask. The folder is called with the argument array [previous accumulator,
    /// row]. For example, seed 0 and addition over [1, 2, 3] move the accumulator through 1, 3 and
    /// 6, and these values form the output.
    /// </summary>
    private static ValueTask<Value> ScanImpl(
        Value seq,
        Value seed,
        Value folder,
        IFunctionCallContext context
    )
    {
        var sequence = ForceToSequence(
            seq,
            "seq"
        );

        var impl = ForceToFunction(
            folder,
            "folder"
        );

        return ValueTask.FromResult(
            Value.CreateSequence(
                new Sequence(
                    sequence
                        .Rows()
                        .ScanAwait(
                            seed,
                            (
                                prev,
                                next
                            ) =>
                                impl.Call(
                                    [
                                        prev,
                                        next
                                    ],
                                    context,
                                    impl.Signature
                                )
                        ),
                    Tau.Unknown
                )
            )
        );
    }

    public Value Scan(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            ScanImpl,
            signature
        ));
    }

    #endregion

    #region Fold

    /// <summary>
    /// Folds left to right: the folder receives [accumulator, row] and its result becomes the next
    /// accumulator, while the state's cancellation token is passed to the aggregation. Seed 0 and
    /// addition over [1, 2, 3] give 0+1=1, 1+2=3 and 3+3=6, so the result is 6. An empty sequence
    /// returns the seed unchanged.
    /// </summary>
    private static async ValueTask<Value> FoldImpl(
        Value seq,
        Value seed,
        Value folder,
        IFunctionCallContext state
    )
    {
        var sequence = ForceToSequence(
            seq,
            "seq"
        );

        var impl = ForceToFunction(
            folder,
            "folder"
        );

        var result = await sequence
            .Rows()
            .AggregateAsync(
                seed,
                (
                    sum,
                    next,
                    _
                ) =>
                    impl.Call(
                        [
                            sum,
                            next
                        ],
                        state,
                        impl.Signature
                    ),
                state.CancellationToken
            );

        return result;
    }

    public Value Fold(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            FoldImpl,
            signature
        ));
    }

    #endregion

    #region Zip

    /// <summary>
    /// Pairs rows by position and stops at the end of the shorter input, so [1, 2, 3] and [10, 20]
    /// with addition give [11, 22]. Arguments are checked in the order left, right, then combiner,
    /// and all three are checked before the result is built.
    /// </summary>
    private static Value ZipImpl(
        Value left,
        Value right,
        Value combiner,
        IFunctionCallContext context
    )
    {
        var lhs = ForceToSequence(
            left,
            "left"
        );

        var rhs = ForceToSequence(
            right,
            "right"
        );

        var zipped = lhs
            .Rows()
            .Zip(rhs.Rows());

        var fun = ForceToFunction(
            combiner,
            "combiner"
        );

        return Value.CreateSequence(
            new Sequence(
                zipped
                    .SelectAwaitWithoutCancellation(
                        async x =>
                            await fun.Call(
                                [
                                    x.First,
                                    x.Second
                                ],
                                context,
                                fun.Signature
                            )
                    ),
                Tau.Unknown
            )
        );
    }

    public Value Zip(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            ZipImpl,
            signature
        ));
    }

    #endregion

    #region Filter

    /// <summary>
    /// Rows pass through unchanged, so the input's element type is reused for the result, and the
    /// row-by-row test is delegated to FilterSequenceAsync.
    /// </summary>
    private static Value FilterImpl(
        Value seq,
        Value predicate,
        IFunctionCallContext state
    )
    {
        var sequence = ForceToSequence(
            seq,
            "seq"
        );

        var impl = ForceToFunction(
            predicate,
            "predicate"
        );

        return Value.CreateSequence(
            new Sequence(
                FilterSequenceAsync(
                    sequence.Rows(),
                    impl,
                    state
                ),
                sequence.ElementType
            )
        );
    }

    /// <summary>
    /// Awaits the predicate for each row in turn and yields the row only when the result can be
    /// read as a boolean and is true. A predicate result that cannot be read as a boolean drops the
    /// row rather than failing.
    /// </summary>
    private static async IAsyncEnumerable<Value> FilterSequenceAsync(
        IAsyncEnumerable<Value> sequence,
        IFunctionImplementation impl,
        IFunctionCallContext state
    )
    {
        await foreach (var item in sequence)
        {
            var value = await impl.Call(
                item,
                state
            );

            if (Coerce.AsBoolean(
                    value,
                    out var boolValue
                )
                && boolValue)
            {
                yield return item;
            }
        }
    }

    public Value Filter(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            FilterImpl,
            signature
        ));
    }

    #endregion

    #region Exists

    /// <summary>
    /// Any predicate result that does not coerce to a boolean counts as false. AnyAsync stops at
    /// the first row that tests true and honours the call state's cancellation token. An empty
    /// sequence gives false.
    /// </summary>
    private static async ValueTask<Value> ExistsImpl(
        Value seq,
        Value predicate,
        IFunctionCallContext state
    )
    {
        var sequence = ForceToSequence(
            seq,
            "seq"
        );

        var impl = ForceToFunction(
            predicate,
            "predicate"
        );

        return Value.CreateBoolean(
            await sequence
                .Rows()
                .AnyAsync(
                    async (
                        v,
                        _
                    ) =>
                        Coerce.ToBoolean(
                            await impl.Call(
                                v,
                                state
                            )
                        ).Otherwise(false),
                    state.CancellationToken
                )
        );
    }

    public Value Exists(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            ExistsImpl,
            signature
        ));
    }

    #endregion

    #region ForAll

    /// <summary>
    /// Any predicate result that does not coerce to a boolean counts as false, so that row fails
    /// the test. AllAsync stops at the first failing row and honours the call state's cancellation
    /// token. An empty sequence gives true.
    /// </summary>
    private static async ValueTask<Value> ForAllImpl(
        Value seq,
        Value predicate,
        IFunctionCallContext state
    )
    {
        var sequence = ForceToSequence(
            seq,
            "seq"
        );

        var impl = ForceToFunction(
            predicate,
            "predicate"
        );

        return Value.CreateBoolean(
            await sequence
                .Rows()
                .AllAsync(
                    async (
                        v,
                        _
                    ) =>
                        Coerce.ToBoolean(
                            await impl.Call(
                                v,
                                state
                            )
                        ).Otherwise(false),
                    state.CancellationToken
                )
        );
    }

    public Value ForAll(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            ForAllImpl,
            signature
        ));
    }

    #endregion

    #region GroupBy

    /// <summary>
    /// Groups rows by the keys that keySelector computes, comparing keys with
    /// ValueEqualityComparer. Each group becomes a record whose "key" field holds the key and whose
    /// "values" field holds that group's rows. For example, [1, 2, 3, 4] grouped by x mod 2 gives
    /// key 1 with [1, 3] and key 0 with [2, 4], in the order in which each key first appears.
    /// </summary>
    private static Value GroupByImpl(
        Value seq,
        Value keySelector,
        IFunctionCallContext state,
        IFunctionSignature signature
    )
    {
        var sequence = ForceToSequence(
            seq,
            "seq"
        );

        var sel = ForceToFunction(
            keySelector,
            "keySelector"
        );

        // The first argument type is the type of the input sequence. Its element type, or Any when
        // that type is not a sequence, types each group's rows.
        var elementType = signature.ArgumentTypes()
            .First()
            .ToSequence()
            .Otherwise(Tau.Any);

        var resultType = Tau.Sequence(
            Tau.ClosedRecord(
                (
                    "key",
                    Tau.UnknownPrimitive
                ),
                (
                    "value",
                    Tau.Sequence(elementType)
                )
            )
        );

        var groups = sequence
            .Rows()
            .GroupBy(
                async (
                    row,
                    _
                ) =>
                    await sel.Call(
                        row,
                        state
                    ),
                ValueEqualityComparer.Instance
            );

        // Each group's rows are already held in memory, so ToAsyncEnumerable only adapts them into
        // the async form that Sequence takes.
        var grouped = groups.Select(
            g => Value.CreateRecord(
                new(
                    new Dictionary<string, Value>
                    {
                        [
                            "key"] = g.Key,
                        [
                            "values"] = Value.CreateSequence(
                            new Sequence(g.ToAsyncEnumerable(), elementType)
                        )
                    }
                )
            )
        );

        return Value.CreateSequence(new Sequence(
            grouped,
            resultType
        ));
    }

    public Value GroupBy(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            GroupByImpl,
            signature
        ));
    }

    #endregion

    #region Sort

    /// <summary>
    /// The comparer receives the argument array [a, b], and its result is coerced to a number and
    /// cast to int, which truncates toward zero. Both 0.9 and -0.9 therefore become 0, and a result
    /// that is not a number also becomes 0. Rows keep their original element type.
    /// </summary>
    private static Value SortImpl(
        Value sequence,
        Value comparer,
        IFunctionCallContext state,
        IFunctionSignature sig
    )
    {
        var seq = ForceToSequence(
            sequence,
            "seq"
        );

        var cmp = ForceToFunction(
            comparer,
            "comparer"
        );

        return Value.CreateSequence(
            new Sequence(
                seq
                    .Rows()
                    .OrderByAwait(
                        async (
                            a,
                            b
                        ) =>
                            (int)Coerce.ToNumber(
                                await cmp.Call(
                                    [
                                        a,
                                        b
                                    ],
                                    state,
                                    cmp.Signature
                                )
                            ).Otherwise(0)
                    ),
                seq.ElementType
            )
        );
    }

    public Value Sort(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            SortImpl,
            signature
        ));
    }

    #endregion

    #region SortBy

    /// <summary>
    /// Computes one key per row with the selector and orders rows by those keys in ascending order,
    /// comparing keys with ValueComparer. Rows keep their original element type.
    /// </summary>
    private static Value SortByImpl(
        Value sequence,
        Value selector,
        IFunctionCallContext state
    )
    {
        var seq = ForceToSequence(
            sequence,
            "seq"
        );

        var sel = ForceToFunction(
            selector,
            "selector"
        );

        return Value.CreateSequence(
            new Sequence(
                seq
                    .Rows()
                    .OrderBy(
                        (
                            row,
                            _
                        ) =>
                            sel.Call(
                                row,
                                state
                            ),
                        ValueComparer.Instance
                    ),
                seq.ElementType
            )
        );
    }

    public Value SortBy(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            SortByImpl,
            signature
        ));
    }

    #endregion

    #region SortByDescending

    /// <summary>
    /// Uses the same key selection and ValueComparer as SortBy but orders from the largest key
    /// down. Rows with keys 1, 3 and 2 come out in key order 3, 2, 1.
    /// </summary>
    private static Value SortByDescendingImpl(
        Value sequence,
        Value selector,
        IFunctionCallContext state
    )
    {
        var seq = ForceToSequence(
            sequence,
            "seq"
        );

        var sel = ForceToFunction(
            selector,
            "selector"
        );

        return Value.CreateSequence(
            new Sequence(
                seq
                    .Rows()
                    .OrderByDescending(
                        (
                            row,
                            _
                        ) =>
                            sel.Call(
                                row,
                                state
                            ),
                        ValueComparer.Instance
                    ),
                seq.ElementType
            )
        );
    }

    public Value SortByDescending(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            SortByDescendingImpl,
            signature
        ));
    }

    #endregion

    #region TakeWhile

    /// <summary>
    /// Yields rows until the first one whose predicate result is false or cannot be read as a
    /// boolean, and ends there. [1, 2, 5, 1] with x &lt; 3 gives [1, 2], and the final 1 is never
    /// tested.
    /// </summary>
    private static Value TakeWhileImpl(
        Value sequence,
        Value predicate,
        IFunctionCallContext state
    )
    {
        var seq = ForceToSequence(
            sequence,
            "seq"
        );

        var pred = ForceToFunction(
            predicate,
            "pred"
        );

        return Value.CreateSequence(
            new Sequence(
                seq
                    .Rows()
                    .TakeWhile(
                        async (
                            row,
                            _
                        ) =>
                            Coerce.ToBoolean(
                                await pred.Call(
                                    row,
                                    state
                                )
                            ).Otherwise(false)
                    ),
                seq.ElementType
            )
        );
    }

    public Value TakeWhile(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            TakeWhileImpl,
            signature
        ));
    }

    #endregion

    #region SkipWhile

    /// <summary>
    /// Drops leading rows while the predicate is true. From the first row that tests false, or
    /// whose result is not a boolean, every remaining row is kept without further predicate calls.
    /// [1, 2, 5, 1] with x &lt; 3 gives [5, 1].
    /// </summary>
    private static Value SkipWhileImpl(
        Value sequence,
        Value predicate,
        IFunctionCallContext state
    )
    {
        var seq = ForceToSequence(
            sequence,
            "seq"
        );

        var pred = ForceToFunction(
            predicate,
            "pred"
        );

        return Value.CreateSequence(
            new Sequence(
                seq
                    .Rows()
                    .SkipWhile(
                        async (
                            row,
                            _
                        ) =>
                            Coerce.ToBoolean(
                                await pred.Call(
                                    row,
                                    state
                                )
                            ).Otherwise(false)
                    ),
                seq.ElementType
            )
        );
    }

    public Value SkipWhile(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            SkipWhileImpl,
            signature
        ));
    }

    #endregion

    #region DistinctBy

    /// <summary>
    /// Keeps one row per distinct key from keySelector, comparing keys with ValueEqualityComparer.
    /// For example, "a", "bb" and "c" keyed by length give one of "a" and "c", which share key 1,
    /// alongside "bb".
    /// </summary>
    private static Value DistinctByImpl(
        Value sequence,
        Value keySelector,
        IFunctionCallContext state
    )
    {
        var seq = ForceToSequence(
            sequence,
            "seq"
        );

        var sel = ForceToFunction(
            keySelector,
            "keySelector"
        );

        return Value.CreateSequence(
            new Sequence(
                seq
                    .Rows()
                    .DistinctByAwait(
                        row =>
                            sel.Call(
                                row,
                                state
                            ),
                        ValueEqualityComparer.Instance
                    ),
                seq.ElementType
            )
        );
    }

    public Value DistinctBy(IFunctionSignature signature)
    {
        return new FunctionValue(HostedLibraryImplementer.Implement(
            DistinctByImpl,
            signature
        ));
    }

    #endregion

    #region Utility

    /// <summary>
    /// Unwraps the callable inside a script value. On failure it throws FunctionException with the
    /// script-facing argument name that callers pass in, such as 'pred', rather than the C#
    /// parameter name.
    /// </summary>
    private static IFunctionImplementation ForceToFunction(
        Value value,
        string argumentName
    )
    {
        if (!value.ToFunction()
                .TryGetValue(out var fun))
        {
            throw new FunctionException($"The argument '{argumentName}' is not a function.");
        }

        return fun;
    }

    /// <summary>
    /// Every Impl calls this on its sequence input before any function argument is checked. A
    /// non-sequence input is therefore reported first, and it fails before any script callback
    /// runs.
    /// </summary>
    private static Sequence ForceToSequence(
        Value value,
        string argumentName
    )
    {
        if (!value.ToSequence()
                .TryGetValue(out var seq))
        {
            throw new FunctionException($"The argument '{argumentName}' is not a sequence.");
        }

        return seq;
    }

    #endregion
}
