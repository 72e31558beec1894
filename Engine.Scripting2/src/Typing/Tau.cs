/*
 * Defines the abstract base for script types, with visiting, satisfaction and equivalence, a
 * cached printed name and static factories for every kind of type. It also holds the type-lattice
 * operations. Join walks a fixed sequence of checks: identity, Any, same-named references, refined
 * pairs, singleton unions, null and nullable unwrapping, records, sequences, functions, and
 * finally satisfaction. Meet narrows two types and mirrors Join: record contents are merged by
 * Union, while Join shrinks them through Intersect. Function signatures are combined by
 * CombineFunctions, with Join and Meet swapped between return and argument positions.
 * TraverseReference resolves a named reference through namespaces and keeps going while
 * constructors return further references.
 */
using System.Collections.Immutable;
using Engine.Scripting2.Printing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Typing;

public abstract class Tau
{
    /// <summary>
    /// Filled on the first read of Name and never reset, so later reads return that first printed
    /// form.
    /// </summary>
    private string? _name;

    /// <summary>
    /// Double dispatch to the visitor method of the concrete subtype; GenerateName relies on it to
    /// print the type.
    /// </summary>
    public abstract T Accept<TContext, T>( ITypeVisitor<TContext, T> visitor, TContext context );


    /// Try to mitigate the wrapper type constructions e.g. Maybe
    public virtual Maybe<Tau> Traverse() => this;

    public virtual Tau EnsureMaterialized() => this;

    /// <summary>
    /// The base type reports no finite value set; subtypes that can list their values override this
    /// together with EnumerateValues.
    /// </summary>
    internal virtual bool CanBeEnumerated() => false;

    public virtual IEnumerable<string> EnumerateValues() => Enumerable.Empty<string>();

    /// <summary>
    /// Starts the comparison at the root, with no member path.
    /// </summary>
    public IEnumerable<TypeDifference> FindDifferences(Tau expected) => FindDifferences(Maybe.None, expected);

    /// <summary>
    /// The default yields at most one difference for the whole type at the given path, and only
    /// when this type does not satisfy the expected one; overrides can descend into members.
    /// </summary>
    internal virtual IEnumerable<TypeDifference> FindDifferences(Maybe<MemberPath> path, Tau expected)
    {
        if (!Satisfies(expected))
            yield return new TypeDifference(path, expected, this);
    }

    /// <summary>
    /// A nested namespace first resolves its parent, then looks up its own name among that parent's
    /// containers. If there is no parent, or the parent does not resolve, its name is looked up
    /// among the top-level modules. For example, a.b finds a in modules and then b in a's
    /// TypeContainers.
    /// </summary>
    private static Maybe<ITypeContainer> ResolveNamespace( TypeNamespace ns, IEnvironment<ITypeContainer> modules )
    {
        if (ns.Parent.TryGetValue( out var parent ) && ResolveNamespace( parent, modules ).TryGetValue( out var parentModule ))
            return parentModule.TypeContainers.Get( ns.Name );

        return modules.Get( ns.Name );
    }


    /// <summary>
    /// Iterates instead of recursing. When an applied constructor yields another TypeReference,
    /// that reference's name, module, arguments and environments replace the current ones and the
    /// lookup repeats. Returns None as soon as a name has no constructor.
    /// </summary>
    public static Maybe<Tau> TraverseReference(
        string name,
        Maybe<TypeNamespace> module,
        IReadOnlyList<Tau> arguments,
        IEnvironment<TypeConstructor> universe,
        IEnvironment<ITypeContainer> modules )
    {
        while (true)
        {
            IEnvironment<TypeConstructor> universeKnowledge;

            // A resolvable module narrows the lookup to that container's types; a missing or
            // unresolvable module falls back to the whole universe.
            if (module.TryGetValue( out var typeNamespace ) && ResolveNamespace( typeNamespace, modules ).TryGetValue( out var containerMaybe ))
                universeKnowledge = containerMaybe.Types;
            else
                universeKnowledge = universe;


            if (universeKnowledge.Get( name ).TryGetValue( out var typeConstructor ))
            {
                // The constructor is applied with the current universe even when it was found in a
                // module's type table.
                var inner = typeConstructor.Apply( universe, arguments );

                if (inner is TypeReference reference)
                {
                    name = reference.TypeName;
                    module = reference.Module;
                    arguments = reference.TypeArguments;
                    universe = reference.Universe;
                    modules = reference.Modules;
                    continue;
                }

                return inner;
            }

            return Maybe.None;
        }
    }


