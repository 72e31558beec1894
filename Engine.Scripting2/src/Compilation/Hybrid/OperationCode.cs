/*
 * Lists operation kinds: branches, return, assign, eval, iterator steps, cancellation check.
 */
namespace Engine.Scripting2.Compilation.Hybrid;

public enum OperationCode
{
    Branch,
    Return,
    Assign,
    Eval,
    BranchIfFalse,

    // pull-based iterator instructions
    OpenIterator,
    PullFromIterator,
    CloseIterator,
    CheckCancelled
}
