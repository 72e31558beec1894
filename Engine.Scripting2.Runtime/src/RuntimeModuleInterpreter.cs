using Engine.Scripting2.Lib;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Hybrid;
using Engine.Scripting2.Runtime.Lazy;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

/// <summary>
/// Module-level interpreter: processes a script's module-level statements (variable and
/// function declarations, type definitions, module imports and submodules) without
/// evaluating their initialisers. Variable and function bindings are recorded lazily so a
/// value is only materialised the first time the script asks for it. All other statements
/// have no meaning at module level and are no-ops.
/// </summary>
internal sealed class RuntimeModuleInterpreter : IProgramInterpreter<Unit, ProgramState>
{
    /// <summary>
    /// Shared instance; the interpreter holds no per-run state, so one object serves every module
    /// and submodule.
    /// </summary>
    public static RuntimeModuleInterpreter Instance { get; } = new();

    private RuntimeModuleInterpreter()
    {
    }

    public Maybe<Value> Run(ProgramState state, Program program)
    {
        // Statements are visited in source order, so a later declaration of the same name
        // overwrites an earlier lazy binding, and an open only copies what the imported module
        // holds at that point.
        foreach (var statement in program.Statements)
        {
            statement.Item.Interpret(state, this);
        }

        // Module-level processing never yields a value; results come only from lazily materialised
        // bindings.
        return Maybe.None;
    }

    public Unit FunctionDeclaration(
        ProgramState context,
        Located<string> name,
        Maybe<Located<TypeExpression>> returnType,
        bool isSelfFunction,
        bool isPrivate,
        IReadOnlyList<Located<SynFunctionArgument>> arguments,
        IReadOnlyList<Located<string>> typeArguments,
        Maybe<string> docComment,
        Program body)
    {
        // Only a thunk is stored; the function value, including its parameter defaults, is built
        // the first time the name is read.
        context.Environment.WriteLazy(name.Item,
            new FunctionDeclarationThunk(context, name, isSelfFunction, arguments, typeArguments, body));

        return Unit.Instance;
    }

    /// <summary>
    /// Evaluates each parameter's default value expression with the module's interpreter,
    /// using <see cref="Value.Null"/> for parameters without a default. Synchronous-only,
    /// throwing <see cref="ScriptException"/> if any default has to do genuine asynchronous
    /// work (see <see cref="ForceSync"/>).
    /// </summary>
    internal static List<Value> EvaluateDefaultsSync(ProgramState context, IReadOnlyList<Located<SynFunctionArgument>> args)
    {
        var defaults = new List<Value>(args.Count);

        foreach (var arg in args)
        {
            if (arg.Item.DefaultValue.TryGetValue(out var expr))
            {
                // Defaults are evaluated once, here, rather than per call, so each call shares the
                // same default value.
                defaults.Add(ForceSync(expr.Item.Interpret(context.Interpreter, EvalContext.Instance), $"default value for argument '{arg.Item.Name.Item}'"));
            }
            else
            {
                // Null keeps the defaults list index-aligned with the argument list.
                defaults.Add(Value.Null);
            }
        }

        return defaults;
    }

    /// <summary>
    /// Module bindings are materialised lazily and synchronously, so a module-level
    /// initialiser must not perform genuine asynchronous work. Returns the result of an
    /// already completed evaluation and throws otherwise.
    /// </summary>
    internal static Value ForceSync(ValueTask<Value> work, string description)
    {
        // A ValueTask that has not completed means the initialiser awaited something real;
        // blocking on it here is what the exception prevents.
        if (!work.IsCompleted)
        {
            throw new ScriptException(Located.Nonlocated($"Module-level {description} performed asynchronous work (e.g. an HTTP call or sleep). Module bindings must resolve synchronously because they are materialised lazily on first use, possibly on a single-threaded host where awaiting would deadlock."));
        }

        // Safe to read synchronously only because completion was checked just above; this also
        // rethrows any exception the evaluation raised.
        return work.GetAwaiter().GetResult();
    }