    /// <summary>
    /// Both sides are refined. The originals are joined, failing to Unknown, and the refinements
    /// are merged into a union. If one refinement is already a union, the other is appended unless
    /// an equivalent case exists; singleton unions keep their name set. Otherwise equivalent
    /// refinements stay as one, two singletons form a singleton union, and anything else becomes a
    /// plain two-case union.
    /// </summary>
    private static Maybe<Tau> RefinedJoin(Tau originalA, Tau refinedA, Tau originalB, Tau refinedB)
    {
        if (refinedA.IsUnion( out var casesA ))
        {
            // Unions are disabled here so the original sides are combined structurally; the final
            // branch below joins the originals with unions allowed.
            var originalJoin = Join( originalA, originalB, false ).Otherwise( Unknown );

            if (refinedB.IsSingleton && TryGetSingletonUnionNames( refinedA, casesA, out var knownNames ))
                return Refined( originalJoin, AppendSingletonToUnion( refinedA, casesA, knownNames, refinedB ) );

            return Refined( originalJoin, Union( casesA.Any( c => c.EquivalentTo( refinedB ) ) ? casesA : casesA.Append( refinedB ).ToArray() ) );
        }

        if (refinedB.IsUnion( out var casesB ))
        {
            var originalJoin = Join( originalB, originalA, false ).Otherwise( Unknown );

            if (refinedA.IsSingleton && TryGetSingletonUnionNames( refinedB, casesB, out var knownNames ))
                return Refined( originalJoin, AppendSingletonToUnion( refinedB, casesB, knownNames, refinedA ) );

            return Refined( originalJoin, Union( casesB.Any( c => c.EquivalentTo( refinedA ) ) ? casesB : casesB.Append( refinedA ).ToArray() ) );
        }

        return Refined(
            Join(originalA, originalB).Otherwise( Unknown ),
            refinedA.EquivalentTo(refinedB) ? refinedA : refinedA.IsSingleton && refinedB.IsSingleton ? MakeSingletonUnion( refinedA, refinedB ) : Union(refinedA, refinedB));
    }


    /// <summary>
    /// Handles joins of singleton types. For example, two distinct text literals "a" and "b" become
    /// a two-case union, and joining that result with literal "c" appends a third case. Returns
    /// None when no singleton rule applies, so Join continues with its other checks.
    /// </summary>
    private static Maybe<Tau> TryCreateUnionJoin( Tau a, Tau b )
    {
        if (a.IsSingleton && b.IsSingleton)
            return a.EquivalentTo( b ) ? a : MakeSingletonUnion( a, b );

        if (b.IsSingleton && a.IsUnion( out var casesA ) && TryGetSingletonUnionNames( a, casesA, out var knownNames ))
            return AppendSingletonToUnion( a, casesA, knownNames, b );

        if (a.IsSingleton && b.IsUnion( out var casesB ) && TryGetSingletonUnionNames( b, casesB, out knownNames ))
            return AppendSingletonToUnion( b, casesB, knownNames, a );

        return Maybe.None;
    }


    /// <summary>
    /// Stores the printed names of both cases so later appends can test membership without scanning
    /// every case.
    /// </summary>
    private static Tau MakeSingletonUnion( Tau a, Tau b ) => new UnionType( [ a, b ], ImmutableHashSet.Create( a.Name, b.Name ) );


