/*
 * Type-checks a parsed script program statement by statement without running it. Errors, hints,
 * suggestions, return types and refinements all go into a shared ProgramTypecheckingContext. Run
 * hands each statement this interpreter through Interpret. Nested bodies such as branches, loop
 * bodies and function bodies get child contexts from SpawnSubscope or SpawnClosureScope and are
 * analysed by recursive calls to Run. Type evolutions, sequence-consumption sites and return
 * guarantees are then carried back to the parent. Return and Yield fix the context's return mode
 * the first time either runs, and a later mix of the two is reported.
 */
using Engine.Scripting2.Lib;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Typing.Tooling;
using Engine.Scripting2.Typing.Types;

namespace Engine.Scripting2.Typing.Analysis;

internal class AnalysisInterpreter2 : IProgramInterpreter<Unit, ProgramTypecheckingContext>
{
    /// <summary>
    /// The class holds no fields of its own; all analysis state lives in the context passed to each
    /// call, so one shared instance serves every program.
    /// </summary>
    public static AnalysisInterpreter2 Instance { get; } = new AnalysisInterpreter2();

    public void Run(ProgramTypecheckingContext context, Program program, Location headLocation, bool returnRequired)
    {
        // At a module root every statement is still analysed first, so its declarations are
        // recorded. Only afterwards is any statement whose IsLogic is true reported as imperative
        // code that a module may not contain.
        if (context.IsModuleRoot)
        {
            foreach (var stmt in program.Statements)
            {
                stmt.Item.Interpret(context, this);
                
                if (stmt.Item.IsLogic())
                {
                    context.Diagnostics.AddError(stmt.Replace(TypeError.ImperativeStatementInModule()));
                }
            }
        }
        else
        {
            foreach (var stmt in program.Statements)
            {
                stmt.Item.Interpret(context, this);
            }
        }

        // Only contexts of type Program compute a return type. Conditional branches and loop
        // bodies, which call Run with their own program types, skip this step.
        if (context.ProgramType == ProgramType.Program)
        {
            CalculateReturnType(context, headLocation, returnRequired);
        }
    }


    /// <summary>
    /// For a generator (yield mode), a declared sequence type is narrowed to its element type, and
    /// each yielded value is checked against that element type. If the declared type is not a
    /// sequence, an error is reported at the head location and values are checked against the whole
    /// declared type.
    /// </summary>
    private static void VerifyExplicitReturnType(
        ProgramTypecheckingContext context, 
        Tau expectedType, 
        Location headLocation)
    {
        if (context.ReturnMode == ReturnMode.Yield)
        {
            if (expectedType.IsSequence(out var innerType))
            {
                expectedType = innerType;
            }
            else
            {
                context.AddError(headLocation.Replace(TypeError.GeneratorReturnTypeMustBeSequence()));
            }
        }

        // Every recorded return or yield is checked, and any mismatch is reported at that
        // statement's own location, not at the function head.
        foreach (var typ in context.ReturnTypes)
        {
            if (!typ.Item.Satisfies(expectedType, true))
            {
                context.AddError(typ.Replace(TypeError.TypeMismatch(expectedType, typ.Item)));
            }
        }
    }


    /// <summary>
    /// Joins the recorded return types from left to right. When a join fails, that return is
    /// reported and the running join keeps its previous value. So if the first two types join to A
    /// and the third cannot join with A, the third is reported and the fourth is joined with A.
    /// </summary>
    private static Maybe<Tau> InferReturnType(ProgramTypecheckingContext context)
    {
        using var enumerator = context.ReturnTypes.GetEnumerator();
        // With no recorded returns, the result is None rather than a default type.
        if (!enumerator.MoveNext()) return Maybe.None;

        var joinedType = enumerator.Current.Item;
        
        while (enumerator.MoveNext())
        {
            var currentType = enumerator.Current;
            if (Tau.Join(joinedType, currentType.Item).TryGetValue(out var nextJoined))
            {
                joinedType = nextJoined;
            }
            else
            {
                context.AddError(currentType.Replace(TypeError.TypeMismatch(joinedType, currentType.Item)));
            }
        }

        // In yield mode the joined type is the element type, so the inferred result is a lazy
        // sequence of it.
        return context.ReturnMode == ReturnMode.Yield 
            ? Tau.LazySequence(joinedType) 
            : joinedType;
    }


    /// <summary>
    /// A declared return type always becomes the calculated type, even when some returns fail to
    /// satisfy it; only without a declaration is the type inferred.
    /// </summary>
    private static void CalculateReturnType(ProgramTypecheckingContext context, Location headLocation, bool returnRequired)
    {
        var isGenerator = context.ReturnMode == ReturnMode.Yield;

        if (context.ExpectedReturnType.TryGetValue(out var expectedType))
        {
            VerifyExplicitReturnType(context, expectedType, headLocation);
            context.SetCalculatedReturnType(expectedType);
        }
        else
        {
            var calculated = InferReturnType(context);
            context.SetCalculatedReturnType(calculated);
        }

        // Generators are exempt from the all-paths check, so a yield-based function that never
        // returns does not get the "not all paths return a value" error.
        if (returnRequired && !context.ReturnGuaranteed && !isGenerator)
        {
            context.AddError(headLocation.Replace(TypeError.NotAllPathsReturnAValue()));
        }
    }



