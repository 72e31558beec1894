/*
 * Exposes the modules defined in a program alongside an inherited module environment, with local
 * names shadowing inherited ones. Initialize runs every local module program through its own
 * ProgramState and stores the resulting module. Until Initialize runs, lookups see only the
 * parent.
 */
using Engine.Scripting2.Runtime.Lazy;
using Engine.Scripting2.Syntax.Programs;

namespace Engine.Scripting2.Runtime.Hybrid;

internal class RuntimeModuleEnvironment : IEnvironment<IModule<Value>> {
	private readonly Dictionary<string, IModule<Value>> _runtimeModules = new();

	private readonly IReadOnlyDictionary<string, Program> _localModules;
	private readonly IEnvironment<Value> _environment;
	public IEnvironment<IModule<Value>> Parent { get; }

	public RuntimeModuleEnvironment(
		IReadOnlyDictionary<string, Program> localModules,
		IEnvironment<IModule<Value>> parent,
		IEnvironment<Value> environment
	) {
		_localModules = localModules;
		_environment = environment;
		Parent = parent;
	}

	public void Initialize() {
		foreach (var (key, module) in _localModules) {
			_runtimeModules[key] = ToModule(module);
		}
	}

	/// <summary>
	/// A module body reads values lazily from the given environment and resolves modules through
	/// Parent only, so one local module cannot see another.
	/// </summary>
	private IModule<Value> ToModule(Program program) {
		var bag = new DisposalBag();
		var environment = new ProgramState(
			new LazyValueEnvironment(_environment),
			Typing.BuiltInTypes.Instance,
			Parent,
			RuntimeOptions.Default,
			bag,
			CancellationToken.None
		);

		RuntimeModuleInterpreter.Instance.Run(environment, program);
		return program.ToRuntimeModule(environment.Interpreter);
	}
	
	public Maybe<IModule<Value>> Get(string name) {
		if (!_runtimeModules.TryGetValue(name, out var module)) {
			return Parent.Get(name);
		}

		return new(module);
	}

	public IEnumerable<string> KnownNames() {
		return _runtimeModules.Keys.Concat(Parent.KnownNames());
	}
}
