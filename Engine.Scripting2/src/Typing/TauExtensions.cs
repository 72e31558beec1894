/*
 * Answers shape questions about Tau types and builds type transformations from those answers. Most
 * tests first resolve the type with Traverse or TraverseReferences, then match one concrete type
 * class and return its parts through out parameters. Higher-level operations such as Extend, the
 * nullness helpers, ContainsUnavoidableReference and Normalize recurse through nullable, sequence,
 * union and record layers using those same tests. TypeBodyComplexContents at the end exposes a
 * dictionary of declared fields through the IComplexContents interface, and TypeBodyField holds
 * one field's data.
 */
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing.Types;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using static Engine.Scripting2.Typing.Tau;

namespace Engine.Scripting2.Typing;

public static class TauExtensions
{
    /// <summary>
    /// Merges two types only where both have the same outer shape: nullable with nullable, sequence
    /// with sequence, record with record (through ExtendWith). The inner types are extended
    /// recursively, and the nullable case keeps t's nullness. For any other pairing, t is returned
    /// unchanged and other is ignored. For example, Nullable(Record{a}) extended by
    /// Nullable(Record{b}) gives Nullable(Record{a} extended with {b}), but Nullable(Record{a})
    /// extended by Record{b} stays Nullable(Record{a}).
    /// </summary>
    public static Tau Extend(this Tau t, Tau other)
    {
        if (t.IsNullable(out var inner, out var nullness) && other.IsNullable(out var otherInner))
            return Tau.Nullable(inner.Extend(otherInner), nullness);

        if (t.IsSequence(out var element) && other.IsSequence(out var otherElement))
            return Tau.Sequence(element.Extend(otherElement));

        if (t.IsRecord(out var contents) && other.IsRecord(out var otherContents))
            return Tau.Record(contents.ExtendWith(otherContents));

        return t;
    }
    
    /// <summary>
    /// The type of a member in a grouped row: a sequence of the member's values. A member that is
    /// already a sequence stays as it is.
    /// </summary>
    public static Tau Groupize(this Tau t) => t.IsSequence(out _) ? t : Tau.Sequence(t);

    /// <summary>
    /// The reverse of <see cref="Groupize"/>: the element type of a sequence, any other type as it is.
    /// </summary>
    public static Tau Ungroupize(this Tau t) => t.IsSequence(out var element) ? element : t;

    /// <summary>
    /// Delegates the whole rewrite to the shared visitor instance; the Unit argument only satisfies
    /// the visitor signature.
    /// </summary>
    public static Tau Unrefine(this Tau type) 
        => type.Accept(UnrefinementVisitor.Instance, Unit.Instance);
    
    public static bool IsShowable(this Tau t) 
        => t.Accept(IsShowableVisitor.Instance, Unit.Instance);
    
    /// <summary>
    /// Each of these primitive tests resolves the type with Traverse and then checks its class; a
    /// type that does not resolve counts as false rather than throwing.
    /// </summary>
    public static bool IsDate(this Tau t) 
        => t.Traverse().TryGetValue(out var tv) && tv is DateTimeType;
    
    public static bool IsUnknownPrimitive(this Tau t) 
        => t.Traverse().TryGetValue(out var tv) && tv is UnknownPrimitiveType;
    
    public static bool IsBoolean(this Tau t) 
        => t.Traverse().TryGetValue(out var tv) && tv is BooleanType;
    
    public static bool IsBinary(this Tau t) 
        => t.Traverse().TryGetValue(out var tv) && tv is BinaryType;
    
    public static bool IsNumber(this Tau t) 
        => t.Traverse().TryGetValue(out var tv) && tv is NumberType;
    
    public static bool IsText(this Tau t) 
        => t.Traverse().TryGetValue(out var tv) && tv is TextType;
    
    public static bool IsAny(this Tau t) 
        => t.Traverse().TryGetValue(out var tv) && tv is AnyType;
    
    public static bool IsUnknown(this Tau t) 
        => t.Traverse().TryGetValue(out var tv) && tv is UnknownType;

    public static bool IsNothing(this Tau t) 
        => t.Traverse().TryGetValue(out var tv) && tv is NothingType;
    
