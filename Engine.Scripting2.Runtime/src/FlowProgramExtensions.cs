/*
 * Maps a script exception's start position to a line number in the program's source text.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Runtime;

public static class FlowProgramExtensions
{
    public static Maybe<int> FindLineNumber(this FlowProgram program, ScriptException exception)
    {
        return ExpressionParser.FindLineNumber(program.Source, exception.LocatedMessage.Start);
    }
}