    internal static FunctionValue MakeFunction(ProgramState context, Located<string> name, bool isSelfFunction, IReadOnlyList<Located<SynFunctionArgument>> args, IReadOnlyList<Located<string>> typeArguments, IReadOnlyList<Value> argumentDefaults, Program body)
    {
        var arguments = new FunctionArgument[args.Count];
        var names = new string[args.Count];

        for (var i = 0; i < args.Count; i++)
        {
            var argument = args[i];
            var argumentName = argument.Item.Name.Item;
            // An argument without a type annotation is typed as an unknown primitive rather than
            // Any.
            var type = argument.Item.Type.TryGetValue(out var typeExpr)
                ? typeExpr.Item.ToRuntimeTypeResult(context.Universe, context.Modules).Type
                : Tau.UnknownPrimitive;

            // The default expression is kept on the signature as well as the precomputed values
            // passed in argumentDefaults.
            Maybe<ISynExpr> defaultValue = argument.Item.DefaultValue.TryGetValue(out var defaultExpr)
                ? Maybe.Some(defaultExpr.Item)
                : Maybe.None;

            names[i] = argumentName;
            arguments[i] = new FunctionArgument(
                argumentName,
                type,
                defaultValue);
        }

        var typeArgumentNames = GetTypeArgumentNames(typeArguments);
        // The return type is always Any here; declared return types are not applied at this point.
        var signature = new UserDefinedFunctionSignature(
            Tau.Any,
            arguments,
            names,
            typeArgumentNames,
            TypeVariableScope.New(),
            isSelfFunction,
            args.Count > 0 && args[^1].Item.HasVariadicMarker);

        var functionImplementation = new HybridFunctionImplementation(
            name.Replace(signature),
            argumentDefaults,
            body,
            context.Interpreter);

        return new FunctionValue(functionImplementation);
    }

    private static IReadOnlyCollection<string> GetTypeArgumentNames(IReadOnlyCollection<Located<string>> arguments)
    {
        if (arguments.Count == 0)
        {
            // Shares the empty array instead of allocating one for the common non-generic case.
            return Array.Empty<string>();
        }

        var names = new string[arguments.Count];

        var i = 0;
        foreach (var argument in arguments)
        {
            names[i++] = argument.Item;
        }

        return names;
    }

    public Unit VariableDeclaration(
        ProgramState context,
        Located<string> name,
        Maybe<Located<TypeExpression>> type,
        Located<ISynExpr> value,
        Maybe<string> docComment,
        bool isPrivate)
    {
        // The initialiser is not evaluated here; the thunk evaluates it with the module
        // interpreter on first read.
        context.Environment.WriteLazy(name.Item, new VariableDeclarationThunk(context.Interpreter, value.Item, name.Item));
        return Unit.Instance;
    }

    public Unit TypeDefinition(
        ProgramState context,
        Located<TypeName> typeName,
        Located<TypeExpression> typeExpression)
    {
        // Both checks are needed: a qualified reference may name a module that is not yet built,
        // so resolving it now could fail or force that module early.
        if (typeExpression.Item.IsDeferred || QualifiedReferenceDetector.Contains(typeExpression.Item))
        {
            // A deferred or module-qualified reference to another type can't be turned into a
            // type constructor eagerly at definition time, so the definition is captured as a
            // DeferredTypeDefinitionConstructor and instantiated on demand.
            var typeArgs = typeName.Item.Arguments.Select(a => a.Item).ToArray();
            // The type is written to the universe immediately so later definitions can refer to it
            // by name, even though its body resolves later.
            context.Universe.Write(typeName.Item.Name.Item, new DeferredTypeDefinitionConstructor(typeExpression.Item, typeArgs, context.Universe, context.Modules));

            // A non-generic type is also bound lazily as a value in the environment, so the
            // name can be used as a runtime value and not just as a type annotation.
            if (typeArgs.Length == 0)
            {
                context.Environment.WriteLazy(
                    typeName.Item.Name.Item,
                    new DeferredTypeSingletonThunk(typeExpression.Item, typeArgs, context.Universe, context.Modules));
            }
        }
        else
        {
            var scope = TypeVariableScope.New();
            var typeArgumentNames = GetTypeArgumentNames(typeName.Item.Arguments);
            // Type arguments share one fresh scope so the constructor can substitute them when
            // applied.
            var result = typeExpression.Item.ToRuntimeTypeResult(scope, typeArgumentNames, context.Universe, context.Modules);
            var typeFunction = new NAryTypeConstructor(result.Type, scope, typeArgumentNames);
            context.Universe.Write(typeName.Item.Name.Item, typeFunction);

            // Only types with a single inhabitant yield a value; other types get no environment
            // binding.
            if (result.Type.Accept(TypeToSingletonVisitor.Instance, Unit.Instance).TryGetValue(out var value))
            {
                // Written eagerly rather than lazily, since the singleton value is already known.
                context.Environment.Write(typeName.Item.Name.Item, value);
            }
        }

        return Unit.Instance;
    }

