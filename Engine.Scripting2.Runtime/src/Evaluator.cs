/*
 * Runs parsed expressions and programs. Most Eval overloads build a fresh EvalInterpreter over the
 * runtime globals combined with the caller's environment, interpret the expression in EvalContext,
 * and await its Item. The EvaluationEnvironment overload instead reuses an interpreter the caller
 * already owns. The Run overloads all forward to one core Run, which either drains a generator
 * program into a sequence or executes the program through HybridExecution. RunForContext keeps the
 * final ProgramState so that module building and CheckAssertions can read the bindings the program
 * left behind.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Debugging;
using Engine.Scripting2.Runtime.Hybrid;
using Engine.Scripting2.Runtime.Lib;
using Engine.Scripting2.Runtime.Lib.ContextParams;
using Engine.Scripting2.Runtime.Lazy;
using Engine.Scripting2.Runtime.Values;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

public static class Evaluator
{
    /// <summary>
    /// Wraps the value source as an environment and evaluates through the module-aware overload.
    /// The resulting Value is then converted to T with the visitor.
    /// </summary>
    public static async ValueTask<T> Eval<T>(
        FlowExpression expr,
        IValueSource valueSource,
        IValueVisitor<T> visitor,
        IEnvironment<IModule<Value>> modules,
        RuntimeOptions options)
    {
        var valueEnv = new ValueSourceEnvironment(valueSource);
        var result = await Eval(expr, valueEnv, modules, options);
        return result.Accept(visitor);
    }

    /// <summary>
    /// Uses no extra modules, RuntimeOptions.Default and no cancellation token.
    /// </summary>
    public static async ValueTask<Value> Eval(FlowExpression expr, IEnvironment<Value> environment)
    {
        return await Eval(expr, environment, EmptyEnvironment<IModule<Value>>.Instance,
            RuntimeOptions.Default);
    }

    /// <summary>
    /// Only the global modules are visible here; the caller's environment is layered onto the
    /// globals with Extend.
    /// </summary>
    public static async ValueTask<Value> Eval(
        FlowExpression expr,
        IEnvironment<Value> environment,
        RuntimeOptions options,
        CancellationToken cancellationToken = default)
    {
        // The using declaration disposes the bag when the method returns, and that happens only
        // after result.Item has been awaited below.
        using var disposalBag = new DisposalBag();
        var runtimeGlobals = RuntimeGlobals.Instance;
        // A new CallDepthGuard is created per call, so call-depth counting starts fresh for every
        // evaluation, with options.MaxCallDepth as its limit.
        var interpreter = new EvalInterpreter(
            runtimeGlobals.Environment.Extend(environment),
            BuiltInTypes.Instance,
            runtimeGlobals.Modules,
            options,
            disposalBag,
            NullContextParams.Instance,
            new CallDepthGuard(options.MaxCallDepth),
            cancellationToken);

        // Item is awaited before returning so the interpreter's bag stays undisposed until
        // evaluation finishes.
        var result = expr.Interpret(interpreter, EvalContext.Instance);
        return await result.Item;
    }

    /// <summary>
    /// Same as the overload above, except the caller's modules are added to the global modules.
    /// </summary>
    public static async ValueTask<Value> Eval(
        FlowExpression expr,
        IEnvironment<Value> environment,
        IEnvironment<IModule<Value>> modules,
        RuntimeOptions options,
        CancellationToken cancellationToken = default)
    {
        using var disposalBag = new DisposalBag();
        var runtimeGlobals = RuntimeGlobals.Instance;
        var interpreter = new EvalInterpreter(
            runtimeGlobals.Environment.Extend(environment),
            BuiltInTypes.Instance,
            runtimeGlobals.Modules.Extend(modules),
            options,
            disposalBag,
            NullContextParams.Instance,
            new CallDepthGuard(options.MaxCallDepth),
            cancellationToken);

        var result = expr.Interpret(interpreter, EvalContext.Instance);
        return await result.Item;
    }

    /// <summary>
    /// Reuses the interpreter held by the EvaluationEnvironment, so no new bag or depth guard is
    /// created and resource lifetime stays with that environment.
    /// </summary>
    public static async ValueTask<Value> Eval(FlowExpression expr, EvaluationEnvironment evaluationEnvironment)
    {
        var result = expr.Interpret(evaluationEnvironment.Interpreter, EvalContext.Instance);
        return await result.Item;
    }

    public static ValueTask<Maybe<Value>> Run(FlowProgram prog, IValueSource valueSource, RuntimeOptions options,
        CancellationToken cancellationToken = default)
    {
        return Run(prog, new ValueSourceEnvironment(valueSource), EmptyEnvironment<IModule<Value>>.Instance, options,
            cancellationToken);
    }

    public static ValueTask<Maybe<T>> Run<T>(FlowProgram prog, IValueSource valueSource, IValueVisitor<T> visitor,
        RuntimeOptions options, CancellationToken cancellationToken = default)
    {
        return Run(prog, valueSource, visitor, EmptyEnvironment<IModule<Value>>.Instance, options, cancellationToken);
    }

    /// <summary>
    /// Evaluates a program.
    /// </summary>
    /// <param name="cancellationToken">Used to cancel evaluation externally, e.g. when a user presses a cancel button.</param>
    public static ValueTask<Maybe<Value>> Run(FlowProgram prog, IValueSource valueSource,
        IEnvironment<IModule<Value>> modules, RuntimeOptions options, CancellationToken cancellationToken = default)
    {
        return Run(prog, new ValueSourceEnvironment(valueSource), modules, options, cancellationToken);
    }

    /// <summary>
    /// If Run yields no value, the Maybe stays empty; otherwise the visitor converts the single
    /// Value.
    /// </summary>
    public static async ValueTask<Maybe<T>> Run<T>(
        FlowProgram prog,
        IValueSource valueSource,
        IValueVisitor<T> visitor,
        IEnvironment<IModule<Value>> modules,
        RuntimeOptions options,
        CancellationToken cancellationToken = default)
    {
        Maybe<Value> result = await Run(prog, new ValueSourceEnvironment(valueSource), modules, options, cancellationToken);
        return result.Select(v => v.Accept(visitor));
    }

    /// <summary>
    /// Evaluates a program.
    /// </summary>
    /// <param name="cancellationToken">Used to cancel evaluation externally, e.g. when a user presses a cancel button.</param>
    public static ValueTask<Maybe<Value>> Run(FlowProgram prog, IEnvironment<Value> environment, RuntimeOptions options,
        CancellationToken cancellationToken = default)
    {
        return Run(prog, environment, EmptyEnvironment<IModule<Value>>.Instance, options, cancellationToken);
    }

    /// <summary>
    /// Evaluates a program.
    /// </summary>
    /// <param name="cancellationToken">Used to cancel evaluation externally, e.g. when a user presses a cancel button.</param>
    public static async ValueTask<Maybe<Value>> Run(FlowProgram prog, IEnvironment<Value> environment,
        IEnvironment<IModule<Value>> modules, RuntimeOptions options, CancellationToken cancellationToken = default)
    {
        // Disposed when Run completes. The HybridExecution declared later is disposed first,
        // because using declarations are disposed in reverse order.
        using var disposalBag = new DisposalBag();
        var runtimeGlobals = RuntimeGlobals.Instance;
        var combinedEnvironment = runtimeGlobals.Environment.Extend(environment);
        
        // Generator programs are enumerated to the end instead of executed once. The result is
        // every yielded value, packed into a Sequence whose element type is Tau.Unknown.
        if (prog.Program.IsGenerator)
        {
            var steps = new HybridGeneratorEnumerable(
                    prog.Program.GetCompiled(),
                    combinedEnvironment,
                    BuiltInTypes.Instance,
                    runtimeGlobals.Modules.Extend(modules),
                    options,
                    new CallDepthGuard(options.MaxCallDepth),
                    cancellationToken);

            // ToListAsync awaits every step, so this call only finishes when the generator itself
            // finishes.
            IReadOnlyList<Value> valueList = await steps.ToListAsync();
            var sequence = new Sequence(valueList, Tau.Unknown);
            return Value.CreateSequence(sequence);
        }
        else
        {
            // Unlike Eval, which passes NullContextParams, this path gives the program a fresh
            // DictionaryContextParams.
            var execution = new HybridExecution(
                prog.Program.GetCompiled(),
                combinedEnvironment,
                BuiltInTypes.Instance,
                runtimeGlobals.Modules.Extend(modules),
                disposalBag,
                options,
                new DictionaryContextParams(),
                new CallDepthGuard(options.MaxCallDepth),
                cancellationToken);
            // await using disposes the execution asynchronously after execution.Run() has
            // completed.
            await using var _ = execution;

            return await execution.Run();
        }
    }

    /// <summary>
    /// Runs a program and returns both its result and a <see cref="ProgramState"/> snapshot of the final
    /// execution state, for callers that need to inspect variable bindings after the program completes.
    /// The <see cref="DisposalBag"/> backing the snapshot is intentionally not disposed, so the returned
    /// interpreter's resources stay alive for the lifetime of the result.
    /// </summary>
    public static RunResult RunForContext(
        FlowProgram prog,
        IEnvironment<Value> environment,
        IEnvironment<IModule<Value>> modules,
        RuntimeOptions options,
        CancellationToken cancellationToken = default)
    {
        // This method is synchronous; RuntimeModuleInterpreter.Instance.Run is called directly and
        // nothing here is awaited.
        var disposalBag = new DisposalBag();
        var context = BuildState(environment, modules, options, disposalBag, cancellationToken);
        // The same ProgramState that was run is exposed through RunResult, so callers read the
        // bindings left after execution.
        var result = RuntimeModuleInterpreter.Instance.Run(context, prog.Program);
        return new RunResult(result, context.Interpreter);
    }

    /// <summary>
    /// Wraps the globals-plus-caller environment in a LazyValueEnvironment and adds the caller's
    /// modules to the global modules.
    /// </summary>
    private static ProgramState BuildState(
        IEnvironment<Value> environment,
        IEnvironment<IModule<Value>> modules,
        RuntimeOptions options,
        DisposalBag disposalBag,
        CancellationToken cancellationToken)
    {
        var runtimeGlobals = RuntimeGlobals.Instance;
        return new ProgramState(
            new LazyValueEnvironment(runtimeGlobals.Environment.Extend(environment)),
            BuiltInTypes.Instance,
            runtimeGlobals.Modules.Extend(modules),
            options,
            disposalBag,
            cancellationToken);
    }

    /// <summary>
    /// Checks assertions in a module.
    /// </summary>
    public static async IAsyncEnumerable<AssertionResult> CheckAssertions(
        FlowProgram module,
        RuntimeOptions options)
    {
        // Runs with empty environment and modules, default token, so the assertions see only
        // globals and the module's own declarations.
        var result = RunForContext(module, EmptyEnvironment<Value>.Instance, EmptyEnvironment<IModule<Value>>.Instance, options);
        // The checker gets the program plus the environment and Universe left after running, so
        // assertions are checked against final bindings.
        var checker = new AssertionChecker(
            module.Program,
            result.FinalContext.Environment,
            result.FinalContext.Universe);

        await foreach (var checkResult in checker.CheckAll())
        {
            yield return checkResult;
        }
    }
}