    public Unit Assertion(ProgramTypecheckingContext context, Location assertKeyword, Located<ISynExpr> expression)
    {
        // The condition is type-checked even where assertions are not allowed, so errors inside it
        // are still reported.
        context.CheckBoolean(expression, out _);

        // Assertions are accepted only at a module root; elsewhere the whole span from keyword to
        // expression is flagged.
        if (!context.IsModuleRoot)
        {
            context.AddError(assertKeyword.Union(expression).Replace(TypeError.AssertionInExecutableCode()));
        }

        return Unit.Instance;
    }

    public Unit Break(ProgramTypecheckingContext context, Located<Unit> loc)
    {
        // Contains searches the whole type stack, so a break inside a conditional branch nested in
        // a loop body is accepted.
        if (!context.TypeStack.Contains(ProgramType.LoopBody))
        {
            context.AddError(loc.Replace(TypeError.BreakOnlyAllowedInLoops()));
        }

        return Unit.Instance;
    }

    /// <summary>
    /// Analyses each guarded branch in order, then the else branch, each in a fresh subscope.
    /// Conditions of earlier branches are negated and assumed in later ones. Evolutions made by
    /// earlier branches are applied to later ones. The whole statement counts as always returning
    /// only when an else exists and every branch returns.
    /// </summary>
    public Unit Conditional(
        ProgramTypecheckingContext context,
        Located<ConditionalBranch> ifBranch,
        IReadOnlyList<Located<ConditionalBranch>> elseIfBranches,
        Maybe<Located<Program>> elseBranch)
    {
        // implications collects the negated condition of every branch analysed so far, so the
        // third branch assumes that the first two conditions were false.
        var implications = new List<ITypingImplication>();
        var evolutions = new List<TypingEvolution>();
        var returnsEverywhere = true;
        // Consumption of sequences is forwarded to the parent only when some enclosing scope is a
        // loop body.
        var shouldTrackLoopConsumption = context.TypeStack.Contains(ProgramType.LoopBody);

        void AnalyzeGuardedBranch(ConditionalBranch branch)
        {
            var branchContext = context.SpawnSubscope(ProgramType.ConditionalBranch);
            // The condition is checked inside the branch context, so refinements it produces stay
            // in that branch.
            branchContext.CheckBoolean(branch.Condition, out var condition);
            branchContext.Assume(condition);
            foreach (var implication in implications) 
                branchContext.Assume(implication.ToSome());
            branchContext.ApplyEvolutions(evolutions);
            // A condition that yields no implication adds nothing for later branches, which then
            // get no assumption from it.
            if (condition.TryGetValue(out var conditionUnwrapped))
            {
                implications.Add(conditionUnwrapped.Flip());
            }
            Run(branchContext, branch.Body.Item, branch.Condition.Location, returnRequired: false);
            if (shouldTrackLoopConsumption)
            {
                context.MergeConsumedSequences(BranchConsumed(branchContext, context));
            }
            // If this branch always returns, code after the whole conditional runs only when the
            // condition was false, so the parent context assumes its negation.
            if (branchContext.ReturnGuaranteed)
            {
                context.Assume(condition.Select(i => i.Flip()));
            }
            evolutions.AddRange(branchContext.Evolutions);
            returnsEverywhere = returnsEverywhere && branchContext.ReturnGuaranteed;
        }

        AnalyzeGuardedBranch(ifBranch.Item);
        for (var i = 0; i < elseIfBranches.Count; i++)
        {
            AnalyzeGuardedBranch(elseIfBranches[i].Item);
        }


        if (elseBranch.TryGetValue(out var program))
        {
            var elseBranchContext = context.SpawnSubscope(ProgramType.ConditionalBranch);
            // Here evolutions are applied before the implications are assumed, which is the
            // reverse of the order used for guarded branches.
            elseBranchContext.ApplyEvolutions(evolutions);
            foreach (var implication in implications) 
                elseBranchContext.Assume(implication.ToSome());
            Run(elseBranchContext, program.Item, program.Location, returnRequired: false);
            if (shouldTrackLoopConsumption)
            {
                context.MergeConsumedSequences(BranchConsumed(elseBranchContext, context));
            }
            evolutions.AddRange(elseBranchContext.Evolutions);
            returnsEverywhere = returnsEverywhere && elseBranchContext.ReturnGuaranteed;
        }
        else
        {
            // Without an else branch, some path skips every branch, so the conditional cannot
            // guarantee a return.
            returnsEverywhere = false;
        }


        if (returnsEverywhere)
        {
            context.SetReturnGuaranteed();
        }

        // Evolutions are both applied to the parent's symbols and recorded on the parent, so an
        // enclosing branch or loop can forward them further.
        context.ApplyEvolutions(evolutions);
        context.AddEvolutions(evolutions);

        return Unit.Instance;
    }

