/*
 * Runs a compiled operation list for one body, either straight through or, for generators, one
 * step at a time. The constructor builds local modules, layers opened modules' values over the
 * given environment and defines local types. It wires all of these into one interpreter whose
 * locals live in a HybridExecutionEnvironment. Run steps through operations from the saved program
 * counter until a Return, saving the counter so the next call resumes after it. Loop enumerators
 * sit on a stack shared by Run and DisposeAsync, so a run abandoned mid-loop can still release
 * them.
 */
using System.Collections.Frozen;
using System.Runtime.CompilerServices;
using Engine.Scripting2.Compilation.Hybrid;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax.Types;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Hybrid;

internal sealed class HybridExecution : IAsyncDisposable {
	private readonly EvalInterpreter _interpreter;
	private readonly HybridExecutionEnvironment _environment;
	private readonly Operation[] _ops;
	private readonly Stack<ConfiguredCancelableAsyncEnumerable<Value>.Enumerator> _enumerators;
	private readonly RuntimeModuleEnvironment _localModules;
	private bool _hasInitializedModules;
	private int _pc;

	public HybridExecution(
		HybridExecutable exe,
		IEnvironment<Value> env,
		IEnvironment<TypeConstructor> universe,
		IEnvironment<IModule<Value>> modules,
		DisposalBag disposalBag,
		RuntimeOptions options,
		Lib.ContextParams.IContextParams contextParams,
		CallDepthGuard callDepthGuard,
		CancellationToken cancellationToken
	) {
		_ops = exe.Operations;

		var runtimeEnvironment = new RuntimeEnvironment(env);
		_localModules = new RuntimeModuleEnvironment(exe.LocallyDefinedModules, modules, env);
		// Local modules are built before the types below are resolved, so a type can name a local
		// module's type.
		_localModules.Initialize();
		_hasInitializedModules = true;
		var (valueEnv, moduleEnv) = OpenModules(modules, exe.OpenModules, runtimeEnvironment);

		_environment = new HybridExecutionEnvironment(valueEnv, exe.Locals);
		var moduleEnvRuntime = moduleEnv.KnownNames().Any()
			? _localModules.Extend(moduleEnv)
			: _localModules;
		_interpreter = new EvalInterpreter(
			_environment,
			DefineTypes(exe.LocallyDefinedTypes, universe, moduleEnvRuntime, exe.OpenModules, runtimeEnvironment),
			moduleEnvRuntime,
			options,
			disposalBag,
			contextParams,
			callDepthGuard,
			cancellationToken);
		// The capacity is the deepest loop nesting, which is the most enumerators open at once.
		_enumerators = new(exe.MaxLoopDepth);
	}

	/// <summary>
	/// Types from opened modules come ahead of the universe. Each definition is written before the
	/// next is resolved, so a later definition can name an earlier one. A type that has a single
	/// value also binds that value under the type's name in env.
	/// </summary>
	private static IEnvironment<TypeConstructor> DefineTypes(
		IReadOnlyCollection<Syntax.Types.TypeDefinition> typeDefinitions,
		IEnvironment<TypeConstructor> universe,
		IEnvironment<IModule<Value>> modules,
		IReadOnlyList<string> openModules,
		RuntimeEnvironment env
	) {
		var importedTypes = openModules
			.Choose(modules.Get)
			.Select(m => m.Types)
			.ToArray();

		var universeToUse = importedTypes.Length > 0
			? new CompositeEnvironment<TypeConstructor>(importedTypes.Append(universe).ToArray())
			: universe;

		var createdTypes = new MutableDictionaryEnvironment<TypeConstructor>(universeToUse);

		foreach (var definition in typeDefinitions) {
			var scope = TypeVariableScope.New();
			var names = GetTypeArgumentNames(definition.Name.Item.Arguments);

			var tau = definition.Expression.Item.ToRuntimeTypeResult(scope, names, createdTypes, modules);
			var ctor = new NAryTypeConstructor(tau.Type, scope, names);

			createdTypes.Write(definition.Name.Item.Name.Item, ctor);

			if (tau.Type.Accept(TypeToSingletonVisitor.Instance, Unit.Instance).TryGetValue(out var singletonValue)) {
				env.Write(definition.Name.Item.Name.Item, singletonValue);
			}
		}

		return createdTypes;
	}

	/// <summary>
	/// Copies the names in order; with no arguments it returns an empty collection without
	/// allocating an array.
	/// </summary>
	private static IReadOnlyCollection<string> GetTypeArgumentNames(IReadOnlyCollection<Located<string>> arguments) {
		if (arguments.Count == 0) {
			return [];
		}

		var names = new string[arguments.Count];
		var index = 0;

		foreach (var argument in arguments) {
			names[index++] = argument.Item;
		}

		return names;
	}

