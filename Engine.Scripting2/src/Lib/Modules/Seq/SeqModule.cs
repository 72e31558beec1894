/*
 * Builds the sequence function library. The constructor stores an ISeqModuleImplementation and
 * then runs Setup. For each function name, Setup builds a polymorphic type signature, adds it to
 * Functions paired with a factory that hands that same signature to the matching implementation
 * method, and records a documentation string. The module serves as its own value environment and
 * exposes no types, submodules or type containers. Four signatures are built by hand with
 * BinarySelf and an explicit TypeVariableScope, and one with FunctionSignatureBuilder; the rest
 * are parsed from text with ParseSelf, and most of those pass their return type through
 * Tau.EnsureLazy.
 */
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Lib.Modules.Seq;

public class SeqModule<T> : FunctionLibrary<T>, IModule<T>, ITypeContainer
{
    /// <summary>
    /// Supplies the T value for each function; it is read only when a registered factory runs, not
    /// while Setup builds signatures.
    /// </summary>
    private readonly ISeqModuleImplementation<T> _impl;

    public SeqModule(ISeqModuleImplementation<T> impl)
    {
        _impl = impl;
        // _impl is assigned before Setup, and Setup fills Functions during construction, so a new
        // module is complete without any further call.
        Setup();
    }

    /// <summary>
    /// The module declares no named types, so type lookups against it find nothing.
    /// </summary>
    public IEnvironment<TypeConstructor> Types => EmptyEnvironment<TypeConstructor>.Instance;
    /// <summary>
    /// The module's own FunctionLibrary base is its value environment, so it holds the functions
    /// that Setup adds.
    /// </summary>
    public IEnvironment<T> Environment => this;

    public IEnvironment<IModule<T>> Modules => EmptyEnvironment<IModule<T>>.Instance;

    /// <summary>
    /// Projects Modules to type containers with an as-cast, so a module that does not implement
    /// ITypeContainer would give null; since Modules is empty, this environment is empty too.
    /// </summary>
    public IEnvironment<ITypeContainer> TypeContainers => Modules.Select(static m => m as ITypeContainer);