    /// <summary>
    /// Returns the branch's consumption sites except names that are local to the branch but not to
    /// the parent. For example, if a branch consumed xs and tmp and only tmp was declared inside
    /// it, the result holds only xs. When nothing needs dropping, the branch's own dictionary is
    /// returned without copying.
    /// </summary>
    private static IReadOnlyDictionary<string, Location> BranchConsumed(
        ProgramTypecheckingContext branchContext,
        ProgramTypecheckingContext parentContext)
    {
        var branchSites = branchContext.GetConsumptionSites();
        if (branchSites.Count == 0) return branchSites;

        var needsFiltering = false;
        foreach (var key in branchSites.Keys)
        {
            if (branchContext.IsLocal(key) && !parentContext.IsLocal(key))
            {
                needsFiltering = true;
                break;
            }
        }

        if (!needsFiltering) return branchSites;

        var filtered = new Dictionary<string, Location>(branchSites.Count, StringComparer.Ordinal);
        foreach (var (key, loc) in branchSites)
        {
            if (!branchContext.IsLocal(key) || parentContext.IsLocal(key))
                filtered[key] = loc;
        }
        return filtered;
    }

    public Unit Continue(ProgramTypecheckingContext context, Located<Unit> loc)
    {
        // Like Break, this accepts any enclosing loop body anywhere up the type stack.
        if (!context.TypeStack.Contains(ProgramType.LoopBody))
        {
            context.AddError(loc.Replace(TypeError.ContinueOnlyAllowedInLoops()));
        }

        return Unit.Instance;
    }

    public Unit DefineModule(ProgramTypecheckingContext context, Located<string> name, Located<Program> body)
    {
        // Check for duplicate module declaration
        if (context.Modules.Get(name.Item).IsSome)
        {
            context.AddError(name.Replace(TypeError.ModuleAlreadyDeclared(name.Item)));
        }

        // The body is analysed as a separate module whose type namespace is nested under the
        // current one. It is analysed against the global module context rather than the current
        // one, and its analysis result is then merged into this context.
        var module = FlowModule.FromProgram(
            new TypeNamespace(name.Item, context.TypeNamespace),
            new FlowProgram("", body.Item, []), 
            context.Environment ,
            context.Universe, 
            Globals.Instance.ModuleContext,
            context.DiagnosticMode,
            out var analysisResult);

        context.Include(analysisResult);

        // Only add non-anonymous modules.
        if (name.Length > 0)
        {
            context.AddModule(name.Item, module);
        }

        return Unit.Instance;
    }

    public Unit Do(ProgramTypecheckingContext context, Located<ISynExpr> expression)
    {
        // The expression is checked only for its diagnostics; its type is discarded.
        context.Check(expression);
        return Unit.Instance;
    }

    public Unit ErrorStatement(ProgramTypecheckingContext context, Located<ISynExpr> message)
    {
        var calculatedType = context.Check(message);
        // The message must satisfy Text. A mismatch is reported, but the statement still counts as
        // ending the path.
        if (!calculatedType.Satisfies(Tau.Text, true))
        {
            context.AddError(message.Replace(TypeError.TypeMismatch(Tau.Text, calculatedType)));
        }

        // An error statement ends execution of its path, so a function whose last statement is an
        // error does not get the "not all paths return a value" error.
        context.SetReturnGuaranteed();
        return Unit.Instance;
    }

    public Unit ForLoop(
        ProgramTypecheckingContext context,
        Located<string> iteratorName,
        Located<ISynExpr> sequenceExpression,
        Located<Program> body)
    {
        // The body scope is spawned before the sequence is checked, but the sequence expression
        // itself is checked in the parent context.
        var bodyContext = context.SpawnSubscope(ProgramType.LoopBody);
        
        if (iteratorName.Item != null)
        {
            // An iterator name that already exists anywhere in the environment is reported, so
            // loop variables cannot shadow outer names.
            if (context.Environment.Get(iteratorName.Item).IsSome)
            {
                context.AddError(iteratorName.Replace(TypeError.IdentifierAlreadyDeclared(iteratorName.Item)));
            }
        }
        
        var sequenceType = context.Check(sequenceExpression);

        // Consumption is recorded on the parent context, so later iterations of the same sequence
        // in that scope can be detected.
        context.RecordSequenceConsumption(sequenceExpression, sequenceType);

        // The element type is the sequence's inner type. Text or an unknown primitive iterates as
        // Text. Anything else is reported and falls back to Any, so the body is still analysed.
        var iteratedType = Tau.Any;
        if (sequenceType.IsSequence(out var innerType))
        {
            iteratedType = innerType;
        }
        else if (sequenceType.IsTextOrUnknownPrimitive())
        {
            iteratedType = Tau.Text;
        }
        else
        {
            context.AddError(sequenceExpression.Replace(TypeError.NonIterableType(sequenceType)));
        }

        // The iterator is bound only in the body context and is not visible after the loop.
        bodyContext.Set(iteratorName.Item, iteratedType.ToSymbol(new LocalOrigin(iteratorName.Location)));
        Run(bodyContext, body.Item, sequenceExpression.Location, returnRequired: false);

        // Propagate consumption from inner loop to parent for detection at outer levels.
        // Only propagate for pre-existing variables (not body-locals, which are destroyed at body scope exit).
        var loopBodyConsumed = bodyContext.GetConsumptionSites();
        if (loopBodyConsumed.Count > 0)
        {
            // bodyLocals holds names declared in the body but not in the parent; the propagation
            // step uses it to leave those names out.
            var bodyLocals = bodyContext.Locals.Except(context.Locals).ToHashSet();
            context.PropagateLoopBodyConsumption(loopBodyConsumed, bodyLocals);
        }

        // Type changes made inside the body are applied after the loop, since the body may have
        // run.
        context.ApplyEvolutions(bodyContext.Evolutions);
        context.AddEvolutions(bodyContext.Evolutions);

        return Unit.Instance;
    }