	/// <summary>
	/// With no names the parent is returned unchanged. Otherwise the parent comes first in the
	/// composite, ahead of each opened module's values. Both paths return an empty module
	/// environment.
	/// </summary>
	private static (IEnvironment<Value> Values, IEnvironment<IModule<Value>> Modules) OpenModules(
		IEnvironment<IModule<Value>> modules,
		IReadOnlyList<string> names,
		IEnvironment<Value> parent
	) {
		if (names.Count == 0) {
			return (parent, EmptyEnvironment<IModule<Value>>.Instance);
		}

		var openedModules = names.Choose(modules.Get).ToArray();
		var importedValues = new CompositeEnvironment<Value>(openedModules
			.Select(m => m.Environment)
			.Prepend(parent)
			.ToArray()
		);
		return (importedValues, EmptyEnvironment<IModule<Value>>.Instance);
	}

	public async ValueTask DisposeAsync() {
		while (_enumerators.Count > 0) {
			await _enumerators.Pop().DisposeAsync();
		}
	}

	/// <summary>
	/// Text is iterated one character at a time, each as its own text value, so "ab" yields "a"
	/// then "b". Anything other than text or a sequence throws.
	/// </summary>
	private static IAsyncEnumerable<Value> LoopValues(Value value, Location location) {
		if (value.IsText(out var textValue)) {
			return textValue.ToAsyncEnumerable().Select(c => Value.CreateText(c.ToString()));
		}

		if (value.IsSequence(out var seqValue)) {
			return seqValue;
		}

		throw new ScriptException(location.Replace("Expected text or sequence"));
	}

	public async ValueTask<Maybe<Value>> Run() {
		// Local modules are built in the constructor, which a generator reaches only when it is
		// enumerated, so a generator that is never enumerated never runs its module bodies.
		if (!_hasInitializedModules) {
			_localModules.Initialize();
			_hasInitializedModules = true;
		}

		// Works on a local copy of the counter, which is stored back only at Return, so the saved
		// position is the op after the Return. For example, a Return at index 5 leaves pc at 6,
		// and the next Run starts at 6.
		var pc = _pc;
		// On resume, the innermost loop that is still open is the top of the stack.
		ConfiguredCancelableAsyncEnumerable<Value>.Enumerator? currentEnumerator = _enumerators.Count == 0 ? null : _enumerators.Peek();

		while (true) {
			var op = _ops[pc++];

			if (op.Code == OperationCode.Branch) {
				pc = op.LabelOffset;
				continue;
			}

			switch (op.Code) {
				case OperationCode.Return:
					_pc = pc;
					return op.ExprArg is null
						? Maybe.None
						: await op.ExprArg.Interpret(_interpreter, EvalContext.Instance);

				case OperationCode.Assign:
					_environment.Write(
						op.NameArg,
						await op.ExprArg.Interpret(_interpreter, EvalContext.Instance));
					break;

				// Falls through only when the condition coerces to true; a false or non-boolean
				// value jumps to the label.
				case OperationCode.BranchIfFalse:
					if (Coerce.AsBoolean(await op.ExprArg.Interpret(_interpreter, EvalContext.Instance), out var boolValue)
						&& boolValue
					) {
						break;
					}

					pc = op.LabelOffset;
					break;

				case OperationCode.Eval:
					await op.ExprArg.Interpret(_interpreter, EvalContext.Instance);
					break;

				case OperationCode.OpenIterator:
					var value = await op.ExprArg.Interpret(_interpreter, EvalContext.Instance);
					currentEnumerator = LoopValues(value, Location.Empty)
						.WithCancellation(_interpreter.CancellationToken)
						.GetAsyncEnumerator();
					_enumerators.Push(currentEnumerator.Value);
					break;

				// When the enumerator is exhausted, or no loop is open, control jumps to the
				// label.
				case OperationCode.PullFromIterator:
					if (await CanContinue()) {
						_environment.Write(op.NameArg, currentEnumerator!.Value.Current);
						break;
					}

					pc = op.LabelOffset;
					break;

				case OperationCode.CloseIterator:
					await _enumerators.Pop().DisposeAsync();
					// Popping restores the enclosing loop's enumerator, or none once outside all
					// loops.
					currentEnumerator = _enumerators.Count == 0 ? null : _enumerators.Peek();
					break;

				case OperationCode.CheckCancelled:
					_interpreter.CancellationToken.ThrowIfCancellationRequested();
					break;
			}
		}
		
		async Task<bool> CanContinue() {
			return currentEnumerator is not null && await currentEnumerator.Value.MoveNextAsync();
		}
	}
}
