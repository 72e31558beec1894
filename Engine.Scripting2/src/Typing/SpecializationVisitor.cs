/*
 * Rewrites a type by walking it with the visitor and rebuilding each node, replacing type
 * variables named in the substitution map when they belong to the given scope; primitives and
 * literals come back as the matching constants. SpecializedFunctionSignature is a separate wrapper
 * that keeps an original signature but swaps its generic argument names and extends its
 * substitution universe with the same kind of map.
 */
using Engine.Scripting2.Typing.Types;
using System.Collections.Generic;

namespace Engine.Scripting2.Typing;

/// <summary>
/// Replaces type variables in a type according to a name-to-type substitution map.
/// Only substitutes variables belonging to the given scope (identity check).
/// </summary>
public class SpecializationVisitor : ITypeVisitor<Unit, Tau>
{
    private readonly IReadOnlyDictionary<string, Tau> _substititions;
    private readonly TypeVariableScope _scope;

    public SpecializationVisitor(IReadOnlyDictionary<string, Tau> substititions, TypeVariableScope scope)
    {
        _substititions = substititions;
        _scope = scope;
    }

    public Tau VisitAny(Unit unit) => Tau.Any;
    public Tau VisitUnknown(Unit unit) => Tau.Unknown;
    public Tau VisitNullable(Unit unit, Tau inner, Nullness nullness) => Tau.Nullable(inner.Accept(this, unit), nullness);
    public Tau VisitNull(Unit unit) => Tau.Null;
    public Tau VisitVoid(Unit unit) => Tau.Nothing;
    public Tau VisitBinary(Unit unit) => Tau.Binary;
    public Tau VisitBoolean(Unit unit) => Tau.Boolean;
    public Tau VisitDate(Unit unit) => Tau.DateTime;

    /// <summary>
    /// Argument and return types are specialized recursively, while generic argument names, scope
    /// and flags are copied unchanged; the substitution map itself also becomes the new signature's
    /// universe, each type wrapped as a nullary constructor so a name lookup yields the substituted
    /// type.
    /// </summary>
    public Tau VisitFunction(Unit unit, IFunctionSignature signature)
        => Tau.Function(new FunctionSignature(
            signature.GenericArgumentNames,
            signature.Scope,
            signature.Args.Select(a => a.WithType(a.Type.Accept(this, unit))),
            signature.ReturnType.Accept(this, unit),
            signature.IsSelfFunction,
            signature.IsVariadic,
            new DictionaryEnvironment<Tau>(_substititions, false).Select<Tau, TypeConstructor>(t => new NullaryTypeConstructor(t))));

    public Tau VisitNumber(Unit unit) => Tau.Number;
    public Tau VisitRecord(Unit unit, IComplexContents contents) => Tau.Record(contents.MapMemberType((_, t) => t.Accept(this, unit)));

    public Tau VisitReference(Unit unit, string name, Maybe<Types.TypeNamespace> module, IReadOnlyList<Tau> arguments, IEnvironment<TypeConstructor> universe, IEnvironment<ITypeContainer> modules)
    {
        // A reference is replaced only when its name is a map key, it resolves to a type variable,
        // that variable's name maps to a non-discard type, and the variable belongs to this scope;
        // e.g. with {T: Number}, a reference T resolving to this scope's T becomes Number. Any
        // failing check falls through to rebuilding the reference with specialized arguments.
        if (_substititions.ContainsKey(name)
            && Tau.TraverseReference(name, module, arguments, universe, modules).TryGetValue(out var target)
            && target.IsVariable(out var vName, out var vRef)
            && _substititions.TryGetValue(vName!, out var result)
            && !IsDiscard(result)
            && ReferenceEquals(vRef, _scope))
            return result;
        return Tau.Reference(name, module, arguments.Select(a => a.Accept(this, unit)).ToArray(), universe, modules);
    }

    public Tau VisitVariable(Unit unit, string name, TypeVariableScope scope)
    {
        // Scopes are compared by identity, so a same-named variable from another scope, such as
        // another generic's T, is left as a variable.
        if (_substititions.TryGetValue(name, out var t) && ReferenceEquals(scope, _scope) && !IsDiscard(t))
            return t;
        return Tau.TypeVariable(name, scope);
    }

    public Tau VisitSequence(Unit unit, Tau elementType, bool isLazy) => isLazy
        ? Tau.LazySequence(elementType.Accept(this, unit))
        : Tau.MaterializedSequence(elementType.Accept(this, unit));

    public Tau VisitText(Unit unit) => Tau.Text;
    public Tau VisitUnknownPrimitive(Unit unit) => Tau.UnknownPrimitive;
    public Tau VisitQueryable(Unit context, Tau translator, Tau rowType) => Tau.Queryable(translator.Accept(this, context), rowType.Accept(this, context));
    /// <summary>
    /// The case join is not passed on; only the specialized cases go to Tau.Union.
    /// </summary>
    public Tau VisitUnion(Unit context, IReadOnlyCollection<Tau> cases, Maybe<Tau> caseJoin) => Tau.Union(cases.Select(c => c.Accept(this, context)).ToList());
    public Tau VisitTextLiteral(Unit context, string value) => Tau.TextLiteral(value);
    public Tau VisitBooleanLiteral(Unit unit, bool value) => Types.BooleanLiteralType.Get(value);

    /// <summary>
    /// A substitution to the reference "_" counts as a discard, so the variable it targets keeps
    /// its own type variable.
    /// </summary>
    private static bool IsDiscard(Tau t) => t.IsReferenceTo("_");
}

/// <summary>
/// Wraps an original <see cref="IFunctionSignature"/> with new
/// <see cref="GenericArgumentNames"/> and a substitution universe extended by the
/// given substitutions.
/// </summary>
internal class SpecializedFunctionSignature : IFunctionSignature
{
    public SpecializedFunctionSignature(IFunctionSignature original,
        IEnumerable<string> newTypeArguments,
        IReadOnlyDictionary<string, Tau> substitutions)
    {
        Original = original;
        GenericArgumentNames = newTypeArguments.ToList();
        // The original universe is extended with the substitutions wrapped as nullary
        // constructors, while return type and arguments are delegated to the original unchanged.
        SubstitutionUniverse = original.SubstitutionUniverse.Extend(
            new DictionaryEnvironment<Tau>(substitutions, false).Select<Tau, TypeConstructor>(t => new NullaryTypeConstructor(t)));
    }

    public TypeVariableScope Scope => Original.Scope;
    public bool IsVariadic => Original.IsVariadic;
    public IFunctionSignature Original { get; }
    public IEnvironment<TypeConstructor> SubstitutionUniverse { get; }
    public IReadOnlyCollection<string> GenericArgumentNames { get; }
    public Tau ReturnType => Original.ReturnType;
    public IReadOnlyList<FunctionArgument> Args => Original.Args;
    public bool IsSelfFunction => Original.IsSelfFunction;
}