    private void Setup()
    {
        // Each hand-built signature starts from a new scope, so the T in concat is a separate
        // variable from the T in append, prepend or contains. Both arguments are typed
        // Tau.Sequence, while the result is Tau.LazySequence.
        var scope = TypeVariableScope.New();
        // concat: (left: T*, right: T*) -> T*
        var concat = HostFunctionSignature.BinarySelf(scope,
            "left", Tau.Sequence(Tau.TypeVariable("T", scope)),
            "right", Tau.Sequence(Tau.TypeVariable("T", scope)),
            Tau.LazySequence(Tau.TypeVariable("T", scope)),
            ["T"]
        );
        // The factory ignores its argument and passes the very signature object built above to the
        // implementation, so the implementation sees exactly the type that was registered.
        Functions.Add("concat", (concat, _ => _impl.Concat(concat)));
        AddDocumentation("concat", "Concatenates two sequences into a single sequence.");

        // append: (sequence: T*, item: T) -> T*
        scope = TypeVariableScope.New();
        var append = HostFunctionSignature.BinarySelf(scope,
            "sequence", Tau.Sequence(Tau.TypeVariable("T", scope)),
            "item", Tau.TypeVariable("T", scope),
            Tau.LazySequence(Tau.TypeVariable("T", scope)),
            ["T"]
        );
        // The argument order is sequence then item, the same as prepend; only the implementation
        // method differs.
        Functions.Add("append", (append, _ => _impl.Append(append)));
        AddDocumentation("append", "Appends an element to the end of the sequence.");

        // prepend: (sequence: T*, item: T) -> T*
        scope = TypeVariableScope.New();
        var prepend = HostFunctionSignature.BinarySelf(scope,
            "sequence", Tau.Sequence(Tau.TypeVariable("T", scope)),
            "item", Tau.TypeVariable("T", scope),
            Tau.LazySequence(Tau.TypeVariable("T", scope)),
            ["T"]
        );
        Functions.Add("prepend", (prepend, _ => _impl.Prepend(prepend)));
        AddDocumentation("prepend", "Prepends an element to the beginning of the sequence.");

        // contains: (seq: T*, element: T) -> boolean
        scope = TypeVariableScope.New();
        // The result is the scalar Tau.Boolean, so unlike the three signatures before it this one
        // does not produce a LazySequence.
        var contains = HostFunctionSignature.BinarySelf(scope,
            "seq", Tau.Sequence(Tau.TypeVariable("T", scope)),
            "element", Tau.TypeVariable("T", scope),
            Tau.Boolean,
            ["T"]
        );
        Functions.Add("contains", (contains, _ => _impl.Contains(contains)));
        AddDocumentation("contains", "Checks if the sequence contains the specified element.");

        // map: (seq: T*, mapper: (T -> U)) -> U*
        var map = HostFunctionSignature.ParseSelf(
            "(seq: T*, mapper: (T -> U)) -> U*",
            ["T", "U"]
        ).MapReturnType(Tau.EnsureLazy);
        Functions.Add("map", (map, _ => _impl.Map(map)));
        AddDocumentation("map", "Transforms each element of the sequence using the provided mapping function.");

        // collect: (seq: T*, collector: (T -> U*)) -> U*
        var collect = HostFunctionSignature.ParseSelf(
            "(seq: T*, collector: (T -> U*)) -> U*",
            ["T", "U"]
        ).MapReturnType(Tau.EnsureLazy);
        // The collector returns a sequence U* per element, while the declared result is a single
        // flattened U*, not a sequence of sequences.
        Functions.Add("collect", (collect, _ => _impl.Collect(collect)));
        AddDocumentation("collect", "Projects each element of the sequence to a sequence and flattens the resulting sequences into one sequence.");

        // choose: (seq: T*, choose: (T -> U?)) -> U*
        var choose = HostFunctionSignature.ParseSelf(
            "(seq: T*, choose: (T -> U?)) -> U*",
            ["T", "U"]
        ).MapReturnType(Tau.EnsureLazy);
        // The chooser returns an optional U?, and the result element type is plain U, matching the
        // documented dropping of null results.
        Functions.Add("choose", (choose, _ => _impl.Choose(choose)));
        AddDocumentation("choose", "Applies a function to each element of the sequence and returns a sequence of the non-null results.");

        // filter: (seq: T*, predicate: (T -> boolean)) -> T*
        var filter = HostFunctionSignature.ParseSelf(
            "(seq: T*, predicate: (T -> boolean)) -> T*",
            ["T"]
        ).MapReturnType(Tau.EnsureLazy);
        Functions.Add("filter", (filter, _ => _impl.Filter(filter)));
        AddDocumentation("filter", "Filters the sequence based on the provided predicate function.");

        // zip: (left: T*, right: U*, combiner: ((T, U) -> V)) -> V*
        var zip = HostFunctionSignature.ParseSelf(
            "(left: T*, right: U*, combiner: ((T, U) -> V)) -> V*",
            ["T", "U", "V"]
        ).MapReturnType(Tau.EnsureLazy);
        Functions.Add("zip", (zip, _ => _impl.Zip(zip)));
        AddDocumentation("zip", "Combines two sequences into one by applying a combiner function to corresponding elements. Stops when the shorter sequence ends.");

        // fold: (seq: T*, seed: U, folder: ((U, T) -> U)) -> U
        var fold = HostFunctionSignature.ParseSelf(
            "(seq: T*, seed: U, folder: ((U, T) -> U)) -> U",
            ["T", "U"]
        );
        Functions.Add("fold", (fold, _ => _impl.Fold(fold)));
        AddDocumentation("fold", "Aggregates the sequence into a single value by applying a folder function, starting from the seed value.");

        // scan: (seq: T*, seed: U, folder: ((U, T) -> U)) -> U*
        var scan = HostFunctionSignature.ParseSelf(
            "(seq: T*, seed: U, folder: ((U, T) -> U)) -> U*",
            ["T", "U"]
        ).MapReturnType(Tau.EnsureLazy);
        Functions.Add("scan", (scan, _ => _impl.Scan(scan)));
        AddDocumentation("scan", "Returns a sequence of the intermediate aggregation results by applying a folder function, starting from the seed value.");

        // updateAt: (seq: T*, index: number, value: T) -> T*
        var updateAt = HostFunctionSignature.ParseSelf(
            "(seq: T*, index: number, value: T) -> T*",
            ["T"]
        ).MapReturnType(Tau.EnsureLazy);
        Functions.Add("updateAt", (updateAt, _ => _impl.UpdateAt(updateAt)));
        AddDocumentation("updateAt", "Returns a new sequence with the element at the specified index updated to the given value.");

        // reverse: (seq: T*) -> T*
        var reverse = HostFunctionSignature.ParseSelf(
            "(seq: T*) -> T*",
            ["T"]
        ).MapReturnType(Tau.EnsureLazy);
        Functions.Add("reverse", (reverse, _ => _impl.Reverse(reverse)));
        AddDocumentation("reverse", "Reverses the order of elements in the sequence.");

        // exists: (seq: T*, predicate: (T -> boolean)) -> boolean
        var exists = HostFunctionSignature.ParseSelf(
            "(seq: T*, predicate: (T -> boolean)) -> boolean",
            ["T"]
        );
        Functions.Add("exists", (exists, _ => _impl.Exists(exists)));
        AddDocumentation("exists", "Checks if any element in the sequence satisfies the given predicate.");

        // forAll: (seq: T*, predicate: (T -> boolean)) -> boolean
        var forAll = HostFunctionSignature.ParseSelf(
            "(seq: T*, predicate: (T -> boolean)) -> boolean",
            ["T"]
        );
        Functions.Add("forAll", (forAll, _ => _impl.ForAll(forAll)));
        AddDocumentation("forAll", "Checks if all elements in the sequence satisfy the given predicate.");

        // groupBy: (seq: T*, keySelector: (T -> U)) -> { key: U, values: T* }*
        var groupBy = HostFunctionSignature.ParseSelf(
            "(seq: T*, keySelector: (T -> U)) -> { key: U, values: T* }*",
            ["T", "U"]
        ).MapReturnType(Tau.EnsureLazy);
        Functions.Add("groupBy", (groupBy, _ => _impl.GroupBy(groupBy)));
        AddDocumentation("groupBy", "Groups the elements of the sequence according to a specified key selector function.");

        // indexed: (seq: T*) -> { index: number, value: T }*
        var indexed = HostFunctionSignature.ParseSelf(
            "(seq: T*) -> { index: number, value: T }*",
            ["T"]
        ).MapReturnType(Tau.EnsureLazy);
        Functions.Add("indexed", (indexed, _ => _impl.Indexed(indexed)));
        AddDocumentation("indexed", "Returns a sequence of records containing the index and value of each element in the original sequence.");

        // sort: (seq: T*, comparer: ((T, T) -> number)) -> T*
        var sort = HostFunctionSignature.ParseSelf(
            "(seq: T*, comparer: ((T, T) -> number)) -> T*",
            ["T"]
        ).MapReturnType(Tau.EnsureLazy);
        Functions.Add("sort", (sort, _ => _impl.Sort(sort)));
        AddDocumentation("sort", "Sorts the elements of the sequence using the provided comparer function.");

        // orderBy: (seq: T*, selector: (T -> U)) -> T*
        var orderBy = HostFunctionSignature.ParseSelf(
            "(seq: T*, selector: (T -> U)) -> T*",
            ["T", "U"]
        ).MapReturnType(Tau.EnsureLazy);
        // The script name orderBy maps to the implementation's SortBy, and orderByDescending maps
        // to SortByDescending, so a rename has to keep both sides matched.
        Functions.Add("orderBy", (orderBy, _ => _impl.SortBy(orderBy)));
        AddDocumentation("orderBy", "Sorts the elements of the sequence in ascending order based on the provided selector function.");

        // orderByDescending: (seq: T*, selector: (T -> U)) -> T*
        var orderByDescending = HostFunctionSignature.ParseSelf(
            "(seq: T*, selector: (T -> U)) -> T*",
            ["T", "U"]
        ).MapReturnType(Tau.EnsureLazy);
        Functions.Add("orderByDescending", (orderByDescending, _ => _impl.SortByDescending(orderByDescending)));
        AddDocumentation("orderByDescending", "Sorts the elements of the sequence in descending order based on the provided selector function.");

        // distinctBy: (seq: T*, keySelector: (T -> primitive)) -> T*
        var distinctBy = HostFunctionSignature.ParseSelf(
            "(seq: T*, keySelector: (T -> primitive)) -> T*",
            ["T"]
        ).MapReturnType(Tau.EnsureLazy);
        Functions.Add("distinctBy", (distinctBy, _ => _impl.DistinctBy(distinctBy)));
        AddDocumentation("distinctBy", "Returns a sequence of distinct elements based on the specified key selector function.");

        // takeWhile: (seq: T*, predicate: (T -> boolean)) -> T*
        var takeWhile = HostFunctionSignature.ParseSelf(
            "(seq: T*, predicate: (T -> boolean)) -> T*",
            ["T"]
        ).MapReturnType(Tau.EnsureLazy);
        Functions.Add("takeWhile", (takeWhile, _ => _impl.TakeWhile(takeWhile)));
        AddDocumentation("takeWhile", "Returns elements from the sequence as long as the specified predicate is true.");

        // skipWhile: (seq: T*, predicate: (T -> boolean)) -> T*
        var skipWhile = HostFunctionSignature.ParseSelf(
            "(seq: T*, predicate: (T -> boolean)) -> T*",
            ["T"]
        ).MapReturnType(Tau.EnsureLazy);
        Functions.Add("skipWhile", (skipWhile, _ => _impl.SkipWhile(skipWhile)));
        AddDocumentation("skipWhile", "Skips elements from the sequence as long as the specified predicate is true, then returns the remaining elements.");

        // toLookup: (seq: TRow*, keySelector: (TRow -> TKey)) -> (TKey -> TRow*)
        scope = TypeVariableScope.New();
        var toLookup = HostFunctionSignature.BinarySelf(scope,
            "seq", Tau.Sequence(Tau.TypeVariable("TRow", scope)),
            "keySelector", Tau.Function(new FunctionSignatureBuilder()
                .AddArgument("element", Tau.TypeVariable("TRow", scope))
                .SetReturnType(Tau.TypeVariable("TKey", scope))
                .Build()),
            Tau.Function(new FunctionSignatureBuilder()
                .AddArgument("key", Tau.TypeVariable("TKey", scope))
                .SetReturnType(Tau.Sequence(Tau.TypeVariable("TRow", scope)))
                .Build()),
            ["TRow", "TKey"]
        );
        // The returned lookup yields Tau.Sequence rather than a LazySequence, and no EnsureLazy
        // step is applied to this signature.
        Functions.Add("toLookup", (toLookup, _ => _impl.ToLookup(toLookup)));
        AddDocumentation("toLookup", "Creates a lookup function from a sequence based on the specified key selector function.");
    }
}
