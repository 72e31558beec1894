/*
 * Type-checks lambda expressions, `with` record-update expressions and the operands of arithmetic,
 * boolean, text and ordering operators. Each method interprets its sub-expressions through this
 * same interpreter, reports problems into the shared `_diagnostics` collector and returns a
 * `TypeResult` that folds in the sub-results and carries the resulting type. A lambda body is
 * checked in a separate program context, and that context's diagnostics are copied back
 * afterwards. A `with` expression first brings the source record's fields into scope, then checks
 * updates and predicates against them. All four ordering operators share one `Comparison` routine.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Typing.Analysis;
using Engine.Scripting2.Typing.Types;
using System.Collections.Generic;
using System.Linq;

namespace Engine.Scripting2.Typing;

internal partial class TypeCheckingInterpreter : IInterpreter<TypeResult, TypeCheckingContext>
{
    public TypeResult Lambda(
        TypeCheckingContext context,
        Located<IReadOnlyList<Located<SynFunctionArgument>>> arguments,
        IReadOnlyList<Located<string>> typeArguments,
        bool isSelfFunction,
        Program body)
    {
        // Starts as Any and only picks up the results of parameter type annotations; the body's
        // own result is not folded in, only its diagnostics.
        var typeResult = TypeResult.Any;

        // When there is no target type, or it is not a function, `targetArgumentTypes` stays empty
        // and unannotated parameters keep the unknown primitive type.
        var functionType = context.TargetType.Bind(t => t.ToFunction());
        var targetArgumentTypes = functionType.Select(f => f.Arguments().Select(a => a.Item2).ToList());

        var typedArguments = new List<Located<FunctionArgument>>();

        int index = 0;

        // A variadic marker is only reported here; the argument is still typed and bound like any
        // other.
        _diagnostics.AddErrors(arguments.Item
            .Choose(a => a.Item.VariadicMarker)
            .Select(l => l.Replace(TypeError.VariadicLambdaArgument())));

        foreach (var argument in arguments.Item.Select(x => x.Item))
        {
            var argumentType = Tau.UnknownPrimitive;

            // Type precedence is explicit annotation, then the target's positional argument type,
            // then unknown. Example: with target `(number, text) -> …` and lambda `(a, b, c)`, `a`
            // is number, `b` is text, and `c` is unknown because index 2 is not below Count 2.
            if (argument.Type.TryGetValue(out var typeExpression))
            {
                var typeResultTemp = typeExpression.Item.ToTypeResult(context.Environment, _universe, _modules, _diagnostics);
                typeResult = typeResult.Include(typeResultTemp);
                argumentType = typeResultTemp.Type;
            }
            else if (targetArgumentTypes.TryGetValue(out var listOfTargetArgumentTypes) && index < listOfTargetArgumentTypes.Count)
            {
                argumentType = listOfTargetArgumentTypes[index];
            }

            if (FullDiagnostics)
            {
                _diagnostics.AddHint(argument.Name.Location, argument.Name.Item, argumentType.ToSymbol(new ParameterOrigin(argument.Name.Location)));
            }

            // A repeated name is reported and left out of `typedArguments`. `index` still advances
            // below, so later parameters stay aligned with the target positions.
            if (typedArguments.Exists(x => x.Item.Name.TryGetValue(out var name) && name == argument.Name.Item))
            {
                _diagnostics.AddError(argument.Name.Replace(TypeError.DuplicateParameter(argument.Name.Item)));
            }
            else
            {
                typedArguments.Add(argument.Name.Replace(
                    new FunctionArgument(
                        argument.Name.Item,
                        argumentType,
                        argument.DefaultValue.Select(a => a.Item))));
            }

            index++;
        }

        // Only named parameters are bound in the body's environment, so the `""` fallback is never
        // used for a key.
        var functionContext = context.Environment.Extend(
            new DictionaryEnvironment<Symbol>(
                typedArguments
                    .Where(a => a.Item.Name.IsSome)
                    .ToDictionary(
                        a => a.Item.Name.Otherwise(""),
                        a => a.Item.Type.ToSymbol(new ParameterOrigin(a.Location))), false));

        // The body is checked as its own program on top of the extended environment. Its
        // diagnostics and calculated return type are read only after the analysis run below.
        var typeCheckingResult = ProgramTypecheckingContext.Create(
            body,
            functionContext,
            _universe,
            _modules,
            Maybe.None,
            Maybe.None,
            ProgramType.Program,
            _diagnosticMode,
            _onModuleAccess);
        AnalysisInterpreter2.Instance.Run(typeCheckingResult, body, arguments.Location, true);

        _diagnostics.AddErrors(typeCheckingResult.Diagnostics.Errors);
        _diagnostics.AddSuggestions(typeCheckingResult.Diagnostics.Suggestions);
        _diagnostics.AddHints(typeCheckingResult.Diagnostics.Hints);

        var returnType = Tau.Any;

        // Without a calculated return type, the lambda's return type falls back to Any.
        if (typeCheckingResult.CalculatedReturnType.TryGetValue(out var returnTypeTau))
        {
            returnType = returnTypeTau;
        }

        var signature = new UserDefinedFunctionSignature(
            returnType,
            [.. typedArguments.Select(a => a.Item)],
            [.. arguments.Item.Select(a => a.Item.Name.Item)],
            [],
            TypeVariableScope.New(),
            false,
            false);

        // The annotation results gathered in `typeResult` are kept, and only its type is replaced
        // by the function type.
        return typeResult.WithType(Tau.Function(signature));
    }

    public TypeResult With(
        TypeCheckingContext context,
        Located<ISynExpr> source,
        Maybe<string> alias,
        IReadOnlyList<Located<WithClause>> clauses)
    {
        // `&&` binds tighter than `||`: the mode is on for a single unconditional clause or when
        // any clause is an otherwise clause. In this mode the unchanged source record is not added
        // to the candidate result types below.
        bool defaultClauseValuesMode = clauses.Count == 1 && !clauses[0].Item.Predicate.IsSome || clauses.Any(c => c.Item.IsDefaultCase);

        TypeResult sourceTypeResult = source.Item.Interpret(this, context.WithNoTargetType());
        TypeResult result = sourceTypeResult;

        var origin = new BoundOrigin(source.Location);

        IComplexContents sourceContents = EmptyComplexContents.Instance;

        // The source must be a record, a union of records or a sequence of records. Otherwise an
        // error is reported, and the empty contents let checking continue.
        if (sourceTypeResult.Type.IsRecordOrUnionOfRecords(out var record) ||
            sourceTypeResult.IsSequenceOfRecords(out record))
        {
            sourceContents = record;
        }
        else
        {
            _diagnostics.AddError(source.Replace(
                TypeError.WithOperatorRequiresRecordOrSequenceOfRecords()));
        }

        // The source's fields, optionally under `alias`, come into scope for both the updates and
        // the predicates interpreted later.
        context = context.WithExtendedEnvironment(sourceContents.ToEnvironment(alias, origin, true));

        // Every update is checked against the source record as its target type, so record literals
        // see the expected fields.
        var updateTypes = clauses.Select(c => c.Item.Update.Interpret(this, context.WithTargetType(Tau.Record(sourceContents)))).ToArray();

        // Only updates whose type is a record yield a candidate; each is the source contents
        // extended with the update's contents.
        var possibleResultingTypes = updateTypes
            .Choose(t => t.Type.ToRecord())
            .Select(c => CalculateRecordRightMerge(sourceContents, c));

        // Example: with one clause `when p` and no otherwise clause, elements where `p` is false
        // keep the source type, so the source record joins the candidates.
        if (!defaultClauseValuesMode)
        {
            possibleResultingTypes = possibleResultingTypes.And(Tau.Record(sourceContents));
        }

        // If the join produces no type, for instance with no candidates, the source's type is
        // kept.
        var resultingType = Tau.Join(possibleResultingTypes);

        result = result.WithType(resultingType.Otherwise(result.Type));

        result = result.Include(updateTypes);

        // Once any clause has a condition, every other clause needs one unless it is the otherwise
        // clause.
        if (clauses.Any(c => c.Item.Predicate.IsSome))
        {
            _diagnostics.AddErrors(
                clauses.Where(c => !c.Item.Predicate.IsSome && !c.Item.IsDefaultCase)
                    .Select(c => c.Replace(TypeError.MissingConditionOnWithUpdate())));
        }

        // Only the second and later otherwise clauses are flagged.
        if (clauses.Count(c => c.Item.IsDefaultCase) > 1)
        {
            _diagnostics.AddErrors(
                clauses.Where(c => c.Item.IsDefaultCase)
                    .Skip(1)
                    .Select(c => c.Replace(TypeError.MoreThanOneOtherwiseClause())));
        }

        // An otherwise clause is rejected when no clause has a condition.
        if (!clauses.Any(c => c.Item.Predicate.IsSome))
        {
            _diagnostics.AddErrors(
                clauses.Where(c => c.Item.IsDefaultCase)
                    .Select(c => c.Replace(TypeError.OtherwiseClauseCanOnlyBeUsedWithConditions())));
        }

        // If the last clause is not an otherwise clause, every otherwise clause is flagged, not
        // just the misplaced ones.
        if (clauses.Any(c => c.Item.IsDefaultCase) && !clauses[clauses.Count - 1].Item.IsDefaultCase)
        {
            _diagnostics.AddErrors(
                clauses.Where(c => c.Item.IsDefaultCase)
                    .Select(c => c.Replace(TypeError.OtherwiseClauseMustComeLast())));
        }

        // Each predicate is checked without a target type and must be boolean; its result is
        // folded into the overall result.
        result = result.Include(
            clauses.Choose(c => c.Item.Predicate)
                .Select(p => p.Select(e => e.Interpret(this, context.WithNoTargetType())))
                .Select(r => r.RequireType(Tau.Boolean, _diagnostics))
                .Select(r => r.Item));

        // For a sequence source the element type computed above is wrapped back into a sequence.
        if (sourceTypeResult.IsSequence())
        {
            result = result.WithType(Tau.Sequence(result.Type));
        }

        return result;
    }

    private static Tau CalculateRecordRightMerge(
        IComplexContents leftContents,
        IComplexContents rightContents)
    {
        return Tau.Record(leftContents.ExtendWith(rightContents));
    }

    /// <summary>
    /// Checks an update written as record fields: the record's fields are in scope, the record is
    /// the target type, and positions come from a record literal built over the same fields.
    /// </summary>
    private TypeResult InterpretUpdateRecord(
        TypeCheckingContext context,
        IComplexContents record,
        IReadOnlyList<Located<SynRecordField>> update,
        Origin origin)
    {
        return RecordLiteral(
            context.WithExtendedEnvironment(record.ToEnvironment(Maybe.None, origin, true)).WithTargetType(Tau.Record(record)),
            Maybe.None,
            update,
            new SynRecordLiteral(Maybe.None, update).Positions);
    }

    /// <summary>
    /// Both operands are interpreted without a target type, and each non-number side gets its own
    /// mismatch error. The result is number even when errors were reported.
    /// </summary>
    private TypeResult CombineNumbers(
        TypeCheckingContext context,
        Located<ISynExpr> left,
        Located<ISynExpr> right)
    {
        var leftTypeResult = left.Item.Interpret(this, context.WithNoTargetType());
        var rightTypeResult = right.Item.Interpret(this, context.WithNoTargetType());

        var leftType = leftTypeResult.Type;
        var rightType = rightTypeResult.Type;
        var result = TypeResult.Combine(leftTypeResult, rightTypeResult, Tau.Number);

        if (!leftType.Satisfies(Tau.Number))
        {
            _diagnostics.AddError(left.Replace(
                TypeError.TypeMismatch(Tau.Number, leftType)));
        }

        if (!rightType.Satisfies(Tau.Number))
        {
            _diagnostics.AddError(right.Replace(
                TypeError.TypeMismatch(Tau.Number, rightType)));
        }

        return result;
    }

    /// <summary>
    /// Errors for both operands are collected first and added together, left before right.
    /// </summary>
    private TypeResult CombineBooleans(
        TypeCheckingContext context,
        Located<ISynExpr> left,
        Located<ISynExpr> right,
        bool conjunction)
    {
        var leftTypeResult = left.Item.Interpret(this, context.WithNoTargetType());
        var errors = new List<Located<TypeError>>();

        if (!leftTypeResult.Type.Satisfies(Tau.Boolean))
        {
            errors.Add(left.Replace(
                TypeError.TypeMismatch(Tau.Boolean, leftTypeResult.Type)));
        }

        // For a conjunction, what the left operand implies when true is applied while checking the
        // right one. Otherwise the right operand uses the unchanged context.
        var rightContext = conjunction && leftTypeResult.Implication.TryGetValue(out var implication)
            ? context.WithTrueImplication(implication).WithNoTargetType()
            : context;

        var rightTypeResult = right.Item.Interpret(this, rightContext);

        if (!rightTypeResult.Type.Satisfies(Tau.Boolean))
        {
            errors.Add(right.Replace(
                TypeError.TypeMismatch(Tau.Boolean, rightTypeResult.Type)));
        }

        _diagnostics.AddErrors(errors);

        var result = TypeResult.Combine(leftTypeResult, rightTypeResult, Tau.Boolean);

        // A right operand without an implication contributes `NoImplication`. It is then combined
        // as a conjunct or a disjunct according to the operator.
        var rightImplication = rightTypeResult.Implication.TryGetValue(out var ri) ? ri : NoImplication.Instance;

        result = conjunction
            ? result.AddConjunctImplication(rightImplication)
            : result.AddDisjunctImplication(rightImplication);

        return result.WithType(Tau.Boolean);
    }

    /// <summary>
    /// Operands arrive already interpreted; each is required to be text, and the result type is
    /// text.
    /// </summary>
    private TypeResult CombineTexts(
        TypeCheckingContext context,
        Located<TypeResult> left,
        Located<TypeResult> right)
    {
        return TypeResult.Combine(
            left.RequireType(Tau.Text, _diagnostics),
            right.RequireType(Tau.Text, _diagnostics),
            Tau.Text);
    }

    /// <summary>
    /// All four ordering operators type-check identically.
    /// </summary>
    public TypeResult LessThanOrEqual(
        TypeCheckingContext context,
        Located<ISynExpr> left,
        Located<ISynExpr> right)
    {
        return Comparison(context, left, right);
    }

    public TypeResult LessThan(
        TypeCheckingContext context,
        Located<ISynExpr> left,
        Located<ISynExpr> right)
    {
        return Comparison(context, left, right);
    }

    public TypeResult GreaterThanOrEqual(
        TypeCheckingContext context,
        Located<ISynExpr> left,
        Located<ISynExpr> right)
    {
        return Comparison(context, left, right);
    }

    public TypeResult GreaterThan(
        TypeCheckingContext context,
        Located<ISynExpr> left,
        Located<ISynExpr> right)
    {
        return Comparison(context, left, right);
    }

    private TypeResult Comparison(
        TypeCheckingContext context,
        Located<ISynExpr> left,
        Located<ISynExpr> right)
    {
        // A self-comparison such as `x < x` is reported only under full diagnostics, before either
        // side is interpreted.
        if (FullDiagnostics
            && left.Item.IsSingleIdentifier(out var leftIdentifier)
            && right.Item.IsSingleIdentifier(out var rightIdentifier)
            && leftIdentifier == rightIdentifier)
        {
            _diagnostics.AddError(left.Union(right).Replace(TypeError.ComparingIdentifierWithItself(leftIdentifier)));
        }

        var leftTypeResult = left.Item.Interpret(this, context.WithNoTargetType());
        var rightTypeResult = right.Item.Interpret(this, context.WithNoTargetType());

        // If either side is Any, the result is boolean and no further checks run.
        if (leftTypeResult.Type.IsAny() || rightTypeResult.Type.IsAny())
        {
            return TypeResult.Combine(leftTypeResult, rightTypeResult, Tau.Boolean);
        }

        // A comparison with null needs the other side to be a simple type; null against null
        // passes.
        if (leftTypeResult.Type.IsNull() && rightTypeResult.Type.IsNull())
        {
            return TypeResult.Combine(leftTypeResult, rightTypeResult, Tau.Boolean);
        }
        else if (leftTypeResult.Type.IsNull())
        {
            var combinedOneNullCase = TypeResult.Combine(leftTypeResult, rightTypeResult, Tau.Boolean);
            if (!rightTypeResult.Type.IsSimpleType())
            {
                _diagnostics.AddError(right.Replace(
                    TypeError.NonSimpleType(rightTypeResult.Type)));
            }

            return combinedOneNullCase;
        }
        else if (rightTypeResult.Type.IsNull())
        {
            var combinedOneNullCase = TypeResult.Combine(leftTypeResult, rightTypeResult, Tau.Boolean);
            if (!leftTypeResult.Type.IsSimpleType())
            {
                _diagnostics.AddError(left.Replace(
                    TypeError.NonSimpleType(leftTypeResult.Type)));
            }

            return combinedOneNullCase;
        }

        // Nullable wrappers are stripped before checking, so `number?` compared with `number`
        // reports no mismatch.
        Tau leftType = leftTypeResult.Type.IsNullable(out var leftInnerType)
            ? leftInnerType
            : leftTypeResult.Type;
        Tau rightType = rightTypeResult.Type.IsNullable(out var rightInnerType)
            ? rightInnerType
            : rightTypeResult.Type;

        // A non-simple left side is reported and ends the check, so no mismatch is reported for
        // the right side.
        if (!leftType.IsSimpleType())
        {
            _diagnostics.AddError(left.Replace(
                TypeError.NonSimpleType(leftTypeResult.Type)));
            return TypeResult.Combine(leftTypeResult, rightTypeResult, Tau.Boolean);
        }

        // The mismatch is attached to the right operand and names the original, possibly nullable,
        // types.
        if (!leftType.EquivalentTo(rightType))
        {
            _diagnostics.AddError(right.Replace(
                TypeError.TypeMismatch(leftTypeResult.Type, rightTypeResult.Type)));
        }

        return TypeResult.Combine(leftTypeResult, rightTypeResult, Tau.Boolean);
    }
}
