/*
 * Type-checks local bindings, indexing, record scoping, text templates, type assertions, function
 * composition and field-presence tests. Each method interprets its subexpressions recursively
 * through this interpreter. It sets or clears the context's target type to steer inference, then
 * merges the subresults into one TypeResult with Include or Combine. Errors go to the shared
 * diagnostics sink, and checking continues with a fallback type such as Any, an empty record or a
 * default signature.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Typing.Tooling;

namespace Engine.Scripting2.Typing;

/// <summary>
/// An implementation of <see cref="IInterpreter{TResult,TContext}"/> that extracts type hints from expressions.
/// </summary>
internal partial class TypeCheckingInterpreter : IInterpreter<TypeResult, TypeCheckingContext>
{
    /// <summary>
    /// Case-insensitive, so "Count" or "SUM" match the same entries as the lowercase forms.
    /// </summary>
    private static readonly HashSet<string> ConsumingFunctionNames = new(StringComparer.OrdinalIgnoreCase)
    {
        "eval", "count", "sum", "join", "first", "last", "any",
        "average", "max", "min"
    };
    /// <summary>
    /// Shared read-only empty values that can be handed out without allocating a new collection
    /// each time.
    /// </summary>
    private static readonly IReadOnlyCollection<string> EmptyConsumedNames = new HashSet<string>();
    private static readonly IReadOnlyDictionary<string, Location> EmptyConsumptionSites =
        new Dictionary<string, Location>();
    private static readonly TypeResult EmptyText = TypeResult.FromType(Tau.Refined(Tau.Text, Tau.TextLiteral("")));
    public TypeResult Given(TypeCheckingContext context, Located<ISynExpr> inner, IReadOnlyList<Binding> bindings)
    {
        var targetType = context.TargetType;
        // The extended environment is built over this dictionary before any binding is typed, and
        // each name is written into it once its value has been typed.
        var bound = new Dictionary<string, Symbol>(bindings.Count);
        var boundResults = new List<TypeResult>(bindings.Count);
        var boundHints = new List<Located<TypeHint>>(bindings.Count);

        // Binding values are typed with no target type; the caller's target is kept in targetType
        // and restored only for the body.
        TypeCheckingContext newContext = context.WithExtendedEnvironment(
            new DictionaryEnvironment<Symbol>(bound, false)).WithNoTargetType();
        // Walks the bindings from last to first, so the result and hint lists end up in reverse
        // declaration order.
        for (var i = bindings.Count - 1; i >= 0; i--)
        {
            var binding = bindings[i];
            TypeResult r = binding.Value.Item.Interpret(this, newContext);

            bound[binding.Name.Item] = r.Type.ToSymbol(new BoundOrigin(binding.Name.Location));
            boundResults.Add(r);
            boundHints.Add(binding.Name.Replace(new TypeHint(binding.Name.Item,
                r.Type.ToSymbol(new BoundOrigin(binding.Name.Location)))));
            // The derivation is recorded only when full diagnostics are on and the value is a lazy
            // sequence, using the environment the value was typed in.
            if (FullDiagnostics && r.Type.IsLazySequence(out _))
            {
                RecordSequenceDerivation(binding.Name.Item, binding.Value.Item, newContext.Environment);
            }
        }

        _diagnostics.AddHints(boundHints);
        var result = inner.Item.Interpret(this, newContext.WithTargetType(targetType));
        // Binding results are merged into the body's result rather than dropped, even when the
        // body never uses a name.
        return result.Include(boundResults);
    }

    public TypeResult Indexer(TypeCheckingContext context, 
        Located<ISynExpr> sequenceExpression, 
        Located<ISynExpr> indexExpression)
    {
        // The sequence is typed without a target, and its type goes to the consumption tracker
        // when one is present.
        Located<TypeResult> sequence = sequenceExpression.Select(e => e.Interpret(this, context.WithNoTargetType()));
        _consumptionTracker?.RecordConsumption(sequenceExpression, sequence.Item.Type);
        // A non-Number index is reported but does not change the result type.
        indexExpression.Select(e => e.Interpret(this, context.WithTargetType(Tau.Number))).RequireType(Tau.Number,
            _diagnostics);
        // Any short-circuits to Any, so an untyped sequence raises no further errors.
        if (sequence.Item.Type.IsAny())
        {
            return TypeResult.Any;
        }
        
        // Indexing text yields text, e.g. a Text value indexed by 0 gives Text rather than an
        // element type.
        if (sequence.Item.Type.Satisfies(Tau.Text))
        {
            return TypeResult.FromType(Tau.Text);
        }
        
        // Anything else must be a sequence: Sequence(Number) yields Number, and a non-sequence
        // falls back to Any after the reported error.
        var seq = sequence.RequireType(Tau.Sequence(Tau.Any), _diagnostics);

        return TypeResult.FromType(seq.Item.Type.ToSequence().Otherwise(Tau.Any));
    }

    public TypeResult Within(TypeCheckingContext context, Located<ISynExpr> scope, Located<ISynExpr> inner)
    {
        // The scope keeps the caller's target type, unlike most operands in this file.
        var ascription = scope.Item.Interpret(this, context);
        var origin = new BoundOrigin(scope.Location);
        // A non-record scope is reported and replaced by empty contents, so the inner expression
        // is still checked but gains no names.
        if (!ascription.Type.IsRecordOrUnionOfRecords(out var complexContents))
        {
            _diagnostics.AddError(scope.Replace(TypeError.NotARecord()));
            complexContents = EmptyComplexContents.Instance;
        }

        var newEnv = complexContents.ToEnvironment(Maybe.None, origin, true);
        var newContext = context.WithExtendedEnvironment(newEnv);
        return inner.Item.Interpret(this, newContext).Include(ascription);
    }

    public TypeResult Template(TypeCheckingContext context, IReadOnlyList<ITemplateSegment> segments)
    {
        // Literal segments map to None and are dropped; each expression must be Text and is folded
        // into a starting Text result, so a template without expressions types as plain Text.
        var option = segments.Choose(s => s.Match(
            e => e.ToSome(),
            _ => Maybe<Located<ISynExpr>>.None))
            .Select(e => e.Select(ee => ee.Interpret(this, context)))
            .Aggregate(TypeResult.FromType(Tau.Text),
                (acc, next) => acc.Include(next.RequireType(Tau.Text, _diagnostics).Item));

        return option;
    }

    public TypeResult TypeAssertion(
        TypeCheckingContext context, 
        Located<ISynExpr> expression, 
        Located<TypeExpression> typeExpression,
        string message)
    {
        var expr = expression.Item.Interpret(this, context.WithNoTargetType());
        var type = typeExpression.Select(e => e.ToTypeResult(context.Environment, _universe, _modules, _diagnostics))
            .Item;

        // On failure the message is reported and the value is retyped to the asserted type so
        // later code sees that type; on success it keeps its own, possibly narrower, type.
        expr = expr.Include(type);
        if (!expr.Type.Satisfies(type.Type))
        {
            _diagnostics.AddError(expression.Replace(TypeError.TypeAssertionFailed(message)));
            return expr.WithType(type.Type);
        }

        return expr;
    }

    public TypeResult Composition(TypeCheckingContext context, Located<ISynExpr> left, Located<ISynExpr> right)
    {
        // A function target gives the left side the same arguments with an Unknown return; e.g. a
        // target (Number) -> Text makes the left target (Number) -> Unknown.
        Maybe<Tau> lhs = context.TargetType.Bind(t => t.ToFunction())
            .Select(f => FunctionSignatureBuilder.FromSignature(f).SetReturnType(Tau.Unknown).Build())
            .Select(Tau.Function);
        var otherLeft = left.Item.Interpret(this, context.WithTargetType(lhs));
        
        // The right side is expected to take one argument of the left side's return type.
        Maybe<Tau> rhs = otherLeft.Type.ToFunction().Select(f => f.ReturnType)
            .Select(t => Tau.Function(new FunctionSignatureBuilder().AddArgument(Maybe.None, t).Build()));
        var otherRight = right.Item.Interpret(this, context.WithTargetType(rhs));
        if (!otherLeft.Type.IsFunction(out var leftFunction))
        {
            _diagnostics.AddError(left.Replace(TypeError.NotAFunction(otherLeft.Type)));
        }

        if (!otherRight.Type.IsFunction(out var rightFunction))
        {
            _diagnostics.AddError(right.Replace(TypeError.NotAFunction(otherRight.Type)));
        }

        // When a side is not a function, this one-argument signature returning Any is used so a
        // composed type can still be built after the error.
        var fallback = new FunctionSignatureBuilder().AddArgument(Maybe.None, Tau.Unknown).SetReturnType(Tau.Any)
            .Build();
        leftFunction ??= fallback;
        rightFunction ??= fallback;
        // Argument types are compared only when the right side can take one argument; an unnamed
        // first argument is reported as "a0".
        if (!rightFunction.AcceptsArgumentCount(1))
        {
            _diagnostics.AddError(right.Replace(TypeError.CompositionRhsHasWrongArgumentCount(rightFunction.Args.Count)));
        }
        else if (!leftFunction.ReturnType.Satisfies(rightFunction.GetVariadicArgumentType(0)))
        {
            _diagnostics.AddError(right.Replace(TypeError.WrongArgumentType(
                rightFunction.GetArgumentName(0).Otherwise("a0"), leftFunction.ReturnType,
                rightFunction.GetArgumentType(0))));
        }

        var composed = leftFunction.Compose(rightFunction);

        return TypeResult.Combine(otherLeft, otherRight, Tau.Function(composed));
    }

    public TypeResult Has(TypeCheckingContext context, Located<ISynExpr> container, Located<string> label)
    {
        var cont = container.Item.Interpret(this, context.WithNoTargetType());
        var origin = new BoundOrigin(container.Location);
        if (cont.Type.IsRecord(out var contents))
        {
            // A label missing from the record gives Unknown.
            Tau? resultType = contents.Member(label.Item).Otherwise(Tau.Unknown);
            // Testing a field that is present and not optional is always true, so it is reported
            // as a pointless narrowing.
            if (contents.Member(label.Item).TryGetValue(out var treeType) && !contents.IsOptional(label.Item))
            {
                _diagnostics.AddError(Located.Union(container, label).Replace(TypeError.TruisticTypeNarrowing()));
            }

            // Only member paths get an implication, recording that where the test holds the path
            // has the record extended with the label.
            if (container.Item.IsMemberPath(out var memberPath))
            {
                // We assume that this check will succeed. If it doesn't, it'll be caught
                // by the environment a level up being incompatible with the return type below.
                IComplexContents newFields = contents.ExtendWith(label.Item, resultType);
                cont = cont.WithImplication(new TypeNarrowingImplication(cont.Type, Tau.Record(newFields), memberPath));
            }

            // Completion for the label offers only the record's optional fields, the ones a
            // presence test can narrow.
            if (FullDiagnostics)
            {
                Suggestion suggestion = Suggestion.FromTypingEnvironment(
                    contents.ToEnvironment(Maybe.None, origin, false).Where((_, name) => contents.IsOptional(name)), true,
                    action: AutoCompleteAction.Replace);
                _diagnostics.AddSuggestion(label.Replace(in suggestion));
            }
        }
        else
        {
            _diagnostics.AddError(container.Replace(TypeError.NotARecord()));
        }

        // The result is Boolean, with any implication added above still attached.
        return cont.WithType(Tau.Boolean);
    }
}
