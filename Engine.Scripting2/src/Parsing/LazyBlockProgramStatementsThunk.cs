/*
 * Defers parsing of a block body by keeping its stream and goal. Each Force call reruns the
 * multi-block body grammar from that stream and returns its statements, or an empty list if the
 * grammar fails; parse errors are dropped.
 */
using Engine.Scripting2.Syntax;
using Engine.Scripting2.Syntax.Programs;

namespace Engine.Scripting2.Parsing;

internal sealed class LazyBlockProgramStatementsThunk : IProgramStatementsThunk
{
    private readonly CharStream _bodyStream;
    private readonly ParseGoal _goal;

    public LazyBlockProgramStatementsThunk(CharStream bodyStream, ParseGoal goal)
    {
        _bodyStream = bodyStream;
        _goal = goal;
    }

    public IReadOnlyList<Located<IStatement>> Force()
    {
        if (!ProgramGrammar.MultiBlockBody(_bodyStream, _goal).TryGetValue(out var prog, out _, out _))
        {
            return [];
        }

        return prog.Item.Statements;
    }
}