    /// <summary>
    /// Returns the cached name set when the union (or what it traverses to) is a UnionType that
    /// carries one. Otherwise it reports null names and succeeds only if every case is a singleton,
    /// in which case the caller rebuilds the names. An empty case list also passes this check.
    /// </summary>
    private static bool TryGetSingletonUnionNames(
        Tau union,
        IReadOnlyCollection<Tau> cases,
        out ImmutableHashSet<string>? knownNames )
    {
        if (union.Traverse().Otherwise( union ) is UnionType { SingletonCaseNames: { } names })
        {
            knownNames = names;
            return true;
        }

        knownNames = null;
        return cases.All( c => c.IsSingleton );
    }


    /// <summary>
    /// Appends a singleton case to a union and adds its name to the name set.
    /// </summary>
    private static Tau AppendSingletonToUnion(
        Tau union,
        IReadOnlyCollection<Tau> cases,
        ImmutableHashSet<string>? knownNames,
        Tau addition )
    {
        var names = knownNames ?? cases.Select( c => c.Name ).ToImmutableHashSet();

        // The name test is a cheap pre-check; the equivalence scan then confirms a real duplicate,
        // in which case the union is returned unchanged. A matching name with no equivalent case
        // still appends the new case.
        if (names.Contains( addition.Name ) && cases.Any( c => c.EquivalentTo( addition ) ))
            return union;

        // Copies the existing cases into an array one slot longer, keeping their order, with the
        // addition last.
        var newCases = new Tau[cases.Count + 1];
        var i = 0;

        foreach (var c in cases)
            newCases[i++] = c;

        newCases[i] = addition;

        return new UnionType( newCases, names.Add( addition.Name ) );
    }


    /// <summary>
    /// The public default allows singleton unions to be built.
    /// </summary>
    public static Maybe<Tau> Join(Tau a, Tau b) => Join(a, b, true);


    /// <summary>
    /// The order of checks matters. Any is absorbed by the other side, so Join(Any, Number) gives
    /// Number. A failed join returns None, meaning the types have no common type.
    /// </summary>
    public static Maybe<Tau> Join(Tau a, Tau b, bool createUnions)
    {
        if (a == b)
            return a;

        if (a.IsAny() && !b.IsAny())
            return b;

        if (b.IsAny() && !a.IsAny())
            return a;

        // References with the same name, module and arity join their arguments pairwise, and an
        // argument that fails to join becomes Unknown. Other reference pairs resolve through
        // satisfaction, with implicit conversion allowed, picking the wider side.
        if (a.IsReference( out var aName, out var aModule, out var aArguments, out var aUniverse, out var aModules ) &&
            b.IsReference( out var bName, out var bModule, out var bArguments, out var bUniverse, out var bModules ))
        {
            if (aName == bName && aModule.Equals( bModule ) && aArguments.Count == bArguments.Count)
                return Reference(
                    aName, aModule,
                    aArguments.Zip(bArguments, (x, y) => Join(x, y).Otherwise(Unknown)).ToList(),
                    aUniverse, aModules
                );

            if (a.Satisfies( b ))
                return b;

            if (b.Satisfies( a ))
                return a;
        }

        // The originals are kept because nullable unwrapping below rebinds a and b, and the
        // satisfaction fallbacks try the originals first.
        var originalA = a;
        var originalB = b;

        // Only a pair of refined types goes to RefinedJoin; a single refined side falls through to
        // the general rules.
        if (a.IsRefined( out var aOriginal, out var aRefined ) && b.IsRefined( out var bOriginal, out var bRefined ))
            return RefinedJoin( aOriginal, aRefined, bOriginal, bRefined );

        if (createUnions)
            if (TryCreateUnionJoin( a, b ).TryGetValue( out var singletons ))
                return singletons;

        // Null joined with an unknown primitive stays an unknown primitive. With anything else the
        // result is wrapped as nullable; for example, Join(Null, Number) returns the cached
        // nullable Number.
        if (a.IsNull())
            return b.IsUnknownPrimitive() ? UnknownPrimitive : Nullable( b );

        if (b.IsNull())
            return a.IsUnknownPrimitive() ? UnknownPrimitive : Nullable( a );

        var wasNullable = false;

        // A nullable wrapper is removed unless its nullness is KnownNotNull, and wasNullable
        // re-wraps the structural results. For example, Join(Nullable(Sequence(Number)),
        // Sequence(Number)) joins the elements to Number and returns Nullable(Sequence(Number)).
        if (a.IsNullable( out var aInner, out var aNullness ) && aNullness != Nullness.KnownNotNull)
        {
            wasNullable = true;
            a = aInner;
        }

        if (b.IsNullable( out var bInner, out var bNullness ) && bNullness != Nullness.KnownNotNull)
        {
            wasNullable = true;
            b = bInner;
        }

        if (a.IsRecord( out var aContents ) && b.IsRecord( out var bContents ) &&
            Intersect( aContents, bContents ).TryGetValue( out var unionedContents ))
            return wasNullable ? Nullable( Record( unionedContents ) ) : Record( unionedContents );

        // The result is always rebuilt as a non-lazy Sequence, whatever the inputs were.
        if (a.IsSequence( out var aElem ) && b.IsSequence( out var bElem ))
            if (Join( aElem, bElem ).TryGetValue( out var meetElem ))
                return wasNullable ? Nullable( Sequence( meetElem ) ) : Sequence( meetElem );

        // Return types are joined and arguments are met, so the combined function accepts only
        // what both inputs accept.
        if (a.IsFunction( out var aFunc ) && b.IsFunction( out var bFunc ))
            return CombineFunctions( aFunc, bFunc, Join, Meet ).Select( f => wasNullable ? Nullable( f ) : f );

        // These fallbacks do not use implicit conversion. The originals are compared first so that
        // a nullable side that is already wider is returned as it is; the unwrapped types are
        // compared after that and re-wrapped.
        if (originalA.Satisfies( originalB, false ))
            return originalB;

        if (originalB.Satisfies( originalA, false ))
            return originalA;

        if (a.Satisfies( b, false ))
            return wasNullable ? Nullable( b ) : b;

        if (b.Satisfies( a, false ))
            return wasNullable ? Nullable( a ) : a;

        return Maybe.None;
    }


