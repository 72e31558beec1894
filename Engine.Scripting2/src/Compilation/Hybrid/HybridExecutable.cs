/*
 * Holds the result of hybrid compilation: a flat array of operations whose branch targets are
 * indices into that same array, the local names, the deepest loop nesting, and the modules and
 * types the program opens or defines. Operation is a read-only record of one instruction, and
 * which of its arguments is set depends on its code.
 */
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;
using Engine.Scripting2.Syntax.Types;

namespace Engine.Scripting2.Compilation.Hybrid;

public class HybridExecutable
{
    public Operation[] Operations { get; }
    public IReadOnlyList<string> Locals { get; }
    public int MaxLoopDepth { get; }

    public HybridExecutable(Operation[] operations, IReadOnlyList<string> locals, int maxLoopDepth, 
        IReadOnlyList<string> openModules,
        IReadOnlyList<TypeDefinition> locallyDefinedTypes,
        IReadOnlyDictionary<string, Program> locallyDefinedModules)
    {
        Operations = operations;
        Locals = locals;
        MaxLoopDepth = maxLoopDepth;
        OpenModules = openModules;
        LocallyDefinedTypes = locallyDefinedTypes;
        LocallyDefinedModules = locallyDefinedModules;
    }

    public IReadOnlyList<string> OpenModules { get; }
    public IReadOnlyList<TypeDefinition> LocallyDefinedTypes { get; }
    public IReadOnlyDictionary<string, Program> LocallyDefinedModules { get; }
}

public enum OperationCode
{
    Branch,
    BranchIfFalse,
    CheckCancelled,
    Assign,
    Return,
    Eval,
    OpenIterator,
    PullFromIterator,
    CloseIterator
}

public readonly struct Operation(OperationCode code, string? nameArg, ISynExpr? exprArg, int labelArg)
{
    public readonly OperationCode Code = code;
    /// <summary>
    /// Index into Operations for branch and iterator-pull operations; 0 for operations emitted
    /// without a label.
    /// </summary>
    public readonly int LabelOffset = labelArg;
    public readonly string? NameArg = nameArg;
    public readonly ISynExpr? ExprArg = exprArg;

    /// <summary>
    /// Throws instead of returning null; in the shown code Assign and PullFromIterator are the
    /// codes emitted with a name.
    /// </summary>
    public string RequireName()
    {
        return NameArg ?? throw new InvalidOperationException($"Operation '{Code}' has no name argument.");
    }

    public override string ToString()
    {
        return Code.ToString();
    }
}