    /// <summary>
    /// Builds the function's signature from its type arguments, parameters and optional declared
    /// return type. Unless DiagnosticMode is None and a return type is declared, it then analyses
    /// the body in a closure scope. The function name is bound to a Function type whose return type
    /// is the calculated one, or Any when none was calculated.
    /// </summary>
    public Unit FunctionDeclaration(
        ProgramTypecheckingContext context,
        Located<string> name,
        Maybe<Located<TypeExpression>> returnType,
        bool isSelfFunction,
        bool isPrivate,
        IReadOnlyList<Located<SynFunctionArgument>> arguments,
        IReadOnlyList<Located<string>> typeArguments,
        Maybe<string> docComment,
        Program body)
    {
        var origin = new LocalOrigin(name.Location);
        // typeArgumentNames keeps every name in source order, duplicates included, for the
        // signature. uniqueTypeArgumentNames holds each name once and is used to declare the type
        // variables.
        var typeArgumentNames = new List<string>(typeArguments.Count);
        var uniqueTypeArgumentNames = new List<string>(typeArguments.Count);
        var typeArgumentSet = new HashSet<string>(StringComparer.Ordinal);
        var containsDuplicateTypeArgs = false;

        for (var i = 0; i < typeArguments.Count; i++)
        {
            var typeArgName = typeArguments[i].Item;
            typeArgumentNames.Add(typeArgName);

            if (typeArgumentSet.Add(typeArgName))
            {
                uniqueTypeArgumentNames.Add(typeArgName);
            }
            else
            {
                containsDuplicateTypeArgs = true;
            }
        }

        if (containsDuplicateTypeArgs) context.AddError(name.Replace(TypeError.DuplicateTypeArguments()));


        if (typeArguments.Count > 0)
        {
            for (var i = 0; i < typeArguments.Count; i++)
            {
                var typeArgName = typeArguments[i];
                // A type argument whose name already exists in the universe is reported, but it is
                // still declared locally and shadows the outer type inside this function.
                var conflictingType = context.Universe.Get(typeArgName.Item);
                if (conflictingType.IsSome) context.AddError(typeArgName.Replace(TypeError.IdentifierAlreadyDeclared(typeArgName.Item)));
            }
        }

        // All type variables of this function share one fresh scope, which is also stored in the
        // signature.
        var scope = TypeVariableScope.New();
        IEnvironment<TypeConstructor> universe = context.Universe;

        // If the function is polymorphic, declare internal type variables (type arguments).
        if (uniqueTypeArgumentNames.Count > 0)
        {
            var types = new Dictionary<string, TypeConstructor>(uniqueTypeArgumentNames.Count, StringComparer.Ordinal);
            foreach (var typeVarName in uniqueTypeArgumentNames)
            {
                types[typeVarName] = new NullaryTypeConstructor(Tau.TypeVariable(typeVarName, scope));
            }

            // The type variables extend a copy of the universe used only for this function's
            // parameters, return type and body.
            var localTypes = new DictionaryEnvironment<TypeConstructor>(types, true);
            universe = context.Universe.Extend(localTypes);
        }
        
        var parsedArguments = new List<(Located<string>, Tau, Maybe<ISynExpr>)>(arguments.Count);
        var argumentNames = new List<string>(arguments.Count);
        var duplicateArgs = new HashSet<string>(StringComparer.Ordinal);
        var isVariadic = false;
        for (var i = 0; i < arguments.Count; i++)
        {
            var arg = arguments[i].Item;
            var isLast = i == arguments.Count - 1;
            // Parameters with neither annotation nor default get UnknownPrimitive.
            var type = Tau.UnknownPrimitive;

            if (arg.Type.TryGetValue(out var typeExpr))
            {
                var result = typeExpr.Item.ToTypeResult(scope, typeArgumentNames, context.Environment, universe, context.Modules, context.Diagnostics);
                type = result.Type;
            }

            if (arg.DefaultValue.TryGetValue(out var defaultValue))
            {
                // The default value is checked with only built-in types and empty symbol and
                // module environments. It therefore cannot refer to other parameters or outer
                // variables. Without an annotation, its type becomes the parameter's type.
                var defaultInterpreter = new TypeCheckingInterpreter(BuiltInTypes.Instance, EmptyEnvironment<IModule<Symbol>>.Instance, context.Diagnostics, context.DiagnosticMode, null);
                var result = defaultValue.Item.Interpret(defaultInterpreter, TypeCheckingContext.FromEnvironment(EmptyEnvironment<Symbol>.Instance, type));
                if (arg.Type.IsSome && !result.Type.Satisfies(type, true))
                {
                    context.AddError(defaultValue.Replace(TypeError.TypeMismatch(type, result.Type)));
                }
                else if (!arg.Type.IsSome)
                {
                    type = result.Type;
                }
            }

            // A repeated parameter name is reported and the later parameter is left out of the
            // signature and the body environment.
            if (!duplicateArgs.Add(arg.Name.Item))
            {
                context.AddError(arg.Name.Replace(TypeError.DuplicateParameter(arg.Name.Item)));
            }
            else
            {
                parsedArguments.Add((arg.Name, type, arg.DefaultValue.Select(a => a.Item)));
                argumentNames.Add(arg.Name.Item);
            }

            if (arg.VariadicMarker.TryGetValue(out var variadicLoc))
            {
                if (!isLast)
                {
                    context.AddError(variadicLoc.Union(arg.Name).Replace(TypeError.VariadicArgumentMustComeLast()));
                }
                else if (!type.IsSequence(out var innerType) || Tau.Sequence(Tau.Any).Satisfies(innerType, true))
                {
                    context.AddError(variadicLoc.Union(arg.Name).Replace(TypeError.VariadicArgumentMustBeSequence()));
                }
                else
                {
                    isVariadic = true;
                }
            }
        }

        var lastOptional = false;
        // Scans parameters from right to left. Once a required parameter has been seen, any
        // optional parameter to its left is reported. For (a = 1, b), b sets the flag and then a
        // is reported.
        for (var i = arguments.Count - 1; i >= 0; i--)
        {
            var currentOptional = arguments[i].Item.DefaultValue.IsSome;
            if (!currentOptional)
            {
                lastOptional = true;
            }
            else if (lastOptional)
            {
                context.AddError(arguments[i].Replace(TypeError.OptionalArgumentsMustComeLast()));
            }
        }


        var dict = new Dictionary<string, Symbol>(parsedArguments.Count, StringComparer.Ordinal);
        foreach (var g in parsedArguments) dict[g.Item1.Item] = g.Item2.ToSymbol(new ParameterOrigin(g.Item1.Location));
        // Parameters are bound with ParameterOrigin in an environment layered over the current
        // one, so they shadow outer names inside the body.
        var env = context.Environment.Extend(new DictionaryEnvironment<Symbol>(dict, true));


        // The declared return type is resolved against the extended universe, so it may mention
        // the function's type arguments.
        var declaredReturnType = returnType.Select(t =>
            t.Item.ToTypeResult(context.Environment, universe, context.Modules, context.Diagnostics));

        var expectedReturnType = declaredReturnType.Select(r => r.Type);


        var userDefinedArgs = new List<FunctionArgument>(parsedArguments.Count);
        foreach (var named in parsedArguments)
        {
            userDefinedArgs.Add(new FunctionArgument(named.Item1.Item, named.Item2, named.Item3));
        }


        // In DiagnosticMode.None with a declared return type, the body is not analysed. The
        // declared signature is bound at once, without the duplicate-name check or a hint.
        if (context.DiagnosticMode == DiagnosticMode.None && expectedReturnType.TryGetValue(out var expectedReturnTypeUnwrapped))
        {
            var providedFuncSign = new UserDefinedFunctionSignature(
                expectedReturnTypeUnwrapped, userDefinedArgs, argumentNames, typeArgumentNames, scope, 
                isSelfFunction: isSelfFunction,
                isVariadic: isVariadic);
            context.Set(name.Item, Tau.Function(providedFuncSign).ToSymbol(origin, docComment.Otherwise("")));
            return Unit.Instance;
        }

        // When a return type is declared, the function's own name is bound inside the body
        // environment, so recursive calls can be checked. Without one, the name is not visible in
        // its own body.
        env = expectedReturnType
            .Select(t => env.Extend(name.Item, Tau.Function(new UserDefinedFunctionSignature(t, userDefinedArgs, argumentNames, typeArgumentNames, scope, isSelfFunction, isVariadic)).ToSymbol(origin, docComment.Otherwise(""))))
            .Otherwise(env);

        var functionContext = context.SpawnClosureScope(body, env, universe, expectedReturnType);
        Run(functionContext, body, name.Location, returnRequired: true);

        // The name check runs after the body is analysed, so errors in a function with a
        // conflicting name are still reported. On a conflict the function is not bound.
        if (context.IsLocal(name.Item) || context.Environment.Get(name.Item).IsSome)
        {
            context.AddError(name.Replace(TypeError.IdentifierAlreadyDeclared(name.Item)));
            return Unit.Instance;
        }

        var returnTypeToUse = Tau.Any;
        if (functionContext.CalculatedReturnType.TryGetValue(out var funcReturnType))
        {
            returnTypeToUse = funcReturnType;
        }

        var funcSig = new UserDefinedFunctionSignature(returnTypeToUse, userDefinedArgs, argumentNames, typeArgumentNames, scope, isSelfFunction, isVariadic);
        var assumedFunction = Tau.Function(funcSig).ToSymbol(origin, docComment.Otherwise(""));
        context.Set(name.Item, assumedFunction);
        context.AddHint(name.Location, name.Item, assumedFunction);

        return Unit.Instance;
    }

