/*
 * Two settings, All or None, for reporting diagnostics.
 */
namespace Engine.Scripting2.Typing.Analysis;

internal enum DiagnosticMode
{
    All,
    None,
}
