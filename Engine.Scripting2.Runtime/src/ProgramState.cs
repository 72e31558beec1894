/*
 * Holds the runtime state of one program run and serves as its function call context. The
 * constructor wraps the given type universe and module environments in new mutable dictionary
 * environments and creates one call depth guard from the configured maximum depth. It then builds
 * an evaluation interpreter that shares the environment, those wrappers, the guard, the disposal
 * bag and the cancellation token. Modules added later through AddModule write into the same
 * environment the interpreter holds, so they reach it too.
 */
using Engine.Scripting2.Runtime.Lazy;
using Engine.Scripting2.Runtime.Lib.ContextParams;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

public class ProgramState : IFunctionCallContext
{
    private readonly EvalInterpreter _expressionInterpreter;
    private readonly IMutableEnvironment<IModule<Value>> _modules;
    private readonly CallDepthGuard _callDepthGuard;

    internal ProgramState(LazyValueEnvironment environment, IEnvironment<TypeConstructor> universe, IEnvironment<IModule<Value>> modules, RuntimeOptions options, DisposalBag disposalBag, CancellationToken cancellationToken)
    {
        Environment = environment;
        Options = options;
        Universe = new MutableDictionaryEnvironment<TypeConstructor>(universe);
        _modules = new MutableDictionaryEnvironment<IModule<Value>>(modules);
        _callDepthGuard = new CallDepthGuard(options.MaxCallDepth);
        _expressionInterpreter = new EvalInterpreter(environment, Universe, _modules, options, disposalBag, NullContextParams.Instance, _callDepthGuard, cancellationToken);
        this.DisposalBag = disposalBag;
        CancellationToken = cancellationToken;
    }

    public DisposalBag DisposalBag { get; }
    internal LazyValueEnvironment Environment { get; }
    public RuntimeOptions Options { get; }
    public IMutableEnvironment<TypeConstructor> Universe { get; }
    public IEnvironment<IModule<Value>> Modules => _modules;
    public CancellationToken CancellationToken { get; }

    /// <summary>
    /// Always returns NullContextParams.Instance, the same object handed to the interpreter.
    /// </summary>
    public IContextParams ContextParams => NullContextParams.Instance;
    CallDepthGuard IFunctionCallContext.CallDepthGuard => _callDepthGuard;

    public void AddModule(string name, IModule<Value> module) => _modules.Write(name, module);

    internal EvalInterpreter Interpreter => _expressionInterpreter;

    IEnvironment<Value> IFunctionCallContext.Environment => Environment;
    IEnvironment<TypeConstructor> IFunctionCallContext.Universe => Universe;
}
