/*
 * Evaluates the assertions found in a parsed program and reports each outcome. AssertionChecker
 * builds one interpreter over the runtime globals, extended with the caller's values and types.
 * CheckAll evaluates each found assertion in turn through that shared interpreter. AssertionResult
 * turns each outcome into a pass/fail flag plus a message located at the asserted expression or at
 * the script error.
 */
using Engine.Scripting2.Debugging;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime.Lib;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Debugging;

internal class AssertionChecker {
	private readonly EvalInterpreter _interpreter;
	private readonly Syntax.Programs.Program _program;

	public AssertionChecker(Syntax.Programs.Program program, IEnvironment<Value> environment, IEnvironment<TypeConstructor> types, CancellationToken cancellationToken = default) {
		using var bag = new DisposalBag();
		var globals = RuntimeGlobals.Instance;
		_interpreter = new(
			globals.Environment.Extend(environment),
			BuiltInTypes.Instance.Extend(types),
			globals.Modules,
			RuntimeOptions.Default,
			bag,
			Lib.ContextParams.NullContextParams.Instance,
			new(RuntimeOptions.Default.MaxCallDepth),
			cancellationToken
		);
		_program = program;
	}

	public IAsyncEnumerable<AssertionResult> CheckAll() {
		return new FindAssertionsInterpreter().Run(_program)
			.ToAsyncEnumerable()
			.SelectAwaitWithoutCancellation(CheckAssertion);
	}

	/// <summary>
	/// Only a value that coerces to true passes. A non-boolean value fails with its own message. A
	/// ScriptException becomes a failed result instead of ending the run, while other exceptions
	/// propagate.
	/// </summary>
	public async ValueTask<AssertionResult> CheckAssertion(Assertion assertion) {
		try {
			var value = await assertion.Expression.Item.Interpret(_interpreter, EvalContext.Instance);
			if (Coerce.AsBoolean(value, out var boolean)) {
				return boolean ? AssertionResult.True(assertion.Expression) : AssertionResult.False(assertion.Expression);
			}
			return AssertionResult.DidNotReturnBoolean(assertion.Expression);
		} catch (ScriptException ex) {
			return AssertionResult.Failed(ex);
		}
	}
}

public class AssertionResult {
	private AssertionResult(bool succeeded, Located<string> message) {
		Succeeded = succeeded;
		Message = message;
	}

	public bool Succeeded { get; }

	public Located<string> Message { get; }

	public static AssertionResult True<T>(Located<T> loc) {
		return new(true, loc.Replace("The expression returned true."));
	}

	public static AssertionResult False<T>(Located<T> loc) {
		return new(false, loc.Replace("The expression returned false."));
	}

	/// <summary>
	/// The message keeps the exception's own location, not the assertion's.
	/// </summary>
	public static AssertionResult Failed(ScriptException exception) {
		return new(false, exception.LocatedMessage);
	}

	public static AssertionResult DidNotReturnBoolean<T>(Located<T> loc) {
		return new(false, loc.Replace("Assertions must return a boolean value."));
	}
}