    public static bool IsNull(this Tau t) 
        => t.Traverse().TryGetValue(out var tv) && tv is NullType;
    
    /// <summary>
    /// Only a TypeReference is resolved, through Tau.TraverseReference, and that lookup may give
    /// None. Any other type comes back as it is, including nullable and union wrappers.
    /// </summary>
    public static Maybe<Tau> TraverseReferences(this Tau t)
    {
        if (t.IsReference(out var typeName, out var module, out var typeArguments, out var universe, out var modules))
            return Tau.TraverseReference(typeName, module, typeArguments, universe, modules);

        return t;
    }
    
    public static bool IsQueryable(this Tau t, [NotNullWhen(true)] out Tau? translator, 
        [NotNullWhen(true)] out Tau? rowType)
    {
        // Resolves with TraverseReferences rather than Traverse, so a queryable is only found
        // directly or behind type references.
        if (t.TraverseReferences().TryGetValue(out var tv) && tv is QueryableType queryableType)
        {
            translator = queryableType.Translator;
            rowType = queryableType.RowType;
            return true;
        }
        translator = null; rowType = null;
        return false;
    }
    
    public static bool IsTextLiteral(this Tau t) 
        => t.IsTextLiteral(out _);

    public static bool IsTextLiteral(this Tau t, [NotNullWhen(true)] out string? value)
    {
        // On a match, value holds the literal's text; on failure it is null, as the NotNullWhen
        // attribute promises.
        if (t.Traverse().TryGetValue(out var tv) && tv is TextLiteralType textType)
        {
            value = textType.Value;
            return true;
        }
        value = null;
        return false;
    }
    
    public static bool IsBooleanLiteral(this Tau t) 
        => t.Traverse().SelectOrFalse(tt => tt is BooleanLiteralType);
    
    public static bool IsBooleanLiteral(this Tau t, out bool value)
    {
        if (t.Traverse().TryGetValue(out var tv) && tv is BooleanLiteralType booleanType)
        {
            value = booleanType.Value;
            return true;
        }
        value = false;
        return false;
    }

    /// <summary>
    /// Recognises two shapes of nullable. An explicit NullableType reports its own nullness. A
    /// union whose UnwrappedNullable yields an inner type reports Nullness.Unknown, because the
    /// union carries no nullness of its own. Both checks use the result of TraverseReferences, so
    /// nullables behind references are found.
    /// </summary>
    public static bool IsNullable(this Tau t, [NotNullWhen(true)] out Tau? inner, out Nullness nullness)
    {
        var traversed = t.TraverseReferences();
        if (traversed.TryGetValue(out var tv) && tv is NullableType nullableType)
        {
            inner = nullableType.Inner;
            nullness = nullableType.Nullness;
            return true;
        }

        if (traversed.TryGetValue(out tv) && tv is UnionType unionType)
        {
            if (unionType.UnwrappedNullable.TryGetValue(out var innerType))
            {
                inner = innerType;
                nullness = Nullness.Unknown;
                return true;
            }
        }
        inner = null; nullness = Nullness.Unknown; 
        return false;
    }
    
    public static bool IsNullable(this Tau t) 
        => t.IsNullable(out _, out _);
    
    public static bool IsNullable(this Tau t, [NotNullWhen(true)] out Tau? inner)
        => t.IsNullable(out inner, out _);
    
    /// <summary>
    /// Tests t itself with no traversal, so a reference that resolves to a refined type does not
    /// match.
    /// </summary>
    public static bool IsRefined(this Tau t, 
        [NotNullWhen(true)] out Tau? original, [NotNullWhen(true)] out Tau? refined)
    {
        if (t is RefinedType refinedType)
        {
            original = refinedType.Original;
            refined = refinedType.RefinedTau;
            return true;
        }
        original = null; refined = null;
        return false;
    }

    public static bool IsUnion(this Tau t, [NotNullWhen(true)] out IReadOnlyCollection<Tau>? cases)
    {
        if (t.Traverse().TryGetValue(out var tv) && tv is UnionType unionType)
        {
            cases = unionType.Cases;
            return true;
        }
        cases = null;
        return false;
    }