    public Unit OpenModule(ProgramTypecheckingContext context, Located<string> moduleName)
    {
        // An optional access hook may reject the module. Its error is reported, but opening
        // continues.
        if (context.OnModuleAccess is { } onModuleAccess && onModuleAccess(moduleName.Item).TryGetValue(out var moduleError)) context.AddError(moduleName.Replace(moduleError));

        var origin = new ModuleOrigin(moduleName.Item);

        if (!context.Modules.Get(moduleName.Item).TryGetValue(out var module))
        {
            context.AddError(moduleName.Replace(TypeError.ModuleNotFound(moduleName.Item)));
            // In DiagnosticMode.None, a missing module also yields a suggestion listing the known
            // modules.
            if (context.DiagnosticMode == DiagnosticMode.None) context.AddSuggestion(moduleName.Replace(Suggestion.FromModules(context.Modules)));
            return Unit.Instance;
        }
        // The module's types are copied into the current universe, and every exported symbol is
        // set in this scope, re-tagged with a ModuleOrigin naming the module.
        module.Types.CopyTo(context.Universe);
        context.SetAll(module.Environment.Select(s => s.WithOrigin(origin)));
        return Unit.Instance;
    }

    public Unit ParseError(ProgramTypecheckingContext context, Located<string> message)
    {
        context.AddError(message.Replace(TypeError.ParseError(message.Item)));
        return Unit.Instance;
    }