    public static Maybe<Tau> Join(IEnumerable<Tau> types) => Join(types, true);


    /// <summary>
    /// A left fold over the sequence. An empty sequence gives None, a single element is returned
    /// unchanged, and the first pair that fails aborts the whole join. For example, the literals
    /// "a", "b" and "c" fold into one three-case singleton union.
    /// </summary>
    public static Maybe<Tau> Join(IEnumerable<Tau> types, bool createUnions)
    {
        using var enumerator = types.GetEnumerator();

        if (!enumerator.MoveNext())
            return Maybe.None;

        var current = enumerator.Current;

        while (enumerator.MoveNext())
        {
            if (!Join( current, enumerator.Current, createUnions ).TryGetValue( out current ))
                return Maybe.None;
        }

        return current;
    }


    /// <summary>
    /// Generic signatures and signatures with different arities are rejected. A return type that
    /// cannot be combined becomes Unknown rather than failing.
    /// </summary>
    private static Maybe<Tau> CombineFunctions( IFunctionSignature sigA, IFunctionSignature sigB, Func<Tau, Tau, Maybe<Tau>> covariantOp, Func<Tau, Tau, Maybe<Tau>> contravariantOp )
    {
        if (sigA.IsGeneric() || sigB.IsGeneric())
            return Maybe.None;

        if (sigA.Args.Count != sigB.Args.Count)
            return Maybe.None;

        var returnType = covariantOp( sigA.ReturnType, sigB.ReturnType ).Otherwise( Unknown );

        // Arguments are combined by position. Choose drops the pairs that fail, so a shorter list
        // below means at least one argument could not be combined.
        var combinedArguments = sigA.Arguments().Select(arg => arg.Item2)
            .Zip(sigB.Arguments().Select(arg => arg.Item2), contravariantOp).Choose(x => x).ToList();

        if (combinedArguments.Count < sigA.Args.Count)
            return Maybe.None;

        // The result is non-generic with a fresh variable scope and an empty type environment. It
        // is variadic only when both inputs are, and each argument keeps its name only if both
        // signatures agree, falling back to a0, a1 and so on.
        return Function(
            new FunctionSignature(
                [], TypeVariableScope.New(),
                combinedArguments.Select((type, i) => new FunctionArgument(GetCombinedArgumentName( sigA, sigB, i ).Otherwise( $"a{i}" ), type)),
                returnType,
                false,
                sigA.IsVariadic && sigB.IsVariadic,
                EmptyEnvironment<TypeConstructor>.Instance ) );
    }