    /// <summary>
    /// Also returns the union's CaseJoin, which IsRecordOrUnionOfRecords relies on; when t is not a
    /// union, caseJoin is None.
    /// </summary>
    public static bool IsUnion(this Tau t, [NotNullWhen(true)] out IReadOnlyCollection<Tau>? cases,
        out Maybe<Tau> caseJoin)
    {
        if (t.Traverse().TryGetValue(out var tv) && tv is UnionType unionType)
        {
            cases = unionType.Cases;
            caseJoin = unionType.CaseJoin;
            return true;
        }
        cases = null;
        caseJoin = Maybe.None;
        return false;
    }

    public static bool IsVariable(this Tau t, [NotNullWhen(true)] out string? name,
        [NotNullWhen(true)] out TypeVariableScope? scope)
    {
        if (t.Traverse().TryGetValue(out var tv) && tv is Variable v)
        {
            name = v.Name;
            scope = v.Scope;
            return true;
        }
        name = null;
        scope = null;
        return false;
    }

    /// <summary>
    /// Narrower than IsNullable: only an explicit NullableType with KnownNotNull matches, so a
    /// union-shaped nullable never does.
    /// </summary>
    public static bool IsNotNullNullable(this Tau t, [NotNullWhen(true)] out Tau? inner)
    {
        if (t.TraverseReferences().TryGetValue(out var tv) && tv is NullableType nullableType &&
                nullableType.Nullness == Nullness.KnownNotNull)
        {
            inner = nullableType.Inner;
            return true;
        }
        inner = null;
        return false;
    }
    
    /// <summary>
    /// A non-nullable type is returned unchanged. A union-shaped nullable is rebuilt as an explicit
    /// NullableType around its unwrapped inner type.
    /// </summary>
    public static Tau ChangeNullness(this Tau type, Nullness nullness) =>
        type.IsNullable(out var inner) ? Tau.Nullable(inner, nullness) : type;
    
    /// <summary>
    /// Only changes types that are already nullable. The new nullness is copied from a nullable
    /// source, is KnownNull when the source is the Null type, and is KnownNotNull for anything
    /// else. For example, Nullable(Text) inheriting from Number becomes Nullable(Text,
    /// KnownNotNull).
    /// </summary>
    public static Tau InheritNullness(this Tau type, Tau from) =>
        type.IsNullable(out var inner) 
            ? from switch
            {
                _ when from.IsNullable(out var innerFrom, out var nullness) => Tau.Nullable(inner, nullness),
                _ when from.IsNull() => Tau.Nullable(inner, Nullness.KnownNull),
                _ => Tau.Nullable(inner, Nullness.KnownNotNull)
            }
            : type;
    
    public static Tau TraverseNullable(this Tau type) => 
        type.IsNullable(out var inner) ? inner : type;
    
    /// <summary>
    /// A reference is dead when looking its name up in its universe gives None; the module is not
    /// consulted.
    /// </summary>
    public static bool IsDeadReference(this Tau t) =>
        t.IsReference(out var name, out _, out _, out var universe, out _) && 
            universe.Get(name) is {IsNone: true};

    public static bool IsReferenceTo(this Tau t, string name) =>
        t.IsReference(out var n, out _, out _, out _, out _) && n == name;
    
    /// <summary>
    /// True only for two references with the same name and equal modules where neither has type
    /// arguments, so generic references never compare as the same, even when identical.
    /// </summary>
    public static bool IsSameReferenceAs(this Tau a, Tau b)
    {
        return a.IsReference(out var na, out var ma, out var ra, out _, out _) &&
               b.IsReference(out var nb, out var mb, out var rb, out _, out _) &&
               na == nb && !ra.Any() && !rb.Any() && ma.Equals(mb);
    }