    public Unit Return(ProgramTypecheckingContext context, Located<ISynExpr> value, Location keywordLocation)
    {
        // The value is checked against the declared return type, or else against the join of the
        // returns seen so far, so earlier returns guide inference of later ones.
        var returnType = context.ExpectedReturnType.OrElse(() => Tau.Join(context.ReturnTypes.Select(t => t.Item)));
        var result = context.Check(value, returnType);
        var resultLocated = value.Replace(result);

        context.AddReturnType(resultLocated);
        context.SetReturnGuaranteed();
        
        // The first Return fixes the mode to Return; a Return after any Yield is reported as
        // mixing the two.
        if (context.ReturnMode == ReturnMode.Yield)
        {
            context.AddError(keywordLocation.Replace(TypeError.MixingReturnAndYield()));
        }
        else if (context.ReturnMode == ReturnMode.Indeterminate)
        {
            context.SetReturnMode(ReturnMode.Return);
        }

        return Unit.Instance;
    }

    public Unit TypeDefinition(
        ProgramTypecheckingContext context, 
        Located<TypeName> typeName, 
        Located<TypeExpression> typeExpression)
    {
        var name = typeName.Item.Name.Item;

        // A type stack deeper than one means the definition is nested in some body. This is
        // reported, but the type is still registered.
        if (context.TypeStack.Count > 1)
        {
            context.AddError(typeName.Replace(TypeError.CannotDeclareTypesHere()));
        }

        // Verify distinct type arguments.
        var typeArgCount = typeName.Item.Arguments.Select(a => a.Item).Distinct().Count();
        if (typeArgCount < typeName.Item.Arguments.Count) context.AddError(typeName.Replace(TypeError.DuplicateTypeArguments()));


        // A name already in AnalyzedTypes is reported and the new definition is not analysed, so
        // the first definition stays in force.
        if (context.AnalyzedTypes.Contains(name))
        {
            context.AddError(typeName.Replace(TypeError.TypeAlreadyDeclared(name)));
            return Unit.Instance;
        }

        var scope = TypeVariableScope.New();
        var result = typeExpression.Item.ToTypeResult(scope, typeName.Item.Arguments.Select(a => a.Item), context.Environment, context.Universe, context.Modules, context.Diagnostics);

        var ctor = new NAryTypeConstructor(result.Type, scope, typeName.Item.Arguments.Select(a => a.Item).ToList(), context.TypeNamespace);

        // The constructor is written before the cycle check. If the body refers to itself in a way
        // that cannot be avoided, it is then replaced by one whose body is Any.
        context.Universe.Write(name, ctor);
        context.AnalyzedTypes.Add(name);

        if (result.Type.ContainsUnavoidableReference(name))
        {
            context.Universe.Write(name, new NAryTypeConstructor(Tau.Any, scope, typeName.Item.Arguments.Select(a => a.Item).ToList()));
            context.AddError(typeName.Replace(TypeError.CyclicType()));
        }

        if (result.Type.IsSingleton)
        {
            // We register a symbol of the same name referring to the singleton type.
            var reference = Tau.Reference(name, [], context.Universe, context.Modules.Select<IModule<Symbol>, ITypeContainer>(m => m));
            // The symbol has a LocalOrigin at the type name, so it is treated like any local
            // declaration.
            context.Set(name, reference.ToSymbol(new LocalOrigin(typeName.Location)));
        }

        return Unit.Instance;
    }