    /// <summary>
    /// Returns the shared argument name at this position when both signatures report equal names;
    /// otherwise None.
    /// </summary>
    private static Maybe<string> GetCombinedArgumentName(IFunctionSignature sigA, IFunctionSignature sigB, int index)
    {
        if (!sigA.GetArgumentName(index).Equals(sigB.GetArgumentName(index)))
            return Maybe.None;

        return sigA.GetArgumentName(index);
    }


    /// <summary>
    /// Satisfaction without conversion picks the narrower side. A union distributes: each case is
    /// met with the other type, failures are dropped and the survivors are joined, and no survivors
    /// gives None. Records merge their fields, sequences meet their elements, and functions meet
    /// return types while joining arguments.
    /// </summary>
    public static Maybe<Tau> Meet(Tau a, Tau b)
    {
        if (a.Satisfies( b, false ))
            return a;

        if (b.Satisfies( a, false ))
            return b;

        if (a.IsUnion( out var aCases ))
            return Join(aCases.Choose(c => Meet(c, b)));

        if (b.IsUnion( out var bCases ))
            return Join(bCases.Choose(c => Meet(c, a)));

        if (a.IsRecord( out var aContents ) && b.IsRecord( out var bContents ))
        {
            var unionedContents = Union(aContents, bContents);
            return unionedContents.Select( u => Record( u ) );
        }

        if (a.IsSequence( out var aElem ) && b.IsSequence( out var bElem ))
        {
            var meetElem = Meet(aElem, bElem);
            return meetElem.Select( m => Sequence( m ) );
        }

        if (a.IsFunction( out var aFunc ) && b.IsFunction( out var bFunc ))
            return CombineFunctions( aFunc, bFunc, Meet, Join );

        return Maybe.None;
    }


    /// <summary>
    /// Keeps every field from both sides. A shared field takes the meet of its two types, and any
    /// failed meet fails the whole merge. A shared field is optional only if both sides mark it
    /// optional. For example, {x: Number} and {y?: Text} give {x: Number, y?: Text}.
    /// </summary>
    private static Maybe<IComplexContents> Union(IComplexContents left, IComplexContents right)
    {
        var combinedFields = new MutableComplexContents();

        foreach (var kvp in left.Members)
        {
            if (right.Member( kvp.Key ) is var rValP && rValP.TryGetValue(out var rVal))
            {

                if (Meet( kvp.Value, rVal ) is var valP && valP.TryGetValue( out var val ))
                    combinedFields.Add( kvp.Key, val, left.IsOptional( kvp.Key ) && right.IsOptional( kvp.Key ) );
                else
                    return Maybe.None;

                continue;
            }

            combinedFields.Add( kvp.Key, kvp.Value, left.IsOptional( kvp.Key ) );
        }

        foreach (var kvp in right.Members.Where( m => !left.Member( m.Key ).IsSome ))
            combinedFields.Add( kvp.Key, kvp.Value, right.IsOptional( kvp.Key ) );

        // The member upper bound is set only when both sides have one and those bounds join.
        combinedFields.SetMemberUpperBound(left.MemberUpperBound.Bind(l => right.MemberUpperBound.Bind(r => Join(l, r))));

        return combinedFields;
    }


