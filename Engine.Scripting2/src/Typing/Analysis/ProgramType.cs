/*
 * The kinds of program body the analysis tells apart: module, program, conditional branch and loop
 * body.
 */
namespace Engine.Scripting2.Typing.Analysis;

internal enum ProgramType
{
    Module,
    Program,
    ConditionalBranch,
    LoopBody,
}