    public Unit OpenModule(ProgramState context, Located<string> moduleName)
    {
        // Copies the imported module's bindings and types into the current scope.
        if (context.Modules.Get(moduleName.Item).TryGetValue(out var module))
        {
            // Copying happens once at open time; an unknown module name is silently ignored.
            module.Environment.CopyTo(context.Environment);
            ((ITypeContainer)module).Types.CopyTo(context.Universe);
        }

        return Unit.Instance;
    }

    public Unit DefineModule(ProgramState context, Located<string> name, Located<Program> body)
    {
        // Each submodule is built lazily on first use, with its own lazily-materialised
        // environment parented back to the enclosing one, so names it references from the
        // surrounding script still resolve.
        context.AddModule(name.Item, new LazyModule<Value>(() => BuildSubmodule(context, body)));
        return Unit.Instance;
    }

    private static IModule<Value> BuildSubmodule(ProgramState parent, Located<Program> body)
    {
        // The child environment is lazy and parented to the enclosing one, while universe,
        // modules, options and cancellation are shared; only the disposal bag is fresh.
        var subContext = new ProgramState(
            new LazyValueEnvironment(parent.Environment),
            parent.Universe,
            parent.Modules,
            parent.Options,
            new DisposalBag(),
            parent.CancellationToken);

        // Declarations must be registered before the module is exported, or the exported module
        // would have no bindings.
        Instance.Run(subContext, body.Item);
        return body.Item.ToRuntimeModule(subContext);
    }

    public Unit ParseError(ProgramState context, Located<string> message)
    {
        // A parse error anywhere at module level aborts the whole module rather than being
        // skipped.
        throw new ScriptException(message);
    }

    /// <summary>
    /// Executable statements are ignored at module level; only declarations have an effect here.
    /// </summary>
    public Unit Return(ProgramState context, Located<ISynExpr> value, Location keywordLocation) => Unit.Instance;

    public Unit Conditional(ProgramState context, Located<Engine.Scripting2.Syntax.Programs.ConditionalBranch> ifBranch, IReadOnlyList<Located<Engine.Scripting2.Syntax.Programs.ConditionalBranch>> elseIfBranches, Maybe<Located<Program>> elseBranch) => Unit.Instance;

    public Unit VariableAssignment(ProgramState context, Maybe<Located<Unit>> setKeyword, Located<string> name, Located<ISynExpr> value) => Unit.Instance;

    public Unit Do(ProgramState context, Located<ISynExpr> expression) => Unit.Instance;

    public Unit ErrorStatement(ProgramState context, Located<ISynExpr> message) => Unit.Instance;

    public Unit WhileLoop(ProgramState context, Located<ISynExpr> condition, Program body) => Unit.Instance;

    public Unit ForLoop(ProgramState context, Located<string> iteratorName, Located<ISynExpr> sequenceExpression, Located<Program> body) => Unit.Instance;

    public Unit Continue(ProgramState context, Located<Unit> loc) => Unit.Instance;

    public Unit Break(ProgramState context, Located<Unit> loc) => Unit.Instance;

    public Unit Assertion(ProgramState context, Location assertKeyword, Located<ISynExpr> expression) => Unit.Instance;

    public Unit Yield(ProgramState context, Located<ISynExpr> value, Location keywordLocation, bool isCollection) => Unit.Instance;
}
