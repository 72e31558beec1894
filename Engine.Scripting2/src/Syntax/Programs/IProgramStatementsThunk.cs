/*
 * Holds a program's statements in deferred form until Force returns them as a located list.
 */
using Engine.Scripting2.Parsing;

namespace Engine.Scripting2.Syntax.Programs;

internal interface IProgramStatementsThunk
{
    IReadOnlyList<Located<IStatement>> Force();
}