    public Unit VariableAssignment(
        ProgramTypecheckingContext context,
        Maybe<Located<Unit>> setKeyword,
        Located<string> name,
        Located<ISynExpr> value)
    {
        // Unknown targets are reported and treated as Any, so the value is still checked.
        var currentVariable = Tau.Any.ToSymbol(UnknownOrigin.Instance);
        if (context.Environment.Get(name.Item).TryGetValue(out var existing))
        {
            // A name found in the environment but not local to this context belongs to an outer
            // scope and is reported as read-only.
            if (!context.IsLocal(name.Item))
            {
                context.AddError(name.Replace(TypeError.VariableIsReadOnly(name.Item)));
            }

            currentVariable = existing;
        }
        else
        {
            context.AddError(name.Replace(TypeError.UnknownVariable(name.Item)));
        }

        var calculated = context.Check(value, currentVariable.Type);

        // Reassigning from an expression that does not read the variable's own lazy source clears
        // its consumption record, so the new sequence may be iterated again.
        if (context.DiagnosticMode == DiagnosticMode.None && 
            !value.Item.FindLazySourceIdentifiers().Contains(name.Item))
        {
            context.ResetSequenceConsumption(name.Item);
        }

        // An assignment written without the set keyword gets statement-opener suggestions, which
        // depend on whether the code is inside a loop.
        if (context.DiagnosticMode == DiagnosticMode.None && !setKeyword.IsSome)
        {
            context.AddSuggestion(name.Replace(Suggestion.StatementOpeners(context.TypeStack.Contains(ProgramType.LoopBody), context.Environment, context.IsLocal)));
        }

        // If the previous type can evolve into the new one, the variable takes the evolved type
        // and the change is recorded for enclosing branches and loops. Only when no evolution
        // applies is a plain type mismatch reported.
        if (EvolveType(currentVariable.Type, calculated).TryGetValue(out var evolvedType))
        {
            context.Set(name.Item, evolvedType);
            context.AddEvolution(name.Item, evolvedType);
        }
        else if (!calculated.Satisfies(currentVariable.Type, true))
        {
            context.AddError(value.Replace(TypeError.TypeMismatch(currentVariable.Type, calculated)));
        }

        // Handle the implicit refinement of null to maybe null.
        if (currentVariable.Type.IsNullable() && !context.IsConst(name.Item))
        {
            // A non-const nullable variable's nullness follows the assigned value. Note that this
            // runs after any evolution and overwrites the symbol set there.
            var assumedType = currentVariable.Type.InheritNullness(calculated);
            context.Set(name.Item, assumedType);
        }


        // The hint carries the symbol as it was before this assignment.
        context.AddHint(name.Location, name.Item, currentVariable);
        if (context.DiagnosticMode == DiagnosticMode.None)
        {
            // Suggestions offer every local variable as a replacement for the assigned name.
            var luvaSuggestions = context.Environment
                .Where((_, v) => context.IsLocal(v))
                .Select(
                    (n, t) => AutoCompleteItem.Value(n, t.Type, false, AutoCompleteAction.Replace));
            context.AddSuggestion(name.Replace(new Suggestion(luvaSuggestions)));
        }

        return Unit.Instance;
    }

    /// <summary>
    /// Decides whether assigning newType can change a variable's declared type. Any becomes the new
    /// type. Null becomes a nullable of the new type with unknown nullness. Nothing becomes the new
    /// type. For sequences the element types evolve recursively and laziness follows the new value.
    /// For example, a materialized sequence of Any assigned a lazy sequence of number becomes a
    /// lazy sequence of number. Otherwise it returns None and the caller checks plain satisfaction.
    /// </summary>
    private static Maybe<Tau> EvolveType(Tau previousType, Tau newType)
    {
        // If the previous type is Any, i.e. freshly declared as any, we set it to the new type.
        if (previousType.IsAny()) return newType;

        // Null type remains null if it does not transfer into an available type.
        if (previousType.IsNull() && !newType.IsNull()) return Tau.Nullable(newType, Nullness.Unknown);
        if (previousType.IsNothing() && !newType.IsNothing()) return newType;

        if (previousType.IsSequence(out var previousInner) && newType.IsSequence(out var newInner))
        {
            var isLazy = newType.IsLazySequence(out _);
            if (EvolveType(previousInner, newInner).TryGetValue(out var innerEvolved))
            {
                return isLazy ? Tau.LazySequence(innerEvolved) : Tau.MaterializedSequence(innerEvolved);
            }

            // Even when the element type cannot evolve, a change between lazy and materialized
            // still updates the sequence kind while keeping the old element type.
            if (isLazy != previousType.IsLazySequence(out _))
            {
                return isLazy ? Tau.LazySequence(previousInner) : Tau.MaterializedSequence(previousInner);
            }
        }

        return Maybe.None;
    }


