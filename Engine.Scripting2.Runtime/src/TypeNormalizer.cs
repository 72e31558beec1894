/*
 * Normalizes a runtime value against an expected type. Records are rebuilt with missing required
 * members filled in, either from a declared default expression, from null, or from a structural
 * default produced by TypeToDefaultVisitor. Nested records and sequences are normalized
 * recursively, and other values go through coercion. The public entry point resolves the type to
 * its innermost form and dispatches to the record or sequence path. When narrow is set, record
 * keys that match no declared member are dropped before defaults are filled.
 */
using System.Threading.Tasks;
using Engine.Scripting2.Runtime.Lib;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Typing;
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Runtime;

/// <summary>
/// Walks a <see cref="Value"/> against its expected <see cref="Tau"/> and fills in missing
/// fields with their declared defaults.
/// </summary>
public static class TypeNormalizer
{
    /// <summary>
    /// Same as the four-argument form with narrowing off, so record keys with no declared member
    /// are kept.
    /// </summary>
    public static async ValueTask<Value> Normalize(
        Value value,
        Tau type,
        IEnvironment<TypeConstructor>? universe = null
    ) => await Normalize(value, type, false, universe);

    public static async ValueTask<Value> Normalize(
        Value value,
        Tau type,
        bool narrow,
        IEnvironment<TypeConstructor>? universe = null
    )
    {
        // A null universe falls back to the built-in type constructors.
        universe ??= BuiltInTypes.Instance;

        // The record and sequence cases are tried before coercion. If neither matches, coercion is
        // attempted, and the value is returned unchanged when coercion does not succeed.
        switch (type.TraverseToInnermost())
        {
            // Records reached from this entry point are normalized with an empty module
            // environment, so declared defaults here are evaluated without any modules.
            case { Success: true, Value: var t }
                when value.ToRecord() is { Success: true, Value: var r }
                    && t.IsRecord(out var c):
                return Value.CreateRecord(await Normalize(r, c, universe, EmptyEnvironment<IModule<Value>>.Instance, narrow));
            case { Success: true, Value: var t }
                when value.ToSequence() is { Success: true, Value: var s }
                    && t.IsSequence(out var e):
                return Value.CreateSequence(await NormalizeSequence(s, e, universe, narrow));
            case var result when result.Bind(t => Coerce.ToType(value, t)) is { Success: true, Value: var converted }:
                return converted;
            default:
                return value;
        }
    }

    internal static async ValueTask<Record> Normalize(
        Record record,
        IComplexContents contents,
        IEnvironment<TypeConstructor> universe,
        IEnvironment<IModule<Value>> modules,
        bool narrow
    )
    {
        // With no declared members, the same record instance is returned, and no keys are stripped
        // even when narrow is set.
        if (!contents.Members.Any())
        {
            return record;
        }

        // Normalization works on a new dictionary, so the input record's member map is not
        // mutated.
        var dictionary = record.Members.ToDictionary(p => p.Key, p => p.Value);

        await Normalize(dictionary, contents, universe, modules, narrow);

        return new Record(dictionary);
    }

