/*
 * Declares the abstract contract for type constructors, and a record of one mismatch between an
 * expected type and an actual type, optionally at a member path. The record can tell whether the
 * mismatch is only about nullability, and can render itself as text.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Translation;
using Engine.Scripting2.Typing.Types;
using static Engine.Scripting2.Syntax.SynExprExtensions;
using _Type = Engine.Scripting2.Typing.Types.TypeNamespace;

namespace Engine.Scripting2.Typing;

abstract public class TypeConstructor {
    abstract public Maybe<Types.TypeNamespace> Namespace { get; }
    abstract public int Arity { get; }
    /// <summary>
    /// Builds a concrete type from the given type arguments, given the environment of constructors.
    /// </summary>
    abstract public Tau Apply(IEnvironment<TypeConstructor> universe, IReadOnlyList<Tau> typeArguments);
    abstract public bool IsRecordType { get; }
    abstract public Tau SelfType { get; }
}

public sealed class TypeDifference
{
    public TypeDifference(Maybe<MemberPath> path, Tau expectedType, Maybe<Tau> actualType)
    {
        Path = path;
        ExpectedType = expectedType;
        ActualType = actualType;
    }
    
    public Maybe<MemberPath> Path { get; }
    public Tau ExpectedType { get; }
    public Maybe<Tau> ActualType { get; }

    /// <summary>
    /// True only when an actual type exists, is nullable, and its non-nullable form satisfies the
    /// expected type. A missing actual type yields false.
    /// </summary>
    public bool IsNullabilityDifference(){
        if (ActualType.TryGetValue(out var actual) && actual.IsNullable(out var actualWithoutNullability) && actualWithoutNullability.Satisfies(ExpectedType, true)) return true;
        return false;
    }
    
    public override string ToString() { 
        // A difference with no member path is reported against the root, as in "<root>: expected
        // X, got Y".
        var path = Path.Select(p => p.ToString()).Otherwise("<root>");
        if (ActualType.TryGetValue(out var actual)) return $"{path}: expected {ExpectedType}, got {actual}";
        // Reached when no actual type was recorded.
        return $"{path}: expected {ExpectedType}, got nothing";
    }
}