    /// <summary>
    /// Keeps only the fields found on both sides. Their types are joined, falling back to Unknown,
    /// and a field is optional if either side marks it so. For example, {x, y} and {x} give {x}. No
    /// member upper bound is carried over.
    /// </summary>
    private static Maybe<IComplexContents> Intersect(IComplexContents left, IComplexContents right)
    {
        var combinedFields = new MutableComplexContents();

        foreach (var kvp in left.Members)
        {
            if (right.Member(kvp.Key) is var rightMemberMaybe && rightMemberMaybe.TryGetValue(out var rightMember))
            {
                var combinedMember =  Join( kvp.Value, rightMember ).Otherwise( Unknown );

                combinedFields.Add( kvp.Key, combinedMember, left.IsOptional( kvp.Key ) || right.IsOptional( kvp.Key ) );
            }
        }

        return combinedFields;
    }


    /// <summary>
    /// Same-instance types succeed at once; otherwise the override starts with an empty set of
    /// compared name pairs.
    /// </summary>
    public bool Satisfies( Tau other, bool allowImplicitConversion = true ) =>
        ReferenceEquals( this, other ) || Satisfies( other, ImmutableHashSet<(string, string)>.Empty, allowImplicitConversion );

    internal abstract bool Satisfies( Tau other, ImmutableHashSet<(string, string)> compared, bool allowImplicitConversion );

    /// <summary>
    /// Requires satisfaction in both directions, with implicit conversion allowed each way.
    /// </summary>
    public bool EquivalentTo( Tau other ) => Satisfies( other ) && other.Satisfies( this );


    /// <summary>
    /// Converts the type to a type expression, prints that expression and renders it at indent 0.
    /// </summary>
    private string GenerateName() => this.Accept( TypeToTypeExpressionInterpreter.Instance, Unit.Instance ).Interpret( TypePrintInterpreter.Instance ).ToString( 0 );

    public string Name => this._name ??= this.GenerateName();
    public override string ToString() => this.Name;


    /// <summary>
    /// Singleton types drive the singleton-union rules in Join and RefinedJoin.
    /// </summary>
    internal abstract bool IsSingleton { get; }

    ////// Constructors /////
    public static Tau UnknownPrimitive => UnknownPrimitiveType.Instance;
    public static Tau Any => AnyType.Instance;
    public static Tau Unknown => UnknownType.Instance;
    public static Tau Nothing => NothingType.Instance;

    // Primitives
    public static Tau Boolean => BooleanType.Instance;
    public static Tau Binary => BinaryType.Instance;
    public static Tau Number => NumberType.Instance;
    public static Tau Text => TextType.Instance;
    public static Tau TextLiteral(string value) => new TextLiteralType(value);
    public static Tau BooleanLiteral(bool value) => BooleanLiteralType.Get(value);
    public static Tau DateTime => DateTimeType.Instance;

    public static Tau Refined( Tau original, Tau refined ) => new RefinedType( original, refined );

    // Containers
    public static Tau Null => NullType.Instance;
    public static Tau Nullable(Tau inner, Nullness nullness = Nullness.Unknown)
    {
        // Common nullable primitives with Unknown nullness share a single cached instance.
        if (nullness == Nullness.Unknown)
        {
            if (ReferenceEquals(inner, TextType.Instance)) return ReusableTypes.NullableText;
            if (ReferenceEquals(inner, NumberType.Instance)) return ReusableTypes.NullableNumber;
            if (ReferenceEquals(inner, DateTimeType.Instance)) return ReusableTypes.NullableDateTime;
            if (ReferenceEquals(inner, BooleanType.Instance)) return ReusableTypes.NullableBoolean;
        }

        // Never construct `NullableType(NullableType)`: an existing nullable is reused as is,
        // or its inner type is rewrapped with the requested nullness.
        if (inner is NullableType alreadyNullable)
        {
            if (alreadyNullable.Nullness == nullness)
                return alreadyNullable;

            return new NullableType(alreadyNullable.Inner, nullness);
        }

        return new NullableType(inner, nullness);
    }

