/*
 * Wraps a user-defined function's signature, argument defaults and body, and defers compiling the
 * body until first needed. The constructor checks that the defaults match the argument count,
 * builds a map from argument name to position, and detects a body that is a single return
 * statement. EnsureInitialized later compiles the body once and records whether it is a generator.
 */
using System.Collections.Frozen;
using Engine.Scripting2.Compilation.Hybrid;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Util;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Hybrid;

internal partial class HybridFunctionImplementation : IFunctionImplementation {
	private readonly Located<UserDefinedFunctionSignature> _signature;
	private readonly IFunctionCallContext _context;
	private readonly IReadOnlyDictionary<string, int> _argumentIndexes;
	private readonly ISynExpr? _singleExprOrNull;
	private readonly IReadOnlyList<Value> _argumentDefaults;
	private Program? _bodyForLazyInit;
	private bool? _isGenerator;

	private HybridExecutable? _executable;
	private bool _initialized;

	public HybridFunctionImplementation(
		Located<UserDefinedFunctionSignature> signature,
		IReadOnlyList<Value> argumentDefaults,
		Program body,
		IFunctionCallContext context
	) {
		if (argumentDefaults.Count != signature.Item.ArgumentCount) {
			throw new ArgumentException("Argument defaults must match the number of arguments.");
		}

		_signature = signature;
		_context = context;
		_bodyForLazyInit = body;
		_argumentDefaults = argumentDefaults;

		// Zero, one and two arguments use small dedicated maps; larger signatures get an ordinal
		// dictionary.
		_argumentIndexes = signature.Item.ArgumentCount switch {
			0 => FrozenDictionary<string, int>.Empty,
			1 => new SingletonDictionary<string, int>(signature.Item.GetActualArgumentName(0), 0),
			2 => new TwoItemDictionary<string, int>(
				signature.Item.GetActualArgumentName(0),
				0,
				signature.Item.GetActualArgumentName(1),
				1),
			_ => CreateArgumentIndexes(signature.Item),
		};

		// Set only when the body has exactly one statement and that statement is a return;
		// otherwise null.
		_singleExprOrNull = body is { Statements.Count: 1, Statements: [{ Item: {} statement }] }
			&& statement.IsReturn(out var returnExpr)
			? returnExpr.Item
			: null;
	}

	private static IReadOnlyDictionary<string, int> CreateArgumentIndexes(UserDefinedFunctionSignature signature) {
		var indexes = new Dictionary<string, int>(signature.ArgumentCount, StringComparer.Ordinal);
		for (var i = 0; i < signature.ArgumentCount; i++) {
			// Add throws ArgumentException if two arguments share a name.
			indexes.Add(signature.GetActualArgumentName(i), i);
		}

		return indexes;
	}

	private void EnsureInitialized() {
		if (_initialized || _bodyForLazyInit is null) {
			return;
		}

		_isGenerator ??= _bodyForLazyInit.IsGenerator;
		_executable ??= HybridCompiler.Compile(_bodyForLazyInit);
		// Dropping the body marks the work done, so later calls return at the first check.
		_bodyForLazyInit = null;
		_initialized = true;
	}

	private bool IsGenerator() {
		EnsureInitialized();
		return _isGenerator!.Value;
	}

	private HybridExecutable GetExecutable() {
		EnsureInitialized();
		return _executable!;
	}

	public IFunctionSignature Signature => _signature.Item;
}