    internal static async ValueTask Normalize(
        Dictionary<string, Value> dictionary,
        IComplexContents contents,
        IEnvironment<TypeConstructor> universe,
        IEnvironment<IModule<Value>> modules,
        bool narrow
    )
    {
        if (narrow)
        {
            // ToArray materializes the keys first so the dictionary is not modified while being
            // enumerated. For example, with members {a, b} and keys {a, b, x}, only x is removed.
            foreach (var key in dictionary.Keys.Where(k => !contents.Member(k).IsSome).ToArray())
            {
                dictionary.Remove(key);
            }
        }

        using var members = contents.Members.GetEnumerator();
        using var disposal = new DisposalBag();
        // One interpreter is shared by every member in this pass. The disposal bag is disposed
        // when the method returns, so whatever it collects lives only for this call.
        var interpreter = new EvalInterpreter(
            EmptyEnvironment<Value>.Instance,
            universe,
            modules,
            RuntimeOptions.Default,
            disposal,
            Lib.ContextParams.NullContextParams.Instance,
            new CallDepthGuard(RuntimeOptions.Default.MaxCallDepth),
            CancellationToken.None
        );

        while (members.MoveNext())
        {
            var (key, type) = members.Current;

            // Optional members are skipped entirely: they are not defaulted, not recursed into and
            // not coerced, even when a value is present.
            if (contents.IsOptional(key))
            {
                continue;
            }

            // An absent key is filled by the first source that succeeds: the declared default,
            // then null if the type is nullable, then the structural default. If none succeeds,
            // the key stays absent.
            if (!dictionary.ContainsKey(key))
            {
                if (contents.MemberDefaultValue(key) is { Success: true, Value: var synExpr })
                {
                    dictionary[key] = await synExpr.Interpret(interpreter, EvalContext.Instance);
                }
                else if (type.IsNullable())
                {
                    dictionary[key] = Value.Null;
                }
                else if (type.ToDefault() is { Success: true, Value: var d })
                {
                    dictionary[key] = d;
                }
            }
            else if (
                dictionary[key].IsNull()
                && !type.IsNullable()
                && !type.IsUnknownPrimitive())
            {
                // The member is present but null while the declared type is non-nullable. Prefer the
                // declared default (written in the source); only fall back to the structural type
                // default when no default was declared there.
                if (contents.MemberDefaultValue(key) is { Success: true, Value: var defaultSyntax })
                {
                    dictionary[key] = await defaultSyntax.Interpret(interpreter, EvalContext.Instance);
                }
                else if (type.ToDefault() is { Success: true, Value: var d })
                {
                    dictionary[key] = d;
                }
            }

            // TraverseNullable lets a nullable record or sequence type still normalize a present
            // value. A key left absent matches none of these branches because GetOrNone yields
            // nothing.
            if (
                type.TraverseNullable().IsRecord(out var rt)
                && dictionary.GetOrNone(key).Then(v => v.ToRecord()) is { Success: true, Value: var mr }
            )
            {
                // Nested records reuse the same modules and narrow flag as the parent.
                dictionary[key] = Value.CreateRecord(await Normalize(mr, rt, universe, modules, narrow));
            }
            else if (
                type.TraverseNullable().IsSequence(out var st)
                && dictionary.GetOrNone(key).Then(v => v.ToSequence()) is { Success: true, Value: var s }
            )
            {
                dictionary[key] = Value.CreateSequence(await NormalizeSequence(s, st, universe, narrow));
            }
            else if (
                dictionary.GetOrNone(key)
                    .Then(v => Coerce.ToType(v, type)) is { Success: true, Value: var converted }
            )
            {
                // Coercion uses the declared type including its nullability. If coercion fails,
                // the value is left as it was.
                dictionary[key] = converted;
            }
        }
    }

    /// <summary>
    /// Each row goes through the public entry point against the element type, so rows may
    /// themselves be records, sequences or coerced scalars. Order is preserved, and the result
    /// carries the element type.
    /// </summary>
    internal static async ValueTask<Sequence> NormalizeSequence(
        Sequence sequence,
        Tau elementType,
        IEnvironment<TypeConstructor> universe,
        bool narrow
    )
    {
        var rows = new List<Value>();

        await foreach (var row in sequence.Rows())
        {
            rows.Add(await Normalize(row, elementType, narrow, universe));
        }

        return new Sequence(rows, elementType);
    }
}

/// <summary>
/// Structural "default" of a type: the value used to initialise a field that is not present, or
/// whose declared type is non-nullable yet whose value is null.
///
/// Returns <c>None</c> only for types that have no natural default (e.g. a bare variable).
/// </summary>
internal class TypeToDefaultVisitor : ITypeVisitor<Unit, Maybe<Value>>
{
    /// <summary>
    /// Stateless singleton; the constructor is private.
    /// </summary>
    public static TypeToDefaultVisitor Instance { get; } = new();