    /// <summary>
    /// Tests t itself without traversal, because TraverseReferences and TraverseToInnermost call
    /// this to decide whether resolution is needed.
    /// </summary>
    public static bool IsReference(this Tau t, [NotNullWhen(true)] out string? typeName, 
        out Maybe<TypeNamespace> module,
        [NotNullWhen(true)] out IReadOnlyList<Tau>? typeArguments,
        [NotNullWhen(true)] out IEnvironment<TypeConstructor>? universe,
        [NotNullWhen(true)] out IEnvironment<ITypeContainer>? modules)
    {
        if (t is TypeReference typeReference)
        {
            typeName = typeReference.TypeName;
            typeArguments = typeReference.TypeArguments;
            universe = typeReference.Universe;
            module = typeReference.Module;
            modules = typeReference.Modules;
            return true;
        }

        typeName = null; typeArguments = null; universe = null; module = default; modules = null;
        return false;
    }

    public static bool IsFunction(this Tau t, [NotNullWhen(true)] out IFunctionSignature? signature)
    {
        if (t.Traverse().TryGetValue(out var tv) && tv is FunctionType functionType)
        {
            signature = functionType.Signature;
            return true;
        }
        signature = null; 
        return false;
    }

    public static Maybe<IFunctionSignature> ToFunction(this Tau t) =>
        t.IsFunction(out var functionSignature) ? Maybe.Some(functionSignature) : Maybe.None;

    public static bool IsSequence(this Tau t, [NotNullWhen(true)] out Tau? elementType) =>
        IsSequence(t, out elementType, out _);
    
    public static bool IsSequence(this Tau t) => t.IsSequence(out _, out _);
    
    /// <summary>
    /// Any counts as a sequence of Any. A union counts as a sequence when every case is a sequence;
    /// its element type is then the union of the case elements, and the alias is lost. For example,
    /// Union([Number], [Text]) gives the element type Union(Number, Text).
    /// </summary>
    public static bool IsSequence(this Tau t, [NotNullWhen(true)] out Tau? elementType,
        out Maybe<string> alias)
    {
        if (t.IsAny())
        {
            elementType = Any;
            alias = Maybe.None;
            return true;
        }

        var traversed = t.Traverse();
        
        if (traversed.TryGetValue(out var tv) && tv is SequenceType sequenceType)
        {
            elementType = sequenceType.ElementType;
            alias = sequenceType.Alias;
            return true;
        }
        
        if (traversed.TryGetValue(out tv) && tv is UnionType unionType)
        {
            if (unionType.Cases.All(c => c.IsSequence()))
            {
                elementType = Union(unionType.Cases.Choose(c => c.ToSequence()).ToList());
                alias = Maybe.None;
                return true;
            }
        }

        alias = Maybe.None;
        elementType = null;
        return false;
    }

    /// <summary>
    /// Stricter than IsSequence: Any and unions of sequences are not accepted, and only a
    /// SequenceType marked lazy matches.
    /// </summary>
    public static bool IsLazySequence(this Tau t, [NotNullWhen(true)] out Tau? elementType)
    {
        if (t.Traverse().TryGetValue(out var tv) && tv is SequenceType sequenceType &&
            sequenceType.IsLazy)
        {
            elementType = sequenceType.ElementType;
            return true;
        }

        elementType = null;
        return false;
    }

    public static bool IsRecordOrUnionOfRecords(this Tau t, 
        [NotNullWhen(true)] out IComplexContents? contents)
    {
        if (t.IsRecord(out contents)) return true;

        // For a union, only its CaseJoin is examined, recursively, so nested unions whose joins
        // end in a record also match.
        if (t.Traverse().TryGetValue(out var tv) && tv.IsUnion(out _, out var innerType) &&
            innerType.TryGetValue(out var v) && v.IsRecordOrUnionOfRecords(out contents))
            return true;

        contents = null;
        return false;
    }
    
    public static bool IsRecord(this Tau t, [NotNullWhen(true)] out IComplexContents? contents)
    {
        // Any counts as a record whose contents are AnyComplexContents, mirroring how IsSequence
        // treats Any.
        if (t.IsAny())
        {
            contents = AnyComplexContents.Instance;
            return true;
        }
        
        if (t.Traverse().TryGetValue(out var tv) && tv is RecordType recordType)
        {
            contents = recordType.Contents;
            return true;
        }
        contents = null;
        return false;
    }

