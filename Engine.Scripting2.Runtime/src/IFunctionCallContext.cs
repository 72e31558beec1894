/*
 * Everything a function call needs from its caller: values, types, modules, options, resources,
 * the call depth guard, context parameters and cancellation.
 */
namespace Engine.Scripting2.Runtime;

public interface IFunctionCallContext {
	IEnvironment<Value> Environment { get; }
	IEnvironment<Typing.TypeConstructor> Universe { get; }
	IEnvironment<IModule<Value>> Modules { get; }
	RuntimeOptions Options { get; }
	DisposalBag DisposalBag { get; }
	internal CallDepthGuard CallDepthGuard { get; }
	Lib.ContextParams.IContextParams ContextParams { get; }
	CancellationToken CancellationToken { get; }
}