    // Uninvoked reference
    public static Tau Reference(
        string name,
        Maybe<TypeNamespace> module,
        IReadOnlyList<Tau> arguments,
        IEnvironment<TypeConstructor> universe,
        IEnvironment<ITypeContainer> modules ) => new TypeReference( name, module, arguments, universe, modules );

    public static Tau Reference(
        string name,
        IReadOnlyList<Tau> arguments,
        IEnvironment<TypeConstructor> universe,
        IEnvironment<ITypeContainer> modules ) => new TypeReference( name, Maybe.None, arguments, universe, modules );

    /// <summary>
    /// Carries empty environments, so it has a name but nothing to resolve it against.
    /// </summary>
    public static Tau DeadReference( string name ) => new TypeReference(
        name, Maybe.None, [], EmptyEnvironment<TypeConstructor>.Instance, EmptyEnvironment<ITypeContainer>.Instance
    );


    public static Tau DeadReference( string name, string module ) => new TypeReference(
        name, new TypeNamespace(module), [], EmptyEnvironment<TypeConstructor>.Instance, EmptyEnvironment<ITypeContainer>.Instance
    );

    public static Tau TypeVariable( string name, TypeVariableScope scope ) => new Variable( name, scope );

    //////// Complex types
    /// <summary>MaterializedSequence may be rebound to LazySequence later on as an optimization.</summary>
    public static Tau Sequence( Tau elementType ) => new SequenceType( elementType, Maybe.None, false );

    /// <summary>
    /// Built exactly like Sequence, with the lazy flag false.
    /// </summary>
    public static Tau MaterializedSequence( Tau elementType ) => new SequenceType( elementType, Maybe.None, false );

    public static Tau LazySequence( Tau elementType ) => new SequenceType( elementType, Maybe.None, true );

    /// <summary>Converts a sequence to its <see cref="LazySequence"/>
    /// counterpart; leaves all other types unchanged. Use at API boundaries that must
    /// present a lazy view of data an upstream evaluator may not have materialized.</summary>
    public static Tau EnsureLazy( Tau t ) => t.IsSequence( out var elem ) ? LazySequence( elem ) : t;

    /// <summary>
    /// Passes a precomputed join of the cases along with the cases themselves.
    /// </summary>
    public static Tau Union(IReadOnlyCollection<Tau> cases, Maybe<Tau> caseJoin)
        => new UnionType( caseJoin, cases );

    public static Tau Union(IReadOnlyCollection<Tau> cases)
        => new UnionType( cases );

    public static Tau Union(params Tau[] cases) => new UnionType( cases );

    ///// The empty open record is so common it should be cached
    public static Tau EmptyOpenRecord => RecordType.EmptyOpen;

    // Dict<string, T>
    public static Tau Record(
        IReadOnlyDictionary<string, Tau> fields, bool isOpen ) =>
        new RecordType( new DictionaryComplexContents( fields, isOpen, _ => false ) );

    public static Tau Record( IComplexContents contents ) => new RecordType( contents );

    /// <summary>
    /// ToDictionary throws on duplicate field names. The record is closed and no field is optional.
    /// </summary>
    public static Tau ClosedRecord( params (string, Tau)[] fields ) =>
        new RecordType(
            new DictionaryComplexContents(
                fields.ToDictionary( t => t.Item1, t => t.Item2 ), false, _ => false ) );

    public static Tau Function(
        IFunctionSignature signature ) =>
        new FunctionType( signature );

    public static Tau Queryable(
        Tau translator,
        Tau rowType ) => new QueryableType( translator, rowType );

    /// <summary>
    /// An unknown primitive counts as compatible with each primitive kind checked below.
    /// </summary>
    public bool IsBooleanOrUnknownPrimitive() => this.IsBoolean() || this.IsUnknownPrimitive();
    public bool IsNumberOrUnknownPrimitive() => this.IsNumber() || this.IsUnknownPrimitive();
    public bool IsTextOrUnknownPrimitive() => this.IsText() || this.IsUnknownPrimitive();
    public bool IsDateOrUnknownPrimitive() => this.IsDate() || this.IsUnknownPrimitive();
}
