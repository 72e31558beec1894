/*
 * An async sequence in which each enumeration runs a generator body from the start.
 * GetAsyncEnumerator creates a fresh disposal bag, fresh context parameters and a new
 * HybridExecution for every enumerator. Two enumerations therefore keep separate locals, loop
 * state and resources, and the enumerator owns the bag.
 */
using Engine.Scripting2.Compilation.Hybrid;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Hybrid;

internal class HybridGeneratorEnumerable : IAsyncEnumerable<Value> {
	private readonly HybridExecutable _executable;
	private readonly IEnvironment<Value> _env;
	private readonly IEnvironment<TypeConstructor> _universe;
	private readonly IEnvironment<IModule<Value>> _modules;
	private readonly CancellationToken _cancellationToken;
	private readonly RuntimeOptions _options;
	private readonly CallDepthGuard _callDepthGuard;

	public HybridGeneratorEnumerable(
		HybridExecutable executable,
		IEnvironment<Value> env,
		IEnvironment<TypeConstructor> universe,
		IEnvironment<IModule<Value>> modules,
		RuntimeOptions options,
		CallDepthGuard callDepthGuard,
		CancellationToken cancellationToken
	) {
		_executable = executable;
		_env = env;
		_universe = universe;
		_modules = modules;
		_options = options;
		_cancellationToken = cancellationToken;
		_callDepthGuard = callDepthGuard;
	}

	public IAsyncEnumerator<Value> GetAsyncEnumerator(CancellationToken cancellationToken = default) {
		// The bag goes to both the execution and the enumerator, which disposes it after disposing
		// the execution.
		var disposalBag = new DisposalBag();
		return new HybridGeneratorEnumerator(
			new HybridExecution(
				_executable,
				_env,
				_universe,
				_modules,
				disposalBag,
				_options,
				new Lib.ContextParams.DictionaryContextParams(),
				_callDepthGuard,
				_cancellationToken),
			disposalBag);
	}
}
