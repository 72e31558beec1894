using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Runtime;

/// <summary>
/// Decorator that packs any arguments beyond the last fixed parameter into a trailing variadic sequence
/// parameter before delegating to the inner implementation.
/// </summary>
internal sealed class VariadicFunctionImplementation : IFunctionImplementation {
    private readonly IFunctionImplementation _inner;

    public VariadicFunctionImplementation(IFunctionImplementation inner) {
        _inner = inner;
    }

    public IFunctionSignature Signature => _inner.Signature;

    public ValueTask<Value> Call(IReadOnlyList<Value> arguments, IFunctionCallContext context,
        IFunctionSignature signature) {
        // Calls with no variadic flag, or with no parameters at all, go through unchanged.
        if (!signature.IsVariadic) return _inner.Call(arguments, context, signature);

        if (signature.Args.Count == 0)
            return _inner.Call(arguments, context, signature);

        // Non-variadic parameters = all args except the last.
        var fixedCount = signature.Args.Count - 1;

        // Always one slot per declared parameter, the last one holding the packed sequence.
        var actualArgs = new Value[signature.Args.Count];

        // Copy fixed args; fill missing ones with Value.Null.
        var copyCount = arguments.Count < fixedCount ? arguments.Count : fixedCount;
        for (var i = 0; i < copyCount; i++)
            actualArgs[i] = arguments[i];

        for (var i = copyCount; i < fixedCount; i++)
            actualArgs[i] = Value.Null;

        // Negative when arguments are short; example: three parameters and one argument give
        // fixedCount 2 and extraCount -1.
        var extraCount = arguments.Count - fixedCount;

        if (extraCount <= 0) {
            // No extra args — pass an empty sequence.
            actualArgs[signature.Args.Count - 1] =
                Value.CreateSequence(new Sequence((IReadOnlyList<Value>)new Value[0], Tau.Unknown));
        }
        else if (extraCount == 1 && arguments[fixedCount].IsMaterializedSequence(out var materializedSeq)) {
            // Single sequence argument — pass the list directly for optimised implementations.
            actualArgs[signature.Args.Count - 1] =
                Value.CreateSequence(new Sequence(materializedSeq, Tau.Unknown));
        }
        else if (extraCount == 1 && arguments[fixedCount].IsSequence(out var seq)) {
            // Single non-materialized sequence — pass it through unchanged.
            actualArgs[signature.Args.Count - 1] =
                Value.CreateSequence(new Sequence(seq, Tau.Unknown));
        }
        else {
            // Multiple extra args — wrap them in a sequence.
            var elements = new Value[extraCount];
            for (var i = 0; i < extraCount; i++)
                elements[i] = arguments[fixedCount + i];
            actualArgs[signature.Args.Count - 1] =
                Value.CreateSequence(new Sequence((IReadOnlyList<Value>)elements, Tau.Unknown));
        }

        // The original signature goes through, so the inner implementation still sees IsVariadic.
        return _inner.Call(actualArgs, context, signature);
    }
}
