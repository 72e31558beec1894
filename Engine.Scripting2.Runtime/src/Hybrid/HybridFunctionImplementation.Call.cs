using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime.Hybrid;

// The call of a user-defined function, which IFunctionImplementation needs and the other part of
// this class prepares for (argument indexes, defaults, the single-expression shortcut, lazy compiling).
internal partial class HybridFunctionImplementation {
	/// <summary>
	/// The body runs in the scope where the function was defined, with the arguments (or, for the
	/// ones not given, their defaults) on top, and under the caller's run: its options (the host's
	/// file system, HTTP sender, ...), call depth, disposal bag, context params and cancellation.
	/// A generator body yields a lazy sequence.
	/// </summary>
	public async ValueTask<Value> Call(IReadOnlyList<Value> arguments, IFunctionCallContext context, IFunctionSignature signature) {
		var sig = _signature.Item;
		if (sig.IsVariadic && sig.ArgumentCount > 0) {
			// The last declared argument collects the rest as a sequence.
			var fixedCount = sig.ArgumentCount - 1;
			var packed = arguments.Take(fixedCount).ToList();
			packed.Add(Value.CreateSequence(arguments.Skip(fixedCount).ToList()));
			arguments = packed;
		}

		var env = _context.Environment.Extend(new ArgumentEnvironment(_argumentIndexes, arguments, _argumentDefaults));

		if (IsGenerator()) {
			return Value.CreateSequence(new HybridGeneratorEnumerable(
				GetExecutable(), env, _context.Universe, _context.Modules, context.Options,
				context.CallDepthGuard, context.CancellationToken));
		}

		var guard = context.CallDepthGuard;
		guard.Enter(_signature.Location);
		try {
			if (_singleExprOrNull is not null) {
				var interpreter = new EvalInterpreter(env, _context.Universe, _context.Modules, context.Options,
					context.DisposalBag, context.ContextParams, guard, context.CancellationToken);
				return await _singleExprOrNull.Interpret(interpreter, EvalContext.Instance);
			}

			var execution = new HybridExecution(GetExecutable(), env, _context.Universe, _context.Modules,
				context.DisposalBag, context.Options, context.ContextParams, guard, context.CancellationToken);
			await using var _ = execution;
			return (await execution.Run()).Otherwise(Value.Null);
		} finally {
			guard.Exit();
		}
	}
}
