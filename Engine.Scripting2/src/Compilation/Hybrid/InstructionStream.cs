/*
 * Collects operations with symbolic labels during compilation, then turns them into the final
 * array. A label may be used before it is marked, because an Op keeps the Label itself and reads
 * its offset only in CreateOperationList. That method appends a closing Return, removes branches
 * to the next instruction while renumbering every label, then redirects branches that land on an
 * unconditional Branch.
 */
using System.Diagnostics.CodeAnalysis;
using Engine.Scripting2.Syntax;

namespace Engine.Scripting2.Compilation.Hybrid;

internal class InstructionStream
{
    private readonly List<Op> _operations = [];

    public Operation[] CreateOperationList()
    {
        // The appended Return gives a label marked after the last emitted operation a valid index
        // to point at.
        var list = RemoveUnnecessaryBranches(
            _operations.Select(o => o.ToOperation()).And(new Operation(OperationCode.Return, null, null, 0)).ToList())
            .ToArray();

        RemoveBranchesToBranches(list);
        
        return list;
    }

    private static IEnumerable<Operation> RemoveUnnecessaryBranches(IReadOnlyList<Operation> operations)
    {
        // targets maps each old index to its new one, and removing the branch at i shifts every
        // later index down by one. Example: BranchIfFalse→3, Assign, Branch→3, Return drops the
        // Branch at 2, so targets[3] becomes 2 and the first operation now points at 2.
        var targets = Enumerable.Range(0, operations.Count).ToList();
        var excluded = new HashSet<int>();

        for (var i = 0; i < operations.Count; i++)
        {
            var op = operations[i];
            if (op.Code == OperationCode.Branch && op.LabelOffset == i + 1)
            {
                // This branch goes to the immediately following instruction, so we can remove it
                for (var targetIndex = i + 1; targetIndex < operations.Count; targetIndex++)
                {
                    targets[targetIndex]--;
                }

                excluded.Add(i);
            }
        }

        for (var i = 0; i < operations.Count; i++)
        {
            if (excluded.Contains(i))
            {
                continue;
            }

            var op = operations[i];
            // Every operation is remapped, even ones without a label; targets[0] never changes, so
            // their 0 stays 0. A label on a removed branch maps to the operation that followed it.
            yield return new Operation(op.Code, op.NameArg, op.ExprArg, targets[op.LabelOffset]);
        }
    }

    private static void RemoveBranchesToBranches(Operation[] ops)
    {
        // A single forward pass moves each branch by one hop; a target that was already redirected
        // earlier in the array passes on its new offset.
        for (var i = 0; i < ops.Length; i++)
        {
            var op = ops[i];
            if (op.Code is not (OperationCode.Branch or OperationCode.BranchIfFalse))
            {
                continue;
            }

            var target = ops[op.LabelOffset];
            if (target.Code == OperationCode.Branch)
            {
                ops[i] = new Operation(op.Code, op.NameArg, op.ExprArg, target.LabelOffset);
            }
        }
    }

    public Label CreateLabel()
    {
        return new Label(this);
    }

    public void EmitReturn(ISynExpr value)
    {
        _operations.Add(new Op(OperationCode.Return, null, value, null));
    }

    public void EmitAssignment(string name, ISynExpr value)
    {
        _operations.Add(new Op(OperationCode.Assign, name, value, null));
    }

    public void EmitBranchIfFalse(Label label, ISynExpr condition)
    {
        _operations.Add(new Op(OperationCode.BranchIfFalse, null, condition, label));
    }

    public void EmitCheckIfCancelled()
    {
        _operations.Add(new Op(OperationCode.CheckCancelled, null, null, null));
    }

    public void EmitBranch(Label label)
    {
        _operations.Add(new Op(OperationCode.Branch, null, null, label));
    }

    internal void EmitEval(ISynExpr item)
    {
        _operations.Add(new Op(OperationCode.Eval, null, item, null));
    }

    internal void EmitOpenIterator(ISynExpr sourceExpr)
    {
        _operations.Add(new Op(OperationCode.OpenIterator, null, sourceExpr, null));
    }

    internal void EmitPullFromIterator(string name, Label end)
    {
        _operations.Add(new Op(OperationCode.PullFromIterator, name, null, end));
    }

    internal void EmitCloseIterator()
    {
        _operations.Add(new Op(OperationCode.CloseIterator, null, null, null));
    }

    /// <summary>
    /// Index of the last emitted operation, or -1 before any is added.
    /// </summary>
    protected int Offset => _operations.Count - 1;

    public class Label
    {
        private readonly InstructionStream _stream;

        public Label(InstructionStream stream)
        {
            _stream = stream;
        }

        public void Mark()
        {
            // Records the index the next emitted operation will get; marking again overwrites it,
            // and a label never marked resolves to 0.
            Offset = _stream.Offset + 1;
        }

        public int? Offset { get; private set; }
    }

    [SuppressMessage("ReSharper", "NotAccessedPositionalProperty.Local")]
    private class Op
    {
        public Op(OperationCode code, string? nameArg, ISynExpr? exprArg, Label? labelArg)
        {
            Code = code;
            NameArg = nameArg;
            ExprArg = exprArg;
            LabelArg = labelArg;
        }

        public Operation ToOperation()
        {
            return new Operation(Code, NameArg, ExprArg, LabelArg?.Offset ?? 0);
        }

        public OperationCode Code { get; }
        public string? NameArg { get; }
        public ISynExpr? ExprArg { get; }
        public Label? LabelArg { get; }
    }
}