    public static Maybe<IComplexContents> ToRecord(this Tau t) =>
        t.IsRecord(out var contents) ? Maybe.Some(contents) : Maybe.None;
    
    public static Maybe<Tau> ToSequence(this Tau t) =>
        t.IsSequence(out var content) ? Maybe.Some(content) : Maybe.None;

    /// <summary>
    /// Reports whether every value of t must contain a reference to name. visited holds the
    /// reference names already entered on the current path. Because it is immutable, each branch of
    /// the recursion gets its own copy and sibling branches do not affect each other.
    /// </summary>
    private static bool ContainsUnavoidableReference(this Tau t, string name, 
        ImmutableHashSet<string> visited)
    {
        // The match on name is checked before the Any and Unknown exits, so it wins even when the
        // reference resolves to Any.
        if (t.IsReference(out var referenceTypeName, out _, out _, out _, out _) 
            && referenceTypeName == name)
            return true;
        
        if (t.IsAny() || t.IsUnknown()) return false;
        
        // Entering a reference name already on the path is treated as unavoidable, which stops the
        // recursion through self-referencing types.
        if (t.IsReference(out var tt, out _, out _, out _, out _))
        {
            if (visited.Contains(tt))
                return true;

            visited = visited.Add(tt);
        }
            
        
        // A union forces the reference only when every case forces it, since a value can take any
        // case.
        if (t.IsUnion(out var cases))  
            return cases.All(c => c.ContainsUnavoidableReference(name, visited));

        if (t.IsNullable(out var inner)) 
            return inner.ContainsUnavoidableReference(name, visited);
        
        if (t.IsSequence(out var element)) 
            return element.ContainsUnavoidableReference(name, visited);

        // Only a required field forces the reference, and only when IsAvoidableField does not
        // exempt it. For example, in a record with next: Node? and no default, the next field is
        // skipped, so the record does not force Node.
        if (t.IsRecord(out var contents)) 
            return contents.Members.Any(m =>
                !contents.IsOptional(m.Key) &&
                !m.Value.IsAvoidableField(contents.MemberDefaultValue(m.Key).IsSome) &&
                m.Value.ContainsUnavoidableReference(name, visited));
            
        // For a function, a reference in either the return type or any argument type counts.
        return t.IsFunction(out var function) && 
               (function.ReturnType.ContainsUnavoidableReference(name, visited) ||
                function.ArgumentTypes().Any(a => a.ContainsUnavoidableReference(name, visited)));
    }

    public static bool ContainsUnavoidableReference(this Tau t, string name)
        => t.ContainsUnavoidableReference(name, 
            ImmutableHashSet<string>.Empty);
    
    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, this reads as (nullable and no default) or any
    /// sequence, either of which can be left empty or null.
    /// </summary>
    private static bool IsAvoidableField(this Tau t, bool hasDefault) =>
        t.IsNullable() && !hasDefault || t.IsSequence();

    public static bool IsSimpleType(this Tau t)
    {
        // Strips one nullable layer, so Number? counts as simple but a nullable nested inside
        // another nullable does not.
        if (t.IsNullable(out var inner)) t = inner;
        
        return t.IsNumber() || t.IsText() || t.IsDate() || t.IsBoolean() || 
               t.IsUnknown() || t.IsUnknownPrimitive() || t.IsAny() || 
               t.IsBooleanLiteral() || t.IsTextLiteral();
    }

    /// <summary>
    /// Alternates between resolving references and peeling nullable layers until neither applies.
    /// Returns None as soon as a reference fails to resolve.
    /// </summary>
    public static Maybe<Tau> TraverseToInnermost(this Tau t)
    {
        while (true)
        {
            if (t.IsReference(out var n, out var m, out var r, out var u, out var ms))
            {
                if (Tau.TraverseReference(n, m, r, u, ms).TryGetValue(out var rr)) t = rr;
                else return Maybe.None;
            }
            else if (t.IsNullable(out var inn)) t = inn;
            else break;
        }
        return t;
    }