    private TypeToDefaultVisitor() { }

    public Maybe<Value> VisitAny(Unit unit) => Value.Null;

    public Maybe<Value> VisitUnknown(Unit unit) => Value.Null;

    /// <summary>
    /// Void and function types have no default, so a required member of such a type is left absent
    /// by the normalizer.
    /// </summary>
    public Maybe<Value> VisitVoid(Unit unit) => Maybe.None;

    public Maybe<Value> VisitBinary(Unit unit) => Value.CreateBinary(Binary.Empty);

    public Maybe<Value> VisitBoolean(Unit unit) => Value.False;

    /// <summary>
    /// Uses default(DateTimeOffset), which is its minimum value at zero offset.
    /// </summary>
    public Maybe<Value> VisitDate(Unit unit) => (Value)new DateTimeValue(default(DateTimeOffset));

    public Maybe<Value> VisitFunction(Unit unit, IFunctionSignature signature) => Maybe.None;

    public Maybe<Value> VisitNull(Unit unit) => Value.Null;

    public Maybe<Value> VisitNullable(Unit unit, Tau inner, Nullness nullness) => Value.Null;

    public Maybe<Value> VisitNumber(Unit unit) => Value.CreateNumber(0m);

    /// <summary>
    /// Only non-optional members are included. Members whose type yields no default are dropped by
    /// Choose rather than failing the record, and nested record types recurse through this same
    /// visitor.
    /// </summary>
    public Maybe<Value> VisitRecord(Unit unit, IComplexContents contents) =>
        Value.CreateRecord(
            new Record(
                contents.Members
                    .Where(m => !contents.IsOptional(m.Key))
                    .Choose(m => m.Value.Accept(this, unit).Select(v => new KeyValuePair<string, Value>(m.Key, v)))
                    .ToDictionary(p => p.Key, p => p.Value)
            )
        );

    /// <summary>
    /// A reference is resolved and its target's default is used. If the reference does not resolve,
    /// the result is None.
    /// </summary>
    public Maybe<Value> VisitReference(
        Unit unit,
        string name,
        Maybe<TypeNamespace> module,
        IReadOnlyList<Tau> arguments,
        IEnvironment<TypeConstructor> universe,
        IEnvironment<ITypeContainer> modules
    ) => Tau.TraverseReference(name, module, arguments, universe, modules)
        .Then(t => t.Accept(this, unit));

    public Maybe<Value> VisitSequence(Unit unit, Tau elementType, bool isLazy) =>
        Value.CreateSequence(new Sequence([], elementType));

    public Maybe<Value> VisitText(Unit unit) => Value.CreateText("");

    /// <summary>
    /// Unknown primitives default to empty text, matching the normalizer's exclusion of them from
    /// the null-to-default replacement.
    /// </summary>
    public Maybe<Value> VisitUnknownPrimitive(Unit unit) => Value.CreateText("");

    public Maybe<Value> VisitVariable(Unit context, string name, TypeVariableScope scope) =>
        Maybe.None;

    /// <summary>
    /// A queryable defaults to an empty sequence typed by its row type; the translator type is not
    /// used.
    /// </summary>
    public Maybe<Value> VisitQueryable(Unit context, Tau translator, Tau rowType) =>
        Value.CreateSequence(new Sequence([], rowType));

    /// <summary>
    /// A union takes the default of its first case, so collection order decides the result. An
    /// empty union yields None.
    /// </summary>
    public Maybe<Value> VisitUnion(
        Unit context,
        IReadOnlyCollection<Tau> cases,
        Maybe<Tau> caseJoin
    ) => cases.Any() ? cases.First().Accept(this, context) : Maybe.None;

    /// <summary>
    /// Literal types default to their own literal, so the default is a value of that type.
    /// </summary>
    public Maybe<Value> VisitTextLiteral(Unit context, string value) => Value.CreateText(value);

    public Maybe<Value> VisitBooleanLiteral(Unit unit, bool value) => Value.CreateBoolean(value);
}
