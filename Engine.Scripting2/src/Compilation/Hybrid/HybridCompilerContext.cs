/*
 * Scope state for hybrid compilation: one shared instruction stream plus optional continue and
 * break labels and a loop depth, which with-copies may replace while Stream, lacking init, stays
 * fixed.
 */
using System.Collections.Immutable;

namespace Engine.Scripting2.Compilation.Hybrid;

internal record HybridCompilerContext(
    InstructionStream stream,
    Maybe<InstructionStream.Label> continueLabel,
    Maybe<InstructionStream.Label> breakLabel,
    int loopNestingDepth)
{
    public InstructionStream Stream { get; } = stream;
    public Maybe<InstructionStream.Label> ContinueLabel { get; init; } = continueLabel;
    public Maybe<InstructionStream.Label> BreakLabel { get; init; } = breakLabel;
    public int LoopNestingDepth { get; init; } = loopNestingDepth;
}