    public Unit VariableDeclaration(ProgramTypecheckingContext context, Located<string> name, Maybe<Located<TypeExpression>> type, Located<ISynExpr> value, Maybe<string> docComment, bool isPrivate)
    {
        var origin = new LocalOrigin(name.Location);

        // Determine the type declared in the source text, if any.
        var typeResult = new Maybe<TypeResult>();
        if (type.TryGetValue(out var typeExpression))
            typeResult = typeExpression.Item.ToTypeResult(context.Environment, context.Universe, context.Modules, context.Diagnostics);

        // In DiagnosticMode.None an annotated declaration takes its annotated type without
        // checking the value at all.
        if (context.DiagnosticMode == DiagnosticMode.None && typeResult.TryGetValue(out var typeResultUnwrapped))
        {
            context.Set(name.Item, typeResultUnwrapped.Type.ToSymbol(origin, docComment.Otherwise("")));
            context.AddLocal(name.Item);
            return Unit.Instance;
        }


        // Now calculate the type of the expression
        var calculatedType = context.Check(value, typeResult.Select(t => t.Type));

        if (typeResult.TryGetValue(out var typeResultValue))
        {
            if (!calculatedType.Satisfies(typeResultValue.Type, true))
            {
                context.AddError(value.Replace(TypeError.TypeMismatch(typeResultValue.Type, calculatedType)));
            }

            if (type.TryGetValue(out typeExpression) && context.DiagnosticMode == DiagnosticMode.None)
            {
                context.AddSuggestion(typeExpression.Replace(Suggestion.FromUniverse(context.Universe)));
            }

            // A constant keeps the annotated type but takes the value's nullness. A mutable
            // variable takes exactly the annotated type.
            calculatedType = context.IsConst(name.Item)
                ? typeResultValue.Type.InheritNullness(calculatedType)
                : typeResultValue.Type;
        }
        else if (!context.IsConst(name.Item))
        {
            // Without an annotation, a mutable variable takes the Unrefine form of the inferred
            // type, while a constant keeps the type as checked.
            calculatedType = calculatedType.Unrefine();
        }


        var assumedType = calculatedType.ToSymbol(origin, docComment.Otherwise(""));
        // A redeclared name keeps its earlier symbol and is reported, but it is still marked local
        // below.
        if (context.IsLocal(name.Item) || context.Environment.Get(name.Item).IsSome)
        {
            context.AddError(name.Replace(TypeError.IdentifierAlreadyDeclared(name.Item)));
        }
        else
        {
            context.Set(name.Item, assumedType);
        }

        context.AddLocal(name.Item);

        if (context.DiagnosticMode == DiagnosticMode.None && calculatedType.IsLazySequence(out _))
        {
            // A lazy sequence records the expression it came from, which consumption tracking uses
            // for this name.
            context.RecordSequenceDerivation(name.Item, value.Item);
        }

        context.AddHint(name.Location, name.Item, assumedType);
        return Unit.Instance;
    }

    public Unit WhileLoop(ProgramTypecheckingContext context, Located<ISynExpr> condition, Program body)
    {
        var bodyContext = context.SpawnSubscope(ProgramType.LoopBody);

        // Keys consumed before the loop are captured so that sequences first consumed by the
        // condition can be told apart afterwards.
        var existingSites = context.GetConsumptionSites();
        var existingCount = existingSites.Count;
        var existingKeys = existingCount > 0 ? new HashSet<string>(existingSites.Keys) : null;

        // The condition is checked in the parent context, and its implication is assumed only
        // inside the body.
        context.CheckBoolean(condition, out var implication);
        bodyContext.Assume(implication);
        Run(bodyContext, body, condition.Location, returnRequired: false);

        var loopBodyConsumed = bodyContext.GetConsumptionSites();
        var postConditionSites = context.GetConsumptionSites();
        // Growth in the parent's site count means the condition consumed at least one new
        // sequence.
        var hasNew = postConditionSites.Count > existingCount;
        if (loopBodyConsumed.Count > 0 || hasNew)
        {
            var bodyLocals = bodyContext.Locals.Except(context.Locals).ToHashSet();
            // Sites from the body take precedence; sites new from the condition are added only for
            // keys the body did not consume.
            var allSites = loopBodyConsumed.ToDictionary(kv => kv.Key, kv => kv.Value);
            if (hasNew)
            {
                foreach (var (key, loc) in postConditionSites)
                {
                    if (existingKeys?.Contains(key) is not true)
                    {
                        if (!allSites.ContainsKey(key))
                            allSites[key] = loc;
                    }
                }
            }

            context.PropagateLoopBodyConsumption(allSites, bodyLocals);
        }

        // Evolutions made in the body are applied to the parent after the loop.
        context.ApplyEvolutions(bodyContext.Evolutions);
        context.AddEvolutions(bodyContext.Evolutions);

        return Unit.Instance;
    }

    public Unit Yield(ProgramTypecheckingContext context, Located<ISynExpr> value, Location keywordLocation, bool isCollection)
    {
        // The expected type is the element type of a declared sequence return type, or else the
        // join of the values yielded so far.
        var expected = context.ExpectedReturnType
            .Bind(t => t.ToSequence())
            .OrElse(() => Tau.Join(context.ReturnTypes.Select(t => t.Item)));

        if (isCollection)
            expected = expected.Select(Tau.Sequence);

        var result = context.Check(value, expected);
        var resultForReturn = result;

        if (isCollection)
        {
            if (result.IsSequence(out var seq))
                resultForReturn = seq;
            else
                context.AddError(value.Replace(TypeError.YieldFromNonSequence()));
        }

        context.AddReturnType(value.Replace(resultForReturn));

        // The first Yield fixes the mode to Yield; a Yield after any Return is reported as mixing
        // the two.
        if (context.ReturnMode == ReturnMode.Return)
            context.AddError(keywordLocation.Replace(TypeError.MixingReturnAndYield()));
        else if (context.ReturnMode == ReturnMode.Indeterminate)
            context.SetReturnMode(ReturnMode.Yield);

        return Unit.Instance;
    }
}
