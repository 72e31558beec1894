using System;
using System.Collections.Generic;
using System.Threading;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Lib;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

/// <summary>
/// Owns the full evaluation context: the root EvalInterpreter (carrying the built-ins
/// and runtime-global environments as the enclosing scope) and the DisposalBag that
/// collects every runtime-local IDisposable created during evaluation.
/// Callers dispose the EvaluationEnvironment after evaluation is complete to release
/// all disposables.
/// </summary>
public sealed class EvaluationEnvironment : IEnvironment<Value>, IDisposable
{
	private readonly DisposalBag     _bag;
	private readonly IEnvironment<Value> _environment;

	private EvaluationEnvironment(IEnvironment<Value> topEnvironment, IEnvironment<Value> environment, IEnvironment<IModule<Value>> modules, RuntimeOptions options, CancellationToken cancellationToken)
	{
		_bag = new DisposalBag();
		_environment = environment;
		// The root interpreter looks names up in the caller's environment first, then the top
		// environment, and modules in the caller's set before the runtime globals. One call depth
		// guard is shared by every interpreter derived from this one.
		Interpreter = new EvalInterpreter(
			topEnvironment.Extend(environment),
			BuiltInTypes.Instance,
			RuntimeGlobals.Instance.Modules.Extend(modules),
			options,
			_bag,
			Lib.ContextParams.NullContextParams.Instance,
			new CallDepthGuard(options.MaxCallDepth),
			cancellationToken);
	}

	internal EvalInterpreter Interpreter { get; }

	/// <summary>
	/// The runtime global environment is the enclosing scope.
	/// </summary>
	public static EvaluationEnvironment FromEnvironment(IEnvironment<Value> environment, IEnvironment<IModule<Value>> modules, RuntimeOptions options, CancellationToken cancellationToken = default)
	{
		return new EvaluationEnvironment(RuntimeGlobals.Instance.Environment, environment, modules, options, cancellationToken);
	}

	/// <summary>
	/// The given top environment takes precedence over the runtime globals, and the caller's
	/// environment over both.
	/// </summary>
	public static EvaluationEnvironment FromEnvironment(IEnvironment<Value> topEnvironment, IEnvironment<Value> environment, IEnvironment<IModule<Value>> modules, RuntimeOptions options, CancellationToken cancellationToken = default)
	{
		return new EvaluationEnvironment(RuntimeGlobals.Instance.Environment.Extend(topEnvironment), environment, modules, options, cancellationToken);
	}

	/// <summary>Releases all disposables registered during evaluation.</summary>
	public void Dispose() => _bag?.Dispose();

	/// <summary>
	/// Lookups see only the caller's environment, not built-ins or runtime globals.
	/// </summary>
	public Maybe<Value> Get(string name)
		=> _environment.Get(name);

	public IEnumerable<string> KnownNames()
		=> _environment.KnownNames();
}
