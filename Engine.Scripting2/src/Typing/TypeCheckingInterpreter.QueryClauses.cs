/*
 * Type-checks the query clauses of the scripting language: record updates over a sequence,
 * ordering, joins, grouping, raised errors and parentheses. Most clauses first interpret their
 * source with no target type, require it to be a sequence (usually of records), and then check the
 * clause expressions in a scope built from the element record's fields and optional alias. Outer
 * bindings are kept in that scope only when they are functions. Each sub-result is folded into the
 * clause result with Include, and problems are reported to the shared diagnostics rather than
 * thrown. Joins go through SelectJoinOn, which uses SortFields to orient each condition and
 * MergeRecordType to shape the output rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Typing.Analysis;
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Typing;

internal partial class TypeCheckingInterpreter
    : IInterpreter<TypeResult, TypeCheckingContext>
{
    /// <summary>
    /// Gives the name a column would implicitly take from an expansion expression, ignoring
    /// parentheses. If the expression has no implicit name of its own but is a selection, the name
    /// is taken from the expression being selected from.
    /// </summary>
    private static Maybe<string> ImplicitNameForExpansion(ISynExpr expansion)
    {
        if (expansion.PeelParentheses().ToImplicitName().TryGetValue(out var name))
        {
            return name;
        }
        if (expansion.PeelParentheses().IsSelection(out var inner, out _, out _, out _, out _, out _))
        {
            return inner.Item.PeelParentheses().ToImplicitName();
        }
        return Maybe.None;
    }

    private static bool IsAmbiguousReference(
        ISynExpr expr,
        Maybe<string> leftAlias,
        Maybe<string> rightAlias,
        Maybe<IComplexContents> leftSeq,
        Maybe<IComplexContents> rightSeq,
        Func<string, bool> existInOutsideEnv,
        Func<string, bool> isExempt)
    {
        // Nothing counts as ambiguous unless both sides are known records. When a side has an
        // alias, an identifier matches that side only if it equals the alias; without an alias,
        // the identifier must be a member of that side's record.
        if (leftSeq.TryGetValue(out var left) && rightSeq.TryGetValue(out var right))
        {
            foreach (var identifier in expr.AllIdentifiers()) 
            {
                if (isExempt(identifier))
                {
                    continue;
                }
                // The first case is an identifier that resolves on both the left and the right
                // side of the join.
                if (leftAlias.Select(x => x == identifier).Otherwise(left.Member(identifier).IsSome))
                {
                    if (rightAlias.Select(x => x == identifier).Otherwise(right.Member(identifier).IsSome))
                    {
                        return true;
                    }
                }
                // The second case is an identifier that exists in the outer scope and is also a
                // field of either record without being one of the aliases, so two bindings would
                // compete for it.
                if (existInOutsideEnv(identifier))
                {
                    if (left.Member(identifier).OrElse(right.Member(identifier)).IsSome 
                        && !leftAlias.SelectOrFalse(x => x == identifier)
                        && !rightAlias.SelectOrFalse(x => x == identifier))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public TypeResult MapAs(
        TypeCheckingContext context, 
        Located<ISynExpr> source, 
        IReadOnlyList<Located<SynRecordField>> update)
    {
        // Each record element of the source is updated by InterpretUpdateRecord, and the result is
        // a sequence of the updated record type.
        var preliminary = source.Item.Interpret(this, context.WithNoTargetType());
        var sourceOrigin = new BoundOrigin(source.Location);
        if (preliminary.Type.IsSequence(out var elementType) && elementType.IsRecord(out var members))
        {
            var updated = InterpretUpdateRecord(context, members, update, sourceOrigin);
            return TypeResult.Combine(
                preliminary,
                updated,
                new SequenceType(updated.Type, Maybe.None, false));
        }
        _diagnostics.AddError(
            source.Replace(TypeError.NotASequenceOfRecords(preliminary.Type)));
        // If the source is not a sequence of records, the result is rebuilt from the source type
        // alone.
        return TypeResult.FromType(preliminary.Type);
    }

    public TypeResult OrderBy(
        TypeCheckingContext context,
        Located<ISynExpr> source,
        Maybe<string> sourceAlias,
        IReadOnlyList<Located<SynOrderByField>> fields)
    {
        var outerBound = source.Item.Interpret(this, context.WithNoTargetType());
        // Defaults to an empty scope, so ordering keys are still checked (and report their own
        // errors) when the source is not queryable.
        var sourceEnv = (IEnvironment<Symbol>)EmptyEnvironment<Symbol>.Instance;
        var sourceOrigin = new BoundOrigin(source.Location);
        if (outerBound.Type.IsSequence(out var elementType))
        {
            if (elementType.IsRecord(out var elementRecord))
            {
                sourceEnv =
                    elementRecord.ToEnvironment(sourceAlias, sourceOrigin, true);
            }
            else
            {
                // For a sequence of non-record elements, only the alias is bound, and it names the
                // whole element; without an alias nothing from the element is in scope.
                sourceEnv = sourceAlias.Select<IEnvironment<Symbol>>(name => new SingletonEnvironment<Symbol>(name, elementType.ToSymbol(sourceOrigin)))
                    .Otherwise(sourceEnv);
            }

        }
        else
        {
            _diagnostics.AddError(source.Select(_ => TypeError.TypeIsNotQueryable(outerBound.Type)));
        }
        // Only function-typed bindings of the enclosing environment stay visible, so ordering keys
        // may call functions but cannot refer to other outer variables.
        var localScope = context.Environment.Where(x => x.Type.IsFunction(out _))
            .Extend(sourceEnv);
        foreach (var field in fields)
        {
            var fieldType = field.Item.Field
                .Interpret(this, context.WithEnvironment(localScope).WithNoTargetType());
            outerBound = outerBound.Include(fieldType);
            if (!fieldType.Type.IsSimpleType())
            {
                _diagnostics.AddError(
                    field.Replace(TypeError.NonSimpleType(fieldType.Type)));
            }
        }
        // Ordering leaves the source type unchanged; the keys only add their diagnostics and other
        // results through Include.
        return outerBound;
    }

    public TypeResult JoinOn(
        TypeCheckingContext context,
        Located<ISynExpr> source,
        Maybe<string> sourceAlias,
        Located<ISynExpr> otherSource,
        Maybe<string> otherAlias,
        IReadOnlyList<Located<SynJoinOnField>> fields,
        JoinOnType type)
    {
        // The deprecation error spans from the source to the last condition, or to the other
        // source when there are no conditions. The join is then type-checked in full anyway.
        _diagnostics.AddError((fields.Any() ? source.Location.Union(fields[^1]) : source.Location.Union(otherSource)).Replace(TypeError.DeprecatedJoin()));

        return SelectJoinOn(context, source, sourceAlias, otherSource, otherAlias, fields, type);
    }

    private TypeResult SelectJoinOn(
        TypeCheckingContext context,
        Located<ISynExpr> source,
        Maybe<string> sourceAlias,
        Located<ISynExpr> otherSource,
        Maybe<string> otherAlias,
        IReadOnlyList<Located<SynJoinOnField>> fields,
        JoinOnType type)
    {
        // A right join is rewritten as a left join: the sources and aliases trade places, and so
        // do the two sides of every condition. The rest of the method then only handles the left,
        // inner and outer cases.
        if (type == JoinOnType.Right)
        {
            var swappedFields = fields
                .Select(x =>
                {
                    var swappedField = new SynJoinOnField(x.Item.Right, x.Item.Left);
                    return x.Replace(in swappedField);
                })
                .ToList();
            return SelectJoinOn(context, otherSource, otherAlias, source, sourceAlias, swappedFields, JoinOnType.Left);
        }
        var boundLeft = source.Select(x => x.Interpret(this, context.WithNoTargetType()));
        var boundRight = otherSource.Select(x => x.Interpret(this, context.WithNoTargetType()));
        var locationLeft = new BoundOrigin(source.Location);
        var locationRight = new BoundOrigin(otherSource.Location);
        var errors = ImmutableList<Located<TypeError>>.Empty;
        var result = boundLeft.Item.Include(boundRight.Item);
        if (boundLeft.Item.Type.IsSequence(out var leftSeq) is false)
        {
            errors = errors.Add(source.Replace(TypeError.TypeMismatch(
                Tau.Sequence(Tau.Any),
                boundLeft.Item.Type)));
        }
        if (boundRight.Item.Type.IsSequence(out var rightSeq) is false)
        {
            errors = errors.Add(otherSource.Replace(
                TypeError.TypeMismatch(
                    Tau.Sequence(Tau.Any),
                    boundRight.Item.Type)));
        }
        // The sequence and record checks collect errors for both sides before returning, so a
        // single pass reports both a bad left and a bad right source.
        if (leftSeq is null || rightSeq is null)
        {
            _diagnostics.AddErrors(errors);
            return result;
        }
        if (leftSeq.IsRecord(out var left) is false)
        {
            errors = errors.Add(source.Replace(TypeError.NotARecord()));
        }
        if (rightSeq.IsRecord(out var right) is false)
        {
            errors = errors.Add(otherSource.Replace(TypeError.NotARecord()));
        }
        if (left is null || right is null)
        {
            _diagnostics.AddErrors(errors);
            return result;
        }
        // Each side's conditions see only that side's record fields and alias, because the
        // environment is replaced, not extended.
        var leftContext = context.WithEnvironment(left.ToEnvironment(sourceAlias, locationLeft, true)).WithNoTargetType();
        var rightContext = context.WithEnvironment(right.ToEnvironment(otherAlias, locationRight, true)).WithNoTargetType();
        // Conditions are interpreted by a separate interpreter that shares the universe,
        // diagnostics and mode but has an empty module environment.
        var qualified = new TypeCheckingInterpreter(
            _universe,
            EmptyEnvironment<IModule<Symbol>>.Instance,
            _diagnostics,
            _diagnosticMode,
            null);
        var usedAliases = new List<string>();
        // SortFields turns conditions written the wrong way round, for example "other.key =
        // source.key", into the left-then-right form that the two contexts below expect.
        var (sortedFields, problems) = SortFields(
            boundLeft.Select(x => x.Type),
            sourceAlias,
            boundRight.Select(x => x.Type),
            otherAlias,
            fields);
        _diagnostics.AddErrors(errors);
        _diagnostics.AddErrors(problems);
        foreach (var field in sortedFields.Select(f => f.Item))
        {
            var lhs = field.Left;
            var rhs = field.Right;
            var lhsBound = lhs.Item.Interpret(qualified, leftContext);
            var rhsBound = rhs.Item.Interpret(qualified, rightContext);
            // A nullable wrapper is removed before comparing, so a nullable field can be joined to
            // a non-nullable field of the same type. The mismatch message still shows the original
            // types.
            var lhsType = lhsBound.Type.IsNullable(out var lhsContent) ? lhsContent : lhsBound.Type;
            var rhsType = rhsBound.Type.IsNullable(out var rhsContent) ? rhsContent : rhsBound.Type;
            if (lhsType.EquivalentTo(rhsType) is false)
            {
                _diagnostics.AddError(rhs.Replace(TypeError.TypeMismatch(
                    lhsBound.Type,
                    rhsBound.Type)));
            }
            // When the right side of a condition is a plain name, that right column equals a left
            // key and is left out of the merged record.
            if (rhs.Item.ToImplicitName().TryGetValue(out var implicitName))
            {
                usedAliases.Add(implicitName);
            }
            if (lhsType.IsSimpleType() is false)
            {
                _diagnostics.AddError(
                    lhs.Replace(TypeError.NonSimpleType(lhsType)));
            }
            if (rhsType.IsSimpleType() is false)
            {
                _diagnostics.AddError(
                    rhs.Replace(TypeError.NonSimpleType(rhsType)));
            }
            result = result.Include(lhsBound);
            result = result.Include(rhsBound);
        }
        // Right columns whose names clash with left columns get this prefix: one built from the
        // other alias when there is one, otherwise "_".
        var resultAlias = otherAlias.Select(_ => otherAlias.ToString() + "_").Otherwise("_");
        var resultType = TypeResult.FromType(Tau.Sequence(
            MergeRecordType(
                left,
                right,
                usedAliases,
                resultAlias,
                type)));
        return resultType.Include(result);
    }

    private static (List<Located<SynJoinOnField>> SortedFields, IReadOnlyList<Located<TypeError>> Problems) SortFields(
        Located<Tau> source,
        Maybe<string> sourceAlias,
        Located<Tau> otherSource,
        Maybe<string> otherAlias,
        IReadOnlyList<Located<SynJoinOnField>> fields)
    {
        // The lists come back empty unless both sources are sequences of records. SelectJoinOn
        // calls this only after checking that they are.
        var leftType = source.Item.ToSequence();
        var rightType = otherSource.Item.ToSequence();
        var outputFields = new List<Located<SynJoinOnField>>();
        var problems = new List<Located<TypeError>>();
        if (leftType.TryGetValue(out var left))
        {
            if (left.ToRecord().TryGetValue(out var leftContents))
            {
                if (rightType.TryGetValue(out var right))
                {
                    if (right.ToRecord().TryGetValue(out var rightContents))
                    {
                        foreach (var field in fields)
                        {
                            var leftNames = field.Item.Left.Item.AllIdentifiers();
                            var rightNames = field.Item.Right.Item.AllIdentifiers();
                            // The condition is kept as written when every identifier on its left
                            // side resolves in the left record or is the left alias, and every
                            // identifier on its right side resolves in the right record or is the
                            // right alias. In any other case it is swapped. An empty identifier
                            // set passes these All checks.
                            if (leftNames.All(
                                x => leftContents.Member(x).IsSome
                                    || sourceAlias.SelectOrFalse(alias => x == alias)))
                            {
                                // When both sides of the condition resolve in the left record, and
                                // the left side also resolves in the right record, the direction
                                // cannot be decided. For example, "id = id" with "id" in both
                                // records is flagged as ambiguous, yet it is still added to the
                                // output.
                                if (leftNames.All(
                                    y => rightContents.Member(y).IsSome
                                        || otherAlias.SelectOrFalse(alias => y == alias)))
                                {
                                    if (rightNames.All(
                                        x => leftContents.Member(x).IsSome
                                            || sourceAlias.SelectOrFalse(alias => x == alias)))
                                    {
                                        problems.Add(field.Replace(TypeError.AmbiguousJoinCondition()));
                                    }
                                }
                                outputFields.Add(rightNames.All(
                                    x => rightContents.Member(x).IsSome
                                        || otherAlias.SelectOrFalse(alias => x == alias))
                                    ? field 
                                    : field.Select(
                                        x => new SynJoinOnField(x.Right, x.Left)));
                            }
                            else
                            {
                                // If the left side does not resolve on the left, the condition is
                                // assumed to be written in reverse. For example, "userId = id"
                                // with userId only on the right becomes "id = userId".
                                outputFields.Add(field.Select(
                                    x => new SynJoinOnField(x.Right, x.Left)));
                            }
                        }
                    }
                }
            }
        }
        return (outputFields, problems);
    }

    private static Tau MergeRecordType(IComplexContents left, IComplexContents right, IEnumerable<string> rightNames, string rightPrefix, JoinOnType type)
    {
        var outputLefts = left.Members;
        // In an outer join either side may be missing, so every left column becomes nullable with
        // unknown nullness.
        if (type == JoinOnType.Outer)
        {
            outputLefts = outputLefts.Select(x => new KeyValuePair<string, Tau>(x.Key, Tau.Nullable(x.Value, Nullness.Unknown)));
        }
        // Right columns used as join keys are dropped, and the rest are prefixed when their name
        // already exists on the left. For example, with left {id, name}, right {id, total} and key
        // "id", the result is {id, name, total}. If "id" were not a used key, the right copy would
        // be named "_id" when there is no alias.
        var outputRights = right.Members
            .Where(x => rightNames.Contains(x.Key) is false)
            .Select(x => new KeyValuePair<string, Tau>(left.Member(x.Key).IsSome ? rightPrefix + x.Key : x.Key, x.Value));
        if (type is JoinOnType.Left or JoinOnType.Outer)
        {
            outputRights = outputRights.Select(x => new KeyValuePair<string, Tau>(x.Key, Tau.Nullable(x.Value, Nullness.Unknown)));
        }
        // A right column is dropped if even its prefixed name is still a left member, so the
        // dictionary never gets a key from both sides.
        return Tau.Record(outputLefts
            .Concat(outputRights.Where(x => left.Member(x.Key).IsSome is false))
            .ToDictionary(x => x.Key, x => x.Value), false);
    }

    public TypeResult GroupBy(
        TypeCheckingContext context,
        Located<ISynExpr> source,
        Maybe<string> sourceAlias,
        IReadOnlyList<Located<SynFieldWithAlias>> fields)
    {
        var outerBound = source.Select(x => x.Interpret(this, context.WithNoTargetType())).Item;
        var sourceOrigin = new BoundOrigin(source.Location);
        if (outerBound.Type.IsSequence(out var elementType) && elementType.IsRecord(out var elementContents))
        {
            var localScope = context.Environment.Where(x => x.Type.IsFunction(out _)).Extend(
                elementContents.ToEnvironment(sourceAlias, sourceOrigin, true));
            var outputFields = new Dictionary<string, Tau>();
            foreach (var (field, index) in fields.Select((x, i) => (x, i)))
            {
                // The output column name is the explicit alias if there is one, otherwise the
                // expression's implicit name. An empty name is reported as a missing alias.
                var alias = field.Item.Alias.Otherwise(field.Item.Expression.ToImplicitName().Otherwise(""));
                var fieldType = field.Item.Expression.Interpret(this, context.WithEnvironment(localScope).WithNoTargetType());
                if (fieldType.Type.IsSimpleType() is false)
                {
                    _diagnostics.AddError(
                        field.Replace(TypeError.NonSimpleType(fieldType.Type)));
                }
                // Key results are folded in even when the key is rejected, so their diagnostics
                // and other results are kept.
                outerBound = outerBound.Include(fieldType);
                if (string.IsNullOrEmpty(alias))
                {
                    _diagnostics.AddError(field.Replace(TypeError.FieldWithMissingAlias()));
                }
                else if (outputFields.ContainsKey(alias))
                {
                    _diagnostics.AddError(field.Replace(TypeError.DuplicateField(alias)));
                }
                else
                {
                    outputFields.Add(alias, fieldType.Type);
                }
            }
            // Every source column not used as a key name becomes a materialized sequence of its
            // type, holding the values collected for each group. A key whose alias matches a
            // source column replaces that column.
            foreach (var sourceField in elementContents.Members)
            {
                if (outputFields.ContainsKey(sourceField.Key) is false)
                {
                    outputFields.Add(sourceField.Key, Tau.MaterializedSequence(sourceField.Value));
                }
            }
            return outerBound.WithType(
                Tau.Sequence(
                    Tau.Record(
                        new DictionaryComplexContents(outputFields, false, null))));
        }
        else
        {
            // On a non-record source, the source's own result is returned unchanged.
            _diagnostics.AddError(source.Replace(TypeError.NotASequenceOfRecords(outerBound.Type)));
            return outerBound;
        }
    }

    public TypeResult Error(TypeCheckingContext context, Located<ISynExpr> message)
    {
        // The message must be text; RequireType reports otherwise. The expression's type is
        // Nothing because raising an error yields no value.
        var boundMessage = LocatedTypeResultExtensions.RequireType(
            message.Select(e => e.Interpret(this, context.WithNoTargetType())),
            Tau.Text,
            _diagnostics);
        return boundMessage.Item.WithType(Tau.Nothing);
    }

    public TypeResult Parenthesized(TypeCheckingContext context, Located<ISynExpr> inner)
    {
        // Unlike the clauses above, the context passes through unchanged, so the inner expression
        // still sees the caller's target type.
        return inner.Item.Interpret(this, context);
    }
}
