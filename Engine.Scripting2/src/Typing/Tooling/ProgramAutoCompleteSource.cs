/*
 * Adapts a parsed program and its analysis result to IAutoCompleteSource, answering each offset
 * through AutoComplete.GetItems using the program's own source text.
 */
using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing.Analysis;

namespace Engine.Scripting2.Typing.Tooling;

public class ProgramAutoCompleteSource : IAutoCompleteSource
{
    public ProgramAutoCompleteSource(FlowProgram program, AnalysisResult result)
    {
        Program = program;
        Result = result;
    }

    public FlowProgram Program { get; }

    public AnalysisResult Result { get; }

    public IEnumerable<AutoCompleteItem> GetItems(int offset) => AutoComplete.GetItems(Program, Result, Program.Source, offset);
}
