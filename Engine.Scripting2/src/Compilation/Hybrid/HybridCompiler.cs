using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Engine.Scripting2.Hoisting;
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Compilation.Hybrid;

/// <summary>
/// Compiles a <see cref="Program"/> into an <see cref="HybridExecutable"/> using
/// the instruction-stream IR and label-based control flow.
/// </summary>
public static class HybridCompiler
{
    public static HybridExecutable Compile(Program program)
    {
        var stream = new InstructionStream();
        // Top level: not inside any loop, so there are no break or continue targets.
        var context = new HybridCompilerContext(stream, Maybe.None, Maybe.None, 0);
        var interpreter = new HybridCompilationInterpreter();
        foreach (var statement in program.Statements)
            statement.Item.Interpret(context, interpreter);
        var ops = stream.CreateOperationList();
        return new HybridExecutable(
            ops,
            FindLocals(ops),
            FindMaxLoopDepth(ops),
            program.GetOpenedModuleNames().ToList(),
            program.GetDeclaredTypes().ToList(),
            program.GetDeclaredModules().ToDictionary(t => t.Item1, t => t.Item2));
    }

    /// <summary>
    /// This is the peak depth of open iterators reached while walking the list. Two
    /// loops in sequence give 1.
    /// </summary>
    private static int FindMaxLoopDepth(IEnumerable<Operation> ops) =>
        ops.Aggregate((depth: 0, max: 0), (acc, next) =>
        {
            var depth = next.Code == OperationCode.OpenIterator ? acc.depth + 1 :
                next.Code == OperationCode.CloseIterator ? acc.depth - 1 : acc.depth;
            return (depth, System.Math.Max(acc.max, depth));
        }).max;

    /// <summary>
    /// Locals are the distinct target names of assignments and iterator pulls, in first-occurrence
    /// order.
    /// </summary>
    private static IReadOnlyList<string> FindLocals(IEnumerable<Operation> ops) =>
        ops
            .Where(o => o.Code == OperationCode.Assign || o.Code == OperationCode.PullFromIterator)
            .Select(o => o.RequireName())
            .Distinct()
            .ToList();
}
