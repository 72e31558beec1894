/*
 * Walks a syntax expression and returns the names of the modules it refers to, as a list that may
 * repeat names. A module reference is recognised where a single identifier is the container of a
 * member access or member call. Type annotations inside record literals and type narrowings are
 * handed to TypeModuleFinder, which calls back here for expressions embedded in types.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Types;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Engine.Scripting2.Tooling;

internal sealed class ExpressionModuleFinder : DefaultExpressionInterpreter<ImmutableList<string>, Unit>
{
    /// <summary>
    /// Shared instance; it holds no per-run state, since the context is Unit.
    /// </summary>
    internal static readonly ExpressionModuleFinder Instance = new();

    /// <summary>
    /// Results of sub-expressions are joined by concatenation, so duplicates are kept and order
    /// follows the base interpreter's traversal.
    /// </summary>
    private ExpressionModuleFinder() : base(
        ImmutableList<string>.Empty,
        (x, y) => x.AddRange(y))
    { }

    public override ImmutableList<string> RecordLiteral(
        Unit context,
        Maybe<Located<TypeApplication>> type,
        IReadOnlyList<Located<SynRecordField>> fields,
        Lazy<IReadOnlyDictionary<string, int>> positions)
    {
        var typeModules = ImmutableList<string>.Empty;

        if (type.TryGetValue(out var t))
        {
            typeModules = t.Item.Interpret(TypeModuleFinder.Instance);
        }

        // Modules named by the record's type annotation are appended after those found by the base
        // walk of the fields.
        return base.RecordLiteral(context, type, fields, positions)
            .AddRange(typeModules);
    }

    public override ImmutableList<string> TypeNarrowing(
        Unit context,
        Located<ISynExpr> value,
        Located<TypeExpression> typeExpression,
        bool isNegated)
    {
        var typeModules = typeExpression.Item.Interpret(TypeModuleFinder.Instance);
        return base.TypeNarrowing(context, value, typeExpression, isNegated)
            .AddRange(typeModules);
    }

    public override ImmutableList<string> Dot(
        Unit context,
        Located<ISynExpr> container,
        Located<Maybe<string>> member,
        Located<Unit> dotCharacter)
    {
        if (container.Item.IsSingleIdentifier(out var identifier))
        {
            // For `m.x` only "m" is returned; the container is not walked further, and the member
            // name is never treated as a module.
            return ImmutableList.Create(identifier);
        }

        return base.Dot(context, container, member, dotCharacter);
    }

    public override ImmutableList<string> MemberCall(
        Unit context,
        Located<ISynExpr> container,
        Located<string> memberName,
        IReadOnlyList<Located<ISynExpr>> arguments,
        Located<Unit> dotCharacter)
    {
        // Same rule as member access: `a.f(x)` yields "a", followed by any modules referenced
        // inside the arguments.
        if (container.Item.IsSingleIdentifier(out var identifier))
        {
            return ImmutableList.Create(identifier)
                .AddRange(base.MemberCall(context, container, memberName, arguments, dotCharacter));
        }

        return base.MemberCall(context, container, memberName, arguments, dotCharacter);
    }
}