    /// <summary>
    /// Reshapes actual to follow the structure of expected. Records and sequences are rebuilt
    /// recursively; any other pairing returns actual unchanged.
    /// </summary>
    public static Tau Normalize(this Tau actual, Tau expected, 
        IEnvironment<TypeConstructor>? universe = null)
    {
        if (universe is null) universe = BuiltInTypes.Instance;
        
        // If the reference chain of actual does not resolve, actual is returned untouched.
        if (!actual.TraverseToInnermost().TryGetValue(out var actualInner))
            return actual;
        
        if (expected.IsRecord(out var expectedContents) &&
            actualInner.IsRecord(out var actualContents))
        {
            var actualMembers = actualContents.Members.ToDictionary(m => m.Key, m => m.Value);
            
            // Only required expected members that actual lacks are considered. A member with a
            // default takes the expected type, and a nullable member becomes Null. Other missing
            // members stay absent.
            var missingMembers = expectedContents.Members.Where(m => !expectedContents.IsOptional(m.Key))
                .Where(m => !actualMembers.ContainsKey(m.Key));
            
            foreach (var kvp in missingMembers.ToArray())
            {
                if (expectedContents.MemberDefaultValue(kvp.Key).IsSome)
                    actualMembers.Add(kvp.Key, kvp.Value);
                
                else if (kvp.Value.IsNullable()) 
                    actualMembers.Add(kvp.Key, Null);
            }

            // Each member, including ones just added, is normalized against its expected type, or
            // against Unknown when expected has no such member. For example, expected {a: Number,
            // b: Text?} and actual {a: Number} give {a: Number, b: Null}.
            foreach (var k in actualMembers.Keys.ToArray())
                actualMembers[k] = 
                    actualMembers[k].Normalize(
                        expectedContents.Member(k).Otherwise(Unknown), universe);

            // The rebuilt record takes its openness and optionality from expected, and any
            // nullable or reference wrapping on actual is dropped.
            return Record(
                new DictionaryComplexContents(actualMembers, expectedContents.IsOpen,
                    expectedContents.IsOptional));
        }

        if (expected.IsSequence(out var expectedInner) && actualInner.IsSequence(out var actualInnerMembers))
        {
            return Sequence(actualInnerMembers.Normalize(expectedInner, universe));
        }
        
        return actual;
    }
}

/// <summary>
/// Presents a map from field name to TypeBodyField as record contents. No upper bound on member
/// types is reported.
/// </summary>
internal class TypeBodyComplexContents(
    IReadOnlyDictionary<string,TypeBodyField> fields, bool isOpen) : IComplexContents
{
    public Maybe<Tau> MemberUpperBound => Maybe.None;
    
    /// <summary>
    /// A name that is not among the fields reports as optional, while Member and MemberDefaultValue
    /// give None for it.
    /// </summary>
    public bool IsOptional(string name)
    {
        return fields.GetOrNone(name)
            .Select(f => f.IsOptional).Otherwise(true);
    }
    
    public IEnumerable<KeyValuePair<string, Tau>> Members
        => fields.Select(f => new KeyValuePair<string, Tau>(f.Key, f.Value.Type));
    
    public bool IsOpen => isOpen;
    
    public Maybe<Tau> Member(string name)
    {
        return fields.GetOrNone(name)
            .Select(f => f.Type);
    }

    /// <summary>
    /// Then flattens the field's own Maybe default, so both an unknown field and a field without a
    /// default give None.
    /// </summary>
    public Maybe<ISynExpr> MemberDefaultValue(string name)
    {
        return fields.GetOrNone(name)
            .Then(f => f.DefaultValue);
    }

    public Maybe<string> MemberDocComment(string name)
    {
        return fields.GetOrNone(name)
            .Then(f => f.DocComment);
    }
}

/// <summary>
/// Immutable data for one declared field: its type, an optional default expression, whether it is
/// optional, and an optional doc comment.
/// </summary>
internal class TypeBodyField(Tau type, Maybe<ISynExpr> defaultValue, bool isOptional, Maybe<string> docComment)
{
    public Tau Type { get; } = type;
    public Maybe<ISynExpr> DefaultValue { get; } = defaultValue;
    public bool IsOptional { get; } = isOptional;
    public Maybe<string> DocComment { get; } = docComment;
}
